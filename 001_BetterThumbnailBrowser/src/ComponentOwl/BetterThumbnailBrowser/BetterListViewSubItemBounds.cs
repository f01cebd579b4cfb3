/*
 * Holds the rectangles that place one sub-item's cell, check box, image frame, image and text,
 * plus a flag for shortened text, on top of what BetterListViewElementBoundsBase keeps. Layout
 * code fills the values through the internal setters. Offset and Reset then move or clear them
 * together with the base class state. Each override calls the base first and then handles the
 * fields of this class.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Drawing;

    /// <summary>
    /// The rectangles of one sub-item (cell) of a laid-out item.
    /// </summary>
    public class BetterListViewSubItemBounds : BetterListViewElementBoundsBase
    {
        private Rectangle boundsCell;
        private Rectangle boundsCheckBox;
        private Rectangle boundsImage;
        private Rectangle boundsImageFrame;
        private Rectangle boundsText;
        /// <summary>
        /// This is not a position, so Offset leaves it alone and only Reset clears it.
        /// </summary>
        private bool isTextShrunk;

        public Rectangle BoundsCell
        {
            get { return this.boundsCell; }
            internal set { this.boundsCell = value; }
        }

        public Rectangle BoundsCheckBox
        {
            get { return this.boundsCheckBox; }
            internal set { this.boundsCheckBox = value; }
        }

        /// <summary>
        /// The image itself, placed inside BoundsImageFrame.
        /// </summary>
        public Rectangle BoundsImage
        {
            get { return this.boundsImage; }
            internal set { this.boundsImage = value; }
        }

        public Rectangle BoundsImageFrame
        {
            get { return this.boundsImageFrame; }
            internal set { this.boundsImageFrame = value; }
        }

        public Rectangle BoundsText
        {
            get { return this.boundsText; }
            internal set { this.boundsText = value; }
        }

        /// <summary>
        /// True when the text did not fit and is shown shortened.
        /// </summary>
        public bool IsTextShrunk
        {
            get { return this.isTextShrunk; }
            internal set { this.isTextShrunk = value; }
        }

        public override void Offset(Point offset)
        {
            base.Offset(offset);
            // Every rectangle goes through Shift with the same offset, so the parts keep their
            // places relative to each other. A rectangle added to this class must be added here
            // too, or it stays behind when the item moves.
            this.boundsCell = Shift(this.boundsCell, offset);
            this.boundsCheckBox = Shift(this.boundsCheckBox, offset);
            this.boundsImage = Shift(this.boundsImage, offset);
            this.boundsImageFrame = Shift(this.boundsImageFrame, offset);
            this.boundsText = Shift(this.boundsText, offset);
        }

        public override void Reset()
        {
            base.Reset();
            // These values match a new instance, because a Rectangle field starts as
            // Rectangle.Empty and a bool as false.
            this.boundsCell = Rectangle.Empty;
            this.boundsCheckBox = Rectangle.Empty;
            this.boundsImage = Rectangle.Empty;
            this.boundsImageFrame = Rectangle.Empty;
            this.boundsText = Rectangle.Empty;
            this.isTextShrunk = false;
        }
    }
}
