namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    /// <summary>
    /// An item of the list. Its text and image are those of sub-item 0; it can belong to a group,
    /// have child items (shown as a tree in Details view) and a check box.
    /// </summary>
    public class BetterListViewItem : BetterListViewElementBase, IBetterListViewStateElement, IBetterListViewLayoutElementDisplayable, IBetterListViewLayoutElementSelectable
    {
        private BetterListViewSubItemCollection subItems;
        private BetterListViewItemCollection childItems;
        private BetterListViewGroup group;
        private Font font;
        private Color foreColor = Color.Empty;
        private Color backColor = Color.Empty;
        private CheckState checkState = CheckState.Unchecked;
        private BetterListViewCheckBoxAppearance checkBoxAppearance = BetterListViewCheckBoxAppearance.CheckBox;
        private bool checkEnabled = true;
        private bool selectable = true;
        private bool childItemsSelectable = true;
        private bool isExpanded;
        private bool allowShowExpandButton = true;
        private bool visible = true;
        private BetterListViewDragDropDisplay customDropDisplayInternal = BetterListViewDragDropDisplay.Default;
        private BetterListViewDragDropDisplay customDropDisplayExternal = BetterListViewDragDropDisplay.Default;
        private object value;
        private BetterListViewSearchHighlight searchHighlight = BetterListViewSearchHighlight.Empty;
        private readonly BetterListViewToolTipInfoCollection toolTips = new BetterListViewToolTipInfoCollection();
        private BetterListViewElementBoundsBase layoutBounds = new BetterListViewItemBounds(1);
        // The image resized for drawing while the control caches images, and the image it was made from.
        private Image cachedImage;
        private Image cachedImageSource;

        #region Constructors

        public BetterListViewItem()
            : this(null, null, null, -1, null, null)
        {
        }

        public BetterListViewItem(BetterListViewGroup group)
            : this(null, null, null, -1, null, group)
        {
        }

        public BetterListViewItem(Image image)
            : this(null, null, image, -1, null, null)
        {
        }

        public BetterListViewItem(string text)
            : this(new string[] { text }, null, null, -1, null, null)
        {
        }

        /// <summary>
        /// The first text is the item's, the others those of further sub-items.
        /// </summary>
        public BetterListViewItem(string[] items)
            : this(items, null, null, -1, null, null)
        {
        }

        public BetterListViewItem(BetterListViewSubItem[] subItems, int imageIndex)
            : this(null, subItems, null, imageIndex, null, null)
        {
        }

        public BetterListViewItem(BetterListViewSubItem[] subItems, string imageKey)
            : this(null, subItems, null, -1, imageKey, null)
        {
        }

        public BetterListViewItem(Image image, string text)
            : this(new string[] { text }, null, image, -1, null, null)
        {
        }

        public BetterListViewItem(Image image, string[] items)
            : this(items, null, image, -1, null, null)
        {
        }

        public BetterListViewItem(string text, BetterListViewGroup group)
            : this(new string[] { text }, null, null, -1, null, group)
        {
        }

        public BetterListViewItem(string text, int imageIndex)
            : this(new string[] { text }, null, null, imageIndex, null, null)
        {
        }

        public BetterListViewItem(string text, string imageKey)
            : this(new string[] { text }, null, null, -1, imageKey, null)
        {
        }

        public BetterListViewItem(string[] items, BetterListViewGroup group)
            : this(items, null, null, -1, null, group)
        {
        }

        public BetterListViewItem(string[] items, int imageIndex)
            : this(items, null, null, imageIndex, null, null)
        {
        }

        public BetterListViewItem(string[] items, string imageKey)
            : this(items, null, null, -1, imageKey, null)
        {
        }

        public BetterListViewItem(BetterListViewSubItem[] subItems, int imageIndex, BetterListViewGroup group)
            : this(null, subItems, null, imageIndex, null, group)
        {
        }

        public BetterListViewItem(BetterListViewSubItem[] subItems, string imageKey, BetterListViewGroup group)
            : this(null, subItems, null, -1, imageKey, group)
        {
        }

        public BetterListViewItem(string text, int imageIndex, BetterListViewGroup group)
            : this(new string[] { text }, null, null, imageIndex, null, group)
        {
        }

        public BetterListViewItem(string text, string imageKey, BetterListViewGroup group)
            : this(new string[] { text }, null, null, -1, imageKey, group)
        {
        }

        public BetterListViewItem(string[] items, int imageIndex, BetterListViewGroup group)
            : this(items, null, null, imageIndex, null, group)
        {
        }

        public BetterListViewItem(string[] items, string imageKey, BetterListViewGroup group)
            : this(items, null, null, -1, imageKey, group)
        {
        }

        public BetterListViewItem(string[] items, int imageIndex, Color foreColor, Color backColor, Font font)
            : this(items, imageIndex, foreColor, backColor, font, null)
        {
        }

        public BetterListViewItem(string[] items, string imageKey, Color foreColor, Color backColor, Font font)
            : this(items, imageKey, foreColor, backColor, font, null)
        {
        }

        public BetterListViewItem(string[] items, int imageIndex, Color foreColor, Color backColor, Font font, BetterListViewGroup group)
            : this(items, null, null, imageIndex, null, group)
        {
            this.foreColor = foreColor;
            this.backColor = backColor;
            this.font = font;
        }

        public BetterListViewItem(string[] items, string imageKey, Color foreColor, Color backColor, Font font, BetterListViewGroup group)
            : this(items, null, null, -1, imageKey, group)
        {
            this.foreColor = foreColor;
            this.backColor = backColor;
            this.font = font;
        }

        // Every constructor ends here; the item always gets sub-item 0.
        private BetterListViewItem(string[] texts, BetterListViewSubItem[] subItems, Image image, int imageIndex, string imageKey, BetterListViewGroup group)
        {
            this.subItems = new BetterListViewSubItemCollection(this);
            this.childItems = new BetterListViewItemCollection(this, true);
            if (texts != null)
            {
                foreach (string text in texts)
                {
                    this.subItems.Add(new BetterListViewSubItem(text));
                }
            }
            if (subItems != null)
            {
                this.subItems.AddRange(subItems);
            }
            if (this.subItems.Count == 0)
            {
                this.subItems.Add(new BetterListViewSubItem());
            }
            BetterListViewSubItem first = this.subItems[0];
            first.Image = image;
            if (imageIndex != -1)
            {
                first.ImageIndex = imageIndex;
            }
            if (!string.IsNullOrEmpty(imageKey))
            {
                first.ImageKey = imageKey;
            }
            this.Group = group;
        }

        #endregion

        #region Content

        // Hidden from a designer: every item is made with sub-item 0, whose Text and images the
        // designer writes through the item, so writing the sub-items too would add it twice.
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewSubItemCollection SubItems
        {
            get { return this.subItems; }
        }

        /// <summary>
        /// The text of sub-item 0.
        /// </summary>
        [DefaultValue("")]
        public string Text
        {
            get { return (this.subItems.Count != 0 ? this.subItems[0].Text : string.Empty); }
            set { this.FirstSubItem.Text = value; }
        }

        /// <summary>
        /// The image of sub-item 0; takes precedence over ImageIndex and ImageKey.
        /// </summary>
        [DefaultValue(null)]
        public Image Image
        {
            get { return (this.subItems.Count != 0 ? this.subItems[0].Image : null); }
            set { this.FirstSubItem.Image = value; }
        }

        [DefaultValue(-1)]
        public int ImageIndex
        {
            get { return (this.subItems.Count != 0 ? this.subItems[0].ImageIndex : -1); }
            set { this.FirstSubItem.ImageIndex = value; }
        }

        [DefaultValue("")]
        public string ImageKey
        {
            get { return (this.subItems.Count != 0 ? this.subItems[0].ImageKey : string.Empty); }
            set { this.FirstSubItem.ImageKey = value; }
        }

        [Browsable(false)]
        public TextAlignmentHorizontal AlignHorizontalImage
        {
            get { return (this.subItems.Count != 0 ? this.subItems[0].AlignHorizontalImage : TextAlignmentHorizontal.Default); }
        }

        [Browsable(false)]
        public VerticalAlignment AlignVerticalImage
        {
            get { return (this.subItems.Count != 0 ? this.subItems[0].AlignVerticalImage : VerticalAlignment.Center); }
        }

        /// <summary>
        /// Font of the item's texts (unless a sub-item has its own); null uses the control's
        /// item font.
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
                return ((listView != null ? listView.FontItems : null) ?? Control.DefaultFont);
            }
            set
            {
                if (object.ReferenceEquals(this.font, value))
                {
                    return;
                }
                this.font = value;
                foreach (BetterListViewSubItem subItem in this.subItems)
                {
                    subItem.OnFontChanged();
                }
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

        public Color BackColor
        {
            get { return this.backColor; }
            set
            {
                if (this.backColor == value)
                {
                    return;
                }
                this.backColor = value;
                this.OnPropertyChanged(ElementProperty.HotTracking, null);
            }
        }

        /// <summary>
        /// A value of the item's own (e.g. from a bound data source); read by SelectedValue.
        /// </summary>
        [DefaultValue(null)]
        [TypeConverter(typeof(StringConverter))]
        public object Value
        {
            get
            {
                // An item of a bound list without a value of its own reads it through ValueMember
                // (without one, the value is the bound object itself).
                BetterListView listView = this.ListView;
                return (this.value == null && listView != null && listView.DataSource != null) ? listView.GetDataValue(this.Index, 0) : this.value;
            }
            set { this.value = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewToolTipInfoCollection ToolTips
        {
            get { return this.toolTips; }
        }

        #endregion

        #region Group and hierarchy

        /// <summary>
        /// The group the item is shown in; null for the default group.
        /// </summary>
        [DefaultValue(null)]
        public BetterListViewGroup Group
        {
            get { return this.group; }
            set
            {
                if (object.ReferenceEquals(this.group, value))
                {
                    return;
                }
                BetterListViewGroup oldGroup = this.group;
                this.group = value;
                // The groups' item lists follow unless their AutoUpdate is off; they compare
                // Group first, so they do not call back here.
                if (oldGroup != null && oldGroup.ItemsCollection.AutoUpdate && oldGroup.Items.Contains(this))
                {
                    oldGroup.Items.Remove(this);
                }
                if (value != null && value.ItemsCollection.AutoUpdate && !value.Items.Contains(this))
                {
                    value.Items.Add(this);
                }
                this.OnPropertyChanged(ElementProperty.GroupMembership, oldGroup);
            }
        }

        [Browsable(false)]
        public BetterListViewReadOnlyGroupSet GroupMembership
        {
            get { return new BetterListViewReadOnlyGroupSet(this.group != null ? new BetterListViewGroup[] { this.group } : new BetterListViewGroup[0]); }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BetterListViewItemCollection ChildItems
        {
            get { return this.childItems; }
        }

        /// <summary>
        /// The item whose child this item is, or null for a top-level item.
        /// </summary>
        [Browsable(false)]
        public BetterListViewItem Parent
        {
            get
            {
                BetterListViewItemCollection collection = this.OwnerCollection as BetterListViewItemCollection;
                return (collection != null ? collection.ParentItem : null);
            }
        }

        /// <summary>
        /// Nesting depth: 0 for a top-level item.
        /// </summary>
        [Browsable(false)]
        public int Level
        {
            get
            {
                int level = 0;
                for (BetterListViewItem parent = this.Parent; parent != null; parent = parent.Parent)
                {
                    level++;
                }
                return level;
            }
        }

        /// <summary>
        /// Index under the parent item, or in Items under the group (or null for the default
        /// group).
        /// </summary>
        [Browsable(false)]
        public BetterListViewAddress Address
        {
            get
            {
                BetterListViewItem parent = this.Parent;
                if (parent != null)
                {
                    return new BetterListViewAddress(this.Index, parent.Address);
                }
                return new BetterListViewAddress(this.Index, this.group != null ? this.group.Address : null);
            }
        }

        /// <summary>
        /// Child items are shown (Details view).
        /// </summary>
        [DefaultValue(false)]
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
                this.OnPropertyChanged(ElementProperty.GroupCollapse, !value);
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
                this.OnPropertyChanged(ElementProperty.ItemLayout, !value);
            }
        }

        /// <summary>
        /// An expand button is drawn: allowed and there are child items.
        /// </summary>
        [Browsable(false)]
        public bool ShowsExpandButton
        {
            get { return this.allowShowExpandButton && this.childItems.Count != 0; }
        }

        [DefaultValue(true)]
        public bool Visible
        {
            get { return this.visible; }
            set
            {
                if (this.visible == value)
                {
                    return;
                }
                this.visible = value;
                // Hiding changes which items are laid out.
                this.OnPropertyChanged(ElementProperty.ItemLayout, !value);
            }
        }

        #endregion

        #region Selection and check box

        /// <summary>
        /// The item can be selected (and focused).
        /// </summary>
        [DefaultValue(true)]
        public bool Selectable
        {
            get { return this.selectable; }
            set
            {
                if (this.selectable == value)
                {
                    return;
                }
                this.selectable = value;
                this.OnPropertyChanged(ElementProperty.ItemLayout, !value);
            }
        }

        /// <summary>
        /// The child items can be selected.
        /// </summary>
        [DefaultValue(true)]
        public bool ChildItemsSelectable
        {
            get { return this.childItemsSelectable; }
            set
            {
                if (this.childItemsSelectable == value)
                {
                    return;
                }
                this.childItemsSelectable = value;
                this.OnPropertyChanged(ElementProperty.ItemLayout, !value);
            }
        }

        /// <summary>
        /// Selectable itself and through every ancestor.
        /// </summary>
        [Browsable(false)]
        public bool IsSelectableEffective
        {
            get
            {
                if (!this.selectable)
                {
                    return false;
                }
                BetterListViewItem parent = this.Parent;
                return (parent == null || (parent.ChildItemsSelectable && parent.IsSelectableEffective));
            }
        }

        /// <summary>
        /// The item that is selected in place of this one: itself when selectable, else the
        /// nearest selectable ancestor (null if none).
        /// </summary>
        [Browsable(false)]
        public BetterListViewItem SelectableItem
        {
            get
            {
                for (BetterListViewItem item = this; item != null; item = item.Parent)
                {
                    if (item.IsSelectableEffective)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        [Browsable(false)]
        public bool Selected
        {
            get
            {
                BetterListView listView = this.ListView;
                return (listView != null && listView.SelectedItems.Contains(this));
            }
        }

        /// <summary>
        /// Focus can move between the item's sub-items (it has more than one).
        /// </summary>
        [Browsable(false)]
        public bool HasSubItemFocus
        {
            get { return this.subItems.Count > 1; }
        }

        /// <summary>
        /// The item takes part in mouse interaction (the control is enabled).
        /// </summary>
        [Browsable(false)]
        public bool IsEnabled
        {
            get
            {
                BetterListView listView = this.ListView;
                return (listView == null || listView.Enabled);
            }
        }

        [DefaultValue(CheckState.Unchecked)]
        public CheckState CheckState
        {
            get { return this.checkState; }
            set { this.SetCheckState(value, BetterListViewCheckStateChangeMode.UserCode, false); }
        }

        [DefaultValue(BetterListViewCheckBoxAppearance.CheckBox)]
        public BetterListViewCheckBoxAppearance CheckBoxAppearance
        {
            get { return this.checkBoxAppearance; }
            set
            {
                if (this.checkBoxAppearance == value)
                {
                    return;
                }
                this.checkBoxAppearance = value;
                this.OnPropertyChanged(ElementProperty.ItemLayout, null);
            }
        }

        /// <summary>
        /// False makes the check box read-only for the user.
        /// </summary>
        [DefaultValue(true)]
        public bool CheckEnabled
        {
            get { return this.checkEnabled; }
            set
            {
                if (this.checkEnabled == value)
                {
                    return;
                }
                this.checkEnabled = value;
                this.OnPropertyChanged(ElementProperty.Visibility, null);
            }
        }

        /// <summary>
        /// How a drag within the control shows over this item; Default uses the control's setting.
        /// </summary>
        [DefaultValue(BetterListViewDragDropDisplay.Default)]
        public BetterListViewDragDropDisplay CustomDropDisplayInternal
        {
            get { return this.customDropDisplayInternal; }
            set { this.customDropDisplayInternal = value; }
        }

        /// <summary>
        /// How a drag from outside shows over this item; Default uses the control's setting.
        /// </summary>
        [DefaultValue(BetterListViewDragDropDisplay.Default)]
        public BetterListViewDragDropDisplay CustomDropDisplayExternal
        {
            get { return this.customDropDisplayExternal; }
            set { this.customDropDisplayExternal = value; }
        }

        /// <summary>
        /// The part of the text marked by the last search.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewSearchHighlight SearchHighlight
        {
            get { return this.searchHighlight; }
            set
            {
                value = (value ?? BetterListViewSearchHighlight.Empty);
                if (this.searchHighlight == value)
                {
                    return;
                }
                this.searchHighlight = value;
                this.OnPropertyChanged(ElementProperty.HotTracking, null);
            }
        }

        /// <summary>
        /// Sets the check state; quiet skips telling the control (and so the ItemChecked event).
        /// </summary>
        internal void SetCheckState(CheckState checkState, BetterListViewCheckStateChangeMode mode, bool quiet)
        {
            if (this.checkState == checkState)
            {
                return;
            }
            CheckState oldValue = this.checkState;
            this.checkState = checkState;
            if (!quiet)
            {
                this.OnPropertyChanged(ElementProperty.ItemCheck, oldValue, new BetterListViewItemCheckedEventArgs(this));
            }
        }

        #endregion

        #region Layout

        internal BetterListViewItemBounds LayoutBoundsItem
        {
            get { return (BetterListViewItemBounds)this.layoutBounds; }
        }

        /// <summary>
        /// Gives a newly added item (or one entering a new view) empty layout data.
        /// </summary>
        internal void LayoutInitialize()
        {
            this.layoutBounds = new BetterListViewItemBounds(Math.Max(1, this.subItems.Count));
            this.LayoutIndex = -1;
            this.SelectionIndex = -1;
        }

        /// <summary>
        /// Drops measurements that depend on the images; the item caches none itself, the
        /// layouts measure afresh.
        /// </summary>
        internal void ResetCachedSize()
        {
        }

        /// <summary>
        /// The image resized to the size, kept for the next drawing; made again when the image or
        /// the size changes.
        /// </summary>
        internal Image GetCachedImage(Image image, Size size)
        {
            if (this.cachedImage == null || !object.ReferenceEquals(this.cachedImageSource, image) || this.cachedImage.Size != size)
            {
                this.InvalidateImage();
                this.cachedImage = new Bitmap(image, size);
                this.cachedImageSource = image;
            }
            return this.cachedImage;
        }

        /// <summary>
        /// Drops the resized copy of the image.
        /// </summary>
        internal void InvalidateImage()
        {
            if (this.cachedImage != null)
            {
                this.cachedImage.Dispose();
                this.cachedImage = null;
                this.cachedImageSource = null;
            }
        }

        /// <summary>
        /// Appends the child items (with all their descendants when recursive) to the list.
        /// </summary>
        internal void PopulateLines(bool recursive, ref List<BetterListViewItem> items)
        {
            foreach (BetterListViewItem child in this.childItems)
            {
                items.Add(child);
                if (recursive)
                {
                    child.PopulateLines(true, ref items);
                }
            }
        }

        ViewState IBetterListViewStateElement.State
        {
            get { return this.ViewState; }
        }

        // Laid out in the display list (scrolled into view or not); EnsureVisible scrolls to such items.
        bool IBetterListViewStateElement.IsDisplayed
        {
            get { return this.IsIncluded; }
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

        #endregion

        private BetterListViewSubItem FirstSubItem
        {
            get
            {
                if (this.subItems.Count == 0)
                {
                    this.subItems.Add(new BetterListViewSubItem());
                }
                return this.subItems[0];
            }
        }

        public override string ToString()
        {
            return this.Text;
        }
    }
}
