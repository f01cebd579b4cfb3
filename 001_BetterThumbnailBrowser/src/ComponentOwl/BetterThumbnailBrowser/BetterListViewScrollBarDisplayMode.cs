namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// When a scroll bar is shown.
    /// </summary>
    public enum BetterListViewScrollBarDisplayMode
    {
        ShowIfNeeded,
        ShowAlways,
        Hide
    }
}
