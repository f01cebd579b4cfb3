namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Where, relative to an item, a drop lands.
    /// </summary>
    public enum BetterListViewDropPart
    {
        On,
        Before,
        After,
        Inside
    }
}
