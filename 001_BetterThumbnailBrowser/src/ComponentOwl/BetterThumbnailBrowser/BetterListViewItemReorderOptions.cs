using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Options for reordering items.
    /// </summary>
    [Flags]
    public enum BetterListViewItemReorderOptions
    {
        None = 0,
        // Items stay in their groups.
        KeepGroups = 1
    }
}
