/*
 * Carries the current and new thumbnail size for a view. Both size setters, also used by the
 * constructor, pass the value through Guard.RequireNonNegativeSize, while View is stored without
 * any check.
 */
using System;
using System.Drawing;
namespace ComponentOwl.BetterThumbnailBrowser
{
    #region Class ThumbnailSizeChangedEventArgs : EventArgs
    public class ThumbnailSizeChangedEventArgs : EventArgs
    {
        private BetterListViewView view;
        private Size currentSize;
        private Size newSize;
        public BetterListViewView View
        {
            get
            {
                return this.view;
            }
            set
            {
                this.view = value;
            }
        }
        public Size CurrentSize
        {
            get
            {
                return this.currentSize;
            }
            set
            {
                Guard.RequireNonNegativeSize(value, EmbeddedStrings.LookupString(31908));
                this.currentSize = value;
            }
        }
        public Size NewSize
        {
            get
            {
                return this.newSize;
            }
            set
            {
                Guard.RequireNonNegativeSize(value, EmbeddedStrings.LookupString(31908));
                this.newSize = value;
            }
        }
        /// <summary>
        /// Because the constructor assigns through the properties, a size that fails its check
        /// throws here rather than later.
        /// </summary>
        public ThumbnailSizeChangedEventArgs(BetterListViewView view, Size currentSize, Size newSize)
        {
            this.View = view;
            this.CurrentSize = currentSize;
            this.NewSize = newSize;
        }
    }
    #endregion
}
