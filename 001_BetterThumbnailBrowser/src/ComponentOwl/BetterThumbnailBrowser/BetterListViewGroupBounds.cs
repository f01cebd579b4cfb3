/*
 * Holds the rectangles of one laid-out group header (expand button, image, image frame, selection
 * area and text) plus a flag for shrunk text. The layout code fills them through the internal
 * setters. Offset moves every rectangle by one offset after the base bounds, and Reset returns
 * them all to empty with the flag cleared.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Drawing;

    /// <summary>
    /// The rectangles of a laid-out group header.
    /// </summary>
    public class BetterListViewGroupBounds : BetterListViewElementBoundsBase
    {
        private Rectangle boundsExpandButton;
        private Rectangle boundsImage;
        private Rectangle boundsImageFrame;
        private Rectangle boundsSelection;
        private Rectangle boundsText;
        private bool isTextShrunk;

        public Rectangle BoundsExpandButton
        {
            get { return this.boundsExpandButton; }
            internal set { this.boundsExpandButton = value; }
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

        public Rectangle BoundsSelection
        {
            get { return this.boundsSelection; }
            internal set { this.boundsSelection = value; }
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

        public override void Offset(Point offset)
        {
            // The base bounds move first; each header rectangle below gets the same offset so the
            // header parts stay aligned with the group bounds.
            base.Offset(offset);
            this.boundsExpandButton = Shift(this.boundsExpandButton, offset);
            this.boundsImage = Shift(this.boundsImage, offset);
            this.boundsImageFrame = Shift(this.boundsImageFrame, offset);
            this.boundsSelection = Shift(this.boundsSelection, offset);
            this.boundsText = Shift(this.boundsText, offset);
        }

        /// <summary>
        /// Every field this class adds is cleared here, so a bounds object that is reset and laid
        /// out again keeps no header rectangles from the earlier layout.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.boundsExpandButton = Rectangle.Empty;
            this.boundsImage = Rectangle.Empty;
            this.boundsImageFrame = Rectangle.Empty;
            this.boundsSelection = Rectangle.Empty;
            this.boundsText = Rectangle.Empty;
            this.isTextShrunk = false;
        }
    }
}
