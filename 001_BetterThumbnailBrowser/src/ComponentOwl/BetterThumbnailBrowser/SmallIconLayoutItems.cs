namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Item layout of the Small Icon view.
	/// </summary>
	public class SmallIconLayoutItems : BetterListViewLayoutItems
	{
		internal SmallIconLayoutItems(BetterListView listView)
			: base(listView)
		{
		}

		public override bool OrientationVertical
		{
			get { return true; }
		}

		public override bool DirectionVertical
		{
			get { return false; }
		}
	}
}
