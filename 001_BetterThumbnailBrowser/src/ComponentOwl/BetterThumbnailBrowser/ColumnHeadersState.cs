namespace ComponentOwl.BetterThumbnailBrowser
{
	using System.Drawing;

	/// <summary>
	/// Data for selecting items with a drag rectangle: start point, scroll position and the
	/// selection it started from.
	/// </summary>
	internal sealed class ColumnHeadersState
	{
		private static readonly ColumnHeadersState empty = new ColumnHeadersState(Point.Empty, Point.Empty, new BetterListViewReadOnlyGroupSet(new BetterListViewGroup[0]), new BetterListViewReadOnlyItemSet(), false, false);

		public ColumnHeadersState(Point startPosition, Point startScrollPosition, BetterListViewReadOnlyGroupSet groups, BetterListViewReadOnlyItemSet items, bool selectionAdd, bool selectionRemove)
		{
			this.StartPosition = startPosition;
			this.StartScrollPosition = startScrollPosition;
			this.Groups = groups;
			this.Items = items;
			this.SelectionAdd = selectionAdd;
			this.SelectionRemove = selectionRemove;
		}

		public static ColumnHeadersState Empty
		{
			get { return empty; }
		}

		public Point StartPosition { get; private set; }

		// Reset when the rectangle actually starts.
		public Point StartScrollPosition { get; set; }

		public BetterListViewReadOnlyGroupSet Groups { get; private set; }

		// Items selected before the drag; reset when the rectangle actually starts.
		public BetterListViewReadOnlyItemSet Items { get; set; }

		public bool SelectionAdd { get; private set; }

		public bool SelectionRemove { get; private set; }
	}
}
