namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Where a context menu opens.
    /// </summary>
    public enum BetterListViewContextMenuPlacement
    {
        Default,
        Mouse,
        TopLeft,
        Explorer
    }
}
