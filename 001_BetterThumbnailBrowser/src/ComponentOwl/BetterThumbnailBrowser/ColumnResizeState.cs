namespace ComponentOwl.BetterThumbnailBrowser
{
	using System.Drawing;

	/// <summary>
	/// A column header being resized with the mouse.
	/// </summary>
	internal sealed class ColumnResizeState
	{
		private static readonly ColumnResizeState empty = new ColumnResizeState(Point.Empty, null, 0, 0, false);

		public ColumnResizeState(Point point, BetterListViewColumnHeader columnHeader, int startWidth, int width, bool smoothResize)
		{
			this.Point = point;
			this.ColumnHeader = columnHeader;
			this.StartWidth = startWidth;
			this.Width = width;
			this.SmoothResize = smoothResize;
		}

		public static ColumnResizeState Empty
		{
			get { return empty; }
		}

		// Mouse position at the press on the header border.
		public Point Point { get; private set; }

		public BetterListViewColumnHeader ColumnHeader { get; private set; }

		public int StartWidth { get; private set; }

		// Last requested width.
		public int Width { get; set; }

		// The column is resized live while dragging (no resize line is drawn).
		public bool SmoothResize { get; private set; }
	}
}
