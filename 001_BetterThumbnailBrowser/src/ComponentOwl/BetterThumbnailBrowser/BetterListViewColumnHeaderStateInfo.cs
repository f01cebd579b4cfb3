/*
 * Describes the visual state of the column header under the mouse, together with its sort order,
 * as a small value type. A private flag separates a value built with the constructor from the
 * default value, which Empty returns and IsEmpty detects.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Visual state of the column header under the mouse.
	/// </summary>
	public struct BetterListViewColumnHeaderStateInfo
	{
		/// <summary>
		/// False only in a default value, so Empty differs from a set state even when the other
		/// fields hold their zero values.
		/// </summary>
		private readonly bool isSet;

		public BetterListViewColumnHeaderStateInfo(BetterListViewColumnHeaderState columnHeaderState, BetterListViewSortOrder sortOrder)
			: this()
		{
			this.isSet = true;
			this.ColumnHeaderState = columnHeaderState;
			this.SortOrder = sortOrder;
		}

		public static BetterListViewColumnHeaderStateInfo Empty
		{
			get { return new BetterListViewColumnHeaderStateInfo(); }
		}

		public bool IsEmpty
		{
			get { return !this.isSet; }
		}

		public BetterListViewColumnHeaderState ColumnHeaderState { get; private set; }

		public BetterListViewSortOrder SortOrder { get; private set; }

		public static bool operator ==(BetterListViewColumnHeaderStateInfo left, BetterListViewColumnHeaderStateInfo right)
		{
			// The set flag takes part in equality, so Empty never equals a constructed value.
			return left.isSet == right.isSet && left.ColumnHeaderState == right.ColumnHeaderState && left.SortOrder == right.SortOrder;
		}

		public static bool operator !=(BetterListViewColumnHeaderStateInfo left, BetterListViewColumnHeaderStateInfo right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return obj is BetterListViewColumnHeaderStateInfo && this == (BetterListViewColumnHeaderStateInfo)obj;
		}

		public override int GetHashCode()
		{
			// The state goes in the high bits and the sort order in the low ones; the set flag is
			// left out, which is allowed because equal values still hash alike.
			return ((int)this.ColumnHeaderState << 8) ^ (int)this.SortOrder;
		}
	}
}
