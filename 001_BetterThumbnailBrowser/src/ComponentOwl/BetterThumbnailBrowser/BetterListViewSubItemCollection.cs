namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// The sub-items of an item; sub-item 0 stands for the item's own column.
    /// </summary>
    public class BetterListViewSubItemCollection : BetterListViewElementCollection<BetterListViewSubItem>
    {
        internal BetterListViewSubItemCollection(BetterListViewItem ownerItem)
            : base(true, ownerItem)
        {
        }

        public BetterListViewItem OwnerItem
        {
            get { return (BetterListViewItem)this.OwnerElement; }
        }

        // A sub-item taken from another item moves here, as in a ListView.
        internal override bool TakesOverElements
        {
            get { return true; }
        }
    }
}
