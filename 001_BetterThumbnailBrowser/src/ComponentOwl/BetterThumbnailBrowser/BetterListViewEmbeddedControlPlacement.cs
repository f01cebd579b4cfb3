namespace ComponentOwl.BetterThumbnailBrowser
{
	using System.Drawing;

	/// <summary>
	/// Where an embedded editor goes: the sub-item's text and cell bounds and the alignment inside them.
	/// </summary>
	public class BetterListViewEmbeddedControlPlacement
	{
		public BetterListViewEmbeddedControlPlacement(Rectangle boundsText, Rectangle boundsCell, bool useCellBounds, ContentAlignment alignment)
		{
			this.BoundsText = boundsText;
			this.BoundsCell = boundsCell;
			this.UseCellBounds = useCellBounds;
			this.Alignment = alignment;
		}

		public Rectangle BoundsText { get; private set; }

		public Rectangle BoundsCell { get; private set; }

		// Bounds gives the cell bounds instead of the text bounds.
		public bool UseCellBounds { get; private set; }

		public ContentAlignment Alignment { get; private set; }

		// Area the editor is placed in.
		public Rectangle Bounds
		{
			get { return this.UseCellBounds ? this.BoundsCell : this.BoundsText; }
		}
	}
}
