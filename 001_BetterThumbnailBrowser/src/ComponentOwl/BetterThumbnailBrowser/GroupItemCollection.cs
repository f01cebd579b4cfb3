namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections.Generic;

    /// <summary>
    /// The items of a group. While AutoUpdate is on, adding an item here makes the group its
    /// Group, and removing it clears that.
    /// </summary>
    public class GroupItemCollection : BetterListViewItemCollection
    {
        private readonly BetterListViewGroup group;
        private bool autoUpdate;

        internal GroupItemCollection(BetterListViewGroup group)
            : base(group, false)
        {
            this.group = group;
            this.autoUpdate = true;
        }

        public bool AutoUpdate
        {
            get { return this.autoUpdate; }
            set { this.autoUpdate = value; }
        }

        internal override void OnElementsAdded(IList<BetterListViewItem> added)
        {
            foreach (BetterListViewItem item in added)
            {
                this.Join(item);
            }
        }

        internal override void OnElementsRemoved(ICollection<BetterListViewElementBase> removed)
        {
            foreach (BetterListViewElementBase element in removed)
            {
                this.Leave((BetterListViewItem)element);
            }
        }

        internal override void OnElementsReplaced(BetterListViewItem oldElement, BetterListViewItem newElement)
        {
            this.Leave(oldElement);
            this.Join(newElement);
        }

        // Compared first, so an item's Group setter may add it here without looping.
        private void Join(BetterListViewItem item)
        {
            if (this.autoUpdate && !object.ReferenceEquals(item.Group, this.group))
            {
                item.Group = this.group;
            }
        }

        private void Leave(BetterListViewItem item)
        {
            if (this.autoUpdate && object.ReferenceEquals(item.Group, this.group))
            {
                item.Group = null;
            }
        }
    }
}
