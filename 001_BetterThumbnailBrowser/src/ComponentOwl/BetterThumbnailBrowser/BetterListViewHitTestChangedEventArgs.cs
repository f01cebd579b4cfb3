using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the HitTestChanged event.
    /// </summary>
    public class BetterListViewHitTestChangedEventArgs : EventArgs
    {
        public BetterListViewHitTestChangedEventArgs(BetterListViewHitTestInfo hitTestInfoOld, BetterListViewHitTestInfo hitTestInfoNew)
        {
            this.HitTestInfoOld = hitTestInfoOld;
            this.HitTestInfoNew = hitTestInfoNew;
        }

        // The hit test before the change.
        public BetterListViewHitTestInfo HitTestInfoOld { get; private set; }

        // The hit test after the change.
        public BetterListViewHitTestInfo HitTestInfoNew { get; private set; }
    }

    public delegate void BetterListViewHitTestChangedEventHandler(object sender, BetterListViewHitTestChangedEventArgs e);
}
