using System;
using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the DrawInsertionMark event.
    /// </summary>
    public class BetterListViewDrawInsertionMarkEventArgs : EventArgs
    {
        public BetterListViewDrawInsertionMarkEventArgs(Graphics graphics, BetterListViewInsertionLocation insertionLocation, Point location, int length, bool isHorizontal, Color color, bool isEnabled)
        {
            this.Graphics = graphics;
            this.InsertionLocation = insertionLocation;
            this.Location = location;
            this.Length = length;
            this.IsHorizontal = isHorizontal;
            this.Color = color;
            this.IsEnabled = isEnabled;
        }

        // The surface to draw on.
        public Graphics Graphics { get; private set; }

        // Where dropped items would be inserted.
        public BetterListViewInsertionLocation InsertionLocation { get; private set; }

        // Start of the mark.
        public Point Location { get; private set; }

        // Length of the mark.
        public int Length { get; private set; }

        // Whether the mark is a horizontal line.
        public bool IsHorizontal { get; private set; }

        // Colour of the mark.
        public Color Color { get; private set; }

        // Whether the mark is shown as enabled.
        public bool IsEnabled { get; private set; }
    }

    public delegate void BetterListViewDrawInsertionMarkEventHandler(object sender, BetterListViewDrawInsertionMarkEventArgs e);
}
