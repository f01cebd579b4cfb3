using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the CheckItemReorder event: handlers add reasons why the proposed reorder is not allowed.
    /// </summary>
    public class BetterListViewCheckItemReorderEventArgs : DragEventArgs
    {
        public BetterListViewCheckItemReorderEventArgs(IDataObject data, int keyState, int x, int y, DragDropEffects allowedEffect, DragDropEffects effect, BetterListViewItem[] sourceItems, BetterListViewInsertionLocation insertionLocation, BetterListViewItemReorderOptions itemReorderOptions)
            : base(data, keyState, x, y, allowedEffect, effect)
        {
            this.SourceItems = new ReadOnlyCollection<BetterListViewItem>(sourceItems);
            this.InsertionLocation = insertionLocation;
            this.ItemReorderOptions = itemReorderOptions;
            this.InvalidationReasons = BetterListViewItemReorderInvalidationReasons.None;
        }

        // The dragged items.
        public ReadOnlyCollection<BetterListViewItem> SourceItems { get; private set; }

        // Where the items would be inserted.
        public BetterListViewInsertionLocation InsertionLocation { get; private set; }

        // Options of the reorder.
        public BetterListViewItemReorderOptions ItemReorderOptions { get; private set; }

        // Reasons the reorder is not allowed; None means it is.
        public BetterListViewItemReorderInvalidationReasons InvalidationReasons { get; set; }

        // The reorder is valid while no handler has given a reason against it.
        public bool IsValid
        {
            get { return this.InvalidationReasons == BetterListViewItemReorderInvalidationReasons.None; }
        }
    }

    public delegate void BetterListViewCheckItemReorderEventHandler(object sender, BetterListViewCheckItemReorderEventArgs e);
}
