namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Layer an item is drawn on.
    /// </summary>
    internal enum ItemDrawLayer
    {
        Default
    }
}
