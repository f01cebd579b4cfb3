namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Orders items by the texts of the sort list's columns, each ascending or descending;
    /// items that compare equal keep their display order. Derived classes may compare otherwise.
    /// </summary>
    public class BetterListViewItemComparer : IComparer<BetterListViewItem>
    {
        private static readonly BetterListViewItemComparer instance = new BetterListViewItemComparer(CompareDisplayOrder);
        private static readonly BetterListViewItemComparer indexComparer = new BetterListViewItemComparer(CompareIndex);

        private readonly Comparison<BetterListViewItem> fixedComparison;
        private BetterListViewSortList sortList;

        public BetterListViewItemComparer()
        {
            this.sortList = new BetterListViewSortList();
        }

        private BetterListViewItemComparer(Comparison<BetterListViewItem> fixedComparison)
            : this()
        {
            this.fixedComparison = fixedComparison;
        }

        /// <summary>
        /// Orders items as they are displayed: by index, a child item after its parent.
        /// </summary>
        internal static BetterListViewItemComparer Instance
        {
            get { return instance; }
        }

        internal BetterListViewItemComparer Default
        {
            get { return instance; }
        }

        /// <summary>
        /// Orders items by their index in their own collection.
        /// </summary>
        internal BetterListViewItemComparer IndexComparer
        {
            get { return indexComparer; }
        }

        public virtual int Compare(BetterListViewItem x, BetterListViewItem y)
        {
            if (this.fixedComparison != null)
            {
                return this.fixedComparison(x, y);
            }
            foreach (BetterListViewSortInfo sortInfo in this.sortList)
            {
                int result = string.Compare(GetText(x, sortInfo.ColumnIndex), GetText(y, sortInfo.ColumnIndex), StringComparison.CurrentCulture);
                if (result != 0)
                {
                    return (sortInfo.OrderAscending ? result : -result);
                }
            }
            return CompareDisplayOrder(x, y);
        }

        /// <summary>
        /// Takes the columns to sort by before a sort; the comparer keeps its own copy.
        /// </summary>
        internal void SetSortList(BetterListViewSortList sortList, BetterListViewColumnHeaderCollection columns, bool groupSetEndUpdate)
        {
            Guard.RequireNotNull(sortList, "sortList");
            BetterListViewSortList copy = (BetterListViewSortList)sortList.Clone();
            if (columns != null)
            {
                copy.BindColumns(columns);
            }
            this.sortList = copy;
        }

        private static string GetText(BetterListViewItem item, int columnIndex)
        {
            // An item without a sub-item for the column sorts as an empty text.
            return (columnIndex < item.SubItems.Count ? item.SubItems[columnIndex].Text : string.Empty);
        }

        private static int CompareIndex(BetterListViewItem x, BetterListViewItem y)
        {
            return x.Index.CompareTo(y.Index);
        }

        private static int CompareDisplayOrder(BetterListViewItem x, BetterListViewItem y)
        {
            List<int> pathX = GetIndexPath(x);
            List<int> pathY = GetIndexPath(y);
            for (int i = 0; i < pathX.Count && i < pathY.Count; i++)
            {
                if (pathX[i] != pathY[i])
                {
                    return pathX[i].CompareTo(pathY[i]);
                }
            }
            return pathX.Count.CompareTo(pathY.Count);
        }

        // Indices from the top-level item down to the item itself.
        private static List<int> GetIndexPath(BetterListViewItem item)
        {
            List<int> path = new List<int>();
            while (item != null)
            {
                path.Insert(0, item.Index);
                BetterListViewItemCollection owner = item.OwnerCollection as BetterListViewItemCollection;
                item = (owner != null ? owner.ParentItem : null);
            }
            return path;
        }
    }
}
