namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Licence provider of the thumbnail browser; it is licensed by the same activation as the
    /// list view it is built on.
    /// </summary>
    internal class ThumbnailLicenseProvider : BetterListViewLicenseProvider
    {
    }
}
