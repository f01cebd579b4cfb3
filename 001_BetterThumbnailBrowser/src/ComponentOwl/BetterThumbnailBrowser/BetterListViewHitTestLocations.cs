using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Which parts of the control a point hits.
    /// </summary>
    [Flags]
    public enum BetterListViewHitTestLocations
    {
        None = 0,
        // Hit testing starts from here. Zero, so that a hit on bare content equals ContentArea.
        Custom = 0,
        ColumnArea = 0x000001,
        ContentArea = 0x000002,
        ColumnHeader = 0x000004,
        ColumnHeaderImage = 0x000008,
        ColumnHeaderText = 0x000010,
        ColumnHeaderSortGlyph = 0x000020,
        ColumnHeaderBorder = 0x000040,
        Item = 0x000080,
        ItemImage = 0x000100,
        ItemText = 0x000200,
        ItemSelection = 0x000400,
        SubItem = 0x000800,
        SubItemCheckBox = 0x001000,
        SubItemImage = 0x002000,
        SubItemText = 0x004000,
        Group = 0x008000,
        GroupExpandButton = 0x010000,
        GroupImage = 0x020000,
        GroupText = 0x040000
    }
}
