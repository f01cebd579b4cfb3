namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// What activated an item.
    /// </summary>
    public enum BetterListViewItemActivationSource
    {
        Mouse,
        Keyboard,
        Accessibility
    }
}
