namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Whether items show check boxes, and how many states they cycle through.
    /// </summary>
    public enum BetterListViewCheckBoxes
    {
        Hide,
        TwoState,
        ThreeState
    }
}
