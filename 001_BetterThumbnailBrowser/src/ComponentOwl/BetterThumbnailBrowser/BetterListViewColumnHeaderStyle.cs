namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// How a column header reacts to the mouse.
    /// </summary>
    public enum BetterListViewColumnHeaderStyle
    {
        // Not set on the column, so the list's style applies.
        None,
        Clickable,
        Sortable,
        // Clicking cycles ascending, descending and unsorted.
        Unsortable,
        Hidden,
        // Shown, but not drawn.
        Suppressed
    }
}
