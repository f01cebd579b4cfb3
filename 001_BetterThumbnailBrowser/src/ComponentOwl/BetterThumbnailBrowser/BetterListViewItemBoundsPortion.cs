namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Which part of an item's bounds is asked for.
    /// </summary>
    public enum BetterListViewItemBoundsPortion
    {
        Entire,
        ItemOnly,
        Selection,
        Icon,
        Label,
        CheckBox,
        ExpandButton
    }
}
