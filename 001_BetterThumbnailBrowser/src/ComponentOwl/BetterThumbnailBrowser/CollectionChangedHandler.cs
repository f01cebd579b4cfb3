namespace ComponentOwl.BetterThumbnailBrowser
{
    // Called when elements are added to, removed from, set in or sorted within a collection.
    internal delegate void CollectionChangedHandler(BetterListViewElementCollectionBase collection, BetterListViewElementCollectionChangeInfo changeInfo);
}
