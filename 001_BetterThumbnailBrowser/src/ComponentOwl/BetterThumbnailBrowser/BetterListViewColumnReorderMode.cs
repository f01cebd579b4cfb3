namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Whether the user can reorder columns by dragging their headers.
    /// </summary>
    public enum BetterListViewColumnReorderMode
    {
        Disabled,
        Enabled,
        // The ColumnReorder event is raised, but the control moves nothing.
        Custom
    }
}
