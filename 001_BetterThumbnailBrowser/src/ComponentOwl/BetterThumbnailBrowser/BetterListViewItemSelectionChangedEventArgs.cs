using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ItemSelectionChanged event.
    /// </summary>
    public class BetterListViewItemSelectionChangedEventArgs : EventArgs
    {
        public BetterListViewItemSelectionChangedEventArgs(bool isSelected, BetterListViewItem item, BetterListViewAddress address, int itemIndex)
        {
            this.IsSelected = isSelected;
            this.Item = item;
            this.Address = address;
            this.ItemIndex = itemIndex;
        }

        // Whether the item is selected now.
        public bool IsSelected { get; private set; }

        // The item.
        public BetterListViewItem Item { get; private set; }

        // Address of the item.
        public BetterListViewAddress Address { get; private set; }

        // Index of the item.
        public int ItemIndex { get; private set; }
    }

    public delegate void BetterListViewItemSelectionChangedEventHandler(object sender, BetterListViewItemSelectionChangedEventArgs e);
}
