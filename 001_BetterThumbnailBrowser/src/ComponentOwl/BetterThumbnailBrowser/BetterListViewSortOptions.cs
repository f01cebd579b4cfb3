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
        // A header click asks for these, and ApplyColumnSort adds the column, or gives one already
        // in the sort list its flipped order in place
        ToggleOrder = AddColumn,
        AppendSortColumn = AddColumn
    }
}
