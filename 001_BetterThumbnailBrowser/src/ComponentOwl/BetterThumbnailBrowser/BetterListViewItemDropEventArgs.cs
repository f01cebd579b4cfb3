using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ItemDrop event.
    /// </summary>
    public class BetterListViewItemDropEventArgs : DragEventArgs
    {
        public BetterListViewItemDropEventArgs(IDataObject data, int keyState, int x, int y, DragDropEffects allowedEffect, DragDropEffects effect, BetterListViewItem item, BetterListViewDropPart dropPart)
            : base(data, keyState, x, y, allowedEffect, effect)
        {
            this.Item = item;
            this.DropPart = dropPart;
        }

        // The item the data is dropped on, or null.
        public BetterListViewItem Item { get; private set; }

        // Where, relative to the item, the data is dropped.
        public BetterListViewDropPart DropPart { get; private set; }
    }

    public delegate void BetterListViewItemDropEventHandler(object sender, BetterListViewItemDropEventArgs e);
}
