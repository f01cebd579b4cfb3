using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// How group headers react to the keyboard and the mouse.
    /// </summary>
    [Flags]
    public enum BetterListViewGroupHeaderBehavior
    {
        MouseHighlight = 0x01,
        MouseFocus = 0x02,
        MouseSelect = 0x04,
        KeyboardFocus = 0x08,
        // Includes KeyboardFocus.
        KeyboardSelectAndFocus = 0x18,
        // Headers are shown and take part in selection.
        Selectable = 0x20,
        All = 0x3F
    }
}
