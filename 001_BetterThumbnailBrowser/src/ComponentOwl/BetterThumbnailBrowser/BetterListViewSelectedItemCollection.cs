namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections.Generic;

    /// <summary>
    /// The selected items of a control, in display order. The list is built on first use and
    /// dropped by the control whenever the selection or the items change.
    /// </summary>
    public class BetterListViewSelectedItemCollection : BetterListViewCachedCollection<BetterListViewItem>
    {
        internal BetterListViewSelectedItemCollection(BetterListView listView)
            : base(listView)
        {
        }

        public override bool Contains(BetterListViewItem item)
        {
            return (item != null && this.ListView.SelectedItemKeys.Contains(item));
        }

        public int IndexOf(BetterListViewItem item)
        {
            return this.Elements.IndexOf(item);
        }

        /// <summary>
        /// Makes the given items the whole selection.
        /// </summary>
        public void Set(IEnumerable<BetterListViewItem> items)
        {
            Guard.RequireNotNull(items, "items");
            this.ListView.SelectedItemKeys = new BetterListViewItemSet(items);
        }

        public void Clear()
        {
            this.ListView.SelectedItemKeys = new BetterListViewItemSet();
        }

        protected override List<BetterListViewItem> Build()
        {
            List<BetterListViewItem> items = new List<BetterListViewItem>(this.ListView.SelectedItemKeys);
            items.Sort(BetterListViewItemComparer.Instance);
            return items;
        }
    }
}
