namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Whether sub-items can take the focus.
    /// </summary>
    public enum BetterListViewSubItemFocusBehavior
    {
        None,
        Auto,
        All
    }
}
