namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// A set of items that cannot change, each with the address it had when the set was made,
    /// so the address of an item is still known after the item was moved or removed.
    /// Enumerating gives (item, address) pairs; as a sequence of items it gives the items.
    /// </summary>
    public class BetterListViewReadOnlyItemSet : IEnumerable<KeyValuePair<BetterListViewItem, BetterListViewAddress>>, IEnumerable<BetterListViewItem>
    {
        private readonly Dictionary<BetterListViewItem, BetterListViewAddress> addresses;

        public BetterListViewReadOnlyItemSet()
            : this(new BetterListViewItem[0])
        {
        }

        public BetterListViewReadOnlyItemSet(IEnumerable<BetterListViewItem> items)
        {
            Guard.RequireNotNull(items, "items");
            this.addresses = new Dictionary<BetterListViewItem, BetterListViewAddress>();
            foreach (BetterListViewItem item in items)
            {
                this.addresses[item] = item.Address;
            }
        }

        public int Count
        {
            get { return this.addresses.Count; }
        }

        public ICollection<BetterListViewItem> Keys
        {
            get { return this.addresses.Keys; }
        }

        public bool Contains(BetterListViewItem item)
        {
            return this.ContainsKey(item);
        }

        public bool ContainsKey(BetterListViewItem item)
        {
            return (item != null && this.addresses.ContainsKey(item));
        }

        /// <summary>
        /// True when both hold the same items, whatever their order and addresses.
        /// </summary>
        public bool EqualsContent(IEnumerable<BetterListViewItem> items)
        {
            if (items == null)
            {
                return false;
            }
            HashSet<BetterListViewItem> other = new HashSet<BetterListViewItem>(items);
            return other.SetEquals(this.addresses.Keys);
        }

        public IEnumerator<KeyValuePair<BetterListViewItem, BetterListViewAddress>> GetEnumerator()
        {
            return this.addresses.GetEnumerator();
        }

        IEnumerator<BetterListViewItem> IEnumerable<BetterListViewItem>.GetEnumerator()
        {
            return this.addresses.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
