using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Options for drawing an item's selection.
    /// </summary>
    [Flags]
    internal enum DrawFlags
    {
        None = 0,
        FocusRectangle = 1,
        SingleBoundary = 2
    }
}
