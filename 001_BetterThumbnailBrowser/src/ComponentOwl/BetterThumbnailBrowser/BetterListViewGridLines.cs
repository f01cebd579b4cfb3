using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Which grid lines are drawn in Details view.
    /// </summary>
    [Flags]
    public enum BetterListViewGridLines
    {
        None = 0,
        Vertical = 1
    }
}
