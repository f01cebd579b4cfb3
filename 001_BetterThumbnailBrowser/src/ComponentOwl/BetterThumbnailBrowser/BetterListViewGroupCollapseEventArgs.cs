using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the GroupCollapse event.
    /// </summary>
    public class BetterListViewGroupCollapseEventArgs : EventArgs
    {
        public BetterListViewGroupCollapseEventArgs(BetterListViewGroup group)
        {
            this.Group = group;
        }

        // The group that collapsed.
        public BetterListViewGroup Group { get; private set; }
    }

    public delegate void BetterListViewGroupCollapseEventHandler(object sender, BetterListViewGroupCollapseEventArgs e);
}
