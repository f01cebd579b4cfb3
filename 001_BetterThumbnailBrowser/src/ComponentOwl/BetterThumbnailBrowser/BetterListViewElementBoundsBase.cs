namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;
    using System.Drawing;

    /// <summary>
    /// The rectangles of a laid-out element, in layout coordinates. The layouts fill them in;
    /// callers clone them before moving them with Offset.
    /// </summary>
    public abstract class BetterListViewElementBoundsBase : ICloneable
    {
        private Rectangle boundsSpacing;
        private Rectangle boundsOuter;
        private Rectangle boundsOuterExtended;
        private Rectangle boundsInner;

        /// <summary>
        /// The element with the spacing around it: the area to redraw for the element.
        /// </summary>
        public Rectangle BoundsSpacing
        {
            get { return this.boundsSpacing; }
            internal set { this.boundsSpacing = value; }
        }

        public Rectangle BoundsOuter
        {
            get { return this.boundsOuter; }
            internal set { this.boundsOuter = value; }
        }

        /// <summary>
        /// The outer bounds together with anything drawn beside them (e.g. child item indent).
        /// </summary>
        public Rectangle BoundsOuterExtended
        {
            get { return this.boundsOuterExtended; }
            internal set { this.boundsOuterExtended = value; }
        }

        public Rectangle BoundsInner
        {
            get { return this.boundsInner; }
            internal set { this.boundsInner = value; }
        }

        /// <summary>
        /// Moves every rectangle by the given offset.
        /// </summary>
        public virtual void Offset(Point offset)
        {
            this.boundsSpacing = Shift(this.boundsSpacing, offset);
            this.boundsOuter = Shift(this.boundsOuter, offset);
            this.boundsOuterExtended = Shift(this.boundsOuterExtended, offset);
            this.boundsInner = Shift(this.boundsInner, offset);
        }

        /// <summary>
        /// Empties every rectangle.
        /// </summary>
        public virtual void Reset()
        {
            this.boundsSpacing = Rectangle.Empty;
            this.boundsOuter = Rectangle.Empty;
            this.boundsOuterExtended = Rectangle.Empty;
            this.boundsInner = Rectangle.Empty;
        }

        public virtual object Clone()
        {
            return this.MemberwiseClone();
        }

        // An empty rectangle means "not there" and stays empty.
        internal static Rectangle Shift(Rectangle rectangle, Point offset)
        {
            if (!rectangle.IsEmpty)
            {
                rectangle.Offset(offset);
            }
            return rectangle;
        }
    }
}
