namespace ComponentOwl.BetterThumbnailBrowser
{
	using System.Drawing;

	/// <summary>
	/// A column header pressed with the mouse (click or start of a reorder).
	/// </summary>
	internal sealed class ColumnHeaderTracking
	{
		private static readonly ColumnHeaderTracking empty = new ColumnHeaderTracking(Point.Empty, null);

		public ColumnHeaderTracking(Point mouseDown, BetterListViewColumnHeader columnHeader)
		{
			this.MouseDown = mouseDown;
			this.ColumnHeader = columnHeader;
		}

		public static ColumnHeaderTracking Empty
		{
			get { return empty; }
		}

		public Point MouseDown { get; private set; }

		public BetterListViewColumnHeader ColumnHeader { get; private set; }
	}
}
