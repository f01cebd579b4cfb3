namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Visual state of an item's expand button.
    /// </summary>
    public enum BetterListViewItemExpandButtonState
    {
        Collapsed
    }
}
