namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Direction in which the control scrolls by itself while the mouse drags.
    /// </summary>
    public enum BetterListViewAutoScrollMode
    {
        // Vertical scrolling while the pointer is inside the content area near its edge.
        Inside,
        // Vertical scrolling while the pointer is outside the content area.
        Outside,
        // Horizontal scrolling, used while a column header is dragged.
        Horizontal
    }
}
