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
        Reorder
    }
}
