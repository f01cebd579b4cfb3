namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Which layout property changed.
    /// </summary>
    public enum LayoutProperty
    {
        View,
        Size
    }
}
