namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// How search text is matched against item text.
    /// </summary>
    public enum BetterListViewSearchMode
    {
        PrefixMatch,
        Prefix,
        PrefixOrSubstring,
        NotConsecutive
    }
}
