namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Visual state of a column header.
    /// </summary>
    public enum BetterListViewColumnHeaderState
    {
        Normal,
        Hot,
        Pressed,
        Sorted,
        SortedActivated
    }
}
