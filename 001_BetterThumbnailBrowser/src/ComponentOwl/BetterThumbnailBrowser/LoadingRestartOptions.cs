using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Options for restarting the loading of thumbnails.
    /// </summary>
    [Flags]
    public enum LoadingRestartOptions
    {
        None = 0,
        CanStartLoading = 1,
        AlwaysRestart = 2
    }
}
