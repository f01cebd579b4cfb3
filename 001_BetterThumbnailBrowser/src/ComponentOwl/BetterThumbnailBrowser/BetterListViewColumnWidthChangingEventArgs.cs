using System.ComponentModel;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ColumnWidthChanging event; handlers may cancel the change.
    /// </summary>
    public class BetterListViewColumnWidthChangingEventArgs : CancelEventArgs
    {
        public BetterListViewColumnWidthChangingEventArgs(BetterListViewColumnHeader columnHeader, BetterListViewColumnWidthChangeSource columnWidthChangeSource, int newWidth)
        {
            this.ColumnHeader = columnHeader;
            this.ColumnWidthChangeSource = columnWidthChangeSource;
            this.NewWidth = newWidth;
        }

        // The column header.
        public BetterListViewColumnHeader ColumnHeader { get; private set; }

        // What changes the width.
        public BetterListViewColumnWidthChangeSource ColumnWidthChangeSource { get; private set; }

        // The width the column would get.
        public int NewWidth { get; private set; }
    }

    public delegate void BetterListViewColumnWidthChangingEventHandler(object sender, BetterListViewColumnWidthChangingEventArgs e);
}
