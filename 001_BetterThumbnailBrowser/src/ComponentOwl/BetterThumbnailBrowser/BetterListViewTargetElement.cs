namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Direction in which the focus moves.
    /// </summary>
    public enum BetterListViewTargetElement
    {
        Up,
        Down,
        Left,
        Right,
        PageUp,
        PageDown,
        Home,
        End
    }
}
