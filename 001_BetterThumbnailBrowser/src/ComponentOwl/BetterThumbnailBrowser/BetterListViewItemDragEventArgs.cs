using System;
using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ItemDrag event, raised when items of a list are dragged over this control.
    /// </summary>
    public class BetterListViewItemDragEventArgs : EventArgs
    {
        public BetterListViewItemDragEventArgs(BetterListViewItemDragData itemDragData, Point location)
        {
            this.ItemDragData = itemDragData;
            this.Location = location;
        }

        // The dragged items and where they come from.
        public BetterListViewItemDragData ItemDragData { get; private set; }

        // Mouse position in client coordinates.
        public Point Location { get; private set; }
    }

    public delegate void BetterListViewItemDragEventHandler(object sender, BetterListViewItemDragEventArgs e);
}
