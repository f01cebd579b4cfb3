namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// How an element collection changed.
    /// </summary>
    public enum BetterListViewElementCollectionChangeType
    {
        Add,
        Remove,
        Set,
        Sort
    }
}
