namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Kinds of calls that wait until updating ends; pending calls run in this order.
    /// </summary>
    public enum BetterListViewPostponedCallType
    {
        None,
        AutoResizeColumns,
        EnsureVisible
    }
}
