namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Marker for whatever a loading provider reads on the worker thread and hands over to the
    /// UI thread; the providers only pass it on, so it needs no members.
    /// </summary>
    public interface ILoadingProviderData
    {
    }
}
