namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// When the rows of the sorted column are highlighted.
    /// </summary>
    public enum BetterListViewSortedColumnsRowsHighlight
    {
        Hide,
        ShowAlways,
        ShowMultiColumnOnly
    }
}
