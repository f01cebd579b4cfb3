namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// How the column headers of the list react to the mouse.
    /// </summary>
    public enum BetterListViewHeaderStyle
    {
        None,
        Clickable
    }
}
