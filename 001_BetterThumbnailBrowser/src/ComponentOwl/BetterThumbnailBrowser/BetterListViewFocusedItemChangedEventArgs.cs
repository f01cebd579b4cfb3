using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the FocusedItemChanged event. A group or an item is focused; the sub-item index is -1 when no item is.
    /// </summary>
    public class BetterListViewFocusedItemChangedEventArgs : EventArgs
    {
        public BetterListViewFocusedItemChangedEventArgs(BetterListViewGroup focusedGroupOld, BetterListViewItem focusedItemOld, int focusedSubItemIndexOld, BetterListViewGroup focusedGroupNew, BetterListViewItem focusedItemNew, int focusedSubItemIndexNew)
        {
            this.FocusedGroupOld = focusedGroupOld;
            this.FocusedItemOld = focusedItemOld;
            this.FocusedSubItemIndexOld = focusedSubItemIndexOld;
            this.FocusedGroupNew = focusedGroupNew;
            this.FocusedItemNew = focusedItemNew;
            this.FocusedSubItemIndexNew = focusedSubItemIndexNew;
        }

        // The group focused before, or null.
        public BetterListViewGroup FocusedGroupOld { get; private set; }

        // The item focused before, or null.
        public BetterListViewItem FocusedItemOld { get; private set; }

        // Index of the sub-item focused before.
        public int FocusedSubItemIndexOld { get; private set; }

        // The group focused now, or null.
        public BetterListViewGroup FocusedGroupNew { get; private set; }

        // The item focused now, or null.
        public BetterListViewItem FocusedItemNew { get; private set; }

        // Index of the sub-item focused now.
        public int FocusedSubItemIndexNew { get; private set; }
    }

    public delegate void BetterListViewFocusedItemChangedEventHandler(object sender, BetterListViewFocusedItemChangedEventArgs e);
}
