namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// The checked items of a control (child items included), in display order. The list is
    /// built on first use and dropped by the control whenever checks or items change.
    /// </summary>
    public class BetterListViewCheckedItemCollection : BetterListViewCachedCollection<BetterListViewItem>
    {
        internal BetterListViewCheckedItemCollection(BetterListView listView)
            : base(listView)
        {
        }

        public int IndexOf(BetterListViewItem item)
        {
            return this.Elements.IndexOf(item);
        }

        protected override List<BetterListViewItem> Build()
        {
            List<BetterListViewItem> items = new List<BetterListViewItem>();
            AddChecked(this.ListView.Items, items);
            return items;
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
