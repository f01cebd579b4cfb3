namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Item layout of the Tile view.
	/// </summary>
	public class TileLayoutItems : BetterListViewLayoutItems
	{
		internal TileLayoutItems(BetterListView listView)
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
