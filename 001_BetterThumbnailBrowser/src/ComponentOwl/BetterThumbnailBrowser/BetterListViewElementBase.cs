namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Common part of items, sub-items, groups and column headers: the owning collection and
    /// index, name and tag, and the view state and layout position the control keeps for it.
    /// </summary>
    [TypeConverter(typeof(BetterListViewElementConverter))]
    public abstract class BetterListViewElementBase
    {
        private BetterListViewElementCollectionBase ownerCollection;
        private int index = -1;
        private string name = string.Empty;
        private object tag;

        // Where the element is in the control's layout pass (see ApplyViewAction).
        private ViewState viewState = ViewState.Removed;
        private int layoutIndex = -1;
        private int selectionIndex = -1;

        /// <summary>
        /// The collection that holds this element; null while it is in none.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewElementCollectionBase OwnerCollection
        {
            get { return this.ownerCollection; }
        }

        /// <summary>
        /// Index in the owner collection; -1 while in none.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Index
        {
            get { return this.index; }
        }

        /// <summary>
        /// The control showing this element, or null.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual BetterListView ListView
        {
            get { return (this.ownerCollection != null ? this.ownerCollection.OwnerControl as BetterListView : null); }
        }

        [DefaultValue("")]
        public string Name
        {
            get { return this.name; }
            set { this.name = (value ?? string.Empty); }
        }

        [DefaultValue(null)]
        [TypeConverter(typeof(StringConverter))]
        public object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }

        internal ViewState ViewState
        {
            get { return this.viewState; }
        }

        internal int LayoutIndex
        {
            get { return this.layoutIndex; }
            set { this.layoutIndex = value; }
        }

        internal int SelectionIndex
        {
            get { return this.selectionIndex; }
            set { this.selectionIndex = value; }
        }

        /// <summary>
        /// Included in the current layout (so it can be focused or selected).
        /// </summary>
        internal bool IsIncluded
        {
            get { return this.viewState != ViewState.Removed; }
        }

        /// <summary>
        /// In the Shown state: an item the layout pass found in the visible part, or a group or
        /// column header it placed (on screen or not).
        /// </summary>
        internal bool IsShown
        {
            get { return this.viewState == ViewState.Shown; }
        }

        /// <summary>
        /// Called by the owning collection when the element is added (or moved) and removed.
        /// </summary>
        internal void SetOwner(BetterListViewElementCollectionBase collection, int index)
        {
            this.ownerCollection = collection;
            this.index = index;
        }

        /// <summary>
        /// Steps the element through the layout pass: Attach/Exclude drop it from the layout
        /// (Removed), Include adds it (Included, which the layout pass lays out), the layouts
        /// measure and arrange items (Measure) and groups and headers (Arrange), Show shows a
        /// measured element. Reset and the remeasure-like actions send a measured element back to
        /// Included, Hide back to Measured, PerformLayout back to Included.
        /// </summary>
        internal void ApplyViewAction(ViewAction action)
        {
            switch (action)
            {
                case ViewAction.Attach:
                case ViewAction.Exclude:
                    this.viewState = ViewState.Removed;
                    break;
                case ViewAction.Include:
                    this.viewState = ViewState.Included;
                    break;
                case ViewAction.Measure:
                    this.viewState = ViewState.Measured;
                    break;
                case ViewAction.Reset:
                case ViewAction.Remeasure:
                case ViewAction.MeasureElement:
                case ViewAction.Invalidate:
                    if (this.viewState == ViewState.Measured || this.IsShown)
                    {
                        this.viewState = ViewState.Included;
                    }
                    break;
                case ViewAction.Show:
                    if (this.viewState == ViewState.Measured)
                    {
                        this.viewState = ViewState.Shown;
                    }
                    break;
                case ViewAction.Hide:
                    if (this.IsShown)
                    {
                        this.viewState = ViewState.Measured;
                    }
                    break;
                case ViewAction.Arrange:
                    this.viewState = ViewState.Shown;
                    break;
                case ViewAction.PerformLayout:
                    if (this.viewState == ViewState.Measured || this.viewState == ViewState.Shown || this.viewState == ViewState.Finished)
                    {
                        this.viewState = ViewState.Included;
                    }
                    break;
                default:
                    // The view-level actions (Enter, Leave, Request...) do not apply to elements.
                    break;
            }
        }

        /// <summary>
        /// Reports a property change to the control through the owner collection. An element
        /// without one (the default group) reports to its control directly.
        /// </summary>
        internal void OnPropertyChanged(ElementProperty property, object oldValue, EventArgs eventArgs)
        {
            if (this.ownerCollection != null)
            {
                this.ownerCollection.OnElementPropertyChanged(property, this, oldValue, eventArgs);
                return;
            }
            BetterListView listView = this.ListView;
            if (listView != null)
            {
                listView.OnElementPropertyChanged(null, property, this, oldValue, eventArgs);
            }
        }

        internal void OnPropertyChanged(ElementProperty property, object oldValue)
        {
            this.OnPropertyChanged(property, oldValue, EventArgs.Empty);
        }

        /// <summary>
        /// Redraws the element.
        /// </summary>
        internal void Invalidate()
        {
            BetterListView listView = this.ListView;
            if (listView != null)
            {
                listView.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
            }
        }
    }
}
