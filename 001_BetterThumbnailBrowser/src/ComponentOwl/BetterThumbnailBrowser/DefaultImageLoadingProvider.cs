/*
 * Loads one item's image file for the thumbnail browser, on the worker side of the base class's
 * LoadItem, which then applies the result on the UI thread or queues it. The file is decoded from
 * a stream that stays open while the image is in use. When EXIF thumbnails are enabled, an
 * embedded thumbnail at least as large as the target can replace the full image. Whatever image
 * results is downscaled if it exceeds the target. The full image's size is always reported as the
 * maximum size.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// Represents the default image loading provider for <see cref="BetterThumbnailBrowserItem"/>s.
    /// </summary>
    public class DefaultImageLoadingProvider : ImageLoadingProvider
    {
        /// <summary>
        /// Used when resizing unless changed through InterpolationMode.
        /// </summary>
        public const InterpolationMode DefaultInterpolationMode = InterpolationMode.Bilinear;
        public const Boolean DefaultLoadExifThumbnails = true;

        private const int JpegEmbeddedThumbnailTag = 0x501B;
        private readonly System.Drawing.Imaging.ImageAttributes attributeSet;
        /// <summary>
        /// Read on each load, so changes affect only later loads.
        /// </summary>
        private InterpolationMode interpolationMode = DefaultInterpolationMode;
        private bool loadExifThumbnails = DefaultLoadExifThumbnails;

        /// <summary>
        /// Gets or sets the interpolation mode to use when resizing images.
        /// </summary>
        /// <value>The interpolation mode to use when resizing images.</value>
        public InterpolationMode InterpolationMode
        {
            get { return this.interpolationMode; }
            // Invalid is rejected here, so DrawImage never receives it through this provider.
            set { Guard.RequireNotEqualValues(value, InterpolationMode.Invalid, "value", "The interpolation mode is not valid."); this.interpolationMode = value; }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether to support loading EXIF thumbnail images.
        /// </summary>
        /// <value><c>true</c> if to support loading EXIF thumbnail images; otherwise, <c>false</c>.</value>
        public bool LoadExifThumbnails
        {
            get { return this.loadExifThumbnails; }
            set { this.loadExifThumbnails = value; }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultImageLoadingProvider"/> class.
        /// </summary>
        /// <param name="thumbnailBrowser">The thumbnail browser that will handle the data provided by this provider.</param>
        public DefaultImageLoadingProvider(BetterThumbnailBrowser thumbnailBrowser)
            : base(thumbnailBrowser)
        {
            this.attributeSet = new System.Drawing.Imaging.ImageAttributes();
            // Mirrored tiling makes interpolation at the image border sample edge pixels instead
            // of empty space, which avoids light or dark fringes on scaled thumbnails.
            this.attributeSet.SetWrapMode(WrapMode.TileFlipXY);
            this.RestartOnExpand = true;
        }


        protected override void LoadItemAsync(BetterThumbnailBrowserItem item, Size targetImageSize, out Image image, out Size maximumImageSize, out ILoadingProviderData data)
        {
            string path;
            // Path is read under the same lock LoadItemSync holds when writing the item, so it is
            // not read during such an update.
            lock (item.SyncRoot)
                path = item.Path;

            // A missing file still yields a result: the base LoadItem passes the null image and
            // empty size on, which clears the item's image.
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
            {
                image = null;
                maximumImageSize = Size.Empty;
                data = null;
                return;
            }

            System.IO.Stream stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            Image loadedImage;
            try
            {
                // GDI+ needs the source stream open for the image's lifetime, so the stream is
                // closed only after the final image has been produced.
                loadedImage = Image.FromStream(stream, false, false);
            }
            catch
            {
                // The failed load would otherwise leave the file open.
                stream.Dispose();
                throw;
            }

            // This is the size of the full picture, taken before any thumbnail substitution, so it
            // stays correct even when a smaller thumbnail is shown.
            maximumImageSize = loadedImage.Size;

            if (this.loadExifThumbnails)
                foreach (PropertyItem propertyItem in loadedImage.PropertyItems)
                    if (propertyItem.Id == JpegEmbeddedThumbnailTag && propertyItem.Len != 0)
                    {
                        byte[] buffer = new byte[propertyItem.Len];
                        propertyItem.Value.CopyTo(buffer, 0);
                        System.IO.Stream exifStream = new System.IO.MemoryStream(buffer, 0, propertyItem.Len, false);

                        Image exifImage;
                        try
                        {
                            // Here the data is validated, and an ArgumentException from bad
                            // thumbnail bytes is treated as having no thumbnail.
                            exifImage = Image.FromStream(exifStream, false, true);
                        }
                        catch (ArgumentException)
                        {
                            exifImage = null;
                        }

                        // With a 160x120 target, a 160x120 thumbnail gives 0 and is used, while a
                        // 120x90 one gives -1 and the full image is kept.
                        if (exifImage != null && ImageLoadingProvider.CompareSizes(exifImage.Size, targetImageSize) >= 0)
                        {
                            loadedImage.Dispose();
                            stream.Close();
                            stream.Dispose();
                            loadedImage = exifImage;
                            // The thumbnail's stream takes the place of the file stream, so the
                            // close at the end releases whichever stream backs the image in use.
                            stream = exifStream;
                        }
                        else
                        {
                            if (exifImage != null)
                                exifImage.Dispose();
                            exifStream.Close();
                            exifStream.Dispose();
                        }
                    }

            // Only images larger than the target are scaled; smaller ones are kept at their own
            // size.
            if (ImageLoadingProvider.CompareSizes(loadedImage.Size, targetImageSize) > 0)
            {
                Size newImageSize = Painter.ToIsotropicSize(loadedImage.Size, targetImageSize, false, false);
                // 32-bit ARGB keeps transparency from the source.
                Bitmap resizedImage = new Bitmap(newImageSize.Width, newImageSize.Height, PixelFormat.Format32bppArgb);
                Graphics resizer = Graphics.FromImage(resizedImage);
                resizer.InterpolationMode = this.interpolationMode;
                resizer.DrawImage(loadedImage, new Rectangle(0, 0, newImageSize.Width, newImageSize.Height), 0, 0, loadedImage.Width, loadedImage.Height, GraphicsUnit.Pixel, this.attributeSet);
                resizer.Dispose();
                image = resizedImage;
            }
            else
                image = (Image)loadedImage.Clone();
            loadedImage.Dispose();

            stream.Close();
            stream.Dispose();

            // This provider stores no extra data per item.
            data = null;
        }
    }
}
