namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections.Generic;

    /// <summary>
    /// A list of items: the control's Items, an item's ChildItems, a group's Items, or a plain
    /// list made by user code.
    /// </summary>
    public class BetterListViewItemCollection : BetterListViewElementCollection<BetterListViewItem>
    {
        public BetterListViewItemCollection()
            : base(false, null)
        {
        }

        public BetterListViewItemCollection(IEnumerable<BetterListViewItem> items)
            : base(false, null)
        {
            this.AddRange(items);
        }

        internal BetterListViewItemCollection(bool ownsElements)
            : base(ownsElements, null)
        {
        }

        /// <summary>
        /// The collection of an item's child items (owning), or of a group's items (not owning).
        /// </summary>
        internal BetterListViewItemCollection(BetterListViewElementBase ownerElement, bool ownsElements)
            : base(ownsElements, ownerElement)
        {
        }

        /// <summary>
        /// The parent item when this holds child items.
        /// </summary>
        internal BetterListViewItem ParentItem
        {
            get { return this.OwnerElement as BetterListViewItem; }
        }
    }
}
