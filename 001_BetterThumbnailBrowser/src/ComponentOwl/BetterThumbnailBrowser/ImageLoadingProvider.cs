namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// Represents a <see cref="LoadingProvider"/> that loads images for <see cref="BetterThumbnailBrowserItem"/>s.
    /// </summary>
    public abstract class ImageLoadingProvider : LoadingProvider
    {
        /// <summary>
        /// Holds one finished load result until LoadItems hands it to the browser thread; Image and
        /// Data may be null, only Item is required.
        /// </summary>
        protected class StoredItem
        {
            private readonly BetterThumbnailBrowserItem _item;
            private readonly Image _image;
            private readonly Size _maximumImageSize;
            private readonly ILoadingProviderData _data;

            public BetterThumbnailBrowserItem Item
            {
                get { return this._item; }
            }

            public Image Image
            {
                get { return this._image; }
            }

            public Size MaximumImageSize
            {
                get { return this._maximumImageSize; }
            }

            public ILoadingProviderData Data
            {
                get { return this._data; }
            }

            public StoredItem(BetterThumbnailBrowserItem item, Image image, Size maximumImageSize, ILoadingProviderData data)
            {
                Guard.RequireNotNull(item, "item");

                this._item = item;
                this._image = image;
                this._maximumImageSize = maximumImageSize;
                this._data = data;
            }
        }

        /// <summary>
        /// Shared between loader threads and the browser thread, so every access to this list is
        /// done under a lock on the list itself.
        /// </summary>
        private readonly List<StoredItem> loadedItems = new List<StoredItem>();
        private bool restartOnExpand;

        /// <summary>
        /// Gets or sets a flag indicating whether events are raised allowing the loading of elements to be restarted
        /// after maximization or if the dimensions of the elements have been changed.
        /// </summary>
        /// <value><c>true</c> if events are raised allowing the loading of elements to be restarted after
        /// maximization or if the dimensions of the elements have been changed; otherwise, <c>false</c>.</value>
        public bool RestartOnExpand
        {
            get { return this.restartOnExpand; }
            set { this.restartOnExpand = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageLoadingProvider"/> class.
        /// </summary>
        /// <param name="thumbnailBrowser">The <see cref="BetterThumbnailBrowser"/> this <see cref="LoadingProvider"/> supports.</param>
        protected ImageLoadingProvider(BetterThumbnailBrowser thumbnailBrowser)
            : base(thumbnailBrowser)
        {
        }


        /// <summary>
        /// Loads the data of an <see cref="BetterThumbnailBrowserItem"/> for the specified <see cref="BetterThumbnailBrowser"/>.
        /// </summary>
        /// <param name="item">The <see cref="BetterThumbnailBrowserItem"/> to load.</param>
        /// <param name="targetImageSize">The size that the loaded image should not exceed.</param>
        /// <param name="synchronize">If set to <c>true</c> the loaded data is passed to the thread of the
        /// <see cref="BetterThumbnailBrowser"/>; otherwise it is stored until <see cref="LoadItems"/> is called.</param>
        public override void LoadItem(BetterThumbnailBrowserItem item, Size targetImageSize, bool synchronize)
        {
            Guard.RequireNotNull(item, "item");
            Guard.RequireBoolTrue(targetImageSize.Width > 0 && targetImageSize.Height > 0, "The size must be bigger than zero in width and height.");

            Image image;
            Size maximumImageSize;
            ILoadingProviderData data;
            
            // The image is produced on the calling thread; only applying it to the item is moved
            // to the browser thread.
            LoadItemAsync(item, targetImageSize, out image, out maximumImageSize, out data);

            if (synchronize)
            {
                // Items belong to the control, so results reach them through BeginInvoke, which
                // queues the call without waiting.
                if (this.ThumbnailBrowser.InvokeRequired)
                {
                    // BeginInvoke returns at once, so this thread does not block while the UI
                    // thread is busy.
                    this.ThumbnailBrowser.BeginInvoke(new LoadItemSyncDelegate(this.LoadItemSync), new object[] { item, image, maximumImageSize, data });
                }
                else
                    this.LoadItemSync(item, image, maximumImageSize, data);
            }
            else

                lock (this.loadedItems)
                    this.loadedItems.Add(new StoredItem(item, image, maximumImageSize, data));
        }

        /// <summary>
        /// Loads the data of all the <see cref="BetterThumbnailBrowserItem"/>s currently stored.
        /// </summary>
        public override void LoadItems()
        {
            // The list is read and handed over while locked, so LoadItem calls made meanwhile wait
            // instead of changing it during the pass.
            lock (this.loadedItems)
            {
                if (this.loadedItems.Count == 0)
                    return;

                // Called from another thread, this re-queues LoadItems itself on the browser
                // thread, where the lock is taken again.
                if (this.ThumbnailBrowser.InvokeRequired)
                    this.ThumbnailBrowser.BeginInvoke(new LoadItemsDelegate(this.LoadItems));
                else
                {
                    this.LoadItemsSync(this.loadedItems);
                    // Applied results are dropped, so the next flush hands over only newer ones.
                    this.loadedItems.Clear();
                }
            }
        }       


        /// <summary>
        /// Compares two size structures and indicates, whether one is bigger than the other in width and/or height.
        /// </summary>
        /// <param name="sizeSource">The size structure to be checked.</param>
        /// <param name="sizeFrame">The size structure to compare with.</param>
        /// <returns>1 if the source is bigger in width and/or height, otherwise 0 if the source equals the frame in width or height, otherwise -1.</returns>
        public static int CompareSizes(Size sizeSource, Size sizeFrame)
        {
            // Equality in either dimension gives 0 only when the other one does not exceed the
            // frame: 100x50 against 100x80 gives 0, while 100x300 against 100x80 is bigger.
            if ((sizeSource.Width == sizeFrame.Width && sizeSource.Height <= sizeFrame.Height) || (sizeSource.Height == sizeFrame.Height && sizeSource.Width <= sizeFrame.Width))
                return 0;
            // One larger dimension is enough for 1: 120x40 against 100x80 gives 1.
            if (sizeSource.Width > sizeFrame.Width)
                return 1;
            if (sizeSource.Height > sizeFrame.Height)
                return 1;
            return -1;
        }

        /// <summary>
        /// Runs on the loading thread and must not touch the control; the out values are what
        /// LoadItemSync later applies.
        /// </summary>
        protected abstract void LoadItemAsync(BetterThumbnailBrowserItem item, Size targetImageSize, out Image image, out Size maximumImageSize, out ILoadingProviderData data);

        protected virtual void LoadItemSync(BetterThumbnailBrowserItem item, Image image, Size maximumImageSize, ILoadingProviderData data)
        {
            // The item lock keeps Image and MaximumImageSize consistent for readers that take the
            // same lock.
            lock (item.SyncRoot)
            {
                item.Image = image;
                item.MaximumImageSize = maximumImageSize;
            }
        }

        protected virtual void LoadItemsSync(IEnumerable<StoredItem> storedItems)
        {
            // BeginUpdate and EndUpdate wrap the batch so the control can defer its refresh until
            // all items are applied.
            this.ThumbnailBrowser.BeginUpdate();
            foreach (StoredItem storedItem in storedItems)
                this.LoadItemSync(storedItem.Item, storedItem.Image, storedItem.MaximumImageSize, storedItem.Data);
            this.ThumbnailBrowser.EndUpdate();
        }

        private delegate void LoadItemSyncDelegate(BetterThumbnailBrowserItem item, Image image, Size maximumImageSize, ILoadingProviderData data);
    }
}
