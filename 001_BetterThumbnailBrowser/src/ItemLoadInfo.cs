/*
 * Immutable record of one step of the loading job: the item just loaded, the pass index, the
 * number of passes (one per provider), the item's position in that pass's sorted list and the
 * pass's item count. ItemLoadingJob stores one in the request's Tag after each item. Unlike
 * ItemLoadedEventArgs it checks nothing, and a default instance has a null item and zero counts.
 */
using ComponentOwl.BetterThumbnailBrowser;

#region Structure ItemLoadInfo
internal struct ItemLoadInfo
{
    private readonly BetterThumbnailBrowserItem item;
    private readonly int passIndex;
    private readonly int passCount;
    private readonly int itemOrder;
    private readonly int itemCount;
    public BetterThumbnailBrowserItem Item
    {
        get
        {
            return this.item;
        }
    }
    public int PassIndex
    {
        get
        {
            return this.passIndex;
        }
    }
    public int PassCount
    {
        get
        {
            return this.passCount;
        }
    }
    public int ItemOrder
    {
        get
        {
            return this.itemOrder;
        }
    }
    public int ItemCount
    {
        get
        {
            return this.itemCount;
        }
    }
    public ItemLoadInfo(BetterThumbnailBrowserItem item, int passIndex, int passCount, int itemOrder, int itemCount)
    {
        this.item = item;
        this.passIndex = passIndex;
        this.passCount = passCount;
        this.itemOrder = itemOrder;
        this.itemCount = itemCount;
    }
}
#endregion
