using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ColumnReordered event.
    /// </summary>
    public class BetterListViewColumnReorderedEventArgs : EventArgs
    {
        public BetterListViewColumnReorderedEventArgs(BetterListViewColumnHeader columnHeader, int indexFrom, int indexTo)
        {
            this.ColumnHeader = columnHeader;
            this.IndexFrom = indexFrom;
            this.IndexTo = indexTo;
        }

        // The column header.
        public BetterListViewColumnHeader ColumnHeader { get; private set; }

        // The column's index before the move.
        public int IndexFrom { get; private set; }

        // The index the column moves to.
        public int IndexTo { get; private set; }
    }

    public delegate void BetterListViewColumnReorderedEventHandler(object sender, BetterListViewColumnReorderedEventArgs e);
}
