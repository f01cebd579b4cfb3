using System;
using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the DrawItem event.
    /// </summary>
    public class BetterListViewDrawItemEventArgs : EventArgs
    {
        public BetterListViewDrawItemEventArgs(Graphics graphics, bool drawEnabled, bool drawFocused, BetterListViewItem item, BetterListViewItemBounds itemBounds, BetterListViewItemStateInfo itemStateInfo)
        {
            this.Graphics = graphics;
            this.DrawEnabled = drawEnabled;
            this.DrawFocused = drawFocused;
            this.Item = item;
            this.ItemBounds = itemBounds;
            this.ItemStateInfo = itemStateInfo;
            this.DrawSelection = true;
        }

        // The surface to draw on.
        public Graphics Graphics { get; private set; }

        // Whether the item is drawn enabled.
        public bool DrawEnabled { get; private set; }

        // Whether the item is drawn as in a focused control.
        public bool DrawFocused { get; private set; }

        // The item.
        public BetterListViewItem Item { get; private set; }

        // Bounds of the item.
        public BetterListViewItemBounds ItemBounds { get; private set; }

        // State of the item.
        public BetterListViewItemStateInfo ItemStateInfo { get; private set; }

        // Whether the selection is drawn; handlers may turn it off.
        public bool DrawSelection { get; set; }
    }

    public delegate void BetterListViewDrawItemEventHandler(object sender, BetterListViewDrawItemEventArgs e);
}
