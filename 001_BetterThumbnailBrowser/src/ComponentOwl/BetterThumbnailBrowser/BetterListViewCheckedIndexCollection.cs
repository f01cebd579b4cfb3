namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// The indices in Items of the checked top-level items, ascending. The list is built on
    /// first use and dropped by the control whenever checks or items change.
    /// </summary>
    public class BetterListViewCheckedIndexCollection : IEnumerable<int>
    {
        private readonly BetterListView listView;
        private List<int> cache;

        internal BetterListViewCheckedIndexCollection(BetterListView listView)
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

        private List<int> Indices
        {
            get
            {
                if (this.cache == null)
                {
                    List<int> indices = new List<int>();
                    BetterListViewItemCollection items = this.listView.Items;
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (items[i].CheckState == CheckState.Checked)
                        {
                            indices.Add(i);
                        }
                    }
                    this.cache = indices;
                }
                return this.cache;
            }
        }
    }
}
