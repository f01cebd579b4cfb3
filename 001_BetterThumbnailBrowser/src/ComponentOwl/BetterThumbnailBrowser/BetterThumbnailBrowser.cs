using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
  /// <summary>
  ///   <para>Thumbnail loading and browsing control</para>
  /// </summary>
  [ToolboxBitmap(typeof(BetterThumbnailBrowser), "Resources.BetterThumbnailBrowser.bmp")]
  [Docking(DockingBehavior.Ask)]
  [LicenseProvider(typeof(ThumbnailLicenseProvider))]
  [Description("Thumbnail loading and browsing control")]
  [ToolboxItem(true)]
  public class BetterThumbnailBrowser : BetterListView
  {
    const int iconSizeMinimum = 16;
    const int listSizeMinimum = 32;
    const int thumbnailSizeMinimum = 64;
    const int thumbnailSizeMaximum = 128;

    internal const string LoadingCategoryName = "Loading";
    const BetterListViewColumnHeaderDisplayMode columnHeaderDisplayMode = BetterListViewColumnHeaderDisplayMode.ShowAlways;
    const FilenameFormatOptions filenameFormat = FilenameFormatOptions.ShowExtension;
    const BetterListViewView view = BetterListViewView.Thumbnails;
    public const char ExtensionsSeparator = ';';
    static readonly string defaultExtensions = string.Join(ExtensionsSeparator.ToString(System.Globalization.CultureInfo.InvariantCulture), EmbeddedStrings.LookupString(20527), EmbeddedStrings.LookupString(20523), EmbeddedStrings.LookupString(20951), EmbeddedStrings.LookupString(20947), EmbeddedStrings.LookupString(20959), EmbeddedStrings.LookupString(20954), EmbeddedStrings.LookupString(20934), EmbeddedStrings.LookupString(20930), EmbeddedStrings.LookupString(20942));

    ItemLoadingJob loadingJob;
    ItemLoadingRequest loadingRequest;
    Form parentForm;
    IList<Size> thumbnailSizes = new ReadOnlyCollection<Size>(new Size[0]);
    FilenameFormatOptions filenameFormatOptions = FilenameFormatOptions.ShowExtension;
    string path;
    string supportedExtensions = defaultExtensions;

    /// <summary>
    ///   <para>Initializes a new class instance.</para>
    /// </summary>
    public BetterThumbnailBrowser()
    {
      // Sizes are applied between BeginUpdate and EndUpdate so the layout is recomputed once.
      // Initialize must run before the SetThumbnailSize calls, because each one goes through
      // UpdateLoadingThreadInternal, which locks and reads loadingRequest.
      BeginUpdate();

      this.ColumnsDisplayMode = columnHeaderDisplayMode;
      this.View = view;

      Initialize();

      this.SetThumbnailSize(BetterListViewView.Details, new Size(listSizeMinimum, listSizeMinimum));
      this.SetThumbnailSize(BetterListViewView.LargeIcon, new Size(thumbnailSizeMinimum, thumbnailSizeMinimum));
      this.SetThumbnailSize(BetterListViewView.List, new Size(listSizeMinimum, listSizeMinimum));
      this.SetThumbnailSize(BetterListViewView.SmallIcon, new Size(listSizeMinimum, listSizeMinimum));
      this.SetThumbnailSize(BetterListViewView.Thumbnails, new Size(thumbnailSizeMaximum, thumbnailSizeMaximum));
      this.SetThumbnailSize(BetterListViewView.Tile, new Size(thumbnailSizeMaximum, thumbnailSizeMaximum));
      // Builds the default Ctrl+wheel zoom steps as 16 squares in multiples of listSizeMinimum,
      // from 32x32 up to 512x512.
      Size[] zoomSizes = new Size[16];
      for (int i = 0; i < 16; i++)
      {
        int size = (i + 1) * listSizeMinimum;
        zoomSizes[i] = new Size(size, size);
      }
      this.thumbnailSizes = new ReadOnlyCollection<Size>(zoomSizes);

      this.EndUpdate();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Disposal stops the loader thread before base disposal, so no loading callback reaches a
        // disposed control.
        Deinitialize();
      }
      base.Dispose(disposing);
    }

    protected override BetterListViewItem DataCreateItem(CurrencyManager currentDataManager, BindingMemberInfo[] currentDisplayMembers, int index)
    {
      BetterListViewItem item = base.DataCreateItem(currentDataManager, currentDisplayMembers, index);
      // Rebuilds the bound item as a BetterThumbnailBrowserItem, because loading only processes
      // items of that type. Sub-item 0 is the item text itself, so copying starts at index 1.
      BetterThumbnailBrowserItem thumbnailItem = new BetterThumbnailBrowserItem(item.Text);
      for (int i = 1; i < item.SubItems.Count; i++)
      {
        thumbnailItem.SubItems.Add(item.SubItems[i]);
      }
      return thumbnailItem;
    }

    /// <summary>
    ///   <para>Occurs when single item have been loaded</para>
    /// </summary>
    [Description("Occurs when single item have been loaded")]
    [Category(LoadingCategoryName)]
    public event ItemLoadedEventHandler ItemLoaded;

    /// <summary>
    ///   <para>Occurs when item loading has finished (raised even if loading have been cancelled or have failed.</para>
    /// </summary>
    [Description("Occurs when item loading has finished (raised even if loading have been cancelled or have failed.")]
    [Category(LoadingCategoryName)]
    public event LoadingFinishedEventHandler LoadingFinished;

    /// <summary>
    ///   <para>Occurs when thumbnail image size has changed</para>
    /// </summary>
    [Description("Occurs when thumbnail image size has changed")]
    [Category(LoadingCategoryName)]
    public event ThumbnailSizeChangedEventHandler ThumbnailSizeChanged;

    protected virtual void OnItemLoaded(ItemLoadedEventArgs eventArgs)
    {
      if (ItemLoaded != null)
      {
        ItemLoaded(this, eventArgs);
      }
    }

    protected virtual void OnLoadingFinished(LoadingFinishedEventArgs eventArgs)
    {
      if (LoadingFinished != null)
      {
        LoadingFinished(this, eventArgs);
      }
    }

    protected virtual void OnThumbnailSizeChanged(ThumbnailSizeChangedEventArgs eventArgs)
    {
      if (ThumbnailSizeChanged != null)
      {
        ThumbnailSizeChanged(this, eventArgs);
      }
    }

    /// <summary>
    ///   <para>Increases <see cref="ThumbnailSize">thumbnail size</see> one step up.</para>
    /// </summary>
    /// <returns><c>true</c> if thumbnail size have been changed, otherwise <c>false</c>.</returns>
    public bool ZoomIn()
    {
      return this.ZoomInternal(true);
    }

    /// <summary>
    ///   <para>Decreases <see cref="ThumbnailSize">thumbnail size</see> one step down.</para>
    /// </summary>
    /// <returns><c>true</c> if thumbnail size have been changed, otherwise <c>false</c>.</returns>
    public bool ZoomOut()
    {
      return this.ZoomInternal(false);
    }

    /// <summary>
    ///   <para>Gets the thumbnail size corresponding to given view.</para>
    /// </summary>
    /// <param name="view"><see cref="BetterListViewView">BetterListViewView enum</see> value.</param>
    /// <returns>Current thumbnail size for given view.</returns>
    public Size GetThumbnailSize(BetterListViewView view)
    {
      Size size;
      switch (view)
      {
        case BetterListViewView.Details:
          // In Details view, the size reported depends on whether columns are shown.
          // SetThumbnailSize writes both layouts, so they normally agree.
          size = this.ColumnsVisible
            ? LayoutItemsDetailsColumns.ImageSize.MinimumSize
            : this.LayoutItemsDetails.ImageSize.MinimumSize;
          break;
        case BetterListViewView.LargeIcon:
          size = this.LayoutItemsLargeIcon.ImageSize.MinimumSize;
          break;
        case BetterListViewView.List:
          size = this.LayoutItemsList.ImageSize.MinimumSize;
          break;
        case BetterListViewView.SmallIcon:
          size = this.LayoutItemsSmallIcon.ImageSize.MinimumSize;
          break;
        case BetterListViewView.Thumbnails:
          size = this.LayoutItemsThumbnails.ImageSize.MinimumSize;
          break;
        case BetterListViewView.Tile:
          size = this.LayoutItemsTile.ImageSize.MinimumSize;
          break;
        default:
          throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(20661), view));
      }
      return size;
    }

    /// <summary>
    ///   <para>Sets the thumbnail size corresponding to given view.</para>
    /// </summary>
    /// <param name="view"><see cref="BetterListViewView">BetterListViewView enum</see> value.</param>
    /// <param name="thumbnailSize">Thumbnail size.</param>
    public void SetThumbnailSize(BetterListViewView view, Size thumbnailSize)
    {
      Guard.RequireNonNegativeSize(thumbnailSize, EmbeddedStrings.LookupString(20641));

      Size minimumSize;
      switch (view)
      {
        case BetterListViewView.Details:
          minimumSize = this.LayoutItemsDetails.ImageSize.MinimumSize;

          this.LayoutItemsDetails.AutoSizeImages = false;
          this.LayoutItemsDetails.ImageSize = new BetterListViewImageSize(thumbnailSize, thumbnailSize);

          this.LayoutItemsDetailsColumns.AutoSizeImages = false;
          this.LayoutItemsDetailsColumns.ImageSize = new BetterListViewImageSize(thumbnailSize, thumbnailSize);
          break;
        case BetterListViewView.LargeIcon:
          minimumSize = this.LayoutItemsLargeIcon.ImageSize.MinimumSize;
          this.LayoutItemsLargeIcon.AutoSizeImages = false;
          this.LayoutItemsLargeIcon.ImageSize = new BetterListViewImageSize(thumbnailSize, thumbnailSize);
          break;
        case BetterListViewView.List:
          minimumSize = this.LayoutItemsList.ImageSize.MinimumSize;
          this.LayoutItemsList.AutoSizeImages = false;
          this.LayoutItemsList.ImageSize = new BetterListViewImageSize(thumbnailSize, thumbnailSize);
          break;
        case BetterListViewView.SmallIcon:
          minimumSize = this.LayoutItemsSmallIcon.ImageSize.MinimumSize;
          this.LayoutItemsSmallIcon.AutoSizeImages = false;
          this.LayoutItemsSmallIcon.ImageSize = new BetterListViewImageSize(thumbnailSize, thumbnailSize);
          break;
        case BetterListViewView.Thumbnails:
          minimumSize = this.LayoutItemsThumbnails.ImageSize.MinimumSize;
          this.LayoutItemsThumbnails.AutoSizeImages = false;
          this.LayoutItemsThumbnails.ImageSize = new BetterListViewImageSize(thumbnailSize, thumbnailSize);
          break;
        case BetterListViewView.Tile:
          minimumSize = this.LayoutItemsTile.ImageSize.MinimumSize;
          this.LayoutItemsTile.AutoSizeImages = false;
          this.LayoutItemsTile.ImageSize = new BetterListViewImageSize(thumbnailSize, thumbnailSize);
          break;
        default:
          throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(20661), view));
      }

      // The previous size is read before the new one is assigned, so that a grow can be detected.
      // For Details, the old value comes from the column-less layout only.
      this.UpdateLoadingThreadInternal(minimumSize, thumbnailSize);
      OnThumbnailSizeChanged(new ThumbnailSizeChangedEventArgs(view, minimumSize, thumbnailSize));
    }

    /// <summary>
    ///   <para>Gets the thumbnail spacing corresponding to given view.</para>
    /// </summary>
    /// <param name="view"><see cref="BetterListViewView">BetterListViewView enum</see> value.</param>
    /// <returns>Current thumbnail spacing for given view.</returns>
    public Size GetThumbnailSpacing(BetterListViewView view)
    {
      Size outerPadding;
      switch (view)
      {
        case BetterListViewView.Details:
          outerPadding = this.ColumnsVisible
            ? LayoutItemsDetailsColumns.ElementOuterPadding
            : this.LayoutItemsDetails.ElementOuterPadding;
          break;
        case BetterListViewView.LargeIcon:
          outerPadding = this.LayoutItemsLargeIcon.ElementOuterPadding;
          break;
        case BetterListViewView.List:
          outerPadding = this.LayoutItemsList.ElementOuterPadding;
          break;
        case BetterListViewView.SmallIcon:
          outerPadding = this.LayoutItemsSmallIcon.ElementOuterPadding;
          break;
        case BetterListViewView.Thumbnails:
          outerPadding = this.LayoutItemsThumbnails.ElementOuterPadding;
          break;
        case BetterListViewView.Tile:
          outerPadding = this.LayoutItemsTile.ElementOuterPadding;
          break;
        default:
          throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(20661), view));
      }
      return outerPadding;
    }

    /// <summary>
    ///   <para>Sets the thumbnail spacing corresponding to given view.</para>
    /// </summary>
    /// <param name="view"><see cref="BetterListViewView">BetterListViewView enum</see> value.</param>
    /// <param name="thumbnailSpacing">Thumbnail spacing.</param>
    public void SetThumbnailSpacing(BetterListViewView view, Size thumbnailSpacing)
    {
      Guard.RequireNonNegativeSize(thumbnailSpacing, EmbeddedStrings.LookupString(20563));

      switch (view)
      {
        case BetterListViewView.Details:
          this.LayoutItemsDetails.AutoSizeImages = false;
          this.LayoutItemsDetails.ElementOuterPadding = thumbnailSpacing;

          this.LayoutItemsDetailsColumns.AutoSizeImages = false;
          this.LayoutItemsDetailsColumns.ElementOuterPadding = thumbnailSpacing;
          break;
        case BetterListViewView.LargeIcon:
          this.LayoutItemsLargeIcon.AutoSizeImages = false;
          this.LayoutItemsLargeIcon.ElementOuterPadding = thumbnailSpacing;
          break;
        case BetterListViewView.List:
          this.LayoutItemsList.AutoSizeImages = false;
          this.LayoutItemsList.ElementOuterPadding = thumbnailSpacing;
          break;
        case BetterListViewView.SmallIcon:
          this.LayoutItemsSmallIcon.AutoSizeImages = false;
          this.LayoutItemsSmallIcon.ElementOuterPadding = thumbnailSpacing;
          break;
        case BetterListViewView.Thumbnails:
          this.LayoutItemsThumbnails.AutoSizeImages = false;
          this.LayoutItemsThumbnails.ElementOuterPadding = thumbnailSpacing;
          break;
        case BetterListViewView.Tile:
          this.LayoutItemsTile.AutoSizeImages = false;
          this.LayoutItemsTile.ElementOuterPadding = thumbnailSpacing;
          break;
        default:
          throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(20661), view));
      }
    }

    protected override void OnResize(EventArgs eventArgs)
    {
      base.OnResize(eventArgs);

      // The resize handler checks RestartOnScroll too, so providers that restart on scroll also
      // restart on resize. This runs while holding the loadingRequest lock, so RestartLoading here
      // runs under it as well.
      lock (this.loadingRequest)
      {
        foreach (LoadingProvider provider in this.loadingRequest.Providers)
        {
          if (provider.RestartOnScroll)
          {
            this.RestartLoading();
            break;
          }
        }
      }
    }

    protected override void OnViewChanged(BetterListViewViewChangedEventArgs eventArgs)
    {
      base.OnViewChanged(eventArgs);
      this.UpdateLoadingThreadInternal(this.GetThumbnailSize(eventArgs.ViewOld), this.GetThumbnailSize(eventArgs.ViewNew));
    }

    /// <summary>
    /// Snaps the current size to the nearest entry of ThumbnailSizesMouseWheel by squared distance
    /// and moves one entry up or down. For example, with the default list of 32, 64, ... 512 and a
    /// current 100x100, the nearest is 96 (index 2), so zooming in gives 128 and zooming out gives
    /// 64. The first index wins ties. An empty list has no step to take, so nothing changes.
    /// </summary>
    bool ZoomInternal(bool zoomIn)
    {
      if (this.thumbnailSizes.Count == 0)
        return false;

      Size currentSize = this.ThumbnailSize;
      int minDistanceSquared = GetDistanceSquared(currentSize, this.thumbnailSizes[0]);
      int minDistanceIndex = 0;

      for (int i = 1; i < this.thumbnailSizes.Count; i++)
      {
        int distanceSquared = GetDistanceSquared(currentSize, this.thumbnailSizes[i]);
        if (distanceSquared < minDistanceSquared)
        {
          minDistanceIndex = i;
          minDistanceSquared = distanceSquared;
        }
      }
      // Clamping at both ends makes zooming past the smallest or largest entry return the same
      // entry. The equality check then reports false.
      int newIndex = zoomIn
        ? Math.Min(minDistanceIndex + 1, this.thumbnailSizes.Count - 1)
        : Math.Max(minDistanceIndex - 1, 0);
      Size newThumbnailSize = this.thumbnailSizes[newIndex];

      // The method returns false when the current size already matches the target, so no
      // SetThumbnailSize call, reload or ThumbnailSizeChanged event happens.
      if (newThumbnailSize == currentSize)
        return false;

      this.ThumbnailSize = newThumbnailSize;
      return true;
    }

    protected override void OnScrollBarValueChanged(object sender, EventArgs eventArgs)
    {
      base.OnScrollBarValueChanged(sender, eventArgs);

      // A scroll changes which items are visible, so providers that ask for it restart loading.
      // The first matching provider is enough, which is why the loop breaks.
      lock (this.loadingRequest)
      {
        foreach (LoadingProvider provider in this.loadingRequest.Providers)
        {
          if (provider.RestartOnScroll)
          {
            this.RestartLoading();
            break;
          }
        }
      }
    }

    /// <summary>
    ///   <para>Displays offline activation dialog used to activate this control on a machine without Internet connection.</para>
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static new void ShowOfflineActivationDialog()
    {
      BetterListView.ShowOfflineActivationDialog();
    }

    /// <summary>
    ///   <para>Starts image loading algorithm.</para>
    /// </summary>
    public void StartLoading()
    {
      // StartLoading does nothing while a job thread is alive. Use RestartLoading to pick up new
      // items or sizes.
      if (this.loadingJob.IsThreadAlive)
        return;

      this.StartLoadingInternal();
    }

    /// <summary>
    ///   <para>Stops image loading algorithm.</para>
    /// </summary>
    public void StopLoading()
    {
      this.loadingJob.Stop();
    }

    /// <summary>
    ///   <para>Equivalent to calling <c>RestartLoading(LoadingRestartOptions.None)</c>.</para>
    /// </summary>
    public void RestartLoading()
    {
      this.RestartLoading(LoadingRestartOptions.None);
    }

    /// <summary>
    ///   <para>Stops current loading and optionally starts loading process again</para>
    /// </summary>
    /// <param name="restartOptions">A value that specifies how loading process is restarted</param>
    public void RestartLoading(LoadingRestartOptions restartOptions)
    {
      // AlwaysRestart stops the job synchronously and then starts it again. The other options only
      // request cancellation of a running job and never start a new one in that case. None starts
      // nothing when idle, and CanStartLoading starts a load only when no job is alive.
      if (restartOptions == LoadingRestartOptions.AlwaysRestart)
      {
        this.loadingJob.Stop();
        this.StartLoadingInternal();
        return;
      }

      if (this.loadingJob.IsThreadAlive)
      {
        // The restarted job reads the request again, so it gets the current items with the
        // visible ones (after a scroll, say) first; items already loaded are past their passes.
        lock (this.loadingRequest)
        {
          this.loadingRequest.Items = this.GetLoadableItems().AsReadOnly();
        }
        this.loadingJob.RequestCancel();
        return;
      }

      if (restartOptions == LoadingRestartOptions.CanStartLoading)
      {
        this.StartLoadingInternal();
      }
    }

    protected override void OnParentChanged(EventArgs eventArgs)
    {
      base.OnParentChanged(eventArgs);

      // Tracks the containing form, which may change as the control is re-parented. The control
      // moves its FormClosed subscription so that only the current form stops loading and the old
      // form holds no reference to this control.
      Form form = this.FindForm();
      if (object.ReferenceEquals(this.parentForm, form))
        return;

      if (this.parentForm != null)
      {
        this.parentForm.FormClosed -= new FormClosedEventHandler(this.parentForm_FormClosed);
      }

      if (form != null)
      {
        form.FormClosed += new FormClosedEventHandler(this.parentForm_FormClosed);
      }
      this.parentForm = form;
    }

    void Initialize()
    {
      this.loadingJob = new ItemLoadingJob();

      this.loadingRequest = new ItemLoadingRequest();
      this.loadingRequest.Providers = new ReadOnlyCollection<LoadingProvider>(new LoadingProvider[] { new DefaultImageLoadingProvider(this) });

      this.loadingJob.ProgressChanged += new JobEventHandler(loadingJob_ProgressChanged);
      this.loadingJob.Finished += new JobEventHandler(loadingJob_Finished);
    }

    void Deinitialize()
    {
      this.StopLoading();
    }

    /// <summary>
    /// Resets every item to pass 0 under its own SyncRoot, because the loader thread reads
    /// PassIndex. Items that are not BetterThumbnailBrowserItem are left out by
    /// GetLoadableItems. Items and ItemSize are published to the shared
    /// request under the loadingRequest lock before the job starts.
    /// </summary>
    void StartLoadingInternal()
    {
      List<BetterThumbnailBrowserItem> loadableItems = new List<BetterThumbnailBrowserItem>();
      foreach (BetterThumbnailBrowserItem item in this.GetLoadableItems())
      {
        if (item == null)
          continue;

        lock (item.SyncRoot)
        {
          item.PassIndex = 0;
        }

        loadableItems.Add(item);
      }

      if (loadableItems.Count != 0)
      {
        lock (this.loadingRequest)
        {
          this.loadingRequest.Items = loadableItems.AsReadOnly();
          this.loadingRequest.ItemSize = this.ThumbnailSize;
        }
        this.loadingJob.RunAsync(this.loadingRequest);
      }
    }

    /// <summary>
    /// The browser's thumbnail items in loading order: the visible ones first, so what the user
    /// sees gets its thumbnail before the rest, then the others in index order.
    /// </summary>
    List<BetterThumbnailBrowserItem> GetLoadableItems()
    {
      List<BetterThumbnailBrowserItem> items = new List<BetterThumbnailBrowserItem>(this.Items.Count);
      HashSet<BetterListViewItem> visibleItems = new HashSet<BetterListViewItem>(this.VisibleItems);
      foreach (BetterListViewItem visibleItem in this.VisibleItems)
      {
        BetterThumbnailBrowserItem item = visibleItem as BetterThumbnailBrowserItem;
        if (item != null)
        {
          items.Add(item);
        }
      }
      foreach (BetterListViewItem listItem in this.Items)
      {
        BetterThumbnailBrowserItem item = listItem as BetterThumbnailBrowserItem;
        if (item != null && !visibleItems.Contains(item))
        {
          items.Add(item);
        }
      }
      return items;
    }

    /// <summary>
    /// Reloading happens only when the size grows in at least one dimension. Shrinking keeps the
    /// already loaded images, which are large enough to scale down. Even then, it happens only if
    /// some ImageLoadingProvider asks for RestartOnExpand.
    /// </summary>
    void UpdateLoadingThreadInternal(Size oldThumbnailSize, Size newThumbnailSize)
    {
      // Restart loading only if image size has increased
      if (newThumbnailSize.Width <= oldThumbnailSize.Width
        && newThumbnailSize.Height <= oldThumbnailSize.Height)
        return;

      bool shouldRestart = false;
      lock (this.loadingRequest)
      {
        foreach (LoadingProvider provider in this.loadingRequest.Providers)
        {
          ImageLoadingProvider imageLoadingProvider = provider as ImageLoadingProvider;
          if (imageLoadingProvider != null && imageLoadingProvider.RestartOnExpand)
          {
            shouldRestart = true;
            break;
          }
        }
      }
      if (!shouldRestart)
        return;

      // The new size is stored in the shared request before restarting. A running job is only
      // asked to cancel here, while an idle one is started with this size.
      lock (this.loadingRequest)
      {
        this.loadingRequest.ItemSize = newThumbnailSize;
      }
      this.RestartLoading(LoadingRestartOptions.CanStartLoading);
    }

    void loadingJob_ProgressChanged(object sender, ProgressEventArgs eventArgs)
    {
      if (this.InvokeRequired)
      {
        // BeginInvoke, as for LoadingFinished: a loader waiting here on the UI thread would hold up
        // a StopLoading made there (from an ItemLoaded handler, say) until the stop gives up. The
        // request's Tag is copied now, because the loader overwrites it with the next item.
        this.BeginInvoke(new JobEventHandler(this.loadingJob_ProgressChanged), sender, new ProgressEventArgs(eventArgs.Message, new ItemLoadingRequest { Tag = eventArgs.Source.Tag }));
        return;
      }

      ItemLoadInfo loadInfo = (ItemLoadInfo)eventArgs.Source.Tag;
      this.OnItemLoaded(new ItemLoadedEventArgs(loadInfo.Item, loadInfo.PassIndex, loadInfo.PassCount, loadInfo.ItemOrder, loadInfo.ItemCount));
    }

    void loadingJob_Finished(object sender, ProgressEventArgs eventArgs)
    {
      if (this.InvokeRequired)
      {
        // BeginInvoke is used instead of Invoke, so the finishing worker is not held up by the UI
        // thread. This matters when StopLoading waits on it from that thread.
        this.BeginInvoke(new JobEventHandler(this.loadingJob_Finished), sender, eventArgs);
        return;
      }

      // A job that never ran reports status None, and no LoadingFinished event is raised for it.
      // Any other unknown status throws.
      if (eventArgs.Result.Status == JobStatus.None)
        return;

      LoadingFinishReason reason;
      Exception error;
      switch (eventArgs.Result.Status)
      {
        case JobStatus.Completed:
          reason = LoadingFinishReason.Succeeded;
          error = null;
          break;
        case JobStatus.Failed:
          reason = LoadingFinishReason.Failed;
          error = eventArgs.Result.Error;
          break;
        case JobStatus.Cancelled:
          reason = LoadingFinishReason.Cancelled;
          error = null;
          break;
        default:
          throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(20546), eventArgs.Result.Status));
      }
      // The sender is always the ItemLoadingJob this control subscribed to in Initialize, which
      // makes the cast valid.
      this.OnLoadingFinished(new LoadingFinishedEventArgs(((ItemLoadingJob)sender).CurrentItem, reason, error));
    }

    void parentForm_FormClosed(object sender, FormClosedEventArgs eventArgs)
    {
      // Stop loading when the parent form closes
      this.StopLoading();
    }

    /// <summary>
    ///   <para>Called when mouse scroll wheel is rolled</para>
    /// </summary>
    /// <param name="e"><see cref="MouseEventArgs"/> containing mouse event data</param>
    protected override void OnMouseWheel(MouseEventArgs e)
    {
      // Ctrl+wheel zooms only when Control is the sole modifier and zoom steps exist. Otherwise
      // the wheel scrolls as usual. Only the sign of Delta matters, so one notch equals one step
      // whatever its size.
      if (e.Delta != 0
        && ModifierKeys == Keys.Control
        && this.ThumbnailSizesMouseWheel.Count != 0)
      {
        this.ZoomInternal(e.Delta > 0);
      }
      else
      {
        base.OnMouseWheel(e);
      }
    }

    static int GetDistanceSquared(Size a, Size b)
    {
      int deltaW = a.Width - b.Width;
      int deltaH = a.Height - b.Height;
      // The plain sum of squared differences. For a 100x100
      // size compared with 96x96, it gives 16 + 16 = 32. Sizes up to tens of thousands of pixels
      // stay well inside int range.
      return deltaW * deltaW + deltaH * deltaH;
    }

    /// <summary>
    /// <para>Gets or sets a value indicating whether to center thumbnail items</para>
    /// </summary>
    [Category("Appearance")]
    [Description("Gets or sets a value indicating whether to align thumbnail items to the center horizontally")]
    public bool CenterThumbnails
    {
      get
      {
        return LayoutItemsThumbnails.Center;
      }
      set
      {
        LayoutItemsThumbnails.Center = value;
      }
    }

    /// <inheritdoc />
    [Description("Display mode of the column headers")]
    [Category("Appearance")]
    public new BetterListViewColumnHeaderDisplayMode ColumnsDisplayMode
    {
      get
      {
        return base.ColumnsDisplayMode;
      }
      set
      {
        base.ColumnsDisplayMode = value;
      }
    }

    /// <summary>
    ///   <para>Gets or sets color of the thumbnail image border</para>
    /// </summary>
    [Description("Border color of the thumbnail image border")]
    [Category("Appearance")]
    public Color ThumbnailImageBorderColor
    {
      get
      {
        return LayoutItemsThumbnails.ImageBorderColor;
      }
      set
      {
        LayoutItemsThumbnails.ImageBorderColor = value;
      }
    }

    /// <summary>
    /// <para>Gets or sets thumbnail image border thickness</para>
    /// </summary>
    [Category("Appearance")]
    [Description("Thumbnail image border thickness")]
    public int ThumbnailImageBorderThickness
    {
      get
      {
        return LayoutItemsThumbnails.ImageBorderThickness;
      }
      set
      {
        LayoutItemsThumbnails.ImageBorderThickness = value;
      }
    }

    /// <summary>
    /// <para>Gets or sets thumbnail image border style and glow mode</para>
    /// </summary>
    [Description("Style of the thumbnail image border")]
    [Category("Appearance")]
    public ImageBorderType ThumbnailImageBorderType
    {
      get
      {
        return LayoutItemsThumbnails.ImageBorderType;
      }
      set
      {
        LayoutItemsThumbnails.ImageBorderType = value;
      }
    }

    /// <summary>
    ///   <para>Spacing between a thumbnail image border and the actual image</para>
    /// </summary>
    [Category("Appearance")]
    [Description("Thumbnail image padding")]
    public System.Windows.Forms.Padding ThumbnailImagePadding
    {
      get
      {
        return LayoutItemsThumbnails.ImagePadding;
      }
      set
      {
        LayoutItemsThumbnails.ImagePadding = value;
      }
    }

    /// <summary>
    /// <para>Thumbnail item internal spacing (measured in pixels).</para>
    /// </summary>
    [Category("Appearance")]
    [Description("Thumbnail item internal padding.")]
    public System.Windows.Forms.Padding ThumbnailInnerPadding
    {
      get
      {
        return LayoutItemsThumbnails.ElementInnerPadding;
      }
      set
      {
        LayoutItemsThumbnails.ElementInnerPadding = value;
      }
    }

    /// <summary>
    /// <para>Thumbnail item external spacing (measured in pixels).</para>
    /// </summary>
    [Category("Appearance")]
    [Description("Thumbnail item external padding.")]
    public System.Drawing.Size ThumbnailOuterPadding
    {
      get
      {
        return LayoutItemsThumbnails.ElementOuterPadding;
      }
      set
      {
        LayoutItemsThumbnails.ElementOuterPadding = value;
      }
    }

    /// <summary>
    ///   <para>Gets or sets the maximum number of thumbnail item text lines</para>
    /// </summary>
    [Description("The maximum allowed number of thumbnail item text lines")]
    [Category("Appearance")]
    public int ThumbnailTextLines
    {
      get
      {
        return LayoutItemsThumbnails.MaximumTextLines;
      }
      set
      {
        LayoutItemsThumbnails.MaximumTextLines = value;
      }
    }

    /// <summary>
    ///   <para>Spacing between a thumbnail item text and a thumbnail item image</para>
    /// </summary>
    [Category("Appearance")]
    [Description("Thumbnail item text padding")]
    public System.Windows.Forms.Padding ThumbnailTextPadding
    {
      get
      {
        return LayoutItemsThumbnails.TextPadding;
      }
      set
      {
        LayoutItemsThumbnails.TextPadding = value;
      }
    }

    /// <summary>
    /// <para>Gets or sets the formatting options used by the browser control when creating item labels</para>
    /// </summary>
    [Description("Options for generating thumbnail item labels from image file paths")]
    [Category("Appearance")]
    public FilenameFormatOptions FilenameFormatOptions
    {
      get
      {
        return this.filenameFormatOptions;
      }
      set
      {
        this.filenameFormatOptions = value;
      }
    }

    /// <summary>
    /// <para>Gets or sets a value indicating how <see cref="BetterListViewItem">BetterListViewItems</see> are displayed in the <see cref="BetterListView">BetterListView</see> control.</para></summary>
    /// <value> One of the <see cref="BetterListViewView">BetterListViewView</see>values. The default is <see cref="BetterListViewView.Thumbnails">BetterListViewView.Thumbnails</see>.</value>
    [Category("Appearance")]
    [Description("Way of displaying BetterListView items")]
    public new BetterListViewView View
    {
      get
      {
        return base.View;
      }
      set
      {
        base.View = value;
      }
    }

    void ResetCenterThumbnails()
    {
      this.CenterThumbnails = LayoutItemsThumbnails.DefaultCenter;
    }

    void ResetColumnsDisplayMode()
    {
      this.ColumnsDisplayMode = BetterListViewColumnHeaderDisplayMode.ShowAlways;
    }

    void ResetThumbnailImageBorderColor()
    {
      this.ThumbnailImageBorderColor = Painter.DefaultBorderColor;
    }

    void ResetThumbnailImageBorderThickness()
    {
      this.ThumbnailImageBorderThickness = LayoutItemsThumbnails.DefaultImageBorderThickness;
    }

    void ResetThumbnailImageBorderType()
    {
      this.ThumbnailImageBorderType = LayoutItemsThumbnails.DefaultImageBorderType;
    }

    void ResetThumbnailImagePadding()
    {
      this.ThumbnailImagePadding = LayoutItemsThumbnails.DefaultImagePadding;
    }

    void ResetThumbnailInnerPadding()
    {
      this.ThumbnailInnerPadding = LayoutItemsThumbnails.DefaultElementInnerPadding;
    }

    void ResetThumbnailOuterPadding()
    {
      this.ThumbnailOuterPadding = LayoutItemsThumbnails.DefaultElementOuterPadding;
    }

    void ResetThumbnailTextLines()
    {
      this.ThumbnailTextLines = LayoutItemsThumbnails.DefaultMaximumTextLines;
    }

    void ResetThumbnailTextPadding()
    {
      this.ThumbnailTextPadding = LayoutItemsThumbnails.DefaultTextPadding;
    }

    void ResetFilenameFormatOptions()
    {
      this.FilenameFormatOptions = FilenameFormatOptions.ShowExtension;
    }

    void ResetView()
    {
      this.View = BetterListViewView.Thumbnails;
    }

    bool ShouldSerializeCenterThumbnails()
    {
      return this.CenterThumbnails != LayoutItemsThumbnails.DefaultCenter;
    }

    bool ShouldSerializeColumnsDisplayMode()
    {
      return this.ColumnsDisplayMode != BetterListViewColumnHeaderDisplayMode.ShowAlways;
    }

    bool ShouldSerializeThumbnailImageBorderColor()
    {
      return this.ThumbnailImageBorderColor != Painter.DefaultBorderColor;
    }

    bool ShouldSerializeThumbnailImageBorderThickness()
    {
      return this.ThumbnailImageBorderThickness != LayoutItemsThumbnails.DefaultImageBorderThickness;
    }

    bool ShouldSerializeThumbnailImageBorderType()
    {
      return this.ThumbnailImageBorderType != LayoutItemsThumbnails.DefaultImageBorderType;
    }

    bool ShouldSerializeThumbnailImagePadding()
    {
      return this.ThumbnailImagePadding != LayoutItemsThumbnails.DefaultImagePadding;
    }

    bool ShouldSerializeThumbnailInnerPadding()
    {
      return this.ThumbnailInnerPadding != LayoutItemsThumbnails.DefaultElementInnerPadding;
    }

    bool ShouldSerializeThumbnailOuterPadding()
    {
      return this.ThumbnailOuterPadding != LayoutItemsThumbnails.DefaultElementOuterPadding;
    }

    bool ShouldSerializeThumbnailTextLines()
    {
      return this.ThumbnailTextLines != LayoutItemsThumbnails.DefaultMaximumTextLines;
    }

    bool ShouldSerializeThumbnailTextPadding()
    {
      return this.ThumbnailTextPadding != LayoutItemsThumbnails.DefaultTextPadding;
    }

    bool ShouldSerializeFilenameFormatOptions()
    {
      return this.FilenameFormatOptions != FilenameFormatOptions.ShowExtension;
    }

    bool ShouldSerializeView()
    {
      return this.View != BetterListViewView.Thumbnails;
    }

    /// <summary>
    ///   <para>Gets or sets list of supported extensions separated by a semicolon</para>
    /// </summary>
    [Description("List of supported extensions separated by a semicolon")]
    [Category("Behavior")]
    public string SupportedExtensions
    {
      get
      {
        return this.supportedExtensions;
      }
      set
      {
        // Null is stored as an empty string, so Path's Split always has a string to work on. An
        // empty value matches no files.
        value = value ?? string.Empty;
        this.supportedExtensions = value;
      }
    }

    void ResetSupportedExtensions()
    {
      this.SupportedExtensions = defaultExtensions;
    }

    bool ShouldSerializeSupportedExtensions()
    {
      return this.SupportedExtensions != defaultExtensions;
    }

    /// <summary>
    /// <para>Gets or sets the list of the loading providers used to load thumbnails</para>
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IList<LoadingProvider> LoadingProviders
    {
      get
      {
        IList<LoadingProvider> collection;
        lock (this.loadingRequest)
        {
          collection = this.loadingRequest.Providers;
        }
        return collection;
      }
      set
      {
        ReadOnlyCollection<LoadingProvider> collection;
        if (value != null)
        {
          collection = new ReadOnlyCollection<LoadingProvider>(value);
        }
        else
        {
          collection = new ReadOnlyCollection<LoadingProvider>(new LoadingProvider[0]);
        }
        lock (this.loadingRequest)
        {
          // The provider list is replaced under the lock shared with the loader.
          // RestartLoading(None) then only cancels a running job and never starts one.
          this.loadingRequest.Providers = collection;
        }
        this.RestartLoading(LoadingRestartOptions.None);
      }
    }

    /// <summary>
    /// <para>Gets or sets the current path to recursively load files from</para>
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Path
    {
      get
      {
        return this.path;
      }
      set
      {
        // The early return applies only when a path was already set and is equal. Setting the same
        // path again after an empty or null path still reloads. A null or missing folder reaches
        // Directory.GetFiles and throws after the path field has already been changed and loading
        // stopped.
        if (!(string.IsNullOrEmpty(this.path)) && PathHelper.PathsEqual(this.path, value))
        {
          // If equal then nothing to do
          return;
        }

        this.path = value;
        // Loading is stopped before the item list is replaced, so the worker never keeps reading
        // items that Items.Clear is about to remove. StartLoading at the end runs only after
        // EndUpdate in the finally block.
        this.StopLoading();

        try
        {
          this.BeginUpdate();

          // Split never returns an empty array, so the Length check below always passes. An empty
          // SupportedExtensions yields one empty entry, which can never equal the non-empty
          // extension of a file, so no files are listed.
          string[] parsedExtensions = this.supportedExtensions.Split(ExtensionsSeparator);
          if (parsedExtensions.Length != 0)
          {
            for (int i = 0; i < parsedExtensions.Length; i++)
              parsedExtensions[i] = parsedExtensions[i].ToUpperInvariant();
            // Array.BinarySearch below only works on a sorted array, so this sort must stay before
            // the file scan. Sorting is ordinal-sensitive to the culture default comparer, and
            // both sides use ToUpperInvariant so that ordering and lookup agree.
            Array.Sort(parsedExtensions);

            string[] folderItemsPath = Directory.GetFiles(value);
            List<string> foundItems = new List<string>(folderItemsPath.Length);
            foreach (string itemPath in folderItemsPath)
            {
              string itemExtension = System.IO.Path.GetExtension(itemPath);
              // Extensions are matched case-insensitively by upper-casing both sides, and
              // GetExtension's leading dot is stripped before the lookup. BinarySearch needs the
              // sorted array built above, so the Sort call must stay ahead of this loop. A file
              // with no extension yields an empty string and is skipped rather than reaching
              // Remove.
              if ((!(string.IsNullOrEmpty(itemExtension))) && Array.BinarySearch(parsedExtensions, itemExtension.Remove(0, 1).ToUpperInvariant()) >= 0)
                foundItems.Add(itemPath);
            }
            this.Items.Clear();
            if (foundItems.Count != 0)
            {
              // Cache variables for better performance
              bool lowerCase = (this.FilenameFormatOptions & FilenameFormatOptions.LowerCase) == FilenameFormatOptions.LowerCase;
              bool upperCase = (this.FilenameFormatOptions & FilenameFormatOptions.UpperCase) == FilenameFormatOptions.UpperCase;
              bool showExtension = (this.FilenameFormatOptions & FilenameFormatOptions.ShowExtension) == FilenameFormatOptions.ShowExtension;

              BetterThumbnailBrowserItem[] items = new BetterThumbnailBrowserItem[foundItems.Count];
              for (int i = 0; i < foundItems.Count; i++)
              {
                string itemPath = foundItems[i];

                string itemText;
                if (showExtension)
                {
                  itemText = System.IO.Path.GetFileName(itemPath);
                }
                else
                {
                  itemText = System.IO.Path.GetFileNameWithoutExtension(itemPath);
                }

                // Apply lower case if specified
                if (lowerCase)
                {
                  itemText = itemText.ToLower();
                }
                // Apply upper case if specified
                else if (upperCase)
                {
                  itemText = itemText.ToUpper();
                }

                items[i] = new BetterThumbnailBrowserItem(itemText)
                {
                  Path = itemPath
                };
              }
              this.Items.AddRange(items);
            }
          }
        }
        finally
        {
          this.EndUpdate();
        }

        // A fresh load starts even when no files matched. StartLoadingInternal does nothing on an
        // empty item list, so no LoadingFinished event follows in that case.
        this.StartLoading();
      }
    }

    /// <summary>
    /// <para>Gets or sets the rendering size of the thumbnail images</para>
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Size ThumbnailSize
    {
      get
      {
        return GetThumbnailSize(this.View);
      }
      set
      {
        SetThumbnailSize(this.View, value);
      }
    }

    /// <summary>
    ///   <para>Gets or sets possible thumbnail sizes during scrolling</para>
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IList<Size> ThumbnailSizesMouseWheel
    {
      get
      {
        return this.thumbnailSizes;
      }
      set
      {
        if (value == null)
        {
          value = new ReadOnlyCollection<Size>(new Size[0]);
        }

        // Check that list contain only positive values
        for (int i = 0; i < value.Count; i++)
        {
          Size size = value[i];
          if (size.Width <= 0 || size.Height <= 0)
          {
            throw new ArgumentException(string.Format(EmbeddedStrings.LookupString(20579), i, size));
          }
        }
        this.thumbnailSizes = new ReadOnlyCollection<Size>(value);
      }
    }

    /// <summary>
    /// <para>Gets or sets thumbnail item external spacing (measured in pixels).</para>
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Size ThumbnailSpacing
    {
      get
      {
        return this.GetThumbnailSpacing(this.View);
      }
      set
      {
        this.SetThumbnailSpacing(this.View, value);
      }
    }

    /// <summary>
    /// <para>Gets or sets a value indicating whether the loading thread should run in the background</para>
    /// </summary>
    [Category(LoadingCategoryName)]
    [Description("Thumbnail item loading thread should run on background")]
    [DefaultValue(true)]
    public bool LoadingThreadIsBackground
    {
      get
      {
        return this.loadingJob.IsBackground;
      }
      set
      {
        this.loadingJob.IsBackground = value;
      }
    }

    /// <summary>
    /// <para>Gets or sets the thread priority</para>
    /// </summary>
    [Category(LoadingCategoryName)]
    [Description("Thumbnail item loading thread priority")]
    public ThreadPriority LoadingThreadPriority
    {
      get
      {
        return this.loadingJob.Priority;
      }
      set
      {
        this.loadingJob.Priority = value;
      }
    }

    void ResetLoadingThreadPriority()
    {
      this.LoadingThreadPriority = ThreadPriority.BelowNormal;
    }

    bool ShouldSerializeLoadingThreadPriority()
    {
      return this.LoadingThreadPriority != ThreadPriority.BelowNormal;
    }

    /// <summary>
    /// <para>Gets or sets delay (in milliseconds) between loaded items that are updated.</para>
    /// </summary>
    [DefaultValue(ItemLoadingJob.DefaultIntervalMs)]
    [Description("Delay (in milliseconds) between loaded thumbnail items get refreshed.")]
    [Category(LoadingCategoryName)]
    public int RefreshDelay
    {
      get
      {
        return this.loadingJob.Interval;
      }
      set
      {
        this.loadingJob.Interval = value;
      }
    }
  }
}
