using System;
using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the DrawGroupBackground event.
    /// </summary>
    public class BetterListViewDrawGroupBackgroundEventArgs : EventArgs
    {
        public BetterListViewDrawGroupBackgroundEventArgs(Graphics graphics, BetterListViewGroup group, BetterListViewGroupBounds groupBounds)
        {
            this.Graphics = graphics;
            this.Group = group;
            this.GroupBounds = groupBounds;
        }

        // The surface to draw on.
        public Graphics Graphics { get; private set; }

        // The group.
        public BetterListViewGroup Group { get; private set; }

        // Bounds of the group.
        public BetterListViewGroupBounds GroupBounds { get; private set; }
    }

    public delegate void BetterListViewDrawGroupBackgroundEventHandler(object sender, BetterListViewDrawGroupBackgroundEventArgs e);
}
