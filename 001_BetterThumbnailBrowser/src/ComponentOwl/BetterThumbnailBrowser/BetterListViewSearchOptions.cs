/*
 * Combinable bit flags, each member its own bit from 0x001 to 0x200; no member names zero, so no
 * options at all is the value 0.
 */
using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Options for searching items.
    /// </summary>
    [Flags]
    public enum BetterListViewSearchOptions
    {
        CaseSensitive = 0x001,
        FirstLetterMatch = 0x002,
        FirstWordOnly = 0x004,
        NoCycleSearch = 0x008,
        PlaySound = 0x010,
        PrefixPreference = 0x020,
        SelectableItemsOnly = 0x040,
        StartWithSelection = 0x080,
        UpdateSearchHighlight = 0x100,
        WordSearch = 0x200
    }
}
