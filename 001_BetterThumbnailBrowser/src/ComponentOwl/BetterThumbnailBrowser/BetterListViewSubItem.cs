namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    /// <summary>
    /// One cell of an item: sub-item 0 is the item's own column, the others show in the further
    /// Details columns. Unset font and colors come from the item.
    /// </summary>
    public class BetterListViewSubItem : BetterListViewElementBase
    {
        private string text = string.Empty;
        private readonly ElementImage image = new ElementImage();
        private Font font;
        private Color foreColor = Color.Empty;
        private Color backColor = Color.Empty;
        private TextAlignmentHorizontal alignHorizontal = TextAlignmentHorizontal.Default;
        private TextAlignmentHorizontal alignHorizontalImage = TextAlignmentHorizontal.Default;
        private VerticalAlignment alignVerticalImage = VerticalAlignment.Center;
        private CheckState checkState = CheckState.Unchecked;
        private BetterListViewCheckBoxAppearance checkBoxAppearance = BetterListViewCheckBoxAppearance.Hide;
        private bool checkEnabled = true;
        private readonly BetterListViewToolTipInfoCollection toolTips = new BetterListViewToolTipInfoCollection();

        public BetterListViewSubItem()
        {
        }

        public BetterListViewSubItem(string text)
        {
            this.text = (text ?? string.Empty);
        }

        public BetterListViewSubItem(Image image, string text)
            : this(text)
        {
            // A new sub-item is in no collection, so the change is reported to no one.
            this.image.SetImage(this, image);
        }

        public BetterListViewSubItem(string text, Color foreColor, Color backColor, Font font)
            : this(text)
        {
            this.foreColor = foreColor;
            this.backColor = backColor;
            this.font = font;
        }

        /// <summary>
        /// The item this sub-item belongs to, or null.
        /// </summary>
        [Browsable(false)]
        public BetterListViewItem Item
        {
            get
            {
                BetterListViewSubItemCollection collection = this.OwnerCollection as BetterListViewSubItemCollection;
                return (collection != null ? collection.OwnerItem : null);
            }
        }

        [DefaultValue("")]
        public virtual string Text
        {
            get { return this.text; }
            set
            {
                value = (value ?? string.Empty);
                if (this.text == value)
                {
                    return;
                }
                string oldValue = this.text;
                this.text = value;
                // Value covers remeasuring, resorting and writing back to a bound source.
                this.OnPropertyChanged(ElementProperty.Value, oldValue);
            }
        }

        /// <summary>
        /// An image of its own; takes precedence over ImageIndex and ImageKey.
        /// </summary>
        [DefaultValue(null)]
        public Image Image
        {
            get { return this.image.Image; }
            set { this.image.SetImage(this, value); }
        }

        /// <summary>
        /// Index of the image in the control's image list; -1 for none. Setting it clears ImageKey.
        /// </summary>
        [DefaultValue(-1)]
        public int ImageIndex
        {
            get { return this.image.Index; }
            set { this.image.SetIndex(this, value); }
        }

        /// <summary>
        /// Key of the image in the control's image list; empty for none. Setting it clears
        /// ImageIndex.
        /// </summary>
        [DefaultValue("")]
        public string ImageKey
        {
            get { return this.image.Key; }
            set { this.image.SetKey(this, value); }
        }

        /// <summary>
        /// The font of the text: its own, else the item's.
        /// </summary>
        public Font Font
        {
            get
            {
                if (this.font != null)
                {
                    return this.font;
                }
                BetterListViewItem item = this.Item;
                if (item != null)
                {
                    return item.Font;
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
                this.OnFontChanged();
            }
        }

        // The designer writes the font only when the element has its own, so the rest follow the control.
        private bool ShouldSerializeFont()
        {
            return this.font != null;
        }

        /// <summary>
        /// Color of the text; Color.Empty uses the item's or the control's color.
        /// </summary>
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
        /// Color of the cell background; Color.Empty uses the item's or the control's color.
        /// </summary>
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
                // HotTracking makes the control just redraw.
                this.OnPropertyChanged(ElementProperty.HotTracking, null);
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
                this.OnPropertyChanged(ElementProperty.ItemLayout, null);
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
                this.OnPropertyChanged(ElementProperty.ItemLayout, null);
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
                this.OnPropertyChanged(ElementProperty.ItemLayout, null);
            }
        }

        /// <summary>
        /// Check box of a sub-item beyond the first column (the first column's check box is the
        /// item's).
        /// </summary>
        [DefaultValue(CheckState.Unchecked)]
        public CheckState CheckState
        {
            get { return this.checkState; }
            set { this.SetCheckState(value, BetterListViewCheckStateChangeMode.UserCode, false); }
        }

        [DefaultValue(BetterListViewCheckBoxAppearance.Hide)]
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

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewToolTipInfoCollection ToolTips
        {
            get { return this.toolTips; }
        }

        /// <summary>
        /// Position of this sub-item among the item's laid-out cells, or -1 when it has none.
        /// </summary>
        internal int DisplayIndex
        {
            get
            {
                BetterListViewItem item = this.Item;
                if (item == null || this.Index < 0)
                {
                    return -1;
                }
                return (this.Index < item.LayoutBoundsItem.SubItemBounds.Count ? this.Index : -1);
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
            BetterListViewItem item = this.Item;
            if (!quiet && item != null)
            {
                this.OnPropertyChanged(ElementProperty.ItemCheck, oldValue, new BetterListViewItemCheckedEventArgs(item));
            }
        }

        /// <summary>
        /// Called when the sub-item is added to an item: it has no layout yet.
        /// </summary>
        internal void LayoutInitialize()
        {
            // Nothing to do: a sub-item is laid out as part of its item's bounds, and the control
            // remeasures the item on any sub-item change.
        }

        /// <summary>
        /// The font in effect changed: the text is measured again.
        /// </summary>
        internal void OnFontChanged()
        {
            this.OnPropertyChanged(ElementProperty.Text, null);
        }

        /// <summary>
        /// Drops measurements that depend on the font; none are cached on the sub-item itself.
        /// </summary>
        internal void ResetFontAndStringSize()
        {
        }

        /// <summary>
        /// True when the point lies over the text as drawn in boundsText (not just over the text
        /// cell).
        /// </summary>
        internal bool IsMouseOverText(Graphics graphics, int maximumTextLines, Rectangle boundsText, Point location)
        {
            if (!boundsText.Contains(location) || this.text.Length == 0)
            {
                return false;
            }
            TextFormatFlags flags = TextFormatFlags.NoPrefix | (maximumTextLines > 1 ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine);
            Size textSize = TextRenderer.MeasureText(graphics, this.text, this.Font, boundsText.Size, flags);
            int width = Math.Min(textSize.Width, boundsText.Width);
            int height = Math.Min(textSize.Height, boundsText.Height);
            int x;
            switch (this.alignHorizontal)
            {
                case TextAlignmentHorizontal.Center:
                    x = boundsText.Left + (boundsText.Width - width) / 2;
                    break;
                case TextAlignmentHorizontal.Right:
                    x = boundsText.Right - width;
                    break;
                default:
                    x = boundsText.Left;
                    break;
            }
            return new Rectangle(x, boundsText.Top, width, height).Contains(location);
        }

        public override string ToString()
        {
            return this.text;
        }
    }
}
