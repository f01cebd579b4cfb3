using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Item layout of the Details view without visible column headers.
	/// </summary>
	public class DetailsLayoutItems : BetterListViewLayoutItems
	{
		internal DetailsLayoutItems(BetterListView listView)
			: base(listView)
		{
		}

		public override bool OrientationVertical
		{
			get { return true; }
		}

		public override bool DirectionVertical
		{
			get { return true; }
		}

		// Rows touch each other.
		public override Size DefaultElementOuterPadding
		{
			get { return Size.Empty; }
		}
	}
}
