using System;
using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the DrawGroup event.
    /// </summary>
    public class BetterListViewDrawGroupEventArgs : EventArgs
    {
        public BetterListViewDrawGroupEventArgs(Graphics graphics, BetterListViewGroup group, BetterListViewGroupBounds groupBounds, BetterListViewGroupStateInfo groupStateInfo)
        {
            this.Graphics = graphics;
            this.Group = group;
            this.GroupBounds = groupBounds;
            this.GroupStateInfo = groupStateInfo;
        }

        // The surface to draw on.
        public Graphics Graphics { get; private set; }

        // The group.
        public BetterListViewGroup Group { get; private set; }

        // Bounds of the group.
        public BetterListViewGroupBounds GroupBounds { get; private set; }

        // State of the group.
        public BetterListViewGroupStateInfo GroupStateInfo { get; private set; }
    }

    public delegate void BetterListViewDrawGroupEventHandler(object sender, BetterListViewDrawGroupEventArgs e);
}
