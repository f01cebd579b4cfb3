namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Sort order of a column.
    /// </summary>
    public enum BetterListViewSortOrder
    {
        None,
        Ascending,
        Descending
    }
}
