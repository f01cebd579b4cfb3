using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// What a column fits its width to when it is resized automatically; HeaderSize and ColumnContent combine.
    /// </summary>
    [Flags]
    public enum BetterListViewColumnHeaderAutoResizeStyle
    {
        None = 0,
        HeaderSize = 1,
        ColumnContent = 2
    }
}
