namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// An item found by a text search, with the highlighted part of its text.
	/// </summary>
	internal sealed class SearchMatch
	{
		public SearchMatch(BetterListViewItem item, BetterListViewSearchHighlight highlight, bool clipped)
		{
			this.Item = item;
			this.Highlight = highlight;
			this.Clipped = clipped;
		}

		public BetterListViewItem Item { get; private set; }

		public BetterListViewSearchHighlight Highlight { get; private set; }

		// The search stopped at its maximum number of items.
		public bool Clipped { get; private set; }
	}
}
