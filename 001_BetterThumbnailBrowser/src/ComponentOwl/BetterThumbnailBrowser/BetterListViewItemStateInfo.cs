/*
 * Holds an item's visual state as a value type whose default instance counts as empty, and
 * compares two such values field by field, including the check box states element by element, so
 * the control can tell whether an item's look changed.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
	using System.Windows.Forms.VisualStyles;

	/// <summary>
	/// Visual state of the item under the mouse: item state, expand button and one check box state
	/// per sub-item.
	/// </summary>
	public struct BetterListViewItemStateInfo
	{
		/// <summary>
		/// True only when the value comes from the constructor, so default values and Empty report
		/// IsEmpty.
		/// </summary>
		private readonly bool isSet;

		public BetterListViewItemStateInfo(BetterListViewItemState itemState, BetterListViewItemExpandButtonState expandButtonState, CheckBoxState[] checkBoxStates)
			: this()
		{
			this.isSet = true;
			this.ItemState = itemState;
			this.ExpandButtonState = expandButtonState;
			this.CheckBoxStates = checkBoxStates;
		}

		public static BetterListViewItemStateInfo Empty
		{
			get { return new BetterListViewItemStateInfo(); }
		}

		public bool IsEmpty
		{
			get { return !this.isSet; }
		}

		public BetterListViewItemState ItemState { get; private set; }

		public BetterListViewItemExpandButtonState ExpandButtonState { get; private set; }

		public CheckBoxState[] CheckBoxStates { get; private set; }

		public static bool operator ==(BetterListViewItemStateInfo left, BetterListViewItemStateInfo right)
		{
			if (left.isSet != right.isSet || left.ItemState != right.ItemState || left.ExpandButtonState != right.ExpandButtonState)
				return false;

			CheckBoxState[] leftStates = left.CheckBoxStates;
			CheckBoxState[] rightStates = right.CheckBoxStates;
			// The same array, or both null, counts as equal; after this, one null array means the
			// values differ.
			if (object.ReferenceEquals(leftStates, rightStates))
				return true;

			if (leftStates == null || rightStates == null || leftStates.Length != rightStates.Length)
				return false;

			for (int i = 0; i < leftStates.Length; i++)
			{
				if (leftStates[i] != rightStates[i])
					return false;
			}

			return true;
		}

		public static bool operator !=(BetterListViewItemStateInfo left, BetterListViewItemStateInfo right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return obj is BetterListViewItemStateInfo && this == (BetterListViewItemStateInfo)obj;
		}

		public override int GetHashCode()
		{
			// Leaves out the check box array and isSet, so values that compare equal, with equal
			// arrays element by element, still get the same hash.
			return ((int)this.ItemState << 8) ^ (int)this.ExpandButtonState;
		}
	}
}
