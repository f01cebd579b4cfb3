/*
 * Splits loading of an item into a background part and a UI part: LoadItemAsync produces data on
 * the calling thread, and LoadItemSync applies it on the thread that owns the browser. With
 * synchronize set, each result is applied at once, posted with BeginInvoke when called from
 * another thread; otherwise results are queued in storedItems and applied as one batch when
 * LoadItems runs. LoadItems called off the UI thread only posts itself back, so the batch is
 * applied on the UI thread between BeginUpdate and EndUpdate.
 */
using System.Collections.Generic;
using System.Drawing;
namespace ComponentOwl.BetterThumbnailBrowser
{
    #region Class CustomLoadingProvider
    public abstract class CustomLoadingProvider : LoadingProvider
    {
        #region Fields
        /// <summary>
        /// Results waiting for LoadItems; locked because LoadItem adds from the worker while
        /// LoadItems drains on the UI thread.
        /// </summary>
        private readonly List<StoredItem> storedItems = new List<StoredItem>();
        #endregion
        #region Delegates
        private delegate void LoadItemSyncDelegate(BetterThumbnailBrowserItem item, ILoadingProviderData data);
        #endregion
        #region Constructor
        protected CustomLoadingProvider(BetterThumbnailBrowser thumbnailBrowser) : base(thumbnailBrowser)
        {
        }
        #endregion
        #region Methods
        public override void LoadItem(BetterThumbnailBrowserItem item, Size targetImageSize, bool synchronize)
        {
            ILoadingProviderData loadingProviderData;
            this.LoadItemAsync(item, targetImageSize, out loadingProviderData);
            if (synchronize)
            {
                if (ThumbnailBrowser.InvokeRequired)
                {
                    // BeginInvoke does not wait, so the worker moves on while the UI thread
                    // applies this item.
                    ThumbnailBrowser.BeginInvoke(new LoadItemSyncDelegate(this.LoadItemSync), item, loadingProviderData);
                }
                else
                {
                    this.LoadItemSync(item, loadingProviderData);
                }
                return;
            }
            lock (this.storedItems)
            {
                this.storedItems.Add(new StoredItem(item, loadingProviderData));
            }
        }
        protected abstract void LoadItemAsync(BetterThumbnailBrowserItem item, Size targetImageSize, out ILoadingProviderData data);
        protected abstract void LoadItemSync(BetterThumbnailBrowserItem item, ILoadingProviderData data);
        public override void LoadItems()
        {
            lock (this.storedItems)
            {
                if (this.storedItems.Count == 0)
                {
                    return;
                }
                if (ThumbnailBrowser.InvokeRequired)
                {
                    // BeginInvoke does not wait, so holding the lock here cannot block on the UI
                    // thread; the posted call takes the lock again when it runs.
                    ThumbnailBrowser.BeginInvoke(new LoadItemsDelegate(LoadItems));
                }
                else
                {
                    // The stored list is applied as a batch while still locked, then emptied so
                    // the next flush hands over only newer results.
                    this.LoadItemsSync(this.storedItems);
                    this.storedItems.Clear();
                }
            }
        }
        /// <summary>
        /// Subclasses can override how a batch is applied; the default calls LoadItemSync per item
        /// inside one BeginUpdate/EndUpdate pair.
        /// </summary>
        protected virtual void LoadItemsSync(IEnumerable<StoredItem> storedItems)
        {
            ThumbnailBrowser.BeginUpdate();
            foreach (var storedItem in storedItems)
            {
                LoadItemSync(storedItem.Item, storedItem.Data);
            }
            ThumbnailBrowser.EndUpdate();
        }
        #endregion
        #region Class StoredItem
        /// <summary>
        /// Pairs an item with the data its provider produced for it; the item must not be null, the
        /// data may be.
        /// </summary>
        protected class StoredItem
        {
            #region Fields
            private readonly BetterThumbnailBrowserItem item;
            private readonly ILoadingProviderData data;
            #endregion
            #region Properties
            public BetterThumbnailBrowserItem Item
            {
                get
                {
                    return this.item;
                }
            }
            public ILoadingProviderData Data
            {
                get
                {
                    return this.data;
                }
            }
            #endregion
            #region Constructors
            public StoredItem(BetterThumbnailBrowserItem item, ILoadingProviderData data)
            {
                Guard.RequireNotNull(item, EmbeddedStrings.LookupString(31992));
                this.item = item;
                this.data = data;
            }
            #endregion
        }
        #endregion
    }
    #endregion
}
