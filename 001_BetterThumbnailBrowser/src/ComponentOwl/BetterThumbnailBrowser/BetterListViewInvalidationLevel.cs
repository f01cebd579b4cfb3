namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// How much of the layout must be redone; ordered, so a higher level includes every step of the lower ones.
    /// </summary>
    public enum BetterListViewInvalidationLevel
    {
        None = 0,
        Adjust = 1,
        Scroll = 2,
        MeasureContent = 3,
        MeasureElements = 4,
        Layout = 5,
        Measure = 6,
        Setup = 7
    }
}
