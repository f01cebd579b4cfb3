namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Item layout of the List view (items fill columns).
	/// </summary>
	public class ListLayoutItems : BetterListViewLayoutItems
	{
		internal ListLayoutItems(BetterListView listView)
			: base(listView)
		{
		}

		public override bool OrientationVertical
		{
			get { return false; }
		}

		public override bool DirectionVertical
		{
			get { return true; }
		}
	}
}
