namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// An element that keyboard navigation and selection can reach.
	/// </summary>
	internal interface IBetterListViewLayoutElementSelectable
	{
		// Index among the selectable elements of its kind, or -1.
		int SelectionIndex { get; set; }
	}
}
