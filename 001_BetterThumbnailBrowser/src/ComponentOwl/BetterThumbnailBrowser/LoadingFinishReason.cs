namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Why loading of thumbnails ended.
    /// </summary>
    public enum LoadingFinishReason
    {
        Undefined,
        Succeeded,
        Failed,
        Cancelled
    }
}
