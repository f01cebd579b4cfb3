namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Visual state of a group's expand button.
    /// </summary>
    public enum BetterListViewGroupExpandButtonState
    {
        CollapsedNormal,
        CollapsedHot,
        CollapsedPressed,
        ExpandedNormal,
        ExpandedHot,
        ExpandedPressed,
        // Same as CollapsedNormal, the drawing switch knows only the Normal names.
        Collapsed = CollapsedNormal,
        // Same as ExpandedNormal.
        Expanded = ExpandedNormal
    }
}
