/*
 * Keeps sort keys in priority order with at most one entry per column. Every insertion, including
 * the enumerable constructor and Clone, goes through Add, which replaces a column's entry in place
 * instead of appending a second one. Set clears the list and adds one entry, Remove drops one, and
 * BindColumns trims entries past the column count. Lookups scan the list linearly through IndexOf.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// The columns items are sorted by, most significant first, each with its order.
    /// A column appears at most once.
    /// </summary>
    public class BetterListViewSortList : IEnumerable<BetterListViewSortInfo>, ICloneable
    {
        private readonly List<BetterListViewSortInfo> sortInfos;

        public BetterListViewSortList()
        {
            this.sortInfos = new List<BetterListViewSortInfo>();
        }

        /// <summary>
        /// Duplicates collapse as they arrive: [(2, asc), (0, desc), (2, desc)] becomes [(2, desc),
        /// (0, desc)], the later order kept at the first position.
        /// </summary>
        public BetterListViewSortList(IEnumerable<BetterListViewSortInfo> sortInfos)
            : this()
        {
            Guard.RequireNotNull(sortInfos, "sortInfos");
            foreach (BetterListViewSortInfo sortInfo in sortInfos)
            {
                this.Add(sortInfo.ColumnIndex, sortInfo.OrderAscending);
            }
        }

        public int Count
        {
            get { return this.sortInfos.Count; }
        }

        public BetterListViewSortInfo this[int index]
        {
            get { return this.sortInfos[index]; }
        }

        /// <summary>
        /// Appends the column, or changes its order where it already is.
        /// </summary>
        public void Add(int columnIndex, bool orderAscending)
        {
            Guard.RequireBoolTrue(columnIndex >= 0, "columnIndex");
            BetterListViewSortInfo sortInfo = new BetterListViewSortInfo(columnIndex, orderAscending);
            // Replacing in place keeps the column's priority, so changing its order never moves it
            // to the end of the list.
            int index = this.IndexOf(columnIndex);
            if (index != -1)
            {
                this.sortInfos[index] = sortInfo;
            }
            else
            {
                this.sortInfos.Add(sortInfo);
            }
        }

        /// <summary>
        /// Makes the column the only one sorted by.
        /// </summary>
        public void Set(int columnIndex, bool orderAscending)
        {
            this.sortInfos.Clear();
            this.Add(columnIndex, orderAscending);
        }

        public void Remove(int columnIndex)
        {
            int index = this.IndexOf(columnIndex);
            if (index != -1)
            {
                this.sortInfos.RemoveAt(index);
            }
        }

        public void Clear()
        {
            this.sortInfos.Clear();
        }

        public bool Contains(int columnIndex)
        {
            return this.IndexOf(columnIndex) != -1;
        }

        /// <summary>
        /// A column that is not in the list reports None rather than either direction.
        /// </summary>
        public BetterListViewSortOrder GetSortOrder(int columnIndex)
        {
            int index = this.IndexOf(columnIndex);
            if (index == -1)
            {
                return BetterListViewSortOrder.None;
            }
            return (this.sortInfos[index].OrderAscending ? BetterListViewSortOrder.Ascending : BetterListViewSortOrder.Descending);
        }

        public object Clone()
        {
            // The copy is rebuilt from the entries, which are structs, into a new list, so
            // changing the copy leaves this list unchanged.
            return new BetterListViewSortList(this.sortInfos);
        }

        public IEnumerator<BetterListViewSortInfo> GetEnumerator()
        {
            return this.sortInfos.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Fits the list to the given columns: entries for columns that do not exist are dropped.
        /// </summary>
        internal void BindColumns(BetterListViewColumnHeaderCollection columns)
        {
            Guard.RequireNotNull(columns, "columns");
            // The rest keep their order; with 3 columns, entries for columns 3 and 5 go and those
            // for columns 0 to 2 stay.
            this.sortInfos.RemoveAll(delegate(BetterListViewSortInfo sortInfo) { return sortInfo.ColumnIndex >= columns.Count; });
        }

        /// <summary>
        /// Returns the position of the column's entry, or -1 when it has none; callers test for -1
        /// to detect absence.
        /// </summary>
        private int IndexOf(int columnIndex)
        {
            for (int i = 0; i < this.sortInfos.Count; i++)
            {
                if (this.sortInfos[i].ColumnIndex == columnIndex)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
