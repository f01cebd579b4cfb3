using System;
using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the DrawColumnHeader event.
    /// </summary>
    public class BetterListViewDrawColumnHeaderEventArgs : EventArgs
    {
        public BetterListViewDrawColumnHeaderEventArgs(Graphics graphics, BetterListViewColumnHeader columnHeader, BetterListViewColumnHeaderBounds columnHeaderBounds, BetterListViewColumnHeaderStateInfo columnHeaderStateInfo)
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

    public delegate void BetterListViewDrawColumnHeaderEventHandler(object sender, BetterListViewDrawColumnHeaderEventArgs e);
}
