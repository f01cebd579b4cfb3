namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// How an item's selection is drawn.
    /// </summary>
    internal enum ItemDrawContext
    {
        None,
        Normal,
        Hot,
        Focused,
        HotFocused,
        Selected,
        SelectedFocused,
        SelectedInactive,
        HotSelected,
        HotSelectedFocused,
        HotSelectedInactive,
        DisabledSelected
    }
}
