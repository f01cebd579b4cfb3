/*
 * Computes the list view's layout and answers geometry questions about it. RecalculateLayout runs
 * inside a BeginUpdate/EndUpdate pair and works in order: column headers, group auto sizes, the
 * content size, group bounds, and then items. One font-height cache is shared by all of these
 * passes. The auto-resize methods either run ApplyAutoResizeStyles inside their own update or,
 * when an update is already open, hand it to PostponeCall. The hit tests and bounds getters turn
 * stored layout bounds into control coordinates by adding ContentOrigin (headers) or
 * ItemPositionOffset and ItemOffset (items and groups), and then test the point against them or
 * return them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
namespace ComponentOwl.BetterThumbnailBrowser
{
    public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>, IEnumerable
    {
        /// <summary>
        /// Rebuilds the bounds of column headers, groups and items from the current layout objects,
        /// image lists and fonts. The two flags are used only by GetContentBounds, to decide
        /// whether room for each scroll bar is taken from the client size. Each pass is skipped
        /// when its collection is empty. When a Measure* call reports Failed, the elements of that
        /// pass get ViewAction.Invalidate instead of Arrange, and nothing else in that pass is
        /// updated.
        /// </summary>
        private void RecalculateLayout(bool calculateHscrollBar, bool calculateVscrollBar)
        {
            // The layout objects and image lists are read once into locals, so every pass in one
            // call works with the same instances.
            var onGraphicsSecondary = this.CachedGraphics;
            var layoutColumns = this.LayoutColumns;
            var layoutItems = this.LayoutItemsCurrent;
            var layoutGroups = this.LayoutGroupsCurrent;
            var imageListColumns = this.ImageListColumns;
            var imageListItems = this.ImageListCurrent;
            var imageListGroups = this.ImageListGroups;
            // Maps a font's hash code to its one-line text height. Fonts are measured once per
            // hash value across the column, group and item passes, and the filled dictionary is
            // then handed to MeasureItem for each item.
            var textBoundsCache = new Dictionary<int, int>();

            try
            {
                this.BeginUpdate();

                // PASS 1: Perform auto size and calculate column headers' bounds if they are visible
                if (this.Columns.Count != 0)
                {
                    // Calculate auto resized images
                    if (layoutColumns.AutoSizeImages)
                    {
                        // Width and height are tracked separately: header images of 16x32 and
                        // 24x16 give a maximum of 24x32. With no images at all, the result is 0x0.
                        var maximumImageWidth = 0;
                        var maximumImageHeight = 0;

                        foreach (var columnHeader in this.Columns)
                        {
                            var image = ImageHelper.GetElementImage(columnHeader, imageListColumns);

                            if (image != null)
                            {
                                maximumImageWidth = Math.Max(maximumImageWidth, image.Width);
                                maximumImageHeight = Math.Max(maximumImageHeight, image.Height);
                            }
                        }

                        // The auto size goes into the second Size argument, with Size.Empty as the
                        // first.
                        layoutColumns.ImageSize = new BetterListViewImageSize(Size.Empty, new Size(maximumImageWidth, maximumImageHeight));
                    }

                    // Calculate auto resized text
                    if (layoutColumns.AutoSizeText)
                    {
                        var maximumTextHeight = 0;

                        foreach (var columnHeader in this.Columns)
                        {
                            var fontColumnHeader = columnHeader.Font;
                            // The cache lookup is keyed on the hash code, so a second header with
                            // an equal font hash reuses the height measured for the first one.
                            var textBoundsCacheKey = fontColumnHeader.GetHashCode();
                            int textHeight;

                            if (!textBoundsCache.TryGetValue(textBoundsCacheKey, out textHeight))
                            {
                                textHeight = TextMetrics.GetLinesHeight(onGraphicsSecondary, fontColumnHeader, 1);
                                textBoundsCache.Add(textBoundsCacheKey, textHeight);
                            }

                            maximumTextHeight = Math.Max(maximumTextHeight, textHeight);
                        }

                        // Becomes the tallest single-line height among all header fonts, for
                        // example 18 when the fonts measure 15 and 18.
                        layoutColumns.MinimumTextHeight = maximumTextHeight;
                    }

                    // Build unified column header array
                    var headerRowHidden = true;

                    // The flag stays true only if every header's style is None. The scan stops at
                    // the first other one.
                    foreach (var columnHeader in this.columnHeaders)
                    {
                        if (columnHeader.GetColumnHeaderStyle(this) != BetterListViewColumnHeaderStyle.None)
                        {
                            headerRowHidden = false;
                            break;
                        }
                    }

                    // The header-row-hidden flag goes into the settings measurement. The Failed
                    // flag on the returned settings decides whether per-header bounds are updated
                    // at all.
                    var columnLayoutSettings = layoutColumns.MeasureColumnHeaders(this.columnHeaders, onGraphicsSecondary, this.sortList, this.imageListColumns, headerRowHidden);

                    // Update column header bounds
                    if (!columnLayoutSettings.Failed)
                    {
                        foreach (var columnHeader in this.columnHeaders)
                        {
                            // Each header is measured with the shared settings and then marked for
                            // Arrange, so the bounds are complete before any arranging reacts to
                            // them.
                            layoutColumns.MeasureColumnHeader(columnHeader, onGraphicsSecondary, imageListColumns, this.sortList, columnLayoutSettings);
                            ((IBetterListViewStateElement) columnHeader).OnStateChanged(ViewAction.Arrange);
                        }

                        // The header row layout covers all headers, from index 0 to Count - 1,
                        // within the viewport width.
                        this.headerRowLayout = this.LayoutColumns.MeasureHeaderRow(this.columnHeaders, 0, this.columnHeaders.Count - 1, this.viewportLayout.Width);
                    }
                    else
                    {
                        foreach (var columnHeader in this.columnHeaders)
                        {
                            ((IBetterListViewStateElement) columnHeader).OnStateChanged(ViewAction.Invalidate);
                        }

                        // On failure the row layout is reset to GroupLayout.Empty, so no stale
                        // header row remains from an earlier pass.
                        this.headerRowLayout = GroupLayout.Empty;
                    }
                }

                // PASS 2: Perform auto size calculate visible groups' bounds if they are visible
                if (this.Groups.Count != 0)
                {
                    // Calculate auto resized images
                    if (layoutGroups.AutoSizeImages)
                    {
                        // Same per-axis maximum as for the headers, this time over group images
                        // from the group image list.
                        var maximumImageWidth = 0;
                        var maximumImageHeight = 0;

                        foreach (var group in this.Groups)
                        {
                            var image = ImageHelper.GetElementImage(group, imageListGroups);

                            if (image != null)
                            {
                                maximumImageWidth = Math.Max(maximumImageWidth, image.Width);
                                maximumImageHeight = Math.Max(maximumImageHeight, image.Height);
                            }
                        }

                        layoutGroups.ImageSize = new BetterListViewImageSize(Size.Empty, new Size(maximumImageWidth, maximumImageHeight));
                    }

                    // Calculate auto resized text
                    if (layoutGroups.AutoSizeText)
                    {
                        var maximumTextHeight = 0;

                        foreach (var group in this.Groups)
                        {
                            var fontGroup = group.Font;
                            var textBoundsCacheKey = fontGroup.GetHashCode();
                            int textHeight;

                            if (!textBoundsCache.TryGetValue(textBoundsCacheKey, out textHeight))
                            {
                                textHeight = TextMetrics.GetLinesHeight(onGraphicsSecondary, fontGroup, 1);
                                textBoundsCache.Add(textBoundsCacheKey, textHeight);
                            }

                            maximumTextHeight = Math.Max(maximumTextHeight, textHeight);
                        }

                        // Only the group auto sizes are set in this pass. Group bounds are
                        // measured further down, once the content size is known.
                        layoutGroups.MinimumTextHeight = maximumTextHeight;
                    }
                }

                // The content size is taken only after the column and group passes. When groups
                // are shown and their layout succeeds, groupsBounds.ItemsSize replaces it, so item layout
                // works with that size.
                var clientSize = this.GetContentBounds(calculateHscrollBar, calculateVscrollBar).Size;

                // Calculate groups
                if (this.ShowGroups)
                {
                    // Group measurement needs the content size and whether expand buttons are
                    // shown. Its result feeds both each MeasureGroup call and the item area size.
                    var groupsBounds = layoutGroups.MeasureGroups(this.groupList, onGraphicsSecondary, clientSize, this.ShowGroupExpandButtons);

                    if (!groupsBounds.Failed)
                    {
                        foreach (var group in this.groupList)
                        {
                            // Only groups in the Included state get bounds and Arrange. Other
                            // groups keep whatever they had.
                            if (((IBetterListViewStateElement) group).State == ViewState.Included)
                            {
                                // The last argument is true for every group except the default
                                // group. For the default group it follows ShowDefaultGroupHeader.
                                layoutGroups.MeasureGroup(group, onGraphicsSecondary, groupsBounds, imageListGroups, !ReferenceEquals(group, this.defaultGroup) || this.ShowDefaultGroupHeader);
                                ((IBetterListViewStateElement) group).OnStateChanged(ViewAction.Arrange);
                            }
                        }

                        // From here on, items are laid out within the area left for them by the
                        // groups, not the whole content area.
                        clientSize = groupsBounds.ItemsSize;
                    }
                    else
                    {
                        foreach (var group in this.groupList)
                        {
                            ((IBetterListViewStateElement) group).OnStateChanged(ViewAction.Invalidate);
                        }
                    }
                }

                if (this.Items.Count != 0)
                {
                    // Without visible columns every item counts as one column, so only sub item 0
                    // counts toward the auto sizes.
                    var clientAreaColumnCount = ColumnsVisible ? this.Columns.Count : 1;
                    
                    // Calculate auto resized items' images
                    if (layoutItems.AutoSizeImages)
                    {
                        // One maximum image size per column index, so each column gets its own
                        // auto size.
                        var maximumImageSizes = new Size[clientAreaColumnCount];

                        // Start from zeros
                        for (var i = 0; i < maximumImageSizes.Length; i++)
                        {
                            maximumImageSizes[i] = Size.Empty;
                        }

                        // Loop items
                        foreach (var itemIterator in this)
                        {
                            // Loop sub items
                            for (var j = 0; j < Math.Min(itemIterator.SubItems.Count, clientAreaColumnCount); j++)
                            {
                                // Only sub items below both the item's own sub item count and the
                                // column count are read. An item with 2 sub items in a 4-column
                                // view adds to columns 0 and 1 only.
                                var image = ImageHelper.GetElementImage(itemIterator.SubItems[j], imageListItems);

                                if (image != null)
                                {
                                    var valueIterator = maximumImageSizes[j];
                                    maximumImageSizes[j] = new Size(Math.Max(valueIterator.Width, image.Width), Math.Max(valueIterator.Height, image.Height));
                                }
                            }
                        }

                        // Build final array
                        var subItemImageSizes = new BetterListViewImageSize[clientAreaColumnCount];

                        for (var i = 0; i < clientAreaColumnCount; i++)
                        {
                            // Each column's maximum is wrapped as that column's image size, again
                            // with Size.Empty as the first argument.
                            subItemImageSizes[i] = new BetterListViewImageSize(Size.Empty, maximumImageSizes[i]);
                        }

                        layoutItems.SubItemImageSizes = subItemImageSizes;
                    }

                    // Calculate auto resized items' texts
                    if (layoutItems.AutoSizeText)
                    {
                        // One height covers all sub item fonts of all items, using the same font
                        // cache as the header and group passes.
                        var maximumTextHeight = 0;

                        // Loop items
                        foreach (var item in this)
                        {
                            // Limits the scan to the sub items that fall in a column, as in the
                            // image pass.
                            var subItemsPaintCount = Math.Min(item.SubItems.Count, clientAreaColumnCount);

                            for (var j = 0; j < subItemsPaintCount; j++)
                            {
                                var fontSubItem = item.SubItems[j].Font;
                                var textBoundsCacheKey = fontSubItem.GetHashCode();
                                int textHeight;

                                if (!textBoundsCache.TryGetValue(textBoundsCacheKey, out textHeight))
                                {
                                    textHeight = TextMetrics.GetLinesHeight(onGraphicsSecondary, fontSubItem, 1);
                                    textBoundsCache.Add(textBoundsCacheKey, textHeight);
                                }

                                maximumTextHeight = Math.Max(maximumTextHeight, textHeight);
                            }
                        }

                        // Build final empty text size
                        layoutItems.EmptyTextSize = layoutItems.OrientationVertical
                            ? new Size(layoutItems.EmptyTextSize.Width, maximumTextHeight)
                            : new Size(layoutItems.EmptyTextSize.Width, maximumTextHeight * layoutItems.MaximumTextLines);
                    }

                    // Calculate visible items bounds
                    var imageListCurrent = this.ImageListCurrent;
                    // Collected first because the same list feeds both MeasureItems and the
                    // per-item MeasureItem loop.
                    var itemsVisible = new List<BetterListViewItem>();

                    foreach (var item in this.itemList)
                    {
                        // Only Included items are laid out here. The same list drives the bounds
                        // update, so items in other states are not touched by this method.
                        if (((IBetterListViewStateElement) item).State == ViewState.Included) // Add only visible items
                        {
                            itemsVisible.Add(item);
                        }
                    }

                    // Returns the shared settings for this layout. They are stored and passed to
                    // every item only if Failed is false.
                    var itemLayoutSettings = layoutItems.MeasureItems(itemsVisible, onGraphicsSecondary, clientSize, this.columnHeaders, this.itemsHaveChildren, this.CheckBoxesVisible, this.ItemSpacing);

                    // Calculate sub items bounds
                    // Details view - column position and levels are calculated always, even when columns are not visible, because column behavior depends heavily on their position and level
                    if (this.View == BetterListViewView.Details && this.itemList.Count != 0)
                    {
                        // Starting at 1 keeps at least one column position even when no item has a
                        // higher level. If the deepest Level is 2, there are 3 positions.
                        var maximumLevel = 1;

                        foreach (var item in this.itemList)
                        {
                            // Level is zero-based, so an item at Level 2 needs three indent
                            // positions, 0 to 2.
                            maximumLevel = Math.Max(maximumLevel, item.Level + 1);
                        }

                        var columnPositions = new int[maximumLevel];
                        // The indent width is computed once and passed to GetIndent for each
                        // level.
                        var columnXBoundsOffset = layoutItems.GetIndentWidth(onGraphicsSecondary, this.ItemSpacing);

                        for (var k = 0; k < columnPositions.Length; k++)
                        {
                            // Slot k holds the indent for level k, and the whole array is passed
                            // on to MeasureItem as levelIndents.
                            columnPositions[k] = layoutItems.GetIndent(k, columnXBoundsOffset);
                        }

                        this.levelIndents = new ReadOnlyCollection<int>(columnPositions);
                    }
                    else
                    {
                        // Outside Details view, or with no items, there is one indent slot and it
                        // is zero.
                        this.levelIndents = new ReadOnlyCollection<int>(new int[1]);
                    }

                    // Update item bounds if recalculation didn't fail
                    if (!itemLayoutSettings.Failed)
                    {
                        // Stored only on success, so after a failed measurement lastLayoutResult
                        // still holds the previous successful result.
                        this.lastLayoutResult = itemLayoutSettings;
                        // The index of the header being resized is passed to each item. It is -1
                        // when no column resize is in progress.
                        var columnResizeLabelIndex = this.InteractionState.State == BetterListViewState.ColumnResize ? this.InteractionState.ColumnResize.ColumnHeader.Index : -1;

                        // Calculate the new bounds - do not use this.itemList because we need to work on a copy
                        foreach (var item in itemsVisible)
                        {
                            // Checkbox visibility is a per-item setting and is combined with the
                            // list-wide flags below.
                            var checkBoxCanBeVisible = item.CheckBoxAppearance != BetterListViewCheckBoxAppearance.Hide;

                            // With CheckBoxesAlign set, the first checkbox flag stays true for an
                            // item whose checkbox is hidden, while the second is false. The
                            // tooltip flag needs ShowsExpandButton and non-empty ChildItems.
                            layoutItems.MeasureItem(item, onGraphicsSecondary, imageListCurrent, this.columnHeaders, this.FullRowSelect,
                                this.itemsHaveChildren && this.ToolTipsActive,
                                this.ToolTipsActive && item.ShowsExpandButton && item.ChildItems.Count != 0,
                                this.CheckBoxesVisible && (this.CheckBoxesAlign || checkBoxCanBeVisible),
                                this.CheckBoxesVisible && checkBoxCanBeVisible,
                                this.GroupLayoutPadding, this.lastLayoutResult, this.levelIndents,
                                textBoundsCache,
                                columnResizeLabelIndex);

                            ((IBetterListViewStateElement) item).OnStateChanged(ViewAction.Measure);
                        }

                        // Runs only after every visible item has been measured, because it reads
                        // the item bounds just produced.
                        this.UpdateMinimumItemSize();
                    }
                }
            }
            finally
            {
                // Runs even when measuring throws, so the update started above is always closed,
                // with true passed to EndUpdate.
                this.EndUpdate(true);
            }
        }

        /// <summary>
        /// This takes the smallest outer width and the smallest outer height, separately, over
        /// Measured, Shown and Finished items. Each is raised to at least EmptyTextSize. Items 80x100
        /// and 120x60 with EmptyTextSize 0x70 give 80x70. With no such items, both values stay
        /// int.MaxValue.
        /// </summary>
        private void UpdateMinimumItemSize()
        {
            // Starting at int.MaxValue lets the first qualifying item set each axis outright.
            var itemsFallbackSize = new Size(int.MaxValue, int.MaxValue);

            foreach (var item in this.itemList)
            {
                switch (((IBetterListViewStateElement) item).State)
                {
                    case ViewState.Measured:
                    case ViewState.Shown:
                    case ViewState.Finished:
                    {
                        // The outer bounds are used, so anything added around the item body counts
                        // toward its size.
                        var itemBounds = ((IBetterListViewLayoutElementDisplayable) item).LayoutBounds.BoundsOuter;

                        itemsFallbackSize.Width = Math.Min(itemsFallbackSize.Width, itemBounds.Width);
                        itemsFallbackSize.Height = Math.Min(itemsFallbackSize.Height, itemBounds.Height);
                        break;
                    }
                }
            }

            // The EmptyTextSize floor applies per axis, and it also applies when no item
            // qualified: the int.MaxValue values then stay as they are.
            this.minimumItemSize = new Size(Math.Max(itemsFallbackSize.Width, this.LayoutItemsCurrent.EmptyTextSize.Width),
                Math.Max(itemsFallbackSize.Height, this.LayoutItemsCurrent.EmptyTextSize.Height));
        }

        /// <summary>
        /// Resizes one column with no extra padding.
        /// </summary>
        public void AutoResizeColumn(int columnIndex, BetterListViewColumnHeaderAutoResizeStyle columnHeaderAutoResizeStyle)
        {
            AutoResizeColumn(columnIndex, columnHeaderAutoResizeStyle, 0);
        }

        public void AutoResizeColumn(int columnIndex, BetterListViewColumnHeaderAutoResizeStyle columnHeaderAutoResizeStyle, int extraPadding)
        {
            // The guards run before the None check, so a bad index or a negative padding fails
            // even when the style is None.
            Guard.RequireBoolTrue(Columns.Count != 0, EmbeddedStrings.LookupString(28643));

            Guard.RequireInRange(columnIndex, 0, Columns.Count - 1, nameof(columnIndex));

            Guard.RequireBoolTrue(extraPadding >= 0, nameof(extraPadding));

            if (columnHeaderAutoResizeStyle == BetterListViewColumnHeaderAutoResizeStyle.None)
            {
                return;
            }

            // A map with one entry, so the single-column case goes through the same
            // ApplyAutoResizeStyles path as AutoResizeColumns.
            var columnHeaderStyles = new Dictionary<BetterListViewColumnHeader, BetterListViewColumnHeaderAutoResizeStyle>();
            columnHeaderStyles.Add(Columns[columnIndex], columnHeaderAutoResizeStyle);

            // During an update the resize is queued through PostponeCall. The argument array lists
            // the styles, the padding and true, in the order ApplyAutoResizeStyles takes them.
            if (IsUpdating)
            {
                this.PostponeCall(BetterListViewPostponedCallType.None, new KeepColumnAutoResizeCoreDelegate(this.ApplyAutoResizeStyles), new object[] {columnHeaderStyles, extraPadding, true}, PostponedCallTiming.Immediate);
            }
            else
            {
                try
                {
                    // Outside an update the call gets its own BeginUpdate/EndUpdate pair, and
                    // EndUpdate runs even if applying the styles throws.
                    BeginUpdate();
                    this.ApplyAutoResizeStyles(columnHeaderStyles, extraPadding, true);
                }
                finally
                {
                    EndUpdate();
                }
            }
        }

        /// <summary>
        /// Resizes every column with no extra padding.
        /// </summary>
        public void AutoResizeColumns(BetterListViewColumnHeaderAutoResizeStyle columnHeaderAutoResizeStyle)
        {
            AutoResizeColumns(columnHeaderAutoResizeStyle, 0);
        }

        public void AutoResizeColumns(BetterListViewColumnHeaderAutoResizeStyle columnHeaderAutoResizeStyle, int extraPadding)
        {
            // Unlike AutoResizeColumn, there is no check for an empty column list. With no columns
            // the map stays empty.
            Guard.RequireBoolTrue(extraPadding >= 0, nameof(extraPadding));

            if (columnHeaderAutoResizeStyle == BetterListViewColumnHeaderAutoResizeStyle.None)
            {
                return;
            }

            var columnHeaderStyles = new Dictionary<BetterListViewColumnHeader, BetterListViewColumnHeaderAutoResizeStyle>();

            // Every column in Columns gets the same style, whatever its Visible value.
            foreach (var columnHeader in Columns)
            {
                columnHeaderStyles.Add(columnHeader, columnHeaderAutoResizeStyle);
            }

            // The same queue-or-run choice as in AutoResizeColumn, with the same argument order.
            if (IsUpdating)
            {
                this.PostponeCall(BetterListViewPostponedCallType.None, new KeepColumnAutoResizeCoreDelegate(this.ApplyAutoResizeStyles), new object[] {columnHeaderStyles, extraPadding, true}, PostponedCallTiming.Immediate);
            }
            else
            {
                try
                {
                    BeginUpdate();
                    this.ApplyAutoResizeStyles(columnHeaderStyles, extraPadding, true);
                }
                finally
                {
                    EndUpdate();
                }
            }
        }

        /// <summary>
        /// Hit-tests a point given as two coordinates. Only the header is returned and the hit part
        /// is dropped.
        /// </summary>
        public BetterListViewColumnHeader GetColumnHeaderAt(int x, int y)
        {
            return GetColumnHeaderAt(new Point(x, y));
        }

        public BetterListViewColumnHeader GetColumnHeaderAt(Point location)
        {
            GetColumnHeaderAt(location, out var columnHeader, out var columnHeaderPart);
            return columnHeader;
        }

        /// <summary>
        /// Tests without the widening to the resize border.
        /// </summary>
        public void GetColumnHeaderAt(Point location, out BetterListViewColumnHeader columnHeader, out BetterListViewHitPart columnHeaderPart)
        {
            GetColumnHeaderAt(location, false, out columnHeader, out columnHeaderPart);
        }

        /// <summary>
        /// Finds the visible header under a control point and sorts the point into halves and
        /// central thirds of that header. When nothing is hit, the header is null and the part is
        /// Undefined.
        /// </summary>
        public void GetColumnHeaderAt(Point location, bool includeBorders, out BetterListViewColumnHeader columnHeader, out BetterListViewHitPart columnHeaderPart)
        {
            columnHeader = null;
            columnHeaderPart = BetterListViewHitPart.Undefined;

            // The header band's Top is inclusive and its Bottom exclusive. A point below the band
            // returns at once, without walking any header.
            var visibleItemRange = this.ColumnHeaderBounds;

            // Headers are visible
            if (!this.ColumnHeadersShown || (visibleItemRange.Height == 0) || (location.Y < visibleItemRange.Top) || (location.Y >= visibleItemRange.Bottom))
            {
                return;
            }

            var headerHit = false;

            // Headers are walked from index visibleColumnRange.Last down to 0, so the header drawn last is
            // tested first. After a hit, scanning goes on only while each next header also
            // contains the point, and each such header replaces the result. A run of overlapping
            // headers therefore resolves to the one with the lowest index, and the first miss
            // after a hit ends the search.
            for (var i = this.visibleColumnRange.Last; i >= 0; i--) // Z-Order
            {
                var columnHeaderIterator = this.columnHeaders[i];
                // The layout bounds are cast to header bounds to read both BoundsOuter and
                // BoundsBorder.
                var layoutElementColumnHeader = (BetterListViewColumnHeaderBounds) ((IBetterListViewLayoutElementDisplayable) columnHeaderIterator).LayoutBounds; // Direct access needed for IList<ROColumnHeader>

                if (!columnHeaderIterator.Visible)
                {
                    continue;
                }

                var boundsOuter = layoutElementColumnHeader.BoundsOuter;
                var boundsOuterResizable = layoutElementColumnHeader.BoundsBorder;

                // Mind group borders option only if resize is enabled on column
                if (includeBorders && columnHeaderIterator.AllowResize)
                {
                    // With includeBorders on a resizable header, the hit area reaches the right
                    // edge of BoundsBorder. The left, top and height stay those of BoundsOuter.
                    boundsOuter = new Rectangle(boundsOuter.Left, boundsOuter.Top, boundsOuterResizable.Right - boundsOuter.Left, boundsOuter.Height);
                }

                // Stored header bounds are in layout coordinates. Adding ContentOrigin puts them
                // in the same coordinates as the location.
                var layoutOffset = this.ContentOrigin;
                boundsOuter.Offset(layoutOffset);

                if (!boundsOuter.Contains(location))
                {
                    if (headerHit)
                    {
                        return;
                    }

                    continue;
                }

                columnHeader = columnHeaderIterator;
                columnHeaderPart = BetterListViewHitPart.Other;

                // The shift applies after the addition, so this is the vertical midpoint: Top 10
                // and Bottom 30 give 20, and Y 20 or more sets Bottom.
                if (location.Y >= (boundsOuter.Top + boundsOuter.Bottom >> 1))
                {
                    columnHeaderPart |= BetterListViewHitPart.Bottom;
                }

                if (location.X >= (boundsOuter.Left + boundsOuter.Right >> 1))
                {
                    columnHeaderPart |= BetterListViewHitPart.Right;
                }

                // Mark center areas
                if ((location.Y >= (boundsOuter.Top + boundsOuter.Height / 3)) && (location.Y < (boundsOuter.Top + (boundsOuter.Height * 2) / 3)))
                {
                    columnHeaderPart |= BetterListViewHitPart.VCenter;
                }

                if ((location.X >= (boundsOuter.Left + boundsOuter.Width / 3)) && (location.X < (boundsOuter.Left + (boundsOuter.Width * 2) / 3)))
                {
                    columnHeaderPart |= BetterListViewHitPart.HCenter;
                }

                // A header whose stored width is zero ends the search as soon as it is hit, so the
                // headers after it are not tried.
                if (layoutElementColumnHeader.BoundsOuter.Width == 0)
                {
                    return;
                }

                headerHit = true;
            }
        }

        /// <summary>
        /// Returns only the item under the point, dropping the hit part.
        /// </summary>
        public BetterListViewItem GetItemAt(int x, int y)
        {
            return GetItemAt(new Point(x, y));
        }

        public BetterListViewItem GetItemAt(Point location)
        {
            GetItemAt(location, out var item, out var itemPart);
            return item;
        }

        /// <summary>
        /// Plain hit test: both flags passed to ResolveHitPart are false.
        /// </summary>
        public void GetItemAt(Point location, out BetterListViewItem item, out BetterListViewHitPart itemPart)
        {
            this.ResolveHitPart(location, false, false, out item, out itemPart);
        }

        public BetterListViewItem GetItemAtNearest(int x, int y)
        {
            return GetItemAtNearest(new Point(x, y));
        }

        public BetterListViewItem GetItemAtNearest(Point location)
        {
            GetItemAtNearest(location, out var item, out var itemPart);
            return item;
        }

        /// <summary>
        /// Differs from GetItemAt only in passing true as the third argument to ResolveHitPart.
        /// </summary>
        public void GetItemAtNearest(Point location, out BetterListViewItem item, out BetterListViewHitPart itemPart)
        {
            this.ResolveHitPart(location, false, true, out item, out itemPart);
        }

        public BetterListViewSubItem GetSubItemAt(int x, int y)
        {
            return GetSubItemAt(new Point(x, y));
        }

        public BetterListViewSubItem GetSubItemAt(Point location)
        {
            GetSubItemAt(location, out var subItem, out var subItemPart);
            return subItem;
        }

        /// <summary>
        /// Finds the sub item under a control point: first the item, then the first sub item bounds
        /// that contain the point. When nothing matches, the sub item is null and the part is
        /// Undefined.
        /// </summary>
        public void GetSubItemAt(Point location, out BetterListViewSubItem subItem, out BetterListViewHitPart subItemPart)
        {
            if (this.HasVisibleItems)
            {
                var hitSubItem = (BetterListViewSubItem) null;

                // Points outside the content area are rejected before any item lookup.
                if (this.BoundsContent.Contains(location))
                {
                    this.GetItemAt(location, out var itemCurrent, out var _);

                    if (itemCurrent != null)
                    {
                        var layoutElementItem = (BetterListViewItemBounds) ((IBetterListViewLayoutElementDisplayable) itemCurrent).LayoutBounds;
                        var subItemsBounds = layoutElementItem.SubItemBounds;
                        // Sub item bounds are shifted by ItemPositionOffset into control
                        // coordinates before the test.
                        var layoutOffset = this.ItemPositionOffset;

                        for (var i = 0; i < subItemsBounds.Count; i++) // Always ahead
                        {
                            var layoutElementSubItem = subItemsBounds[i];
                            var boundsDisplayed = new Rectangle(layoutElementSubItem.BoundsOuter.Left + layoutOffset.X, layoutElementSubItem.BoundsOuter.Top + layoutOffset.Y, layoutElementSubItem.BoundsOuter.Width, layoutElementSubItem.BoundsOuter.Height);

                            if (boundsDisplayed.Contains(location))
                            {
                                // Bounds index i maps directly to SubItems[i], so the two lists
                                // share their order.
                                subItem = itemCurrent.SubItems[i];
                                subItemPart = BetterListViewHitPart.Other;

                                // Same midpoint and central-third rules as for column headers,
                                // applied to the sub item rectangle.
                                if (location.Y >= (boundsDisplayed.Top + boundsDisplayed.Bottom >> 1))
                                {
                                    subItemPart |= BetterListViewHitPart.Bottom;
                                }

                                if (location.X >= (boundsDisplayed.Left + boundsDisplayed.Right >> 1))
                                {
                                    subItemPart |= BetterListViewHitPart.Right;
                                }

                                // Mark center areas
                                if ((location.Y >= (boundsDisplayed.Top + boundsDisplayed.Height / 3)) && (location.Y < (boundsDisplayed.Top + (boundsDisplayed.Height * 2) / 3)))
                                {
                                    subItemPart |= BetterListViewHitPart.VCenter;
                                }

                                if ((location.X >= (boundsDisplayed.Left + boundsDisplayed.Width / 3)) && (location.X < (boundsDisplayed.Left + (boundsDisplayed.Width * 2) / 3)))
                                {
                                    subItemPart |= BetterListViewHitPart.HCenter;
                                }

                                return;
                            }
                        }
                    }
                    else
                    {
                        subItem = null;
                        subItemPart = BetterListViewHitPart.Undefined;
                        return;
                    }
                }
                else
                {
                    subItem = null;
                    subItemPart = BetterListViewHitPart.Undefined;
                    return;
                }

                // Reached only when the item was found but none of its sub item bounds contains
                // the point, so the sub item is null and the part below is Undefined.
                subItem = hitSubItem;
            }
            else
            {
                subItem = null;
            }

            subItemPart = BetterListViewHitPart.Undefined;
        }

        public BetterListViewGroup GetGroupAt(Point location)
        {
            GetGroupAt(location, out var group, out var groupPart);
            return group;
        }

        /// <summary>
        /// Finds the group under a control point and tells whether the point is in its top or
        /// bottom half. A miss gives a null group and an Undefined part.
        /// </summary>
        public void GetGroupAt(Point location, out BetterListViewGroup group, out BetterListViewHitPart groupPart)
        {
            if (this.HasVisibleGroups)
            {
                var groupHit = (BetterListViewGroup) null;

                if (this.BoundsContent.Contains(location))
                {
                    var layoutGroups = this.LayoutGroupsCurrent;
                    // ItemOffset is used for the lookup point, and ItemPositionOffset for the
                    // selection-bounds test below.
                    var layoutOffset = this.ItemOffset;
                    // The lookup point is shifted by ItemOffset, and no lookup happens when
                    // visibleGroupRange.IsEmpty is true. A group is returned only if the point also lies in
                    // its BoundsSelection shifted by ItemPositionOffset. Otherwise the outputs are
                    // null and Undefined.
                    var boundsGroup = this.visibleGroupRange.IsEmpty ? null : layoutGroups.FindGroupAt(this.groupList, new Point(location.X + layoutOffset.X, location.Y + layoutOffset.Y), this.visibleGroupRange.First, this.visibleGroupRange.Last);

                    if (boundsGroup != null)
                    {
                        group = boundsGroup;
                        var layoutElementGroup = (BetterListViewGroupBounds) ((IBetterListViewLayoutElementDisplayable) boundsGroup).LayoutBounds;
                        var layoutOffsetScroll = this.ItemPositionOffset;
                        var boundsDisplayed = new Rectangle(layoutElementGroup.BoundsSelection.Left + layoutOffsetScroll.X, layoutElementGroup.BoundsSelection.Top + layoutOffsetScroll.Y, layoutElementGroup.BoundsSelection.Width, layoutElementGroup.BoundsSelection.Height);

                        if (boundsDisplayed.Contains(location))
                        {
                            // The midpoint splits the group's selection bounds: Top 100 and Bottom
                            // 140 give 120, so Y 119 is Top and Y 120 is Bottom.
                            groupPart = (location.Y < (boundsDisplayed.Top + boundsDisplayed.Bottom >> 1)) ? BetterListViewHitPart.Top : BetterListViewHitPart.Bottom; // Calculate middle between total group height
                            return;
                        }
                    }

                    // Either no group was found, or the point missed its selection bounds.
                    group = null;
                }
                else
                {
                    group = null;
                    groupPart = BetterListViewHitPart.Undefined;
                    return;
                }

                group = groupHit;
            }
            else
            {
                group = null;
            }

            groupPart = BetterListViewHitPart.Undefined;
        }

        /// <summary>
        /// Returns null during an update, when headers are hidden, or when this list owns the
        /// header but its state is not Shown. A header owned by another list is passed to that list. A
        /// header with no list yields null.
        /// </summary>
        public BetterListViewColumnHeaderBounds GetColumnHeaderBounds(BetterListViewColumnHeader columnHeader)
        {
            // A null header fails the guard before any state is checked.
            Guard.RequireNotNull(columnHeader, nameof(columnHeader));

            if (!IsUpdating && ColumnHeadersShown)
            {
                // Mine
                if (ReferenceEquals(columnHeader.ListView, this))
                {
                    if (((IBetterListViewStateElement) columnHeader).State == ViewState.Shown)
                    {
                        // The offset is applied to the result of Clone rather than to the stored
                        // LayoutBounds, and it turns layout coordinates into control coordinates
                        // through ContentOrigin.
                        var layout = (BetterListViewColumnHeaderBounds) ((IBetterListViewLayoutElementDisplayable) columnHeader).LayoutBounds.Clone();
                        layout.Offset(this.ContentOrigin);

                        return layout;
                    }
                }
                // Other; it's OK to try reference property; ReferenceEquals is expected to be faster
                else
                {
                    var lv = columnHeader.ListView;

                    if (lv != null)
                    {
                        // The query is passed to the owning list, which applies its own update,
                        // visibility and state checks.
                        return lv.GetColumnHeaderBounds(columnHeader);
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// Gives a header's outer rectangle in control coordinates, or Rectangle.Empty when
        /// GetColumnHeaderBounds returns null (during an update, with headers hidden, or when the
        /// header is not Shown).
        /// </summary>
        public Rectangle GetColumnHeaderRect(int indexColumn)
        {
            // An empty column list fails before the range check, so even index 0 fails with no
            // columns.
            Guard.RequireBoolTrue(Columns.Count != 0, EmbeddedStrings.LookupString(28643));

            Guard.RequireInRange(indexColumn, 0, Columns.Count - 1, nameof(indexColumn));

            var columnHeaderBounds = GetColumnHeaderBounds(Columns[indexColumn]);

            if (columnHeaderBounds != null)
            {
                return columnHeaderBounds.BoundsOuter;
            }

            return Rectangle.Empty;
        }

        /// <summary>
        /// Works like GetColumnHeaderBounds for groups. It needs HasVisibleGroups instead of
        /// ColumnHeadersShown and offsets by ItemPositionOffset.
        /// </summary>
        public BetterListViewGroupBounds GetGroupBounds(BetterListViewGroup group)
        {
            Guard.RequireNotNull(group, nameof(group));

            if (!IsUpdating && HasVisibleGroups)
            {
                // Mine
                if (ReferenceEquals(group.ListView, this))
                {
                    if (((IBetterListViewStateElement) group).State == ViewState.Shown)
                    {
                        // As for headers, the offset is applied to the value returned by Clone,
                        // not to the stored group bounds.
                        var layout = (BetterListViewGroupBounds) ((IBetterListViewLayoutElementDisplayable) group).LayoutBounds.Clone();
                        layout.Offset(this.ItemPositionOffset);

                        return layout;
                    }
                }
                // Other; it's OK to try reference property; ReferenceEquals is expected to be faster
                else
                {
                    var lv = group.ListView;

                    if (lv != null)
                    {
                        return lv.GetGroupBounds(group);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gives a group's outer rectangle in control coordinates, or Rectangle.Empty whenever
        /// GetGroupBounds returns null.
        /// </summary>
        public Rectangle GetGroupRect(int indexGroup)
        {
            // Like GetColumnHeaderRect, this first fails when there are no groups and then checks
            // the index range.
            Guard.RequireBoolTrue(Groups.Count != 0, EmbeddedStrings.LookupString(26693));

            Guard.RequireInRange(indexGroup, 0, Groups.Count - 1, nameof(indexGroup));

            var groupBounds = GetGroupBounds(Groups[indexGroup]);

            if (groupBounds != null)
            {
                return groupBounds.BoundsOuter;
            }

            return Rectangle.Empty;
        }
    }
}
