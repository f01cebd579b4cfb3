namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// What changed the width of a column.
    /// </summary>
    public enum BetterListViewColumnWidthChangeSource
    {
        Unknown,
        ResizeMouse,
        AutoResize
    }
}
