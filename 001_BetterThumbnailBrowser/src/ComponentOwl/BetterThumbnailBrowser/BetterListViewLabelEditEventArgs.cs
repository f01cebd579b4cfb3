using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the AfterLabelEdit event.
    /// </summary>
    public class BetterListViewLabelEditEventArgs : EventArgs
    {
        public BetterListViewLabelEditEventArgs(string label, BetterListViewSubItem subItem)
        {
            this.Label = label;
            this.SubItem = subItem;
        }

        // The new label text; handlers may change it.
        public string Label { get; set; }

        // The edited sub-item.
        public BetterListViewSubItem SubItem { get; private set; }
    }

    public delegate void BetterListViewLabelEditEventHandler(object sender, BetterListViewLabelEditEventArgs e);
}
