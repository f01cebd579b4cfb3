using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the DragDropException event.
    /// </summary>
    public class BetterListViewDragDropExceptionEventArgs : EventArgs
    {
        public BetterListViewDragDropExceptionEventArgs(Exception exception)
        {
            this.Exception = exception;
            this.ShowExceptionDialog = true;
        }

        // The exception thrown while handling drag and drop.
        public Exception Exception { get; private set; }

        // Whether the control shows the exception to the user; handlers may turn it off.
        public bool ShowExceptionDialog { get; set; }
    }

    public delegate void BetterListViewDragDropExceptionEventHandler(object sender, BetterListViewDragDropExceptionEventArgs e);
}
