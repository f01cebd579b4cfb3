namespace ComponentOwl.BetterThumbnailBrowser
{
    // Handler of the ThumbnailSizeChanged event.
    public delegate void ThumbnailSizeChangedEventHandler(object sender, ThumbnailSizeChangedEventArgs e);
}
