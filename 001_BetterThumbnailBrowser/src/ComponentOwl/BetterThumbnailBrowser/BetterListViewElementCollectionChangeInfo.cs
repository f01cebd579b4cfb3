namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections.Generic;

    /// <summary>
    /// Describes one change of an element collection: what happened, and to which elements.
    /// For Add the value is the element's new index, for Remove and Sort its old index; a Set
    /// holds the replaced element first and the new one second, both at the replaced index.
    /// </summary>
    public class BetterListViewElementCollectionChangeInfo
    {
        private readonly BetterListViewElementCollectionChangeType changeType;
        private readonly Dictionary<BetterListViewElementBase, int> elements;

        public BetterListViewElementCollectionChangeType ChangeType
        {
            get { return this.changeType; }
        }

        public Dictionary<BetterListViewElementBase, int> Elements
        {
            get { return this.elements; }
        }

        public BetterListViewElementCollectionChangeInfo(BetterListViewElementCollectionChangeType changeType, Dictionary<BetterListViewElementBase, int> elements)
        {
            Guard.RequireNotNull(elements, "elements");
            this.changeType = changeType;
            this.elements = elements;
        }
    }
}
