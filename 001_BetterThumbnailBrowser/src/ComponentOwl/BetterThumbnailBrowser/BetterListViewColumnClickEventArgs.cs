using System.ComponentModel;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ColumnClick event; handlers may cancel the click.
    /// </summary>
    public class BetterListViewColumnClickEventArgs : CancelEventArgs
    {
        public BetterListViewColumnClickEventArgs(BetterListViewColumnHeader columnHeader)
        {
            this.ColumnHeader = columnHeader;
        }

        // The column header.
        public BetterListViewColumnHeader ColumnHeader { get; private set; }
    }

    public delegate void BetterListViewColumnClickEventHandler(object sender, BetterListViewColumnClickEventArgs e);
}
