namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Whether label editing is on for a column.
    /// </summary>
    internal enum LabelEditStatus
    {
        // Editing is off.
        None,
        // Editing is on.
        Enabled
    }
}
