namespace ComponentOwl.BetterThumbnailBrowser
{
    // Handler of the ItemLoaded event (ItemLoadedEventArgs lives in BetterThumbnailBrowser_ItemLoadedEventArgs.cs).
    public delegate void ItemLoadedEventHandler(object sender, ItemLoadedEventArgs e);
}
