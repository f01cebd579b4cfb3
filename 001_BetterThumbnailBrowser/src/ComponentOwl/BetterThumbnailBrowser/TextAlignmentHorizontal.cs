namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Horizontal alignment of text.
    /// </summary>
    public enum TextAlignmentHorizontal
    {
        // The layout's alignment applies.
        Default,
        Left,
        Center,
        Right
    }
}
