/*
 * Shows a thumbnail browser that fills the sample and lists the user's Pictures folder. The
 * browser is built once in the constructor and exposed through Component. OnDisplayed points it at
 * the folder each time the sample is shown, and OnHidden stops its loading.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ComponentOwl.Samples;

namespace ComponentOwl.BetterThumbnailBrowser.Samples
{
    /// <summary>
    /// A thumbnail browser over the user's Pictures folder.
    /// </summary>
    [SampleControl("Pictures", "", "Thumbnails of the pictures in your Pictures folder.", SampleOptions.Default)]
    public class PicturesSampleControl : SampleControl
    {
        private readonly BetterThumbnailBrowser thumbnailBrowser;

        public PicturesSampleControl()
        {
            this.thumbnailBrowser = new BetterThumbnailBrowser();
            this.thumbnailBrowser.Dock = DockStyle.Fill;
            // Extensions are separated by semicolons and written without leading dots.
            this.thumbnailBrowser.SupportedExtensions = "bmp;gif;jpeg;jpg;png;tif;tiff";

            this.Controls.Add(this.thumbnailBrowser);
        }

        public override object Component
        {
            get { return this.thumbnailBrowser; }
        }

        public override void OnDisplayed()
        {
            string pathPictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            // GetFolderPath returns an empty string when the system has no Pictures folder, so
            // Path then keeps its previous value.
            if (pathPictures.Length != 0 && Directory.Exists(pathPictures))
            {
                this.thumbnailBrowser.Path = pathPictures;
            }
        }

        public override void OnHidden()
        {
            this.thumbnailBrowser.StopLoading();
        }
    }
}
