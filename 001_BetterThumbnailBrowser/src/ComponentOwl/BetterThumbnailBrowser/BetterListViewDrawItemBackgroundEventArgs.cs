using System;
using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the DrawItemBackground event.
    /// </summary>
    public class BetterListViewDrawItemBackgroundEventArgs : EventArgs
    {
        public BetterListViewDrawItemBackgroundEventArgs(Graphics graphics, BetterListViewItem item, BetterListViewItemBounds itemBounds)
        {
            this.Graphics = graphics;
            this.Item = item;
            this.ItemBounds = itemBounds;
        }

        // The surface to draw on.
        public Graphics Graphics { get; private set; }

        // The item.
        public BetterListViewItem Item { get; private set; }

        // Bounds of the item.
        public BetterListViewItemBounds ItemBounds { get; private set; }
    }

    public delegate void BetterListViewDrawItemBackgroundEventHandler(object sender, BetterListViewDrawItemBackgroundEventArgs e);
}
