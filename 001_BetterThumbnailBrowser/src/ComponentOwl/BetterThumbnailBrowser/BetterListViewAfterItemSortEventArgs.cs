using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the AfterItemSort event.
    /// </summary>
    public class BetterListViewAfterItemSortEventArgs : EventArgs
    {
        public BetterListViewAfterItemSortEventArgs(bool columnClicked, BetterListViewSortList sortList)
        {
            this.ColumnClicked = columnClicked;
            this.SortList = sortList;
        }

        // Whether a click on a column header started the sort.
        public bool ColumnClicked { get; private set; }

        // The sort list the items were sorted by.
        public BetterListViewSortList SortList { get; private set; }
    }

    public delegate void BetterListViewAfterItemSortEventHandler(object sender, BetterListViewAfterItemSortEventArgs e);
}
