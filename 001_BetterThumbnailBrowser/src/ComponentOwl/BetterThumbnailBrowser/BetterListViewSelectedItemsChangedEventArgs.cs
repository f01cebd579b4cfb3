using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the SelectedItemsChanged event.
    /// </summary>
    public class BetterListViewSelectedItemsChangedEventArgs : EventArgs
    {
        public BetterListViewSelectedItemsChangedEventArgs(BetterListViewSelectionChangeMode selectionChangeMode, BetterListViewItemCollection selectedItemsNew, BetterListViewItemCollection selectedItemsOld)
        {
            this.SelectionChangeMode = selectionChangeMode;
            this.SelectedItemsNew = selectedItemsNew;
            this.SelectedItemsOld = selectedItemsOld;
        }

        // What changed the selection.
        public BetterListViewSelectionChangeMode SelectionChangeMode { get; private set; }

        // Items selected after the change.
        public BetterListViewItemCollection SelectedItemsNew { get; private set; }

        // Items selected before the change.
        public BetterListViewItemCollection SelectedItemsOld { get; private set; }
    }

    public delegate void BetterListViewSelectedItemsChangedEventHandler(object sender, BetterListViewSelectedItemsChangedEventArgs e);
}
