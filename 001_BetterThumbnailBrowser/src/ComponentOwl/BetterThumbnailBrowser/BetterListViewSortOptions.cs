using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Options for sorting by a column.
    /// </summary>
    [Flags]
    public enum BetterListViewSortOptions
    {
        None = 0,
        AddColumn = 0x01,
        RemoveColumn = 0x02,
        ColumnClicked = 0x04,
        ToggleOrder = 0x08,
        AppendSortColumn = 0x10
    }
}
