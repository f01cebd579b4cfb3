namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// How the selection looks while the control has no focus.
    /// </summary>
    public enum BetterListViewHideSelectionMode
    {
        Hide,
        KeepSelection,
        AlwaysHighlight
    }
}
