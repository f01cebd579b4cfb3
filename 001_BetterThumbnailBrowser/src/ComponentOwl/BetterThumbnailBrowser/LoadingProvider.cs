/*
 * Base class for the objects that load item content for a browser. ItemLoadingJob calls LoadItem
 * for each item of a pass on its worker thread, and LoadItems from its timer and at cleanup to
 * apply results that were held back; an optional comparer orders the items of each pass.
 */
using System.Collections.Generic;
using System.Drawing;
namespace ComponentOwl.BetterThumbnailBrowser
{
    #region Class LoadingProvider
    public abstract class LoadingProvider
    {
        #region Fields
        private readonly BetterThumbnailBrowser             thumbnailBrowser;
        /// <summary>
        /// When null, items keep the order of the request's Items collection; otherwise the job
        /// sorts each pass with it.
        /// </summary>
        private IComparer<BetterThumbnailBrowserItem>       itemComparer;
        private bool                                        restartOnScroll;
        #endregion
        #region Properties
        public IComparer<BetterThumbnailBrowserItem> ItemComparer
        {
            get
            {
                return this.itemComparer;
            }
            set
            {
                this.itemComparer = value;
            }
        }
        public bool RestartOnScroll
        {
            get
            {
                return this.restartOnScroll;
            }
            set
            {
                this.restartOnScroll = value;
            }
        }
        protected BetterThumbnailBrowser ThumbnailBrowser
        {
            get
            {
                return this.thumbnailBrowser;
            }
        }
        #endregion
        #region Delegates
        protected delegate void LoadItemsDelegate();
        #endregion
        #region Constructors
        protected LoadingProvider(BetterThumbnailBrowser thumbnailBrowser)
        {
            // Subclasses reach the browser through ThumbnailBrowser to marshal UI work, so it
            // cannot be null.
            Guard.RequireNotNull(thumbnailBrowser, EmbeddedStrings.LookupString(20756));
            this.thumbnailBrowser = thumbnailBrowser;
        }
        #endregion
        #region Methods
        public abstract void LoadItem(BetterThumbnailBrowserItem item, Size targetImageSize, bool synchronize);
        public abstract void LoadItems();
        #endregion
    }
    #endregion
}
