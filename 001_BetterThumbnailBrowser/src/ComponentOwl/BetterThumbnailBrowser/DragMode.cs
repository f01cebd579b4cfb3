namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Where dragged data comes from.
    /// </summary>
    internal enum DragMode
    {
        External,
        Internal,
        InternalItems,
        // Items of this same control dragged for reordering: the drop code tests InternalItems.
        Reorder = InternalItems
    }
}
