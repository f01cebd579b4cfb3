using System.ComponentModel;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ColumnReorder event; handlers may cancel the move.
    /// </summary>
    public class BetterListViewColumnReorderEventArgs : CancelEventArgs
    {
        public BetterListViewColumnReorderEventArgs(BetterListViewColumnHeader columnHeader, int indexFrom, int indexTo)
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

    public delegate void BetterListViewColumnReorderEventHandler(object sender, BetterListViewColumnReorderEventArgs e);
}
