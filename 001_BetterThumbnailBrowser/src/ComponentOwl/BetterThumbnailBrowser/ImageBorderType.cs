namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Border drawn around thumbnail images.
    /// </summary>
    public enum ImageBorderType
    {
        None
    }
}
