using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ItemChecked event.
    /// </summary>
    public class BetterListViewItemCheckedEventArgs : EventArgs
    {
        public BetterListViewItemCheckedEventArgs(BetterListViewItem item)
        {
            this.Item = item;
        }

        // The item whose check state changed.
        public BetterListViewItem Item { get; private set; }
    }

    public delegate void BetterListViewItemCheckedEventHandler(object sender, BetterListViewItemCheckedEventArgs e);
}
