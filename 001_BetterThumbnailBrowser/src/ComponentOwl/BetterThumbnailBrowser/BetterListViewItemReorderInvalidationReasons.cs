using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Why an item reorder is not allowed.
    /// </summary>
    [Flags]
    public enum BetterListViewItemReorderInvalidationReasons
    {
        None = 0,
        NoSourceItems = 1,
        NotTopLevel = 2,
        AnotherGroup = 4
    }
}
