namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// The indices in Items of the selected top-level items, ascending. The list is built on
    /// first use and dropped by the control whenever the selection or the items change.
    /// </summary>
    public class BetterListViewSelectedIndexCollection : IEnumerable<int>
    {
        private readonly BetterListView listView;
        private List<int> cache;

        internal BetterListViewSelectedIndexCollection(BetterListView listView)
        {
            Guard.RequireNotNull(listView, "listView");
            this.listView = listView;
        }

        public int Count
        {
            get { return this.Indices.Count; }
        }

        public int this[int index]
        {
            get { return this.Indices[index]; }
        }

        public bool Contains(int index)
        {
            return this.Indices.Contains(index);
        }

        public IEnumerator<int> GetEnumerator()
        {
            return this.Indices.GetEnumerator();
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

        private List<int> Indices
        {
            get
            {
                if (this.cache == null)
                {
                    List<int> indices = new List<int>();
                    foreach (BetterListViewItem item in this.listView.SelectedItemKeys)
                    {
                        // Child items have no index in Items.
                        if (object.ReferenceEquals(item.OwnerCollection, this.listView.Items))
                        {
                            indices.Add(item.Index);
                        }
                    }
                    indices.Sort();
                    this.cache = indices;
                }
                return this.cache;
            }
        }
    }
}
