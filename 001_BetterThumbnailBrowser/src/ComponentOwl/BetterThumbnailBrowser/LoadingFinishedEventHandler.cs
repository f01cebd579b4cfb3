namespace ComponentOwl.BetterThumbnailBrowser
{
    // Handler of the LoadingFinished event.
    public delegate void LoadingFinishedEventHandler(object sender, LoadingFinishedEventArgs e);
}
