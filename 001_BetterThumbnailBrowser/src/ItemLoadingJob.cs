/*
 * Loads item content in passes on a background thread, one pass per provider of the request. Each
 * pass collects the items whose PassIndex equals that pass and that are not skipped, sorts them
 * with the provider's comparer if it has one, calls LoadItem for each and then calls IncrementPass
 * on it. When Interval is nonzero a timer flushes the providers' queued results every Interval ms
 * and LoadItem is called without synchronizing; with Interval 0 each result is applied as it
 * loads. RequestCancel restarts the passes with freshly read request data, while the base class's
 * Stop ends the run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Threading;
using ComponentOwl.BetterThumbnailBrowser;
using Timer = System.Threading.Timer;

#region Sealed class ItemLoadingJob : BackgroundJob
internal sealed class ItemLoadingJob : BackgroundJob
{
    #region Constants
    /// <summary>
    /// A background thread does not keep the process alive while a job is running.
    /// </summary>
    public const bool DefaultBackground = true;
    public const ThreadPriority DefaultPriority         = ThreadPriority.BelowNormal;
    public const int            DefaultIntervalMs       = 250;
    #endregion

    #region Fields
    private         BetterThumbnailBrowserItem  currentItem;
    private         int                         interval                = DefaultIntervalMs;
    private         Timer                       timer;
    /// <summary>
    /// Written through RequestCancel from other threads and read by the worker, hence the lock in
    /// IsCancelRequested.
    /// </summary>
    private         bool                        cancelRequested;
    private readonly  object                      syncRoot                = new object();
    #endregion
    #region Properties
    public BetterThumbnailBrowserItem CurrentItem
    {
        get
        {
            return this.currentItem;
        }
        private set
        {
            this.currentItem = value;
        }
    }
    /// <summary>
    /// Zero disables the timer, which also makes providers apply each item at once; negative values
    /// throw.
    /// </summary>
    public int Interval
    {
        get
        {
            return this.interval;
        }
        set
        {
            Guard.RequireBoolTrue(value >= 0, EmbeddedStrings.LookupString(25503));
            this.interval = value;
        }
    }
    private bool IsCancelRequested
    {
        get
        {
            lock (this.syncRoot)
            {
                return this.cancelRequested;
            }
        }
        set
        {
            lock (this.syncRoot)
            {
                this.cancelRequested = value;
            }
        }
    }
    #endregion
    #region Constructors
    public ItemLoadingJob()
    {
        this.IsBackground = DefaultBackground;
        this.Priority = DefaultPriority;
    }
    #endregion
    #region Methods
    #region +RequestCancel() : void
    /// <summary>
    /// Does not end the job: the worker finishes the current item, then starts over from the first
    /// pass with the request as it then stands.
    /// </summary>
    public void RequestCancel()
    {
        this.IsCancelRequested = true;
    }
    #endregion
    #region #DoWork() : void
    protected override void DoWork()
    {
        Guard.RequireNotNull(this.State, EmbeddedStrings.LookupString(20819));
        Guard.RequireNotNull(this.State.Source, EmbeddedStrings.LookupString(20825));
        this.currentItem = null;
        bool useTimer = this.Interval != 0;
        if (useTimer)
        {
            // Due time 0 makes the first flush happen at once; later flushes follow every Interval
            // ms on a thread pool thread, not on the worker.
            this.timer = new Timer(this.LoadItems, null, 0, this.Interval);
        }
        bool restart;
        do
        {
            restart = false;
            this.IsCancelRequested = false;
            var request = (ItemLoadingRequest) this.State.Source;
            ReadOnlyCollection<BetterThumbnailBrowserItem> items;
            ReadOnlyCollection<LoadingProvider> providers;
            Size targetImageSize;
            // All three are read under the request's lock, giving a consistent set with any writer
            // that locks the same object.
            lock (this.State.Source)
            {
                items = request.Items;
                providers = request.Providers;
                targetImageSize = request.ItemSize;
            }
            #region RestartOnExpand
            bool restartOnExpand = false;
            foreach (LoadingProvider provider in providers)
            {
                var imageLoadingProvider = provider as ImageLoadingProvider;
                if (imageLoadingProvider != null && imageLoadingProvider.RestartOnExpand)
                {
                    restartOnExpand = true;
                    break;
                }
            }
            // An item whose image CompareSizes ranks below both its maximum size and the target
            // size gets ResetPass, so it goes through the passes again at the new size.
            if (restartOnExpand)
            {
                foreach (var item in items)
                {
                    lock (item.SyncRoot)
                    {
                        var image = item.Image;
                        if (image != null && ImageLoadingProvider.CompareSizes(image.Size, item.MaximumImageSize) < 0 && ImageLoadingProvider.CompareSizes(image.Size, targetImageSize) < 0)
                        {
                            item.ResetPass();
                        }
                    }
                }
            }
            #endregion
            var passCount = providers.Count;
            List<BetterThumbnailBrowserItem> passItems = new List<BetterThumbnailBrowserItem>(items.Count);
            // Items are gathered at the start of each pass, after the previous pass has run
            // IncrementPass on them, so with two providers an item loaded by provider 0 can be
            // picked up by provider 1 in the same run.
            for (var index = 0; index < passCount; index++)
            {
                var provider = providers[index];
                passItems.Clear();
                foreach (var item in items)
                {
                    lock (item.SyncRoot)
                    {
                        if (item.PassIndex == index && !item.Skip)
                        {
                            passItems.Add(item);
                        }
                    }
                }
                if (provider.ItemComparer != null)
                {
                    passItems.Sort(provider.ItemComparer);
                }
                var itemCount = passItems.Count;
                this.State.Total = itemCount;
                for (var i = 0; i < itemCount; i++)
                {
                    // Completed counts the items done before the current one, so it runs from 0 to
                    // itemCount - 1 within a pass.
                    this.State.Completed = i;
                    this.currentItem = passItems[i];
                    // With the timer running, results are queued for the timer's flush; without
                    // it, they are applied right away.
                    provider.LoadItem(this.currentItem, targetImageSize, !useTimer);
                    // Checked before IncrementPass, so an item interrupted by a stop or restart
                    // keeps its pass and is loaded again.
                    if (this.TryProcess())
                    {
                        return;
                    }
                    if (this.IsCancelRequested)
                    {
                        restart = true;
                        break;
                    }
                    lock (this.currentItem.SyncRoot)
                    {
                        this.currentItem.IncrementPass();
                    }
                    // ProgressChanged handlers can read the pass and position of the item just
                    // loaded from the request's Tag.
                    request.Tag = new ItemLoadInfo(this.currentItem, index, passCount, i, itemCount);
                    this.RaiseProgressChanged();
                }
                if (restart)
                {
                    break;
                }
            }
        }
        while (restart);
    }
    #endregion
    #region #OnCleanup() : void
    /// <summary>
    /// Runs after DoWork whatever the outcome; the timer is disposed first, then one last flush
    /// applies what the providers still hold.
    /// </summary>
    protected override void OnCleanup()
    {
        if (this.timer != null)
        {
            this.timer.Dispose();
        }
        this.LoadItems(null);
    }
    #endregion
    #region -LoadItems(object state) : void
    /// <summary>
    /// Timer callback and final flush; locking the request keeps the provider list from being read
    /// here while DoWork reads the request under the same lock.
    /// </summary>
    private void LoadItems(object state)
    {
        lock (this.State.Source)
        {
            foreach (var provider in ((ItemLoadingRequest) this.State.Source).Providers)
            {
                provider.LoadItems();
            }
        }
    }
    #endregion
    #endregion
}
#endregion
