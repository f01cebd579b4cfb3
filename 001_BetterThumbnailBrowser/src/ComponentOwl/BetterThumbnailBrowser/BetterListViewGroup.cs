namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms.VisualStyles;

    /// <summary>
    /// A group of items with a header. An item belongs to the group when its Group is this
    /// group; items without a group are in the control's default group.
    /// </summary>
    public class BetterListViewGroup : BetterListViewElementBase, IEnumerable<BetterListViewItem>, IBetterListViewStateElement, IBetterListViewLayoutElementDisplayable, IBetterListViewLayoutElementSelectable
    {
        private static Font fontDefault;

        private string header = string.Empty;
        private TextAlignmentHorizontal headerAlignment = TextAlignmentHorizontal.Default;
        private TextAlignmentHorizontal headerAlignmentHorizontalImage = TextAlignmentHorizontal.Default;
        private VerticalAlignment headerAlignmentVerticalImage = VerticalAlignment.Center;
        private readonly ElementImage image = new ElementImage();
        private Font font;
        private Color foreColor = Color.Empty;
        private bool isExpanded = true;
        private bool allowShowExpandButton = true;
        private readonly GroupItemCollection items;
        private readonly BetterListViewToolTipInfoCollection toolTips = new BetterListViewToolTipInfoCollection();
        // Set only for a control's default group, which is in no collection.
        private readonly BetterListView defaultGroupOwner;

        // Positions of the group's items in the control's display list and selectable list.
        private int firstItemIndex = -1;
        private int lastItemIndex = -1;
        private int firstSelectableIndex = -1;
        private int lastSelectableIndex = -1;
        private GroupLayout layoutItems = GroupLayout.Empty;
        private BetterListViewElementBoundsBase layoutBounds = new BetterListViewGroupBounds();

        public BetterListViewGroup()
            : this(null)
        {
        }

        public BetterListViewGroup(string header)
        {
            this.header = (header ?? string.Empty);
            this.items = new GroupItemCollection(this);
        }

        /// <summary>
        /// Creates the default group of a control.
        /// </summary>
        internal BetterListViewGroup(string name, string header, TextAlignmentHorizontal headerAlignment, BetterListView listView)
            : this(header)
        {
            this.Name = name;
            this.headerAlignment = headerAlignment;
            this.defaultGroupOwner = listView;
        }

        /// <summary>
        /// Font used for group headers when neither the group nor the control sets one.
        /// </summary>
        public static Font FontDefault
        {
            get
            {
                if (fontDefault == null)
                {
                    fontDefault = new Font(System.Windows.Forms.Control.DefaultFont, FontStyle.Bold);
                }
                return fontDefault;
            }
        }

        /// <summary>
        /// Header text color used when neither the group nor the control sets one.
        /// </summary>
        public static Color ForeColorDefault
        {
            get { return SystemColors.HotTrack; }
        }

        public override BetterListView ListView
        {
            get { return (this.defaultGroupOwner ?? base.ListView); }
        }

        [DefaultValue("")]
        public string Header
        {
            get { return this.header; }
            set
            {
                value = (value ?? string.Empty);
                if (this.header == value)
                {
                    return;
                }
                string oldValue = this.header;
                this.header = value;
                this.OnPropertyChanged(ElementProperty.Text, oldValue);
            }
        }

        [DefaultValue(TextAlignmentHorizontal.Default)]
        public TextAlignmentHorizontal HeaderAlignment
        {
            get { return this.headerAlignment; }
            set
            {
                if (this.headerAlignment == value)
                {
                    return;
                }
                this.headerAlignment = value;
                this.OnPropertyChanged(ElementProperty.Text, null);
            }
        }

        [DefaultValue(TextAlignmentHorizontal.Default)]
        public TextAlignmentHorizontal HeaderAlignmentHorizontalImage
        {
            get { return this.headerAlignmentHorizontalImage; }
            set
            {
                if (this.headerAlignmentHorizontalImage == value)
                {
                    return;
                }
                this.headerAlignmentHorizontalImage = value;
                this.OnPropertyChanged(ElementProperty.ImageSize, null);
            }
        }

        [DefaultValue(VerticalAlignment.Center)]
        public VerticalAlignment HeaderAlignmentVerticalImage
        {
            get { return this.headerAlignmentVerticalImage; }
            set
            {
                if (this.headerAlignmentVerticalImage == value)
                {
                    return;
                }
                this.headerAlignmentVerticalImage = value;
                this.OnPropertyChanged(ElementProperty.ImageSize, null);
            }
        }

        [DefaultValue(null)]
        public Image Image
        {
            get { return this.image.Image; }
            set { this.image.SetImage(this, value); }
        }

        [DefaultValue(-1)]
        public int ImageIndex
        {
            get { return this.image.Index; }
            set { this.image.SetIndex(this, value); }
        }

        [DefaultValue("")]
        public string ImageKey
        {
            get { return this.image.Key; }
            set { this.image.SetKey(this, value); }
        }

        /// <summary>
        /// Font of the header: its own, else the control's group font, else FontDefault.
        /// </summary>
        public Font Font
        {
            get
            {
                if (this.font != null)
                {
                    return this.font;
                }
                BetterListView listView = this.ListView;
                return ((listView != null ? listView.FontGroups : null) ?? FontDefault);
            }
            set
            {
                if (object.ReferenceEquals(this.font, value))
                {
                    return;
                }
                this.font = value;
                this.OnPropertyChanged(ElementProperty.Text, null);
            }
        }

        // The designer writes the font only when the element has its own, so the rest follow the control.
        private bool ShouldSerializeFont()
        {
            return this.font != null;
        }

        public Color ForeColor
        {
            get { return this.foreColor; }
            set
            {
                if (this.foreColor == value)
                {
                    return;
                }
                this.foreColor = value;
                // HotTracking makes the control just redraw.
                this.OnPropertyChanged(ElementProperty.HotTracking, null);
            }
        }

        /// <summary>
        /// The items of the group are shown (when the layout allows collapsing groups).
        /// </summary>
        [DefaultValue(true)]
        public bool IsExpanded
        {
            get { return this.isExpanded; }
            set
            {
                if (this.isExpanded == value)
                {
                    return;
                }
                this.isExpanded = value;
                EventArgs eventArgs = (value ? (EventArgs)new BetterListViewGroupExpandEventArgs(this) : new BetterListViewGroupCollapseEventArgs(this));
                this.OnPropertyChanged(ElementProperty.GroupCollapse, !value, eventArgs);
            }
        }

        [DefaultValue(true)]
        public bool AllowShowExpandButton
        {
            get { return this.allowShowExpandButton; }
            set
            {
                if (this.allowShowExpandButton == value)
                {
                    return;
                }
                this.allowShowExpandButton = value;
                this.OnPropertyChanged(ElementProperty.Text, !value);
            }
        }

        /// <summary>
        /// Items added here get this group as their Group (and lose it when removed).
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewItemCollection Items
        {
            get { return this.items; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewToolTipInfoCollection ToolTips
        {
            get { return this.toolTips; }
        }

        /// <summary>
        /// Index in the control's Groups; -1 for the default group.
        /// </summary>
        [Browsable(false)]
        public BetterListViewAddress Address
        {
            get { return new BetterListViewAddress(this.Index, null, true); }
        }

        internal GroupItemCollection ItemsCollection
        {
            get { return this.items; }
        }

        /// <summary>
        /// Display index (in the control's list of shown items) of the group's first and last
        /// items; -1 when it shows none.
        /// </summary>
        internal int FirstItemIndex
        {
            get { return this.firstItemIndex; }
            set { this.firstItemIndex = value; }
        }

        internal int LastItemIndex
        {
            get { return this.lastItemIndex; }
            set { this.lastItemIndex = value; }
        }

        /// <summary>
        /// Index (in the control's list of selectable items) of the group's first and last
        /// selectable items; -1 when it has none.
        /// </summary>
        internal int FirstSelectableIndex
        {
            get { return this.firstSelectableIndex; }
            set { this.firstSelectableIndex = value; }
        }

        internal int LastSelectableIndex
        {
            get { return this.lastSelectableIndex; }
            set { this.lastSelectableIndex = value; }
        }

        /// <summary>
        /// How the layout arranged the group's items (columns, size).
        /// </summary>
        internal GroupLayout LayoutItems
        {
            get { return this.layoutItems; }
            set { this.layoutItems = value; }
        }

        private bool IsDefaultGroup
        {
            get { return this.defaultGroupOwner != null; }
        }

        /// <summary>
        /// The top-level items of the control in this group, in list order.
        /// </summary>
        internal ReadOnlyCollection<BetterListViewItem> GetItems(BetterListView listView)
        {
            List<BetterListViewItem> result = new List<BetterListViewItem>();
            if (listView != null)
            {
                foreach (BetterListViewItem item in listView.Items)
                {
                    if (this.Holds(item, listView))
                    {
                        result.Add(item);
                    }
                }
            }
            return result.AsReadOnly();
        }

        /// <summary>
        /// The items of the group with all their descendants, depth first.
        /// </summary>
        internal ReadOnlyCollection<BetterListViewItem> GetAllItems(BetterListView listView)
        {
            List<BetterListViewItem> result = new List<BetterListViewItem>();
            foreach (BetterListViewItem item in this.GetItems(listView))
            {
                result.Add(item);
                item.PopulateLines(true, ref result);
            }
            return result.AsReadOnly();
        }

        /// <summary>
        /// The items of the group that are not hidden (Visible), in list order.
        /// </summary>
        internal ReadOnlyCollection<BetterListViewItem> GetItemsInView(BetterListView listView)
        {
            List<BetterListViewItem> result = new List<BetterListViewItem>();
            foreach (BetterListViewItem item in this.GetItems(listView))
            {
                if (item.Visible)
                {
                    result.Add(item);
                }
            }
            return result.AsReadOnly();
        }

        /// <summary>
        /// Gives a newly added group empty layout data.
        /// </summary>
        internal void LayoutInitialize()
        {
            this.layoutBounds = new BetterListViewGroupBounds();
            this.layoutItems = GroupLayout.Empty;
            this.LayoutIndex = -1;
            this.SelectionIndex = -1;
        }

        /// <summary>
        /// Drops measurements that depend on the font; the group caches none itself.
        /// </summary>
        internal void ResetFontAndStringSize()
        {
        }

        // The default group holds the items without a group of this control.
        private bool Holds(BetterListViewItem item, BetterListView listView)
        {
            BetterListViewGroup itemGroup = item.Group;
            if (this.IsDefaultGroup)
            {
                return (itemGroup == null || !object.ReferenceEquals(itemGroup.ListView, listView));
            }
            return object.ReferenceEquals(itemGroup, this);
        }

        public IEnumerator<BetterListViewItem> GetEnumerator()
        {
            BetterListView listView = this.ListView;
            IEnumerable<BetterListViewItem> items = (listView != null ? (IEnumerable<BetterListViewItem>)this.GetItems(listView) : this.items);
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        ViewState IBetterListViewStateElement.State
        {
            get { return this.ViewState; }
        }

        bool IBetterListViewStateElement.IsDisplayed
        {
            get { return this.IsShown; }
        }

        bool IBetterListViewStateElement.IsVisible
        {
            get { return this.IsShown; }
        }

        bool IBetterListViewStateElement.VisibleInView
        {
            get { return this.IsShown; }
        }

        bool IBetterListViewStateElement.Selection
        {
            get { return this.IsIncluded; }
        }

        void IBetterListViewStateElement.OnStateChanged(ViewAction action)
        {
            this.ApplyViewAction(action);
        }

        BetterListViewElementBoundsBase IBetterListViewLayoutElementDisplayable.LayoutBounds
        {
            get { return this.layoutBounds; }
            set { this.layoutBounds = value; }
        }

        int IBetterListViewLayoutElementDisplayable.LayoutIndex
        {
            get { return this.LayoutIndex; }
            set { this.LayoutIndex = value; }
        }

        int IBetterListViewLayoutElementSelectable.SelectionIndex
        {
            get { return this.SelectionIndex; }
            set { this.SelectionIndex = value; }
        }

        public override string ToString()
        {
            return this.header;
        }
    }
}
