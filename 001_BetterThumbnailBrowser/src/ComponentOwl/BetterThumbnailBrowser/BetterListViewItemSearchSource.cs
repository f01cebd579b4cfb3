namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// What started an item search.
    /// </summary>
    public enum BetterListViewItemSearchSource
    {
        User,
        Keyboard
    }
}
