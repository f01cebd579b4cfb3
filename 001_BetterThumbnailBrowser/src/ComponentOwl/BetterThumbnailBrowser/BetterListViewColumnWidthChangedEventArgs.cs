/*
 * Event data for ColumnWidthChanged, naming the column and what changed its width.
 * SetWidthInternal builds it only when asked to raise the event, after the width has already been
 * stored.
 */
using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ColumnWidthChanged event.
    /// </summary>
    public class BetterListViewColumnWidthChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The width is not carried here; handlers read it from the column header itself.
        /// </summary>
        public BetterListViewColumnWidthChangedEventArgs(BetterListViewColumnHeader columnHeader, BetterListViewColumnWidthChangeSource columnWidthChangeSource)
        {
            this.ColumnHeader = columnHeader;
            this.ColumnWidthChangeSource = columnWidthChangeSource;
        }

        // The column header.
        public BetterListViewColumnHeader ColumnHeader { get; private set; }

        // What changed the width.
        public BetterListViewColumnWidthChangeSource ColumnWidthChangeSource { get; private set; }
    }

    public delegate void BetterListViewColumnWidthChangedEventHandler(object sender, BetterListViewColumnWidthChangedEventArgs e);
}
