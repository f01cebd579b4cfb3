using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the request of an embedded editor for a sub-item.
    /// </summary>
    public class BetterListViewRequestEmbeddedControlEventArgs : EventArgs
    {
        public BetterListViewRequestEmbeddedControlEventArgs(BetterListViewSubItem subItem, BetterListViewEmbeddedControlPlacement controlPlacement)
        {
            this.SubItem = subItem;
            this.ControlPlacement = controlPlacement;
        }

        // The edited sub-item.
        public BetterListViewSubItem SubItem { get; private set; }

        // Where the editor is placed; handlers may change it.
        public BetterListViewEmbeddedControlPlacement ControlPlacement { get; set; }
    }
}
