namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// An element that a layout places: its bounds and its position in the display order.
	/// </summary>
	internal interface IBetterListViewLayoutElementDisplayable
	{
		// Bounds computed by the layout, in layout coordinates (not scrolled).
		BetterListViewElementBoundsBase LayoutBounds { get; set; }

		// Index among the displayed elements of its kind.
		int LayoutIndex { get; set; }
	}
}
