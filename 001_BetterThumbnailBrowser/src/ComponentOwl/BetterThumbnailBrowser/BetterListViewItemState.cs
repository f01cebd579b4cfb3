using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Visual state of an item.
    /// </summary>
    [Flags]
    public enum BetterListViewItemState
    {
        Normal = 0,
        Selected = 1,
        Focused = 2,
        Hot = 4,
        DropHighlight = 8
    }
}
