using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ViewChanged event.
    /// </summary>
    public class BetterListViewViewChangedEventArgs : EventArgs
    {
        public BetterListViewViewChangedEventArgs(BetterListViewView viewOld, BetterListViewView viewNew)
        {
            this.ViewOld = viewOld;
            this.ViewNew = viewNew;
        }

        // The view before the change.
        public BetterListViewView ViewOld { get; private set; }

        // The view after the change.
        public BetterListViewView ViewNew { get; private set; }
    }

    public delegate void BetterListViewViewChangedEventHandler(object sender, BetterListViewViewChangedEventArgs e);
}
