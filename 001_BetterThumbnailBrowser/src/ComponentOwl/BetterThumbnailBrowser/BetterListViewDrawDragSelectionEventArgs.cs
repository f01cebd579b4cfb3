using System;
using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the DrawDragSelection event.
    /// </summary>
    public class BetterListViewDrawDragSelectionEventArgs : EventArgs
    {
        public BetterListViewDrawDragSelectionEventArgs(Graphics graphics, Rectangle selectionRectangle)
        {
            this.Graphics = graphics;
            this.SelectionRectangle = selectionRectangle;
        }

        // The surface to draw on.
        public Graphics Graphics { get; private set; }

        // The rectangle dragged out by the mouse.
        public Rectangle SelectionRectangle { get; private set; }
    }

    public delegate void BetterListViewDrawDragSelectionEventHandler(object sender, BetterListViewDrawDragSelectionEventArgs e);
}
