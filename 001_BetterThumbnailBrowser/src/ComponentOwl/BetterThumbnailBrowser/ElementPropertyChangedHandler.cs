using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    // Called when a property of an element in a collection changes; eventArgs carries the
    // element's own event data (e.g. BetterListViewItemCheckedEventArgs), or is empty.
    internal delegate void ElementPropertyChangedHandler(BetterListViewElementCollectionBase collection, ElementProperty elementPropertyType, BetterListViewElementBase element, object oldValue, EventArgs eventArgs);
}
