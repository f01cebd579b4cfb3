namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// The selected items of a control, in display order. The list is built on first use and
    /// dropped by the control whenever the selection or the items change.
    /// </summary>
    public class BetterListViewSelectedItemCollection : IEnumerable<BetterListViewItem>
    {
        private readonly BetterListView listView;
        private List<BetterListViewItem> cache;

        internal BetterListViewSelectedItemCollection(BetterListView listView)
        {
            Guard.RequireNotNull(listView, "listView");
            this.listView = listView;
        }

        public int Count
        {
            get { return this.Items.Count; }
        }

        public BetterListViewItem this[int index]
        {
            get { return this.Items[index]; }
        }

        public bool Contains(BetterListViewItem item)
        {
            return (item != null && this.listView.SelectedItemKeys.Contains(item));
        }

        public int IndexOf(BetterListViewItem item)
        {
            return this.Items.IndexOf(item);
        }

        /// <summary>
        /// Makes the given items the whole selection.
        /// </summary>
        public void Set(IEnumerable<BetterListViewItem> items)
        {
            Guard.RequireNotNull(items, "items");
            this.listView.SelectedItemKeys = new BetterListViewItemSet(items);
        }

        public void Clear()
        {
            this.listView.SelectedItemKeys = new BetterListViewItemSet();
        }

        public IEnumerator<BetterListViewItem> GetEnumerator()
        {
            return this.Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        internal void Invalidate()
        {
            this.cache = null;
        }

        internal void ClearCache()
        {
            this.Invalidate();
        }

        private List<BetterListViewItem> Items
        {
            get
            {
                if (this.cache == null)
                {
                    List<BetterListViewItem> items = new List<BetterListViewItem>(this.listView.SelectedItemKeys);
                    items.Sort(BetterListViewItemComparer.Instance);
                    this.cache = items;
                }
                return this.cache;
            }
        }
    }
}
