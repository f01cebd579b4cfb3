using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the GroupExpand event.
    /// </summary>
    public class BetterListViewGroupExpandEventArgs : EventArgs
    {
        public BetterListViewGroupExpandEventArgs(BetterListViewGroup group)
        {
            this.Group = group;
        }

        // The group that expanded.
        public BetterListViewGroup Group { get; private set; }
    }

    public delegate void BetterListViewGroupExpandEventHandler(object sender, BetterListViewGroupExpandEventArgs e);
}
