namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// How the check box of an item or sub-item is shown.
    /// </summary>
    public enum BetterListViewCheckBoxAppearance
    {
        // A normal check box.
        CheckBox,
        // No check box and no space for it.
        Hide,
        // No check box, but its space is kept.
        Invisible
    }
}
