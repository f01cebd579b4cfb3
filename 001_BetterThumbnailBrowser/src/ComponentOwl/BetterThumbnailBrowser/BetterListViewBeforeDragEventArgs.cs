using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the BeforeDrag event: the drag that is about to start, which handlers may cancel.
    /// </summary>
    public class BetterListViewBeforeDragEventArgs : DragEventArgs
    {
        public BetterListViewBeforeDragEventArgs(IDataObject data, int keyState, int x, int y, DragDropEffects allowedEffect, DragDropEffects effect)
            : base(data, keyState, x, y, allowedEffect, effect)
        {
        }

        // Set by handlers to keep the drag from starting.
        public bool Cancel { get; set; }
    }

    public delegate void BetterListViewBeforeDragEventHandler(object sender, BetterListViewBeforeDragEventArgs e);
}
