using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ItemReorder and ItemReordered events.
    /// </summary>
    public class BetterListViewItemReorderEventArgs : DragEventArgs
    {
        public BetterListViewItemReorderEventArgs(IDataObject data, int keyState, int x, int y, DragDropEffects allowedEffect, DragDropEffects effect, Collections.ReadOnlyDictionary<BetterListViewAddress, BetterListViewAddress> addressMap, BetterListViewItemCollection items, BetterListViewAddress dropAddress, BetterListViewAddress startAddress)
            : base(data, keyState, x, y, allowedEffect, effect)
        {
            this.AddressMap = addressMap;
            this.Items = items;
            this.DropAddress = dropAddress;
            this.StartAddress = startAddress;
        }

        // Old address of each moved item and of its children, mapped to the new one.
        public Collections.ReadOnlyDictionary<BetterListViewAddress, BetterListViewAddress> AddressMap { get; private set; }

        // The moved items.
        public BetterListViewItemCollection Items { get; private set; }

        // Address of the drop target.
        public BetterListViewAddress DropAddress { get; private set; }

        // Address the first moved item gets.
        public BetterListViewAddress StartAddress { get; private set; }
    }

    public delegate void BetterListViewItemReorderEventHandler(object sender, BetterListViewItemReorderEventArgs e);
}
