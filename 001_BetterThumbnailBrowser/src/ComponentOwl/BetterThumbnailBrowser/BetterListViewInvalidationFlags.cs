using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Work to do besides the invalidation level.
    /// </summary>
    [Flags]
    public enum BetterListViewInvalidationFlags
    {
        // Element positions must be applied again.
        Position = 1,
        // The control must be redrawn.
        Draw = 2,
        // Items must be sorted again.
        Sorting = 4
    }
}
