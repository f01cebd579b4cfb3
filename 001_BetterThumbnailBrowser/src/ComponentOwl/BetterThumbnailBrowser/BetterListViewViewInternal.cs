namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Layout used for items; Details splits into plain rows and rows with columns.
    /// </summary>
    public enum BetterListViewViewInternal
    {
        Details,
        DetailsColumns,
        SmallIcon,
        LargeIcon,
        List,
        Tile,
        Thumbnails
    }
}
