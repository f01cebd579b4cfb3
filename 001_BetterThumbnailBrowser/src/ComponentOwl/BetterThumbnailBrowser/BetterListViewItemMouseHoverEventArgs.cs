using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ItemMouseHover event.
    /// </summary>
    public class BetterListViewItemMouseHoverEventArgs : EventArgs
    {
        public BetterListViewItemMouseHoverEventArgs(BetterListViewItem item)
        {
            this.Item = item;
        }

        // The item under the mouse.
        public BetterListViewItem Item { get; private set; }
    }

    public delegate void BetterListViewItemMouseHoverEventHandler(object sender, BetterListViewItemMouseHoverEventArgs e);
}
