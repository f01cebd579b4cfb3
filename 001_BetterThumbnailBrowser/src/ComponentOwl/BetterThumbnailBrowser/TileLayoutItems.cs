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
			// The default TileSize of the control.
			this.ItemWidth = 216;
			this.ItemHeight = 48;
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
