/*
 * Describes one loaded item and where it stands in a loading run: which pass out of how many, and
 * its position among the items of that pass. Every setter validates, and the constructor goes
 * through the setters, so invalid values throw at construction as well: index and order must be at
 * least 0, counts at least 1, and the item not null. No check ties an index to its count, so
 * PassIndex 3 with PassCount 2 is accepted.
 */
using System;
namespace ComponentOwl.BetterThumbnailBrowser
{
    #region Sealed class ItemLoadedEventArgs : EventArgs
    public sealed class ItemLoadedEventArgs : EventArgs
    {
        private BetterThumbnailBrowserItem item;
        private int passIndex;
        private int passCount;
        private int itemOrder;
        private int itemCount;
        public BetterThumbnailBrowserItem Item
        {
            get
            {
                return this.item;
            }
            set
            {
                Guard.RequireNotNull(value, EmbeddedStrings.LookupString(31908));
                this.item = value;
            }
        }
        public int PassIndex
        {
            get
            {
                return this.passIndex;
            }
            set
            {
                Guard.RequireBoolTrue(value >= 0, EmbeddedStrings.LookupString(25503));
                this.passIndex = value;
            }
        }
        public int PassCount
        {
            get
            {
                return this.passCount;
            }
            set
            {
                Guard.RequireBoolTrue(value >= 1, EmbeddedStrings.LookupString(20937));
                this.passCount = value;
            }
        }
        public int ItemOrder
        {
            get
            {
                return this.itemOrder;
            }
            set
            {
                Guard.RequireBoolTrue(value >= 0, EmbeddedStrings.LookupString(25503));
                this.itemOrder = value;
            }
        }
        public int ItemCount
        {
            get
            {
                return this.itemCount;
            }
            set
            {
                Guard.RequireBoolTrue(value >= 1, EmbeddedStrings.LookupString(20937));
                this.itemCount = value;
            }
        }
        /// <summary>
        /// Takes the same five values that ItemLoadingJob stores in an ItemLoadInfo after each
        /// item.
        /// </summary>
        public ItemLoadedEventArgs(BetterThumbnailBrowserItem item, int passIndex, int passCount, int itemOrder, int itemCount)
        {
            this.Item = item;
            this.PassIndex = passIndex;
            this.PassCount = passCount;
            this.ItemOrder = itemOrder;
            this.ItemCount = itemCount;
        }
    }
    #endregion
}
