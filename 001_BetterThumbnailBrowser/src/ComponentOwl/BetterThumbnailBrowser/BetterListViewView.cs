namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// How items are displayed.
    /// </summary>
    public enum BetterListViewView
    {
        Details,
        SmallIcon,
        LargeIcon,
        List,
        Tile,
        Thumbnails
    }
}
