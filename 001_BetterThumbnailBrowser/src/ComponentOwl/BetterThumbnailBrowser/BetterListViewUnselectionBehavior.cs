namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// What gets selected when a selected child item goes away.
    /// </summary>
    public enum BetterListViewUnselectionBehavior
    {
        SelectParent
    }
}
