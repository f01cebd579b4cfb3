namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;
    using System.Drawing;
    using System.Windows.Forms.VisualStyles;

    /// <summary>
    /// The size range for element images: images are shown at least at MinimumSize and at most
    /// at MaximumSize. Equal sizes make a fixed image frame.
    /// </summary>
    public sealed class BetterListViewImageSize
    {
        private readonly Size minimumSize;
        private readonly Size maximumSize;

        /// <summary>
        /// A fixed square frame, e.g. 16 for 16x16 icons.
        /// </summary>
        public BetterListViewImageSize(int size)
            : this(new Size(size, size), new Size(size, size))
        {
        }

        public BetterListViewImageSize(Size minimumSize, Size maximumSize)
        {
            Guard.RequireNonNegativeSize(minimumSize, "minimumSize");
            Guard.RequireNonNegativeSize(maximumSize, "maximumSize");
            this.minimumSize = minimumSize;
            // The maximum is never below the minimum.
            this.maximumSize = new Size(Math.Max(minimumSize.Width, maximumSize.Width), Math.Max(minimumSize.Height, maximumSize.Height));
        }

        public Size MinimumSize
        {
            get { return this.minimumSize; }
        }

        public Size MaximumSize
        {
            get { return this.maximumSize; }
        }

        public bool IsFixed
        {
            get { return this.minimumSize == this.maximumSize; }
        }

        /// <summary>
        /// Bounds of an image of the given size placed in the frame: shrunk to fit (keeping its
        /// aspect ratio) and aligned; Default alignment centers the image.
        /// </summary>
        public static Rectangle GetLocation(Rectangle frame, Size imageSize, TextAlignmentHorizontal alignmentHorizontal, VerticalAlignment alignmentVertical)
        {
            if (frame.Width <= 0 || frame.Height <= 0 || imageSize.Width <= 0 || imageSize.Height <= 0)
            {
                return new Rectangle(frame.Location, Size.Empty);
            }
            Size size = imageSize;
            if (size.Width > frame.Width || size.Height > frame.Height)
            {
                double scale = Math.Min((double)frame.Width / size.Width, (double)frame.Height / size.Height);
                size = new Size(Math.Max(1, (int)(size.Width * scale)), Math.Max(1, (int)(size.Height * scale)));
            }
            int x;
            switch (alignmentHorizontal)
            {
                case TextAlignmentHorizontal.Left:
                    x = frame.Left;
                    break;
                case TextAlignmentHorizontal.Right:
                    x = frame.Right - size.Width;
                    break;
                default:
                    x = frame.Left + (frame.Width - size.Width) / 2;
                    break;
            }
            int y;
            switch (alignmentVertical)
            {
                case VerticalAlignment.Top:
                    y = frame.Top;
                    break;
                case VerticalAlignment.Bottom:
                    y = frame.Bottom - size.Height;
                    break;
                default:
                    y = frame.Top + (frame.Height - size.Height) / 2;
                    break;
            }
            return new Rectangle(new Point(x, y), size);
        }

        public override bool Equals(object obj)
        {
            BetterListViewImageSize other = obj as BetterListViewImageSize;
            return other != null && other.minimumSize == this.minimumSize && other.maximumSize == this.maximumSize;
        }

        public override int GetHashCode()
        {
            return this.minimumSize.GetHashCode() ^ (this.maximumSize.GetHashCode() * 31);
        }
    }
}
