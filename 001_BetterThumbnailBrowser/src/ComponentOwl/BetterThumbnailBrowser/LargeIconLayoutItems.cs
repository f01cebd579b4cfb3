/*
 * Fixes the Large Icon view's item layout by overriding the base layout flags: vertical
 * orientation, horizontal direction, centered text by default and the image placed above the text.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Item layout of the Large Icon view.
	/// </summary>
	public class LargeIconLayoutItems : BetterListViewLayoutItems
	{
		internal LargeIconLayoutItems(BetterListView listView)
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
