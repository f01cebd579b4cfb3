/*
 * A column of the list, holding its header text, image, alignment, font, width limits, sort
 * preference, header style and data-binding member names. Most setters skip work when the value is
 * unchanged and otherwise call OnPropertyChanged with an ElementProperty kind and the old value,
 * which tells the owner what to redo. Width changes all pass through SetWidthInternal, which
 * clamps to MinimumWidth..MaximumWidth and can attach ColumnWidthChanged arguments. Sort order,
 * header style and font fall back to the owning control when the column has no setting or no
 * control. Layout code reaches the bounds and layout index only through the explicit interface
 * members.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    /// <summary>
    /// A column of the Details view: header text and image, width limits, sorting behavior and
    /// the data members it shows when the control is data bound.
    /// </summary>
    public class BetterListViewColumnHeader : BetterListViewElementBase, IBetterListViewStateElement, IBetterListViewLayoutElementDisplayable
    {
        /// <summary>
        /// Serves as both the starting width and the designer's default value, so the two stay in
        /// step.
        /// </summary>
        private const int DefaultWidth = 60;

        private string text = string.Empty;
        private int width = DefaultWidth;
        private int minimumWidth;
        /// <summary>
        /// int.MaxValue means no upper limit in practice.
        /// </summary>
        private int maximumWidth = int.MaxValue;
        private bool allowResize = true;
        private bool smoothResize = true;
        private bool visible = true;
        private bool preferredSortOrderAscending = true;
        private BetterListViewColumnHeaderStyle style = BetterListViewColumnHeaderStyle.None;
        private TextAlignmentHorizontal alignHorizontal = TextAlignmentHorizontal.Default;
        private TextAlignmentHorizontal alignHorizontalImage = TextAlignmentHorizontal.Default;
        private VerticalAlignment alignVerticalImage = VerticalAlignment.Center;
        /// <summary>
        /// Holds the image, image index and image key together; each setter passes this column so
        /// the holder can report the change.
        /// </summary>
        private readonly ElementImage image = new ElementImage();
        private Font font;
        private string displayMember = string.Empty;
        private string valueMember = string.Empty;
        private readonly BetterListViewToolTipInfoCollection toolTips = new BetterListViewToolTipInfoCollection();
        /// <summary>
        /// Replaced with a fresh instance by LayoutInitialize when the column is added.
        /// </summary>
        private BetterListViewElementBoundsBase layoutBounds = new BetterListViewColumnHeaderBounds();

        public BetterListViewColumnHeader()
        {
        }

        public BetterListViewColumnHeader(string text)
        {
            // A null text becomes empty, so Text and ToString never return null.
            this.text = (text ?? string.Empty);
        }

        public BetterListViewColumnHeader(string text, int width)
            : this(text)
        {
            // Stored directly, so this constructor neither clamps the width to the limits nor
            // reports a change.
            this.width = width;
        }

        [DefaultValue("")]
        public string Text
        {
            get { return this.text; }
            set
            {
                value = (value ?? string.Empty);
                // Assigning the same text again returns early and reports nothing.
                if (this.text == value)
                {
                    return;
                }
                string oldValue = this.text;
                this.text = value;
                this.OnPropertyChanged(ElementProperty.Text, oldValue);
            }
        }

        [DefaultValue(DefaultWidth)]
        public int Width
        {
            get { return this.width; }
            // Goes through SetWidthInternal with source Unknown and the event on, so the value is
            // clamped; with limits 20..100, setting 150 stores 100.
            set { this.SetWidthInternal(value, BetterListViewColumnWidthChangeSource.Unknown, true); }
        }

        [DefaultValue(0)]
        public int MinimumWidth
        {
            get { return this.minimumWidth; }
            set
            {
                // Only negatives are rejected; a minimum above MaximumWidth is accepted, and the
                // clamp in SetWidthInternal then lets the minimum win.
                Guard.RequireBoolTrue(value >= 0, "value");
                this.minimumWidth = value;
                // Raising the minimum above the current width widens the column through Width, so
                // the change is reported and can raise ColumnWidthChanged.
                if (this.width < value)
                {
                    this.Width = value;
                }
            }
        }

        [DefaultValue(int.MaxValue)]
        public int MaximumWidth
        {
            get { return this.maximumWidth; }
            set
            {
                Guard.RequireBoolTrue(value >= 0, "value");
                this.maximumWidth = value;
                // Lowering the maximum below the current width narrows the column through Width,
                // with the same reporting as a minimum change.
                if (this.width > value)
                {
                    this.Width = value;
                }
            }
        }

        /// <summary>
        /// The user can resize the column by dragging its border.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowResize
        {
            get { return this.allowResize; }
            set { this.allowResize = value; }
        }

        /// <summary>
        /// Items are laid out again while the column is dragged wider or narrower, not only when
        /// the mouse is released.
        /// </summary>
        [DefaultValue(true)]
        public bool SmoothResize
        {
            get { return this.smoothResize; }
            set { this.smoothResize = value; }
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
                // A visibility change is reported as an item layout change; the old value passed
                // is the previous visibility, which is !value.
                this.OnPropertyChanged(ElementProperty.ItemLayout, !value);
            }
        }

        /// <summary>
        /// How the header reacts to clicks; None uses the control's HeaderStyle.
        /// </summary>
        [DefaultValue(BetterListViewColumnHeaderStyle.None)]
        public BetterListViewColumnHeaderStyle Style
        {
            get { return this.style; }
            set
            {
                if (this.style == value)
                {
                    return;
                }
                BetterListViewColumnHeaderStyle oldValue = this.style;
                this.style = value;
                // The old style is passed along so the change can be compared against it.
                this.OnPropertyChanged(ElementProperty.ControlStyle, oldValue);
            }
        }

        /// <summary>
        /// The order a click sorts by first.
        /// </summary>
        [DefaultValue(true)]
        public bool PreferredSortOrderAscending
        {
            get { return this.preferredSortOrderAscending; }
            set { this.preferredSortOrderAscending = value; }
        }

        /// <summary>
        /// The order the control sorts this column by; None when it is not a sort column.
        /// </summary>
        [Browsable(false)]
        public BetterListViewSortOrder SortOrder
        {
            get
            {
                BetterListView listView = this.ListView;
                // A column not attached to a control, or whose index is not in the control's sort
                // list, reports None rather than asking the sort list.
                if (listView == null || !listView.SortList.Contains(this.Index))
                {
                    return BetterListViewSortOrder.None;
                }
                return listView.SortList.GetSortOrder(this.Index);
            }
        }

        [DefaultValue(TextAlignmentHorizontal.Default)]
        public TextAlignmentHorizontal AlignHorizontal
        {
            get { return this.alignHorizontal; }
            set
            {
                if (this.alignHorizontal == value)
                {
                    return;
                }
                this.alignHorizontal = value;
                // Text alignment is reported as a Text change with no old value, since it affects
                // how the text is measured and placed.
                this.OnPropertyChanged(ElementProperty.Text, null);
            }
        }

        [DefaultValue(TextAlignmentHorizontal.Default)]
        public TextAlignmentHorizontal AlignHorizontalImage
        {
            get { return this.alignHorizontalImage; }
            set
            {
                if (this.alignHorizontalImage == value)
                {
                    return;
                }
                this.alignHorizontalImage = value;
                // Image alignment is reported as an ImageSize change with no old value.
                this.OnPropertyChanged(ElementProperty.ImageSize, null);
            }
        }

        [DefaultValue(VerticalAlignment.Center)]
        public VerticalAlignment AlignVerticalImage
        {
            get { return this.alignVerticalImage; }
            set
            {
                if (this.alignVerticalImage == value)
                {
                    return;
                }
                this.alignVerticalImage = value;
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
        /// Font of the header text: its own, else the control's column font.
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
                // Falls back from the column's own font to the control's FontColumns, then to
                // Control.DefaultFont when there is no control or it has none.
                return ((listView != null ? listView.FontColumns : null) ?? Control.DefaultFont);
            }
            set
            {
                // Compares references, so assigning a different but equal Font instance still
                // counts as a change and is reported.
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

        /// <summary>
        /// The data member shown in this column when the control is data bound.
        /// </summary>
        [DefaultValue("")]
        public string DisplayMember
        {
            get { return this.displayMember; }
            set
            {
                value = (value ?? string.Empty);
                if (this.displayMember == value)
                {
                    return;
                }
                this.displayMember = value;
                // Reported as a Value change, since the member decides what the column shows when
                // bound.
                this.OnPropertyChanged(ElementProperty.Value, null);
            }
        }

        [Browsable(false)]
        public BindingMemberInfo DisplayMemberBinding
        {
            // A new BindingMemberInfo is built from the string on every read.
            get { return new BindingMemberInfo(this.displayMember); }
        }

        /// <summary>
        /// The data member that sub-item values of this column are written back to.
        /// </summary>
        [DefaultValue("")]
        public string ValueMember
        {
            get { return this.valueMember; }
            // Unlike DisplayMember, changing this member reports nothing.
            set { this.valueMember = (value ?? string.Empty); }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewToolTipInfoCollection ToolTips
        {
            get { return this.toolTips; }
        }

        /// <summary>
        /// The style in effect in the given control: the column's own, else the control's
        /// HeaderStyle (None there makes the header unclickable).
        /// </summary>
        internal BetterListViewColumnHeaderStyle GetColumnHeaderStyle(BetterListView listView)
        {
            // An explicit style is returned as is, and so is None when there is no control.
            // Example: style None with a control whose HeaderStyle is not None gives Clickable.
            if (this.style != BetterListViewColumnHeaderStyle.None || listView == null)
            {
                return this.style;
            }
            return (listView.HeaderStyle == BetterListViewHeaderStyle.None ? BetterListViewColumnHeaderStyle.None : BetterListViewColumnHeaderStyle.Clickable);
        }

        /// <summary>
        /// Sets the width within MinimumWidth..MaximumWidth; raiseEvent has the control raise
        /// ColumnWidthChanged.
        /// </summary>
        internal void SetWidthInternal(int width, BetterListViewColumnWidthChangeSource source, bool raiseEvent)
        {
            // Min is applied last, so it beats max: with limits 30..200, 250 becomes 200 and 10
            // becomes 30; with limits 80..50, any width becomes 80.
            width = Math.Max(Math.Min(width, this.maximumWidth), this.minimumWidth);
            // Compares after clamping, so a request that clamps to the current width is ignored.
            if (this.width == width)
            {
                return;
            }
            int oldValue = this.width;
            this.width = width;
            // When raiseEvent is false, EventArgs.Empty is passed instead of ColumnWidthChanged
            // arguments.
            EventArgs eventArgs = (raiseEvent ? new BetterListViewColumnWidthChangedEventArgs(this, source) : EventArgs.Empty);
            this.OnPropertyChanged(ElementProperty.ItemLayout, oldValue, eventArgs);
        }

        /// <summary>
        /// Gives a newly added column empty layout data.
        /// </summary>
        internal void LayoutInitialize()
        {
            this.layoutBounds = new BetterListViewColumnHeaderBounds();
            // Clears both bounds and layout index so nothing from an earlier layout carries into
            // the new one.
            this.LayoutIndex = -1;
        }

        /// <summary>
        /// Drops measurements that depend on the font; the column caches none itself.
        /// </summary>
        internal void ResetFontAndStringSize()
        {
        }

        ViewState IBetterListViewStateElement.State
        {
            get { return this.ViewState; }
        }

        /// <summary>
        /// IsDisplayed, IsVisible and VisibleInView all report IsShown, so a column has a single
        /// notion of being shown.
        /// </summary>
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

        /// <summary>
        /// Selection maps to IsIncluded.
        /// </summary>
        bool IBetterListViewStateElement.Selection
        {
            get { return this.IsIncluded; }
        }

        /// <summary>
        /// State changes are forwarded to ApplyViewAction.
        /// </summary>
        void IBetterListViewStateElement.OnStateChanged(ViewAction action)
        {
            this.ApplyViewAction(action);
        }

        /// <summary>
        /// Layout code reads and replaces the bounds only through this interface; they are not
        /// public on the column.
        /// </summary>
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

        public override string ToString()
        {
            // Never null, because the constructors and the Text setter turn null into an empty
            // string.
            return this.text;
        }
    }
}
