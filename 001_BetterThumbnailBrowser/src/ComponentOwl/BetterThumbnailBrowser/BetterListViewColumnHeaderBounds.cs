/*
 * Holds the rectangles a laid-out column header is drawn and hit-tested with: the resize border,
 * the image and its frame, the sort glyph and the text, plus whether the text was shrunk to fit.
 * Offset and Reset extend the base versions so every rectangle moves or clears together.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Drawing;

    /// <summary>
    /// The rectangles of a laid-out column header.
    /// </summary>
    public class BetterListViewColumnHeaderBounds : BetterListViewElementBoundsBase
    {
        private Rectangle boundsBorder;
        private Rectangle boundsImage;
        private Rectangle boundsImageFrame;
        private Rectangle boundsSortGlyph;
        private Rectangle boundsText;
        /// <summary>
        /// True when the text had to be shrunk to fit its bounds.
        /// </summary>
        private bool isTextShrunk;

        /// <summary>
        /// The strip at the right edge that resizes the column.
        /// </summary>
        public Rectangle BoundsBorder
        {
            get { return this.boundsBorder; }
            internal set { this.boundsBorder = value; }
        }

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

        public Rectangle BoundsSortGlyph
        {
            get { return this.boundsSortGlyph; }
            internal set { this.boundsSortGlyph = value; }
        }

        public Rectangle BoundsText
        {
            get { return this.boundsText; }
            internal set { this.boundsText = value; }
        }

        public bool IsTextShrunk
        {
            get { return this.isTextShrunk; }
            internal set { this.isTextShrunk = value; }
        }

        /// <summary>
        /// Runs the base shift, then moves each header rectangle by the same offset; isTextShrunk
        /// has no position, so it stays. A new rectangle field has to be added here and in Reset,
        /// or it would fall out of step.
        /// </summary>
        public override void Offset(Point offset)
        {
            base.Offset(offset);
            this.boundsBorder = Shift(this.boundsBorder, offset);
            this.boundsImage = Shift(this.boundsImage, offset);
            this.boundsImageFrame = Shift(this.boundsImageFrame, offset);
            this.boundsSortGlyph = Shift(this.boundsSortGlyph, offset);
            this.boundsText = Shift(this.boundsText, offset);
        }

        public override void Reset()
        {
            // Base state is cleared first, then every rectangle is emptied and the shrink flag
            // cleared, ready for the next layout.
            base.Reset();
            this.boundsBorder = Rectangle.Empty;
            this.boundsImage = Rectangle.Empty;
            this.boundsImageFrame = Rectangle.Empty;
            this.boundsSortGlyph = Rectangle.Empty;
            this.boundsText = Rectangle.Empty;
            this.isTextShrunk = false;
        }
    }
}
