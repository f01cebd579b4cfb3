namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections.Generic;
    using ComponentOwl.BetterThumbnailBrowser.Collections;

    /// <summary>
    /// A set of items, e.g. the items of a selection being built.
    /// </summary>
    public class BetterListViewItemSet : Set<BetterListViewItem>
    {
        public BetterListViewItemSet()
        {
        }

        public BetterListViewItemSet(IEnumerable<BetterListViewItem> items)
            : base(items)
        {
        }
    }
}
