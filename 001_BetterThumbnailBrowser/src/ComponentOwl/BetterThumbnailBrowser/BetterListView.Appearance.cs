/*
 * Exposes the Appearance and Behavior properties of the BetterListView control to code and to the
 * Windows Forms designer. Appearance setters follow one pattern: compare with the stored field,
 * store, mark what must be redone through Invalidate (a level plus Position and Draw flags), then
 * call RefreshView. Setters that change layout first push ViewAction.Reset to items, columns or
 * groups through IBetterListViewStateElement. Font and fore-colour properties keep null or
 * Color.Empty as "no override" and resolve a fallback in the getter. Private ResetX and
 * ShouldSerializeX methods follow the designer naming convention, and each pair agrees on one
 * default value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Imaging;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.ObjectModel;
using System.Reflection;

using System.ComponentModel.Design.Serialization;

namespace ComponentOwl.BetterThumbnailBrowser
{
    public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>
    {
        #region Appearance

        #region ColorSearchHighlight

        /// <summary>
        /// Gets or sets a <see cref="Color"/> that represents the color of the label highlight rectangle border.
        /// </summary>
        /// <remarks>
        /// This property allows you to set the color of the label highlight rectangle.
        /// </remarks>
        /// <category>Appearance</category>
        [Description("Color of the label highlight rectangle border."), Category("Appearance")]
        public Color ColorSearchHighlightBorder
        {
            get
            {
                return colorSearchHighlightBorder;
            }
            set
            {
                if (colorSearchHighlightBorder != value)
                {
                    // An empty colour is replaced with DefaultColorSearchHighlightBorder, so this setter never stores
                    // Color.Empty. The check above compares against the raw value, so assigning
                    // Empty while the border is already DefaultColorSearchHighlightBorder still stores DefaultColorSearchHighlightBorder again
                    // and redraws. Because ShouldSerializeColorSearchHighlightBorder compares with
                    // DefaultColorSearchHighlightBorder, both Empty and DefaultColorSearchHighlightBorder leave nothing in the designer code.
                    colorSearchHighlightBorder = value.IsEmpty ? DefaultColorSearchHighlightBorder : value;
                    // Level None with only the Draw flag asks for a repaint without remeasuring or
                    // repositioning anything. Every setter here that changes only colours or
                    // drawing style uses the same pairing before RefreshView.
                    Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                    RefreshView();
                }
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="Color"/> that represents the color of the label text within highlight rectangle.
        /// </summary>
        /// <remarks>
        /// This property allows you to set the color of the label text within the highlight rectangle.
        /// </remarks>
        /// <category>Appearance</category>
        [Description("Color of the label text within highlight rectangle."), Category("Appearance")]
        public Color ColorSearchHighlightText
        {
            get
            {
                return colorSearchHighlightText;
            }
            set
            {
                // The comparison is against the stored field, so assigning Color.Empty while
                // DefaultColorSearchHighlightText is already stored still passes this check and
                // triggers a redraw.
                if (colorSearchHighlightText != value)
                {
                    // An empty colour falls back to DefaultColorSearchHighlightText, the same value that
                    // ResetColorSearchHighlightText assigns and
                    // ShouldSerializeColorSearchHighlightText compares against.
                    colorSearchHighlightText = value.IsEmpty ? DefaultColorSearchHighlightText : value;
                    Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                    RefreshView();
                }
            }
        }

        #endregion

        #region ColorSortedColumn

        /// <summary>
        /// Gets or sets a <see cref="Color"/> that represents the color of the sorted column background.
        /// </summary>
        /// <remarks>
        /// A control property for specifying color of the sorted column background.
        /// </remarks>
        /// <category>Appearance</category>
        [Description("Color of the sorted column background"), Category("Appearance")]
        public Color ColorSortedColumn
        {
            get
            {
                return colorSortedColumn;
            }
            set
            {
                if (colorSortedColumn != value)
                {
                    // An empty colour falls back to DefaultColorSortedColumn, which matches the reset value
                    // and the serialisation check for ColorSortedColumn.
                    colorSortedColumn = value.IsEmpty ? DefaultColorSortedColumn : value;
                    Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                    RefreshView();
                }
            }
        }

        #endregion

        #region ColumnsDisplayMode

        /// <summary>
        /// Changing how column headers are shown can change the whole layout. The setter therefore
        /// resets the state of every item and invalidates at the Setup level with Position and
        /// Draw, the same level the View setter uses.
        /// </summary>
        [Description("Display mode of the column headers"), Category("Appearance")]
        public BetterListViewColumnHeaderDisplayMode ColumnsDisplayMode
        {
            get
            {
                return headerDisplayMode;
            }
            set
            {
                if (headerDisplayMode != value)
                {
                    headerDisplayMode = value;

                    // The reset loop runs before Invalidate and RefreshView, so every item is
                    // already marked with ViewAction.Reset by the time the view is refreshed. On
                    // an empty list the loop does nothing and only the invalidation remains.
                    foreach (BetterListViewItem bli in this)
                    {
                        ((IBetterListViewStateElement)bli).OnStateChanged(ViewAction.Reset);
                    }
                    
                    Invalidate(BetterListViewInvalidationLevel.Setup, 
                        BetterListViewInvalidationFlags.Position | 
                        BetterListViewInvalidationFlags.Draw);
                    RefreshView();
                }
            }
        }

        #endregion

        #region EmptyText

        /// <summary>
        /// EmptyText is compared with the type's != operator and only triggers a repaint.
        /// ResetEmptyText assigns BetterListViewEmptyText.Empty, and ShouldSerializeEmptyText skips
        /// any value whose IsEmpty is true.
        /// </summary>
        [Description("Text to be shown when there are no items in BetterListView"), Category("Appearance")]
        public BetterListViewEmptyText EmptyText
        {
            get
            {
                return emptyTextSettings;
            }
            set
            {
                if (emptyTextSettings != value)
                {
                    emptyTextSettings = value;

                    Invalidate(BetterListViewInvalidationLevel.None, 
                        BetterListViewInvalidationFlags.Draw);
                    RefreshView();
                }
            }
        }

        #endregion

        #region FontColumns

        /// <summary>
        /// Gets or sets the font to use for the column headers text.
        /// </summary>
        [Description("Font of column headers texts"), Category("Appearance")]
        public Font FontColumns
        {
            get
            {
                // A null headerFont means no header font of its own, so the getter returns the
                // control's Font instead. Reading FontColumns after ResetFontColumns therefore
                // yields Font.
                return headerFont ?? Font;
            }
            set
            {
                // The comparison is by reference, so a new Font instance with the same family and
                // size still counts as a change and raises the notification. Assigning null
                // removes the override.
                if (!object.ReferenceEquals( headerFont, value ) )
                {
                    headerFont = value;
                    // There is no direct Invalidate here. A header font change goes through
                    // OnFontChanged, the same path a change of the control's Font takes.
                    OnFontChanged( EventArgs.Empty );
                }
            }
        }       

        #endregion

        #region FontGroups

        /// <summary>
        /// Gets or sets the font to use for the group header texts.
        /// </summary>
        [Description("Font of group texts"), Category("Appearance")]
        public Font FontGroups
        {
            get
            {
                // A null fontGroups means the group headers use BetterListViewGroup.FontDefault.
                return fontGroups ?? BetterListViewGroup.FontDefault;
            }
            set
            {
                // This uses the same reference check as FontColumns. ShouldSerializeFontGroups
                // additionally treats a font equal by value to BetterListViewGroup.FontDefault as
                // not worth saving.
                if (!object.ReferenceEquals( fontGroups, value ) )
                {
                    fontGroups = value;
                    OnFontChanged( EventArgs.Empty );
                }
            }
        }

        #endregion

        #region FontItems

        /// <summary>
        /// Gets or sets the font to use for the item content.
        /// </summary>
        [Description("Font of item texts"), Category("Appearance")]
        public override Font FontItems
        {
            get
            {
                return base.FontItems;
            }
            set
            {
                // Storage belongs to the base property, and this override has no equality check of
                // its own. The walk below therefore runs on each assignment and visits every
                // sub-item of every item; for example, 100 items with 4 entries in SubItems each
                // means 400 OnFontChanged calls.
                base.FontItems = value;

                foreach (BetterListViewItem bli in this)
                {
                    foreach (BetterListViewSubItem sub in bli.SubItems)
                    {
                        sub.OnFontChanged();
                    }
                }
            }
        }

        #endregion

        #region ForeColorColumns

        [Description("Foreground color of column headers texts"), Category("Appearance")]
        public Color ForeColorColumns
        {
            get
            {
                // Color.Empty in foreColorColumns means "follow ForeColor". With ForeColor black
                // and the field Empty, headers read black, and a later change of ForeColor to gray
                // changes them too, which an explicitly stored black would not.
                return foreColorColumns.IsEmpty ? ForeColor : foreColorColumns;
            }
            set
            {
                // Unlike the search-highlight colours, Empty is stored as is rather than replaced,
                // because Empty is the value the getter treats as "inherit". The change is
                // announced through OnForeColorChanged instead of a direct Invalidate.
                if (foreColorColumns != value)
                {
                    foreColorColumns = value;
                    OnForeColorChanged( EventArgs.Empty );
                }
            }
        }

        #endregion

        #region ForeColorGroups

        [Description("Foreground color of group texts"), Category("Appearance")]
        public Color ForeColorGroups
        {
            get
            {
                // Empty falls back to BetterListViewGroup.ForeColorDefault rather than to
                // ForeColor. Group text therefore does not follow the control's ForeColor.
                return foreColorGroups.IsEmpty ? BetterListViewGroup.ForeColorDefault : foreColorGroups;
            }
            set
            {
                if (foreColorGroups != value)
                {
                    foreColorGroups = value;
                    OnForeColorChanged( EventArgs.Empty );
                }
            }
        }

        #endregion

        #region FullRowSelect

        [Description("Allow selection across all columns (Details view)"), Category("Appearance")]
        [DefaultValue(true)]
        public bool FullRowSelect
        {
            get
            {
                return fullRowSelect;
            }
            set
            {
                // The new value is stored in every view. Items are reset and elements remeasured
                // (MeasureElements, Position, Draw) only in Details view with ColumnsVisible; in
                // any other case no reset or refresh is requested by this setter.
                if (fullRowSelect != value)
                {
                    fullRowSelect = value;
                    if (View == BetterListViewView.Details && ColumnsVisible)
                    {
                        foreach (BetterListViewItem b in this)
                        {
                            ((IBetterListViewStateElement)b).OnStateChanged(ViewAction.Reset);
                        }

                        Invalidate(BetterListViewInvalidationLevel.MeasureElements, 
                            BetterListViewInvalidationFlags.Position | 
                            BetterListViewInvalidationFlags.Draw);
                        RefreshView();
                    }
                }
            }
        }

        #endregion

        #region GridLines

        [Description("Show grid lines (Details view)"), Category("Appearance")]
        public BetterListViewGridLines GridLines
        {
            get
            {
                return gridLines;
            }
            set
            {
                if (gridLines != value)
                {
                    // Grid lines only change drawing, so only a repaint is requested.
                    // ResetGridLines and ShouldSerializeGridLines both use Vertical as the
                    // default.
                    gridLines = value;
                    Invalidate(BetterListViewInvalidationLevel.None, 
                        BetterListViewInvalidationFlags.Draw);
                    RefreshView();
                }
            }
        }

        #endregion

        #region HScrollBarDisplayMode

        [Description("Display of the horizontal scroll bar"), Category("Appearance")]
        public BetterListViewScrollBarDisplayMode HScrollBarDisplayMode
        {
            get
            {
                return scrollBarMode;
            }
            set
            {
                if (scrollBarMode != value)
                {
                    // Two invalidation depths are chosen here. In Details view with
                    // autoSizeDetails set, items are reset and the level is MeasureElements; in
                    // every other case no item is reset and the level is MeasureContent. Both
                    // branches add Position and Draw and reach RefreshView.
                    scrollBarMode = value;

                    if (View == BetterListViewView.Details && autoSizeDetails)
                    {
                        foreach (BetterListViewItem bli in this)
                        {
                            ((IBetterListViewStateElement)bli).OnStateChanged(ViewAction.Reset);
                        }
                        Invalidate(BetterListViewInvalidationLevel.MeasureElements, 
                            BetterListViewInvalidationFlags.Position | 
                            BetterListViewInvalidationFlags.Draw);
                    }
                    else
                    {
                        Invalidate(BetterListViewInvalidationLevel.MeasureContent, 
                            BetterListViewInvalidationFlags.Position | 
                            BetterListViewInvalidationFlags.Draw);
                    }

                    RefreshView();
                }
            }
        }

        #endregion

        #region HScrollBarHeight

        [Description("Horizontal scroll bar height."), Category("Appearance")]
        public int HScrollBarHeight
        {
            get
            {
                return horizontalScrollHeight;
            }
            set
            {
                // The argument is tested by Guard.RequireBoolTrue before the field is compared or
                // written, and only values of 1 or more satisfy the condition. A value equal to
                // the current height passes the guard but changes nothing.
                Guard.RequireBoolTrue(value > 0, EmbeddedStrings.LookupString(28258));

                if (horizontalScrollHeight != value)
                {
                    horizontalScrollHeight = value;
                    Invalidate(BetterListViewInvalidationLevel.MeasureContent, 
                        BetterListViewInvalidationFlags.Position | 
                        BetterListViewInvalidationFlags.Draw);
                    RefreshView();
                }
            }
        }

        #endregion

        #region ItemSpacing

        internal int ItemSpacing
        {
            get
            {
                return itemSpacing;
            }
            set
            {
                // The guard condition admits -1 as well as zero and positive values; anything
                // below -1 fails it.
                Guard.RequireBoolTrue(value >= -1, EmbeddedStrings.LookupString(26633));

                if (itemSpacing != value)
                {
                    itemSpacing = value;

                    // The field changes in every view, but only Details view resets items,
                    // invalidates and refreshes. In other views this setter stores the value and
                    // requests nothing further.
                    if (View == BetterListViewView.Details)
                    {
                        foreach (BetterListViewItem bli in this)
                        {
                            ((IBetterListViewStateElement)bli).OnStateChanged(ViewAction.Reset);
                        }
                        Invalidate(BetterListViewInvalidationLevel.MeasureElements, 
                            BetterListViewInvalidationFlags.Position | 
                            BetterListViewInvalidationFlags.Draw);

                        RefreshView();
                    }
                }
            }
        }

        #endregion

        #region SortedColumnsRowsHighlight

        [Description("Display mode of a sorted column; highlight color is specified by ColorSortedColumn property"), Category("Appearance")]
        public BetterListViewSortedColumnsRowsHighlight SortedColumnsRowsHighlight
        {
            get
            {
                return sortedHighlight;
            }
            set
            {
                if (sortedHighlight != value)
                {
                    // The highlight mode only changes painting, so no item is reset.
                    // ShowMultiColumnOnly is the default in both ResetSortedColumnsRowsHighlight
                    // and ShouldSerializeSortedColumnsRowsHighlight.
                    sortedHighlight = value;
                    Invalidate(BetterListViewInvalidationLevel.None, 
                        BetterListViewInvalidationFlags.Draw);
                    RefreshView();
                }
            }
        }

        #endregion

        #region TileSize

        /// <summary>
        /// Gets or sets the size of the tiles shown in Tile view.
        /// </summary>
        [Description("Size of the tiles shown in Tile view"), Category("Appearance")]
        public Size TileSize
        {
            get
            {
                // TileSize has no field of its own. Width and height live on the layout object
                // kept for the Tile view in layoutItemsByView, and the getter builds a new Size
                // from ItemWidth and ItemHeight on each read.
                BetterListViewLayoutItems items = layoutItemsByView[BetterListViewViewInternal.Tile];
                
                return new Size(items.ItemWidth, items.ItemHeight);
            }
            set
            {
                BetterListViewLayoutItems items = layoutItemsByView[BetterListViewViewInternal.Tile];
                
                // A change in either dimension assigns both. For example, going from 216×48 to
                // 216×64 leaves the width equal but still writes it, together with the new height.
                if (items.ItemWidth != value.Width || items.ItemHeight != value.Height)
                {
                    try
                    {
                        // BeginUpdate and EndUpdate bracket the two assignments so they form one
                        // update rather than two. The finally block makes EndUpdate run even if an
                        // assignment throws, keeping the begin and end calls balanced.
                        BeginUpdate();
                        items.ItemWidth  = value.Width;
                        items.ItemHeight = value.Height;
                    }
                    finally
                    {
                        EndUpdate();
                    }
                }
            }
        }

        #endregion

        #region ToolTipInfo

        [Description("Client area ToolTip settings for this control"), Category("Appearance")]
        public BetterListViewToolTipInfo ToolTipInfo
        {
            get
            {
                return toolTipInfo;
            }
            set
            {
                if (toolTipInfo != value)
                {
                    // Only the field is replaced, and no invalidation or refresh follows. Equality
                    // uses the type's != operator, the same one ShouldSerializeToolTipInfo uses
                    // against BetterListViewToolTipInfo.Empty.
                    toolTipInfo = value;
                }
            }
        }

        #endregion

        #region View

        /// <summary>
        /// Gets or sets a value stating how the items in control are displayed.
        /// </summary>
        [Description("Way of displaying BetterListView items"), Category("Appearance")]
        public BetterListViewView View
        {
            get
            {
                return currentView;
            }
            set
            {
                if (currentView != value)
                {
                    // The previous view is kept so it can be passed to ViewChanged after all the
                    // work below.
                    BetterListViewView oldView = currentView;

                    currentView = value;

                    foreach (BetterListViewItem bli in this)
                    {
                        // Every item goes through LayoutInitialize in a full first pass. The reset
                        // passes below start only after all items have been initialized for the
                        // new view.
                        bli.LayoutInitialize();
                    }
                    // Resets run in a fixed order: columns, items, the default group, then the
                    // groups in Groups. defaultGroup is reset on its own, apart from the Groups
                    // loop.
                    foreach (BetterListViewColumnHeader bch in Columns)
                    {
                        ((IBetterListViewStateElement)bch).OnStateChanged(ViewAction.Reset);
                    }
                    foreach (BetterListViewItem bli in this)
                    {
                        ((IBetterListViewStateElement)bli).OnStateChanged(ViewAction.Reset);
                    }
                    ((IBetterListViewStateElement)defaultGroup).OnStateChanged(ViewAction.Reset);
                    foreach (BetterListViewGroup bgr in Groups)
                    {
                        ((IBetterListViewStateElement)bgr).OnStateChanged(ViewAction.Reset);
                    }

                    // The invalidation is at the Setup level with Position and Draw, as in
                    // ColumnsDisplayMode.
                    Invalidate(BetterListViewInvalidationLevel.Setup, 
                        BetterListViewInvalidationFlags.Position | 
                        BetterListViewInvalidationFlags.Draw);

                    // The current selection result is captured and fed straight back to
                    // UpdateSelection with the UserCode change mode. FocusRectangleShown is set to
                    // false between the two steps.
                    SelectionState sel = SelectionResult;
                    FocusRectangleShown = false;

                    UpdateSelection(sel, BetterListViewSelectionChangeMode.UserCode);

                    RefreshView();

                    // ViewChanged is raised last, after RefreshView, carrying the previous and the
                    // new view. It is not raised when the assigned view equals the current one.
                    OnViewChanged(new BetterListViewViewChangedEventArgs(oldView, value));
                }
            }
        }

        #endregion

        #region VScrollBarDisplayMode

        [Description("Display of the vertical scroll bar"), Category("Appearance")]
        public BetterListViewScrollBarDisplayMode VScrollBarDisplayMode
        {
            get
            {
                return scrollBarDisplay;
            }
            set
            {
                if (scrollBarDisplay != value)
                {
                    // The vertical mode uses the same two-branch choice as HScrollBarDisplayMode.
                    // Details view with autoSizeDetails gets an item reset with MeasureElements;
                    // everything else gets MeasureContent.
                    scrollBarDisplay = value;

                    if (View == BetterListViewView.Details && autoSizeDetails)
                    {
                        foreach (BetterListViewItem bli in this)
                        {
                            ((IBetterListViewStateElement)bli).OnStateChanged(ViewAction.Reset);
                        }
                        Invalidate(BetterListViewInvalidationLevel.MeasureElements, 
                            BetterListViewInvalidationFlags.Position | 
                            BetterListViewInvalidationFlags.Draw);
                    }
                    else
                    {
                        Invalidate(BetterListViewInvalidationLevel.MeasureContent, 
                            BetterListViewInvalidationFlags.Position | 
                            BetterListViewInvalidationFlags.Draw);
                    }

                    RefreshView();
                }
            }
        }

        #endregion

        #region VScrollBarWidth

        [Description("Vertical scroll bar width."), Category("Appearance")]
        public int VScrollBarWidth
        {
            get
            {
                return verticalScrollWidth;
            }
            set
            {
                // This is the same guard as HScrollBarHeight: only widths of 1 or more satisfy it,
                // and it is checked before the field is touched.
                Guard.RequireBoolTrue(value > 0, EmbeddedStrings.LookupString(28258));

                if (verticalScrollWidth != value)
                {
                    verticalScrollWidth = value;
                    Invalidate(BetterListViewInvalidationLevel.MeasureContent, 
                        BetterListViewInvalidationFlags.Position | 
                        BetterListViewInvalidationFlags.Draw);
                    RefreshView();
                }
            }
        }

        #endregion

        #region Reset Methods  

        /// <summary>
        /// The Windows Forms designer finds these private ResetX methods by name and calls them for
        /// Reset in the property grid. Each writes the default that the matching ShouldSerializeX
        /// treats as unchanged, so a reset property is left out of the generated designer code.
        /// </summary>
        private void ResetBackgroundImageAlignment()
        {
            // BottomRight is the default alignment here and in
            // ShouldSerializeBackgroundImageAlignment.
            BackgroundImageAlignment = ContentAlignment.BottomRight;
        }

        private void ResetCheckBoxes()
        {
            CheckBoxes = BetterListViewCheckBoxes.Hide;
        }

        private void ResetColorColumnResizeLine()
        {
            ColorColumnResizeLine = DefaultColorColumnResizeLine;
        }

        private void ResetColorGridLines()
        {
            ColorGridLines = DefaultColorGridLines;
        }

        private void ResetColorInsertionMark()
        {
            // The insertion-mark colour default comes from BetterListViewInsertionMark.Empty
            // rather than a constant. ShouldSerializeColorInsertionMark compares against the same
            // value.
            ColorInsertionMark = BetterListViewInsertionMark.Empty.Color;
        }

        private void ResetColorSearchHighlight()
        {
            // The search highlight default is HighlightColor, which
            // ShouldSerializeColorSearchHighlight also compares against.
            ColorSearchHighlight = HighlightColor;
        }

        private void ResetColorSearchHighlightBorder()
        {
            // This assigns through the property, so the setter's comparison, redraw and
            // RefreshView all run.
            ColorSearchHighlightBorder = DefaultColorSearchHighlightBorder;
        }

        private void ResetColorSearchHighlightText()
        {
            ColorSearchHighlightText = DefaultColorSearchHighlightText;
        }

        private void ResetColorSortedColumn()
        {
            ColorSortedColumn = DefaultColorSortedColumn;
        }

        private void ResetColumnsDisplayMode()
        {
            ColumnsDisplayMode = BetterListViewColumnHeaderDisplayMode.ShowDetails;
        }

        private void ResetEmptyText()
        {
            EmptyText = BetterListViewEmptyText.Empty;
        }

        private void ResetFontColumns()
        {
            // The field is cleared directly, not through FontColumns, which restores the getter's
            // fallback to the control's Font. The setter's OnFontChanged call is not made from
            // here.
            headerFont = null;
        }

        private void ResetFontGroups()
        {
            // A null fontGroups makes FontGroups return BetterListViewGroup.FontDefault again. As
            // with the column font, the field is written directly.
            fontGroups = null;
        }

        private void ResetFontItems()
        {
            // The item font lives in a non-public instance field of BetterListViewBase named
            // fontItems, reached here by reflection. The name is a string, so GetField returns
            // null if no such field exists, and SetValue would then throw NullReferenceException.
            // Writing null clears the stored item font without running the FontItems setter or its
            // sub-item loop.
            FieldInfo fontItems = typeof(BetterListViewBase).GetField("fontItems", BindingFlags.Instance | BindingFlags.NonPublic);

            fontItems.SetValue(this, null);
        }

        private void ResetForeColorColumns()
        {
            // Empty makes ForeColorColumns follow ForeColor again. Because the field is written
            // directly, OnForeColorChanged is not raised here.
            foreColorColumns = Color.Empty;
        }

        private void ResetForeColorGroups()
        {
            // Empty makes ForeColorGroups fall back to BetterListViewGroup.ForeColorDefault.
            foreColorGroups = Color.Empty;
        }

        private void ResetGridLines()
        {
            GridLines = BetterListViewGridLines.Vertical;
        }

        private void ResetHScrollBarDisplayMode()
        {
            HScrollBarDisplayMode = BetterListViewScrollBarDisplayMode.ShowIfNeeded;
        }

        private void ResetHScrollBarHeight()
        {
            // The default is the system scroll bar height, read from SystemInformation at the time
            // of the call. ShouldSerializeHScrollBarHeight reads it again, so a value equal to the
            // current system metric is not saved.
            HScrollBarHeight = SystemInformation.HorizontalScrollBarHeight;
        }

        private void ResetSortedColumnsRowsHighlight()
        {
            SortedColumnsRowsHighlight = BetterListViewSortedColumnsRowsHighlight.ShowMultiColumnOnly;
        }

        private void ResetTileSize()
        {
            // 216 by 48 is the tile size default, written through TileSize.
            // ShouldSerializeTileSize tests the same two numbers.
            TileSize = new Size(216, 48);
        }

        private void ResetToolTipInfo()
        {
            // The value is reset through the property, whose setter only stores it.
            ToolTipInfo = BetterListViewToolTipInfo.Empty;
        }

        private void ResetView()
        {
            // Resetting goes through the View setter. The full relayout and ViewChanged therefore
            // happen only if the current view is not already Details.
            View = BetterListViewView.Details;
        }

        private void ResetVScrollBarDisplayMode()
        {
            VScrollBarDisplayMode = BetterListViewScrollBarDisplayMode.ShowIfNeeded;
        }

        private void ResetVScrollBarWidth()
        {
            // This uses the same system-metric default as the horizontal bar, with
            // VerticalScrollBarWidth.
            VScrollBarWidth = SystemInformation.VerticalScrollBarWidth;
        }

        #endregion

        #region Should Serialize Methods

        /// <summary>
        /// Each ShouldSerializeX is the designer's test, found by name, of whether a property
        /// differs from its default and must be written into designer code. Returning false also
        /// makes the property grid show the value as not modified.
        /// </summary>
        private bool ShouldSerializeBackgroundImageAlignment()
        {
            return !(BackgroundImageAlignment == ContentAlignment.BottomRight);
        }

        private bool ShouldSerializeBackgroundImageOpacity()
        {
            // An opacity of 255 is the default that is left out of designer code.
            return !(BackgroundImageOpacity == 255);
        }

        private bool ShouldSerializeCheckBoxes()
        {
            return !(CheckBoxes == BetterListViewCheckBoxes.Hide);
        }

        private bool ShouldSerializeColorColumnResizeLine()
        {
            return ColorColumnResizeLine != DefaultColorColumnResizeLine;
        }

        private bool ShouldSerializeColorGridLines()
        {
            return ColorGridLines != DefaultColorGridLines;
        }

        private bool ShouldSerializeColorInsertionMark()
        {
            return ColorInsertionMark != BetterListViewInsertionMark.Empty.Color;
        }

        private bool ShouldSerializeColorSearchHighlight()
        {
            return ColorSearchHighlight != HighlightColor;
        }

        private bool ShouldSerializeColorSearchHighlightBorder()
        {
            return ColorSearchHighlightBorder != DefaultColorSearchHighlightBorder;
        }

        private bool ShouldSerializeColorSearchHighlightText()
        {
            return ColorSearchHighlightText != DefaultColorSearchHighlightText;
        }

        private bool ShouldSerializeColorSortedColumn()
        {
            return ColorSortedColumn != DefaultColorSortedColumn;
        }

        private bool ShouldSerializeColumnsDisplayMode()
        {
            return !(ColumnsDisplayMode == BetterListViewColumnHeaderDisplayMode.ShowDetails);
        }

        private bool ShouldSerializeEmptyText()
        {
            return !EmptyText.IsEmpty;
        }

        private bool ShouldSerializeFontColumns()
        {
            // Any non-null headerFont is saved, even one equal to the control's Font, because the
            // test looks only at the field.
            return !(headerFont == null);
        }

        private bool ShouldSerializeFontGroups()
        {
            // Font.Equals compares fonts by value, so a separate Font instance matching
            // BetterListViewGroup.FontDefault is not saved. A null field is never saved.
            return (fontGroups != null && !fontGroups.Equals(BetterListViewGroup.FontDefault));
        }

        private bool ShouldSerializeFontItems()
        {
            // This uses the same reflection lookup as ResetFontItems. The item font is saved only
            // when that base field is non-null.
            FieldInfo fontItems = typeof(BetterListViewBase).GetField("fontItems", BindingFlags.Instance | BindingFlags.NonPublic);

            return fontItems.GetValue(this) != null;
        }

        private bool ShouldSerializeForeColorColumns()
        {
            // Any stored colour is saved, including one equal to ForeColor; only Empty, the
            // inherit marker, is skipped.
            return !foreColorColumns.IsEmpty;
        }

        private bool ShouldSerializeForeColorGroups()
        {
            // Both Empty and an explicit BetterListViewGroup.ForeColorDefault are skipped, since
            // the getter returns the same colour for either.
            return !foreColorGroups.IsEmpty && foreColorGroups != BetterListViewGroup.ForeColorDefault;
        }

        private bool ShouldSerializeGridLines()
        {
            return !(GridLines == BetterListViewGridLines.Vertical);
        }

        private bool ShouldSerializeHScrollBarDisplayMode()
        {
            return !(HScrollBarDisplayMode == BetterListViewScrollBarDisplayMode.ShowIfNeeded);
        }

        private bool ShouldSerializeHScrollBarHeight()
        {
            return !(HScrollBarHeight == SystemInformation.HorizontalScrollBarHeight);
        }

        private bool ShouldSerializeSortedColumnsRowsHighlight()
        {
            return !(SortedColumnsRowsHighlight == BetterListViewSortedColumnsRowsHighlight.ShowMultiColumnOnly);
        }

        private bool ShouldSerializeTileSize()
        {
            Size s = TileSize;
            // This reads through TileSize, that is from the Tile layout object. The size is saved
            // if either side differs from 216 by 48.
            return s.Width != 216 || s.Height != 48;
        }

        private bool ShouldSerializeToolTipInfo()
        {
            // The test compares the field, not the property, with BetterListViewToolTipInfo.Empty
            // using the type's != operator.
            return toolTipInfo != BetterListViewToolTipInfo.Empty;
        }

        private bool ShouldSerializeView()
        {
            return !(View == BetterListViewView.Details);
        }

        private bool ShouldSerializeVScrollBarDisplayMode()
        {
            return !(VScrollBarDisplayMode == BetterListViewScrollBarDisplayMode.ShowIfNeeded);
        }

        private bool ShouldSerializeVScrollBarWidth()
        {
            // The default is the system metric at the time of the check, not a fixed number. A
            // width of 17, for example, is left out of designer code only where
            // VerticalScrollBarWidth is also 17.
            return !(VScrollBarWidth == SystemInformation.VerticalScrollBarWidth);
        }

        #endregion
        #endregion
        #region Behavior

        #region Activation

        /// <summary>
        /// From here on most setters only store their field. No comparison, Invalidate or
        /// RefreshView follows an assignment.
        /// </summary>
        [Description("Item activation mode")]
        [Category("Behavior")]
        public ItemActivation Activation
        {
            get
            {
                return itemActivation;
            }
            set
            {
                itemActivation = value;
            }
        }

        #endregion

        #region AllowAutoScroll

        /// <summary>
        /// DefaultValue(true) only tells the designer which value to leave out of generated code
        /// and show as not modified; it does not set the field.
        /// </summary>
        [Description("Allow automatic scrolling of content when mouse is outside client area on some actions")]
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool AllowAutoScroll
        {
            get
            {
                return allowAutoScroll;
            }
            set
            {
                allowAutoScroll = value;
            }
        }

        #endregion

        #region AllowAutoToolTips

        /// <summary>
        /// Gets or sets a value stating whether automatic tooltips will be displayed on items.
        /// </summary>
        [Description("Allow automatic ToolTips to be displayed on items")]
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool AllowAutoToolTips
        {
            get
            {
                return allowAutoToolTips;
            }
            set
            {
                allowAutoToolTips = value;
            }
        }

        #endregion

        #region AllowAutoToolTipsColumns

        [Description("Allow automatic ToolTips to be displayed on column headers")]
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool AllowAutoToolTipsColumns
        {
            get
            {
                return allowAutoToolTipsColumns;
            }
            set
            {
                allowAutoToolTipsColumns = value;
            }
        }

        #endregion

        #region AllowAutoToolTipsGroups

        [Description("Allow automatic ToolTips to be displayed on groups")]
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool AllowAutoToolTipsGroups
        {
            get
            {
                return allowAutoToolTipsGroups;
            }
            set
            {
                allowAutoToolTipsGroups = value;
            }
        }

        #endregion

        #region AllowAutoToolTipsSubItems

        [Description("Allow automatic ToolTips to be displayed on sub-items")]
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool AllowAutoToolTipsSubItems
        {
            get
            {
                return allowAutoToolTipsSubItems;
            }
            set
            {
                allowAutoToolTipsSubItems = value;
            }
        }

        #endregion

        #region AllowedDragEffects

        [Editor(typeof(BetterListViewTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Allowed effects for Drag and Drop operations")]
        [Category("Behavior")]
        public DragDropEffects AllowedDragEffects
        {
            get
            {
                return dragDropEffects;
            }
            set
            {
                dragDropEffects = value;
            }
        }

        #endregion

        #region AllowDrag

        [Description("Allow Drag and Drop operation to be initiated")]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool AllowDrag
        {
            get
            {
                return allowDrag;
            }
            set
            {
                allowDrag = value;
            }
        }

        #endregion

        #region AllowDrop

        [Description("Allow dropping data on the control with Drag and Drop mechanism")]
        [DefaultValue(false)]
        [Category("Behavior")]
        public override bool AllowDrop
        {
            get
            {
                return base.AllowDrop;
            }
            set
            {
                // The getter reports base.AllowDrop, while the setter keeps the requested value in
                // allowDropSet and calls RefreshAllowDrop. The comparison is against allowDropSet,
                // so assigning the same requested value twice calls RefreshAllowDrop only once.
                if ( allowDropSet != value )
                {
                    allowDropSet = value;
                    RefreshAllowDrop();
                }
            }
        }

        #endregion

        #region AllowMultiColumnSorting

        [Description("Allow for sorting with multiple columns using Shift modifier key")]
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool AllowMultiColumnSorting
        {
            get
            {
                return allowSorting;
            }
            set
            {
                if (allowSorting != value)
                {
                    allowSorting = value;
                    // Turning multi-column sorting off keeps only the first sort entry. If
                    // sortList holds column 2 then column 0, a new list containing just the column
                    // 2 entry replaces it. A list with zero or one entry is left alone, turning
                    // the option back on does not restore dropped entries, and no re-sort or
                    // refresh is requested here.
                    if (!value)
                    {
                        if (sortList.Count > 1)
                        {
                            sortList = new BetterListViewSortList(new BetterListViewSortInfo[] { sortList[0] });
                        }
                    }
                }
            }
        }

        #endregion

        #region AutoExpandDelay

        [Description("Time period (in milliseconds) before group or item is expanded when dragging data over it")]
        [DefaultValue(1000)]
        [Category("Behavior")]
        public int AutoExpandDelay
        {
            get
            {
                return autoExpandDelay;
            }
            set
            {
                // Zero passes the guard condition and negative delays fail it. The value is stored
                // even when it is unchanged.
                Guard.RequireBoolTrue(value >= 0, EmbeddedStrings.LookupString(25503));

                autoExpandDelay = value;
            }
        }
        #endregion

        #region CircularSelection

        [Description("Allow jumping to item on another side of the list by moving selection")]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool CircularSelection
        {
            get
            {
                return circularSelection;
            }
            set
            {
                circularSelection = value;
            }
        }

        #endregion

        #region UnselectionBehavior

        /// <summary>
        /// The property exposes unselectionBehavior read-only and only inside the assembly; it
        /// declares no setter.
        /// </summary>
        internal BetterListViewUnselectionBehavior UnselectionBehavior
        {
            get
            {
                return unselectionBehavior;
            }
        }

        #endregion

        #region ColumnReorderMode

        [Description("Column reordering mode")]
        [Category("Behavior")]
        public BetterListViewColumnReorderMode ColumnReorderMode
        {
            get
            {
                return columnReorderMode;
            }
            set
            {
                columnReorderMode = value;
            }
        }

        #endregion

        #region Columns

        /// <summary>
        /// Gets the collection of columns displayed in the control.
        /// </summary>
        [Description("Collection of column headers"), Category("Behavior")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Localizable(true)]
        [MergableProperty(false)]
        public BetterListViewColumnHeaderCollection Columns
        {
            // The getter returns the same collection instance on every read.
            // DesignerSerializationVisibility.Content makes the designer serialize the columns
            // inside it rather than assign a new collection.
            get
            {
                return columnCollection;
            }
        }

        #endregion

        #region ContextMenuStrip

        [Category("Behavior")]
        [Description("Common ContextMenuStrip")]
        [DefaultValue(null)]
        public override ContextMenuStrip ContextMenuStrip
        {
            // This override keeps the menu in its own contextMenu field and never calls the base
            // property. Assignments here therefore leave base.ContextMenuStrip unchanged.
            get
            {
                return contextMenu;
            }
            set
            {
                contextMenu = value;
            }
        }

        #endregion

        #region ContextMenuStripPlacement

        [Description("Context menu placement when invoked by keyboard")]
        [Category("Behavior")]
        public BetterListViewContextMenuPlacement ContextMenuStripPlacement
        {
            get
            {
                return contextMenuPlacement;
            }
            set
            {
                contextMenuPlacement = value;
            }
        }

        #endregion

        #region ColumnHeaderContextMenuStrip

        /// <summary>
        /// headerContextMenu is a field separate from contextMenu and from the group and item menu
        /// fields. Assigning one of these menu properties does not change the others.
        /// </summary>
        [Description("ContextMenuStrip available by clicking on the column header")]
        [DefaultValue(null)]
        [Category("Behavior")]
        public ContextMenuStrip ContextMenuStripColumns
        {
            get
            {
                return headerContextMenu;
            }
            set
            {
                headerContextMenu = value;
            }
        }

        #endregion

        #region GroupHeaderContextMenuStrip

        [Description("ContextMenuStrip available by clicking the group area")]
        [DefaultValue(null)]
        [Category("Behavior")]
        public ContextMenuStrip ContextMenuStripGroups
        {
            get
            {
                return contextMenuStripGroups;
            }
            set
            {
                contextMenuStripGroups = value;
            }
        }

        #endregion

        #region ItemContextMenuStrip

        [Description("ContextMenuStrip available by clicking the items area")]
        [DefaultValue(null)]
        [Category("Behavior")]
        public ContextMenuStrip ContextMenuStripItems
        {
            get
            {
                return contextMenuStripItems;
            }
            set
            {
                contextMenuStripItems = value;
            }
        }

        #endregion

        #region DragSelectionInversion

        [Description("Allow item selection inversion by holding Control key while drag selecting items")]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool DragSelectionInversion
        {
            get
            {
                return dragSelectionInversion;
            }
            set
            {
                dragSelectionInversion = value;
            }
        }

        #endregion

        #region GroupHeaderBehavior

        /// <summary>
        /// The Editor attribute gives the property grid a custom editor for this value, and the
        /// designer treats All as the default to leave out of generated code.
        /// </summary>
        [Editor(typeof(BetterListViewTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Extra behavior of group headers when interacting with keyboard and mouse")]
        [DefaultValue(BetterListViewGroupHeaderBehavior.All)]
        [Category("Behavior")]
        public BetterListViewGroupHeaderBehavior GroupHeaderBehavior
        {
            get
            {
                return groupHeaderBehavior;
            }
            set
            {
                groupHeaderBehavior = value;
            }
        }

        #endregion

        #region GroupItemCheck

        [Description("Check all selected items when a single selected item is checked")]
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool GroupItemCheck
        {
            get
            {
                return groupItemCheck;
            }
            set
            {
                groupItemCheck = value;
            }
        }

        #endregion
        #endregion
    }
}
