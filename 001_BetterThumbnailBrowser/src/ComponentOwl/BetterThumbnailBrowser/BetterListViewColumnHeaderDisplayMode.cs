namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// When column headers are shown.
    /// </summary>
    public enum BetterListViewColumnHeaderDisplayMode
    {
        // Never.
        None,
        // Only in Details view.
        ShowDetails,
        // In every view.
        ShowAlways
    }
}
