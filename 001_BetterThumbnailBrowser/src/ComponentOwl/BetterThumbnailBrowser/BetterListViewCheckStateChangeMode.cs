namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// What changed a check state.
    /// </summary>
    public enum BetterListViewCheckStateChangeMode
    {
        UserCode,
        Mouse,
        Keyboard
    }
}
