using System;
using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the DrawBackground event.
    /// </summary>
    public class BetterListViewDrawBackgroundEventArgs : EventArgs
    {
        public BetterListViewDrawBackgroundEventArgs(Graphics graphics, Rectangle bounds, BetterListViewColumnHeaderBounds sortedColumnHeaderBounds)
        {
            this.Graphics = graphics;
            this.Bounds = bounds;
            this.SortedColumnHeaderBounds = sortedColumnHeaderBounds;
            this.DrawSortedColumn = sortedColumnHeaderBounds != null;
        }

        // The surface to draw on.
        public Graphics Graphics { get; private set; }

        // Bounds of the content area.
        public Rectangle Bounds { get; private set; }

        // Bounds of the sorted column's header, or null when no column rows are highlighted.
        public BetterListViewColumnHeaderBounds SortedColumnHeaderBounds { get; private set; }

        // Whether the rows of the sorted column are highlighted.
        public bool DrawSortedColumn { get; set; }
    }

    public delegate void BetterListViewDrawBackgroundEventHandler(object sender, BetterListViewDrawBackgroundEventArgs e);
}
