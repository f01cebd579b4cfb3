using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// How label editing starts.
    /// </summary>
    [Flags]
    public enum BetterListViewLabelEditActivation
    {
        // A single click on the selected item starts editing at once.
        SingleClick = 1,
        // A click also edits when the control had no focus.
        ClickThrough = 2,
        // The editor appears without the usual delay.
        Immediate = 4,
        // F2 starts editing.
        Keyboard = 8,
        // A click on the selected item, and F2.
        Default = Keyboard
    }
}
