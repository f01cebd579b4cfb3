namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections.Generic;

    /// <summary>
    /// The indices in Items of the selected top-level items, ascending. The list is built on
    /// first use and dropped by the control whenever the selection or the items change.
    /// </summary>
    public class BetterListViewSelectedIndexCollection : BetterListViewCachedCollection<int>
    {
        internal BetterListViewSelectedIndexCollection(BetterListView listView)
            : base(listView)
        {
        }

        protected override List<int> Build()
        {
            List<int> indices = new List<int>();
            foreach (BetterListViewItem item in this.ListView.SelectedItemKeys)
            {
                // Child items have no index in Items.
                if (object.ReferenceEquals(item.OwnerCollection, this.ListView.Items))
                {
                    indices.Add(item.Index);
                }
            }
            indices.Sort();
            return indices;
        }
    }
}
