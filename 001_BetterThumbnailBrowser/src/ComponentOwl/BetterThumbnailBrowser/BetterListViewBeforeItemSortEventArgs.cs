using System.ComponentModel;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the BeforeItemSort event; handlers may cancel the sort.
    /// </summary>
    public class BetterListViewBeforeItemSortEventArgs : CancelEventArgs
    {
        public BetterListViewBeforeItemSortEventArgs(BetterListViewSortList sortList, bool columnClicked)
        {
            this.SortList = sortList;
            this.ColumnClicked = columnClicked;
        }

        // The sort list before it changes.
        public BetterListViewSortList SortList { get; private set; }

        // Whether a click on a column header started the sort.
        public bool ColumnClicked { get; private set; }
    }

    public delegate void BetterListViewBeforeItemSortEventHandler(object sender, BetterListViewBeforeItemSortEventArgs e);
}
