using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Visual state of a group.
    /// </summary>
    [Flags]
    public enum BetterListViewGroupState
    {
        Normal = 0,
        Hot = 1,
        Focused = 2
    }
}
