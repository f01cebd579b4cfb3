namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Item layout of the Thumbnails view.
	/// </summary>
	public class ThumbnailsLayoutItems : BetterListViewLayoutItems
	{
		internal ThumbnailsLayoutItems(BetterListView listView)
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

		public override TextAlignmentHorizontal DefaultTextAlignmentHorizontal
		{
			get { return TextAlignmentHorizontal.Center; }
		}

		internal override bool ImageAboveText
		{
			get { return true; }
		}
	}
}
