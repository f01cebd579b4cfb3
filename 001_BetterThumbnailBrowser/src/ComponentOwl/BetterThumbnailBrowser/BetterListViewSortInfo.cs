/*
 * An immutable sort key of column index and direction; default(BetterListViewSortInfo) is column 0
 * with OrderAscending false, that is, descending.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// One sort key: a column index and its order.
    /// </summary>
    public struct BetterListViewSortInfo
    {
        private readonly int columnIndex;
        private readonly bool orderAscending;

        /// <summary>
        /// Values are stored as given; BetterListViewSortList is where a negative column is
        /// checked.
        /// </summary>
        public BetterListViewSortInfo(int columnIndex, bool orderAscending)
        {
            this.columnIndex = columnIndex;
            this.orderAscending = orderAscending;
        }

        public int ColumnIndex
        {
            get { return this.columnIndex; }
        }

        public bool OrderAscending
        {
            get { return this.orderAscending; }
        }
    }
}
