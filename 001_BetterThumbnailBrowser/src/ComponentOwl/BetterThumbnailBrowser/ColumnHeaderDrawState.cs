namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Which header image is drawn, by position of the column and its state.
    /// </summary>
    internal enum ColumnHeaderDrawState
    {
        None,
        Normal,
        FirstNormal,
        FirstHot,
        FirstPressed,
        FirstSorted,
        MiddleNormal,
        MiddleHot,
        MiddlePressed,
        MiddleSorted,
        LastNormal,
        LastHot,
        LastPressed,
        LastSorted
    }
}
