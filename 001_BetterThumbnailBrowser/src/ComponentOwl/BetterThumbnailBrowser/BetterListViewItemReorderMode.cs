namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Whether the user can reorder items by dragging them.
    /// </summary>
    public enum BetterListViewItemReorderMode
    {
        Disabled,
        Enabled,
        // The ItemReorder event is raised, but the control moves nothing.
        Custom,
        // Same as Disabled, callers test it for reordering being off.
        None = Disabled
    }
}
