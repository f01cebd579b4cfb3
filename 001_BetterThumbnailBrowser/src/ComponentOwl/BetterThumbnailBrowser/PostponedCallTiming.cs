namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Earliest point a postponed call may run at; ordered, a call runs at its own point or any later one.
    /// </summary>
    internal enum PostponedCallTiming
    {
        Immediate,
        Layout,
        EndUpdate,
        Scroll,
        AfterRefresh,
        Any
    }
}
