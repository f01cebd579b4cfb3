namespace ComponentOwl.BetterThumbnailBrowser
{
    // Handler of the ItemLoaded event.
    public delegate void ItemLoadedEventHandler(object sender, ItemLoadedEventArgs e);
}
