using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Options for reordering columns.
    /// </summary>
    [Flags]
    public enum BetterListViewColumnReorderOptions
    {
        None = 0,
        // The indices count visible columns only.
        VisibleIndices = 1,
        // Sub-items of every item move with their column.
        ReorderItems = 2
    }
}
