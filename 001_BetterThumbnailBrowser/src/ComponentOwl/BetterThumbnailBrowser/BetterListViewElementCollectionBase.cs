namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;

    /// <summary>
    /// Common part of the element collections: the owning control, update batching and the
    /// notifications sent to the control.
    /// </summary>
    public abstract class BetterListViewElementCollectionBase
    {
        private readonly bool ownsElements;
        private readonly BetterListViewElementBase ownerElement;
        private BetterListViewBase ownerControl;
        private int updateCount;

        /// <summary>
        /// A collection that owns its elements becomes their OwnerCollection (the control's Items,
        /// Columns and Groups, an item's ChildItems and SubItems). Other collections are plain
        /// lists of elements that live elsewhere.
        /// </summary>
        protected BetterListViewElementCollectionBase(bool ownsElements, BetterListViewElementBase ownerElement)
        {
            this.ownsElements = ownsElements;
            this.ownerElement = ownerElement;
        }

        public abstract int Count { get; }

        /// <summary>
        /// The control notified of changes: the one set by the control itself, otherwise the one
        /// showing the element this collection belongs to.
        /// </summary>
        public BetterListViewBase OwnerControl
        {
            get
            {
                if (this.ownerControl != null)
                {
                    return this.ownerControl;
                }
                return (this.ownerElement != null ? this.ownerElement.ListView : null);
            }
            internal set
            {
                this.ownerControl = value;
            }
        }

        public bool IsUpdating
        {
            get { return this.updateCount != 0; }
        }

        internal bool OwnsElements
        {
            get { return this.ownsElements; }
        }

        /// <summary>
        /// The element (item or group) this collection belongs to; null for the control's own
        /// collections and for plain lists.
        /// </summary>
        internal BetterListViewElementBase OwnerElement
        {
            get { return this.ownerElement; }
        }

        /// <summary>
        /// Changes made until EndUpdate are still reported, but the control is kept in one update
        /// and does not write them back to a bound data source.
        /// </summary>
        public void BeginUpdate()
        {
            BetterListViewBase control = this.OwnerControl;
            if (control != null)
            {
                control.BeginUpdate();
            }
            this.updateCount++;
        }

        public void EndUpdate()
        {
            Guard.RequireBoolTrue(this.updateCount != 0, "updateCount");
            this.updateCount--;
            BetterListViewBase control = this.OwnerControl;
            if (control != null)
            {
                control.EndUpdate();
            }
        }

        internal void OnCollectionChanged(BetterListViewElementCollectionChangeInfo changeInfo)
        {
            BetterListViewBase control = this.OwnerControl;
            if (control != null)
            {
                control.OnCollectionChanged(this, changeInfo);
            }
        }

        /// <summary>
        /// Elements report their property changes through their owner collection.
        /// </summary>
        internal void OnElementPropertyChanged(ElementProperty elementPropertyType, BetterListViewElementBase element, object oldValue, EventArgs eventArgs)
        {
            BetterListViewBase control = this.OwnerControl;
            if (control != null)
            {
                control.OnElementPropertyChanged(this, elementPropertyType, element, oldValue, eventArgs);
            }
        }
    }
}
