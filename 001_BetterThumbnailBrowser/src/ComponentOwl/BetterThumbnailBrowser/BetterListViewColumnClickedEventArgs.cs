/*
 * Event data for ColumnClicked, carrying only the clicked column header; it derives from plain
 * EventArgs, so unlike the ColumnClick arguments a handler has nothing to cancel.
 */
using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ColumnClicked event.
    /// </summary>
    public class BetterListViewColumnClickedEventArgs : EventArgs
    {
        public BetterListViewColumnClickedEventArgs(BetterListViewColumnHeader columnHeader)
        {
            this.ColumnHeader = columnHeader;
        }

        // The column header.
        public BetterListViewColumnHeader ColumnHeader { get; private set; }
    }

    public delegate void BetterListViewColumnClickedEventHandler(object sender, BetterListViewColumnClickedEventArgs e);
}
