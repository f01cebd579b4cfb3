namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Image drawn for a group's expand button.
    /// </summary>
    internal enum GroupExpandButtonVisual
    {
        None,
        Collapsed,
        CollapsedHot,
        CollapsedPressed,
        CollapsedActive,
        CollapsedActiveHot,
        CollapsedActivePressed,
        Expanded,
        ExpandedHot,
        ExpandedPressed
    }
}
