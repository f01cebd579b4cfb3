using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Which elements light up under the mouse.
    /// </summary>
    [Flags]
    public enum BetterListViewHotTracking
    {
        ColumnHeaderHot = 1,
        ItemHot = 2,
        GroupHot = 4,
        AllHot = 7
    }
}
