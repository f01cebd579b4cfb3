namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// The checked items of a control (child items included), in display order. The list is
    /// built on first use and dropped by the control whenever checks or items change.
    /// </summary>
    public class BetterListViewCheckedItemCollection : IEnumerable<BetterListViewItem>
    {
        private readonly BetterListView listView;
        private List<BetterListViewItem> cache;

        internal BetterListViewCheckedItemCollection(BetterListView listView)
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
            return this.Items.Contains(item);
        }

        public int IndexOf(BetterListViewItem item)
        {
            return this.Items.IndexOf(item);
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

        private List<BetterListViewItem> Items
        {
            get
            {
                if (this.cache == null)
                {
                    List<BetterListViewItem> items = new List<BetterListViewItem>();
                    AddChecked(this.listView.Items, items);
                    this.cache = items;
                }
                return this.cache;
            }
        }

        private static void AddChecked(BetterListViewItemCollection source, List<BetterListViewItem> items)
        {
            foreach (BetterListViewItem item in source)
            {
                if (item.CheckState == CheckState.Checked)
                {
                    items.Add(item);
                }
                AddChecked(item.ChildItems, items);
            }
        }
    }
}
