/*
 * Holds the group and expand-button states under the mouse as a value, with a flag that tells a
 * real value from Empty.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Visual state of the group under the mouse.
	/// </summary>
	public struct BetterListViewGroupStateInfo
	{
		/// <summary>
		/// False only in the default value, so Empty differs from a set value whose states are both
		/// zero (Normal and CollapsedNormal).
		/// </summary>
		private readonly bool isSet;

		public BetterListViewGroupStateInfo(BetterListViewGroupState groupState, BetterListViewGroupExpandButtonState expandButtonState)
			: this()
		{
			this.isSet = true;
			this.GroupState = groupState;
			this.ExpandButtonState = expandButtonState;
		}

		public static BetterListViewGroupStateInfo Empty
		{
			get { return new BetterListViewGroupStateInfo(); }
		}

		public bool IsEmpty
		{
			get { return !this.isSet; }
		}

		public BetterListViewGroupState GroupState { get; private set; }

		public BetterListViewGroupExpandButtonState ExpandButtonState { get; private set; }

		public static bool operator ==(BetterListViewGroupStateInfo left, BetterListViewGroupStateInfo right)
		{
			// isSet is compared too, so a set Normal/CollapsedNormal value is not equal to Empty
			// even though its states match.
			return left.isSet == right.isSet && left.GroupState == right.GroupState && left.ExpandButtonState == right.ExpandButtonState;
		}

		public static bool operator !=(BetterListViewGroupStateInfo left, BetterListViewGroupStateInfo right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return obj is BetterListViewGroupStateInfo && this == (BetterListViewGroupStateInfo)obj;
		}

		public override int GetHashCode()
		{
			// GroupState is shifted up 8 bits and the button state is XORed in, e.g. Hot (1) with
			// ExpandedHot (4) gives 256 ^ 4 = 260; isSet is left out, so Empty and a set all-zero
			// value both hash to 0.
			return ((int)this.GroupState << 8) ^ (int)this.ExpandButtonState;
		}
	}
}
