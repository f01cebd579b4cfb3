namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// How the drop target is shown while dragging over items.
    /// </summary>
    public enum BetterListViewDragDropDisplay
    {
        // The list's setting applies.
        Default,
        None,
        Highlight,
        InsertionMark
    }
}
