namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Where dragged data comes from.
    /// </summary>
    internal enum DragMode
    {
        External,
        Internal,
        // Items of this same control dragged for reordering.
        InternalItems
    }
}
