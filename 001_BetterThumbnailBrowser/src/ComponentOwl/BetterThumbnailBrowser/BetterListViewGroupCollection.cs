namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections.Generic;

    /// <summary>
    /// A list of groups: the control's Groups, or a plain list made by user code.
    /// </summary>
    public class BetterListViewGroupCollection : BetterListViewElementCollection<BetterListViewGroup>
    {
        public BetterListViewGroupCollection()
            : base(false, null)
        {
        }

        internal BetterListViewGroupCollection(bool ownsElements)
            : base(ownsElements, null)
        {
        }

        // Items put in a group before it came into the control join the control's Items now.
        internal override void OnElementsAdded(IList<BetterListViewGroup> added)
        {
            foreach (BetterListViewGroup group in added)
            {
                group.ItemsCollection.JoinListView();
            }
        }
    }
}
