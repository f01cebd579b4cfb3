/*
 * Input of the item loading job: the items to load, the providers that form its passes, the target
 * image size, and a Tag the job overwrites with an ItemLoadInfo after each item. Both collections
 * start empty and ItemSize starts as Size.Empty, so until Providers is set a run has no passes.
 * ItemLoadingJob reads these properties under a lock on the request instance.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using ComponentOwl.BetterThumbnailBrowser;

#region Sealed class ItemLoadingRequest : JobRequest
internal sealed class ItemLoadingRequest : JobRequest
{
    #region Fields
    private object                                              tag;
    private ReadOnlyCollection<BetterThumbnailBrowserItem>      items  =
        new ReadOnlyCollection<BetterThumbnailBrowserItem>(new BetterThumbnailBrowserItem[0]);
    private ReadOnlyCollection<LoadingProvider>                 providers  =
        new ReadOnlyCollection<LoadingProvider>(new LoadingProvider[0]);
    private Size                                                itemSize = Size.Empty;
    #endregion
    #region Properties
    public ReadOnlyCollection<BetterThumbnailBrowserItem> Items
    {
        get
        {
            return this.items;
        }
        set
        {
            Guard.RequireNotNull(value, EmbeddedStrings.LookupString(31908));
            this.items = value;
        }
    }
    public ReadOnlyCollection<LoadingProvider> Providers
    {
        get
        {
            return this.providers;
        }
        set
        {
            // Unlike Items, which only has to be non-null, the provider list is checked with
            // RequireNotEmpty.
            Guard.RequireNotEmpty(value, EmbeddedStrings.LookupString(31908));
            this.providers = value;
        }
    }
    public Size ItemSize
    {
        get
        {
            return this.itemSize;
        }
        set
        {
            // Zero width or height is allowed; only negative values throw.
            Guard.RequireBoolTrue(value.Width >= 0 && value.Height >= 0, EmbeddedStrings.LookupString(20810));
            this.itemSize = value;
        }
    }
    public override object Tag
    {
        get
        {
            return this.tag;
        }
        set
        {
            this.tag = value;
        }
    }
    #endregion
}
#endregion
