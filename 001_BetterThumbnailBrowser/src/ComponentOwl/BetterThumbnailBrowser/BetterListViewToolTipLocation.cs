namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Part of an element a tooltip belongs to.
    /// </summary>
    public enum BetterListViewToolTipLocation
    {
        Client,
        Border,
        Image,
        Text,
        CheckBox,
        ExpandButton,
        SortGlyph
    }
}
