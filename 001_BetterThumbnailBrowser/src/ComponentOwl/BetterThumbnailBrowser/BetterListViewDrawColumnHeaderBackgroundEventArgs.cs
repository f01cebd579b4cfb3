using System;
using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the DrawColumnHeaderBackground event.
    /// </summary>
    public class BetterListViewDrawColumnHeaderBackgroundEventArgs : EventArgs
    {
        public BetterListViewDrawColumnHeaderBackgroundEventArgs(Graphics graphics, BetterListViewColumnHeader columnHeader, BetterListViewColumnHeaderBounds columnHeaderBounds, BetterListViewColumnHeaderStateInfo columnHeaderStateInfo)
        {
            this.Graphics = graphics;
            this.ColumnHeader = columnHeader;
            this.ColumnHeaderBounds = columnHeaderBounds;
            this.ColumnHeaderStateInfo = columnHeaderStateInfo;
        }

        // The surface to draw on.
        public Graphics Graphics { get; private set; }

        // The column header.
        public BetterListViewColumnHeader ColumnHeader { get; private set; }

        // Bounds of the column header.
        public BetterListViewColumnHeaderBounds ColumnHeaderBounds { get; private set; }

        // State of the column header.
        public BetterListViewColumnHeaderStateInfo ColumnHeaderStateInfo { get; private set; }
    }

    public delegate void BetterListViewDrawColumnHeaderBackgroundEventHandler(object sender, BetterListViewDrawColumnHeaderBackgroundEventArgs e);
}
