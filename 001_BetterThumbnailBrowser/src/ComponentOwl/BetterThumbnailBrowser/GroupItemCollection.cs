namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections.Generic;

    /// <summary>
    /// The items of a group. While AutoUpdate is on, adding an item here makes the group its
    /// Group, and removing it clears that; an item so added joins the Items of the group's
    /// control too, at once or when the group is added to one.
    /// </summary>
    public class GroupItemCollection : BetterListViewItemCollection
    {
        private readonly BetterListViewGroup group;
        private bool autoUpdate;
        // Items added here that are still to join the control's Items. An item given the group by
        // its Group (or constructor) is not among them: its caller adds it to Items itself.
        private readonly List<BetterListViewItem> joining = new List<BetterListViewItem>();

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
                if (this.Join(item))
                {
                    this.joining.Add(item);
                }
            }
            this.JoinListView();
        }

        /// <summary>
        /// Adds the items waiting to join, and still here and in no collection, to the Items of
        /// the group's control (once the group is in one).
        /// </summary>
        internal void JoinListView()
        {
            BetterListView listView = this.group.ListView;
            if (listView == null)
            {
                return;
            }
            List<BetterListViewItem> items = this.joining.FindAll(delegate(BetterListViewItem item) { return this.Contains(item) && item.OwnerCollection == null; });
            this.joining.Clear();
            listView.Items.AddRange(items);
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
            this.OnElementsAdded(new BetterListViewItem[] { newElement });
        }

        // Compared first, so an item's Group setter may add it here without looping. True when
        // this set the item's Group.
        private bool Join(BetterListViewItem item)
        {
            if (this.autoUpdate && !object.ReferenceEquals(item.Group, this.group))
            {
                item.Group = this.group;
                return true;
            }
            return false;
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
