/*
 * Lays out the list's content against the client area and keeps the scroll bars, the
 * column-auto-resize results and the label editor in step with that layout. MeasureContent calls
 * GetContentBounds and CheckOverflows in a few passes to settle which bars appear and stores the
 * result in viewportLayout. UpdateScrollBars then reads viewportLayout to build contentLayout from
 * the groups or items and to set each bar's bounds, range, page and value. OnResize collects
 * pending invalidation from the item and group layouts and processes it at Layout level or higher.
 * CreateLayouts builds the per-view layout objects that LayoutItemsCurrent and layoutItemsByView
 * lookups need.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ComponentOwl.BetterThumbnailBrowser
{
	public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>, IEnumerable
	{
		/// <summary>
		/// Gives the label editor's text and cell rectangles in control coordinates by adding
		/// ItemPositionOffset to the stored layout bounds, e.g. text left 10, top 40 with offset
		/// (-5, -100) gives (5, -60). When the sub-item has no owning item or its row is not shown,
		/// it cancels the edit and returns false with both rectangles empty.
		/// </summary>
		private bool TryGetSubItemBounds(BetterListViewSubItem subItem, out Rectangle resultText, out Rectangle resultCell)
		{
			BetterListViewItem item = subItem.Item;
			if (item == null) {
				this.CancelLabelEdit(false);
				resultText = Rectangle.Empty;
				resultCell = Rectangle.Empty;
				return false;
			}
			// The editor is only kept when the row is visible and its RowIndex lies within
			// visibleItemRange.First..Last inclusive; otherwise the edit is cancelled.
			if (!(((IBetterListViewStateElement)item).IsVisible && ((IBetterListViewLayoutElementDisplayable)item).LayoutIndex >= this.visibleItemRange.First && ((IBetterListViewLayoutElementDisplayable)item).LayoutIndex <= this.visibleItemRange.Last)) {
				this.CancelLabelEdit(true);
				resultText = Rectangle.Empty;
				resultCell = Rectangle.Empty;
				return false;
			}
			Point itemPositionOffset = this.ItemPositionOffset;
			// The cast assumes the item's layout bounds are BetterListViewItemBounds, and
			// subItem.Index must be a valid index into SubItemBounds.
			BetterListViewSubItemBounds subItemBounds = ((BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)item).LayoutBounds).SubItemBounds[subItem.Index];
			resultText = new Rectangle(subItemBounds.BoundsText.Left + itemPositionOffset.X, subItemBounds.BoundsText.Top + itemPositionOffset.Y, subItemBounds.BoundsText.Width, subItemBounds.BoundsText.Height);
			resultCell = new Rectangle(subItemBounds.BoundsCell.Left + itemPositionOffset.X, subItemBounds.BoundsCell.Top + itemPositionOffset.Y, subItemBounds.BoundsCell.Width, subItemBounds.BoundsCell.Height);
			return true;
		}

		/// <summary>
		/// Leaving the editor cancels the edit without checking the interaction state, unlike the
		/// lost-focus handler below.
		/// </summary>
		private void OnLabelEditorLeave(object sender, EventArgs e)
		{
			this.CancelLabelEdit(false);
		}

		private void OnLabelEditorLostFocus(object sender, EventArgs e)
		{
			// Cancels only while the state is still LabelEdit, so a focus loss that follows an
			// edit that has already ended does nothing.
			InteractionState selectionState = this.InteractionState;
			if (selectionState.State == BetterListViewState.LabelEdit) {
				this.CancelLabelEdit(false);
			}
		}

		private void OnLabelEditorAcceptRequested(object sender, EventArgs e)
		{
			// Accepting ends the edit with the second argument true; cancelling passes false.
			this.EndLabelEdit(true, true);
		}

		private void OnLabelEditorCancelRequested(object sender, EventArgs e)
		{
			this.EndLabelEdit(true, false);
		}

		private void UpdateScrollBars()
		{
			// Whether the bars exist was settled by MeasureContent; this method only uses
			// viewportLayout and the bar visibility flags it set.
			Rectangle rectangle = BoundsContent;
			Size size = rectangle.Size;
			Size layoutSize;
			// In Details view with columns, groups are laid out as wide as the columns reach:
			// content width 300 with the last header's right edge at 520 gives a layout width of
			// 520.
			if (this.View == BetterListViewView.Details && this.columnHeaders.Count != 0) {
				layoutSize = new Size(Math.Max(((IBetterListViewLayoutElementDisplayable)this.columnHeaders[this.columnHeaders.Count - 1]).LayoutBounds.BoundsOuter.Right, size.Width), size.Height);
			} else {
				layoutSize = size;
			}
			if (layoutSize.Width > 0 && layoutSize.Height > 0) {
				this.LayoutGroupsCurrent.CalculateBounds(this.groupList, layoutSize, this.CachedGraphics, this.ImageListGroups, this.ShowGroupExpandButtons, this.ShowDefaultGroupHeader ? null : this.defaultGroup);
			}
			// Three cases: with groups shown, contentLayout spans all groups; with items only, the
			// items are laid out directly into the first group, whose bounds are reset and then
			// given the items' extent; otherwise the layout is empty. The items-only branch
			// requires groupList to hold at least one group.
			if (this.ShowGroups && this.groupList.Count != 0 && !this.viewportLayout.IsEmpty) {
				this.contentLayout = this.LayoutGroupsCurrent.CalculateBoundsContent((IList<BetterListViewGroup>)this.groupList, 0, this.groupList.Count - 1, this.viewportLayout.ContentSize);
			} else if (this.itemList.Count != 0 && !this.viewportLayout.IsEmpty) {
				((IBetterListViewLayoutElementDisplayable)this.groupList[0]).LayoutBounds.Reset();
				GroupLayout itemsLayout = this.LayoutItemsCurrent.CalculateBounds((IList<BetterListViewItem>)this.itemList, 0, this.itemList.Count - 1, this.viewportLayout.ContentSize);
				this.contentLayout = new GroupLayout(1, itemsLayout.Width, itemsLayout.Height);
				BetterListViewGroup betterListViewGroup = this.groupList[0];
				betterListViewGroup.LayoutItems = itemsLayout;
				((IBetterListViewLayoutElementDisplayable)betterListViewGroup).LayoutBounds.BoundsSpacing = new Rectangle(0, 0, itemsLayout.Width, itemsLayout.Height);
			} else {
				this.contentLayout = GroupLayout.Empty;
			}
			// With nothing to show, or no room left for content, both bars are hidden and no range
			// is set.
			if ((this.columnHeaders.Count == 0 && this.itemList.Count == 0 && this.groupList.Count == 0) || this.viewportLayout.ContentSize.Width <= 0 || this.viewportLayout.ContentSize.Height <= 0) {
				this.HScrollBarVisible = false;
				this.VScrollBarVisible = false;
				return;
			}
			// overflowWidth and overflowHeight are the overflow beyond the visible content.
			// They are never negative, and the larger of the column and group overflows wins.
			int overflowWidth = 0;
			int overflowHeight = 0;
			if (this.columnHeaders.Count != 0) {
				overflowWidth = Math.Max(overflowWidth, this.headerRowLayout.Width - this.viewportLayout.ContentSize.Width);
				overflowHeight = Math.Max(overflowHeight, this.headerRowLayout.Height - this.viewportLayout.ContentSize.Height);
			}
			if (this.groupList.Count != 0) {
				overflowWidth = Math.Max(overflowWidth, this.contentLayout.Width - this.viewportLayout.ContentSize.Width);
				overflowHeight = Math.Max(overflowHeight, this.contentLayout.Height - this.viewportLayout.ContentSize.Height);
			}
			// EndUpdate(true) sits in finally so the update count is restored even if a bar setter
			// throws.
			try {
				BeginUpdate();
				Rectangle clientRectangle = ClientRectangleInner;
				if (this.HScrollBarVisible) {
					// The horizontal bar lies along the bottom edge and, when the vertical bar is
					// shown, is shortened so that both bars do not overlap in the corner.
					this.HScrollBar.Bounds = new Rectangle(clientRectangle.Left, clientRectangle.Bottom - this.HScrollBarHeight, this.VScrollBarVisible ? (clientRectangle.Right - this.VScrollBarWidth) : clientRectangle.Width, this.HScrollBarHeight);
					int horizontalValue = this.HScrollBar.Value;
					int horizontalPage = this.viewportLayout.ContentSize.Width;
					// The page is reduced by the vertical bar's width only when it is wider than
					// that bar, so it cannot drop to zero or below.
					if (this.VScrollBarVisible && horizontalPage > this.VScrollBarWidth) {
						horizontalPage -= this.VScrollBarWidth;
					}
					// A scroll bar's highest value is Maximum - LargeChange + 1, so this makes the
					// overflow the furthest scroll: overflow 200 and page 300 give Maximum 499 and
					// a top value of 200.
					this.HScrollBar.Maximum = overflowWidth + horizontalPage - 1;
					// A step is the minimum item height when the item layout runs vertically in
					// both direction and orientation, and the minimum item width otherwise.
					this.HScrollBar.SmallChange = ((this.LayoutItemsCurrent.DirectionVertical && this.LayoutItemsCurrent.OrientationVertical) ? this.minimumItemSize.Height : this.minimumItemSize.Width);
					this.HScrollBar.LargeChange = horizontalPage;
					// The old value is clamped into the new range: a value of 350 after the
					// overflow shrinks to 200 becomes 200.
					this.HScrollBar.Value = Math.Min(Math.Max(horizontalValue, this.HScrollBar.Minimum), this.HScrollBar.Maximum - this.HScrollBar.LargeChange + 1);
					this.OnHScrollPropertiesChanged(new BetterListViewScrollPropertiesChangedEventArgs(this.HScrollProperties));
				}
				if (this.VScrollBarVisible) {
					this.VScrollBar.Bounds = new Rectangle(clientRectangle.Right - this.VScrollBarWidth, clientRectangle.Top, this.VScrollBarWidth, this.HScrollBarVisible ? (clientRectangle.Bottom - this.HScrollBarHeight) : clientRectangle.Height);
					int verticalValue = this.VScrollBar.Value;
					int verticalPage = this.viewportLayout.ContentSize.Height;
					if (this.HScrollBarVisible && verticalPage > this.HScrollBarHeight) {
						verticalPage -= this.HScrollBarHeight;
					}
					this.VScrollBar.Maximum = overflowHeight + verticalPage - 1;
					// Mirror of the horizontal rule: the step is the minimum item width only when
					// direction and orientation are both horizontal.
					this.VScrollBar.SmallChange = ((!this.LayoutItemsCurrent.DirectionVertical && !this.LayoutItemsCurrent.OrientationVertical) ? this.minimumItemSize.Width : this.minimumItemSize.Height);
					this.VScrollBar.LargeChange = verticalPage;
					// Same clamp as the horizontal bar, keeping the vertical value between Minimum
					// and the overflow height.
					this.VScrollBar.Value = Math.Min(Math.Max(verticalValue, this.VScrollBar.Minimum), this.VScrollBar.Maximum - this.VScrollBar.LargeChange + 1);
					this.OnVScrollPropertiesChanged(new BetterListViewScrollPropertiesChangedEventArgs(this.VScrollProperties));
				}
			}
			finally {
				EndUpdate(true);
			}
		}

		/// <summary>
		/// Returns the area left for items: the inner client rectangle less the header row, when
		/// there are columns, and less each bar that is always shown or shown because its axis
		/// overflows. Example: 400x300 with a 24-pixel header and a 17-pixel horizontal bar gives
		/// top +24 and height 259. Width and height are clamped to zero.
		/// </summary>
		protected override Rectangle GetContentBounds(bool widthExceeded, bool heightExceeded)
		{
			Rectangle rectangle = ClientRectangleInner;
			int top = rectangle.Top;
			int width = rectangle.Width;
			int height = rectangle.Height;
			if (this.columnHeaders.Count != 0) {
				top += this.headerRowLayout.Height;
				height -= this.headerRowLayout.Height;
			}
			if (this.HScrollBarDisplayMode == BetterListViewScrollBarDisplayMode.ShowAlways || (this.HScrollBarDisplayMode == BetterListViewScrollBarDisplayMode.ShowIfNeeded && widthExceeded)) {
				height -= this.HScrollBarHeight;
			}
			if (this.VScrollBarDisplayMode == BetterListViewScrollBarDisplayMode.ShowAlways || (this.VScrollBarDisplayMode == BetterListViewScrollBarDisplayMode.ShowIfNeeded && heightExceeded)) {
				width -= this.VScrollBarWidth;
			}
			return new Rectangle(rectangle.Left, top, Math.Max(width, 0), Math.Max(height, 0));
		}

		protected override void OnResize(EventArgs eventArgs)
		{
			BetterListViewLayoutItems layoutItemsCurrent = this.LayoutItemsCurrent;
			Size clientSizeInner = ClientSizeInner;
			// Layout is skipped when the inner client size is not positive or no item layout
			// exists yet.
			if (clientSizeInner.Width > 0 && ClientSizeInner.Height > 0 && layoutItemsCurrent != null) {
				// This return also skips base.OnResize.
				if (this.CachedGraphics == null) {
					return;
				}
				try {
					BeginUpdate();
					// Focus is captured before the invalidation is processed and restored
					// afterwards.
					bool focused = this.Focused;
					BetterListViewInvalidationInfo invalidationInfo = layoutItemsCurrent.InvalidationInfo;
					BetterListViewInvalidationInfo groupsInvalidationInfo = this.LayoutGroupsCurrent.GetInvalidationInfo(invalidationInfo);
					// The level is the higher of the item and group levels but never below Layout,
					// so every resize at least relays out. Sorting is removed from both flag sets
					// so that resizing does not re-sort.
					BetterListViewInvalidationLevel level = (BetterListViewInvalidationLevel)Math.Max(Math.Max((int)invalidationInfo.Level, (int)groupsInvalidationInfo.Level), (int)BetterListViewInvalidationLevel.Layout);
					BetterListViewInvalidationFlags flags = (invalidationInfo.Flags & ~BetterListViewInvalidationFlags.Sorting) | (groupsInvalidationInfo.Flags & ~BetterListViewInvalidationFlags.Sorting);
					// When the level reaches Measure, the default group, every group and every
					// item are marked for remeasuring before the invalidation is processed.
					if (level >= BetterListViewInvalidationLevel.Measure) {
						((IBetterListViewStateElement)this.defaultGroup).OnStateChanged(ViewAction.Remeasure);
						foreach (BetterListViewGroup current in this.Groups) {
							((IBetterListViewStateElement)current).OnStateChanged(ViewAction.Remeasure);
						}
						foreach (BetterListViewItem item in this) {
							((IBetterListViewStateElement)item).OnStateChanged(ViewAction.Remeasure);
						}
					}
					this.Invalidate(level, flags);
					this.ProcessInvalidation();
					// Once processed, the pending level is reset to None with an empty region, but
					// the existing flags are kept.
					this.InvalidationInfo = new BetterListViewInvalidationInfo(BetterListViewInvalidationLevel.None, this.InvalidationInfo.Flags, Rectangle.Empty);
					if (focused) {
						Focus();
					}
				} finally {
					EndUpdate(true);
				}
			}
			base.OnResize(eventArgs);
		}

		/// <summary>
		/// Builds one item layout per internal view and pairs each view with the horizontal or
		/// vertical group layout according to its item layout's OrientationVertical. It also starts
		/// the column, group, item and display collections as empty read-only lists.
		/// </summary>
		private void CreateLayouts()
		{
			this.layoutColumns = new BetterListViewLayoutColumns(this);
			this.layoutItemsByView = new SortedDictionary<BetterListViewViewInternal, BetterListViewLayoutItems>();
			this.layoutItemsByView.Add(BetterListViewViewInternal.Details, new DetailsLayoutItems(this));
			this.layoutItemsByView.Add(BetterListViewViewInternal.DetailsColumns, new DetailsColumnsLayoutItems(this));
			this.layoutItemsByView.Add(BetterListViewViewInternal.SmallIcon, new SmallIconLayoutItems(this));
			this.layoutItemsByView.Add(BetterListViewViewInternal.LargeIcon, new LargeIconLayoutItems(this));
			this.layoutItemsByView.Add(BetterListViewViewInternal.List, new ListLayoutItems(this));
			this.layoutItemsByView.Add(BetterListViewViewInternal.Tile, new TileLayoutItems(this));
			this.layoutItemsByView.Add(BetterListViewViewInternal.Thumbnails, new ThumbnailsLayoutItems(this));
			this.layoutGroupsHorizontal = new BetterListViewLayoutGroupsHorizontal(this);
			this.layoutGroupsVertical = new BetterListViewLayoutGroupsVertical(this);
			this.layoutGroupsByView = new SortedDictionary<BetterListViewViewInternal, BetterListViewLayoutGroups>();
			// Every value of BetterListViewViewInternal must have an entry added above, or the
			// dictionary lookup throws.
			foreach (BetterListViewViewInternal betterListViewViewInternal in Enum.GetValues(typeof(BetterListViewViewInternal))) {
				BetterListViewLayoutGroups value;
				if (!this.layoutItemsByView[betterListViewViewInternal].OrientationVertical) {
					value = this.layoutGroupsHorizontal;
				} else {
					value = this.layoutGroupsVertical;
				}
				this.layoutGroupsByView.Add(betterListViewViewInternal, value);
			}
			this.columnHeaders = new ReadOnlyCollection<BetterListViewColumnHeader>(new BetterListViewColumnHeader[0]);
			this.groupList = new ReadOnlyCollection<BetterListViewGroup>(new BetterListViewGroup[0]);
			this.itemList = new ReadOnlyCollection<BetterListViewItem>(new BetterListViewItem[0]);
			this.displayItems = new ReadOnlyCollection<BetterListViewItem>(new BetterListViewItem[0]);
		}

		/// <summary>
		/// Applies the same extra width and change source to every column in the map.
		/// </summary>
		private void ApplyAutoResizeStyles(Dictionary<BetterListViewColumnHeader, BetterListViewColumnHeaderAutoResizeStyle> parameters, int width, bool isAutoResize)
		{
			foreach (KeyValuePair<BetterListViewColumnHeader, BetterListViewColumnHeaderAutoResizeStyle> current in parameters) {
				this.ApplyAutoResizeStyle(current.Key, current.Value, width, isAutoResize);
			}
		}

		/// <summary>
		/// Sets a column's width to the larger of its header width (HeaderSize flag) and its widest
		/// cell plus indent (ColumnContent flag, DetailsColumns view only), plus width. Example:
		/// header 80, widest cell 120 with indent 16, width 4 gives 140. Columns of another list,
		/// style None, not Shown or not visible are left unchanged.
		/// </summary>
		private void ApplyAutoResizeStyle(BetterListViewColumnHeader column, BetterListViewColumnHeaderAutoResizeStyle autoResize, int width, bool isAutoResize)
		{
			if (!object.ReferenceEquals(column.ListView, this) || autoResize == BetterListViewColumnHeaderAutoResizeStyle.None) {
				return;
			}
			if (((IBetterListViewStateElement)column).State != ViewState.Shown || !column.Visible) {
				return;
			}
			Graphics cachedGraphics = this.CachedGraphics;
			DetailsColumnsLayoutItems layoutItems = (DetailsColumnsLayoutItems)this.layoutItemsByView[BetterListViewViewInternal.DetailsColumns];
			int indentWidth = layoutItems.GetIndentWidth(cachedGraphics, this.ItemSpacing);
			int leftPadding = layoutItems.LayoutPadding.Left;
			// The left padding includes the group layout's padding only when groups exist and are
			// shown.
			if (this.groupList.Count != 0 && this.ShowGroups) {
				leftPadding += this.LayoutGroupsCurrent.LayoutPadding.Left;
			}
			int val = 0;
			if ((autoResize & BetterListViewColumnHeaderAutoResizeStyle.HeaderSize) == BetterListViewColumnHeaderAutoResizeStyle.HeaderSize) {
				val = Math.Max(val, this.layoutColumns.MeasureHeaderWidth(column, cachedGraphics, this.ImageListColumns, this.Columns.CheckBoxesVisible && this.sortList.Contains(column.Index)));
			}
			if ((autoResize & BetterListViewColumnHeaderAutoResizeStyle.ColumnContent) == BetterListViewColumnHeaderAutoResizeStyle.ColumnContent && this.ViewInternal == BetterListViewViewInternal.DetailsColumns) {
				ImageList imageList = this.ImageListCurrent;
				foreach (BetterListViewItem current in this.itemList) {
					// Items with fewer sub-items than the column index are skipped rather than
					// measured.
					if (column.Index < current.SubItems.Count) {
						int indent = leftPadding + layoutItems.GetIndent(current.Level, indentWidth);
						val = Math.Max(val, layoutItems.MeasureSubItem(cachedGraphics, current, imageList, column.Index, this.ToolTipsActive, this.CheckBoxesVisible, this.MaximumAutoSizeWidth) + indent);
					}
				}
			}
			// The change is tagged AutoResize when isAutoResize is set, and Unknown otherwise.
			column.SetWidthInternal(val + width, isAutoResize ? BetterListViewColumnWidthChangeSource.AutoResize : BetterListViewColumnWidthChangeSource.Unknown, true);
		}

		/// <summary>
		/// Fills two overflow pairs for boundSize: the column headers' overflow goes into
		/// showHScrollBar/showVScrollBar and the items' or groups' overflow into the "Forced" pair.
		/// With groups shown, the group layout checks even when there are no groups; otherwise
		/// items are checked only when there are some.
		/// </summary>
		private bool CheckOverflows(Size boundSize, ref bool showHScrollBar, ref bool showVScrollBar, ref bool showHScrollBarForced, ref bool showVScrollBarForced)
		{
			bool columnsWidthExceeded = false;
			bool columnsHeightExceeded = false;
			if (this.columnHeaders.Count != 0) {
				this.LayoutColumns.CheckOverflows(this.columnHeaders, boundSize, ref columnsWidthExceeded, ref columnsHeightExceeded);
			}
			bool itemsWidthExceeded = false;
			bool itemsHeightExceeded = false;
			if (this.ShowGroups) {
				this.LayoutGroupsCurrent.CheckOverflows(this.groupList, this.itemList, this.LayoutItemsCurrent, boundSize, ref itemsWidthExceeded, ref itemsHeightExceeded);
			} else if (this.itemList.Count != 0) {
				this.LayoutItemsCurrent.CheckOverflows(this.itemList, 0, this.itemList.Count - 1, boundSize, ref itemsWidthExceeded, ref itemsHeightExceeded);
			}
			// In Details view with columns, horizontal item overflow is taken from the columns,
			// since the header row sets the width.
			if (this.View == BetterListViewView.Details && this.columnHeaders.Count != 0) {
				itemsWidthExceeded = columnsWidthExceeded;
			}
			// Updates the four flags in place. The result is true only when a flag turns from
			// false to true while its bar's display mode is ShowIfNeeded; turning a flag off never
			// asks for another pass.
			bool result = false;
			if (columnsWidthExceeded != showHScrollBar) {
				result |= !showHScrollBar && this.HScrollBarDisplayMode == BetterListViewScrollBarDisplayMode.ShowIfNeeded;
				showHScrollBar = columnsWidthExceeded;
			}
			if (columnsHeightExceeded != showVScrollBar) {
				result |= !showVScrollBar && this.VScrollBarDisplayMode == BetterListViewScrollBarDisplayMode.ShowIfNeeded;
				showVScrollBar = columnsHeightExceeded;
			}
			if (itemsWidthExceeded != showHScrollBarForced) {
				result |= !showHScrollBarForced && this.HScrollBarDisplayMode == BetterListViewScrollBarDisplayMode.ShowIfNeeded;
				showHScrollBarForced = itemsWidthExceeded;
			}
			if (itemsHeightExceeded != showVScrollBarForced) {
				result |= !showVScrollBarForced && this.VScrollBarDisplayMode == BetterListViewScrollBarDisplayMode.ShowIfNeeded;
				showVScrollBarForced = itemsHeightExceeded;
			}
			return result;
		}

		private void MeasureContent()
		{
			// An active label edit is cancelled first, because relayout moves the cells it is
			// placed over.
			InteractionState selectionState = this.InteractionState;
			if (selectionState.State == BetterListViewState.LabelEdit) {
				this.CancelLabelEdit(true);
			}
			// Measuring starts as if no bar were shown; each pass that adds a bar shrinks the
			// content area and is checked again.
			bool newHScrollBarVisible = false;
			bool newVScrollBarVisible = false;
			bool newHScrollBarVisibleForced = false;
			bool newVScrollBarVisibleForced = false;
			Size boundSize = GetContentBounds(false, false).Size;
			if ((this.columnHeaders.Count != 0 || this.itemList.Count != 0 || this.groupList.Count != 0) && boundSize.Width > 0 && boundSize.Height > 0) {
				// At most four overflow checks run with no loop. Example: 400x300 whose items need
				// more height first turns on the vertical bar; the width then drops to 383, which
				// may make the horizontal bar needed, and the last check settles on that.
				if (this.CheckOverflows(boundSize, ref newHScrollBarVisible, ref newVScrollBarVisible, ref newHScrollBarVisibleForced, ref newVScrollBarVisibleForced)) {
					boundSize = GetContentBounds(newHScrollBarVisible || newHScrollBarVisibleForced, newVScrollBarVisible || newVScrollBarVisibleForced).Size;
					if (boundSize.Width > 0 && boundSize.Height > 0) {
						// In Details view without columns and with auto-sized items, item widths
						// depend on the room left, so items are remeasured and relaid out once the
						// vertical bar's presence is known.
						if (this.columnHeaders.Count == 0 && this.itemList.Count != 0 && this.View == BetterListViewView.Details && this.AutoSizeItemsInDetailsView) {
							foreach (BetterListViewItem current in this.itemList) {
								((IBetterListViewStateElement)current).OnStateChanged(ViewAction.Remeasure);
							}
							this.RecalculateLayout(false, newVScrollBarVisible || newVScrollBarVisibleForced);
						}
						this.CheckOverflows(boundSize, ref newHScrollBarVisible, ref newVScrollBarVisible, ref newHScrollBarVisibleForced, ref newVScrollBarVisibleForced);
					}
					boundSize = GetContentBounds(newHScrollBarVisible || newHScrollBarVisibleForced, newVScrollBarVisible || newVScrollBarVisibleForced).Size;
					if (boundSize.Width > 0 && boundSize.Height > 0) {
						this.CheckOverflows(boundSize, ref newHScrollBarVisible, ref newVScrollBarVisible, ref newHScrollBarVisibleForced, ref newVScrollBarVisibleForced);
						boundSize = GetContentBounds(newHScrollBarVisible || newHScrollBarVisibleForced, newVScrollBarVisible || newVScrollBarVisibleForced).Size;
					} else {
						// When the bars leave no room, the content size is zero, which later hides
						// both bars.
						boundSize = new Size(0, 0);
					}
				} else if (this.columnHeaders.Count == 0 && this.itemList.Count != 0 && this.View == BetterListViewView.Details && this.AutoSizeItemsInDetailsView) {
					foreach (BetterListViewItem item in this.itemList) {
						((IBetterListViewStateElement)item).OnStateChanged(ViewAction.Remeasure);
					}
					this.RecalculateLayout(false, newVScrollBarVisible || newVScrollBarVisibleForced);
				}
				// viewportLayout records the four overflow flags and the final content size;
				// UpdateScrollBars reads it.
				this.viewportLayout = new ColumnLayout(newHScrollBarVisible, newVScrollBarVisible, newHScrollBarVisibleForced, newVScrollBarVisibleForced, boundSize);
			} else {
				this.viewportLayout = ColumnLayout.Empty;
			}
			// A bar is hidden whenever its axis has no content size, even in ShowAlways mode;
			// otherwise its display mode decides, with ShowIfNeeded following the column or item
			// overflow for that axis.
			if (this.viewportLayout.ContentSize.Width > 0) {
				switch (this.HScrollBarDisplayMode) {
				case BetterListViewScrollBarDisplayMode.Hide:
					this.HScrollBarVisible = false;
					break;
				case BetterListViewScrollBarDisplayMode.ShowIfNeeded:
					this.HScrollBarVisible = (this.viewportLayout.ColumnsWidthExceeded || this.viewportLayout.ItemsWidthExceeded);
					break;
				case BetterListViewScrollBarDisplayMode.ShowAlways:
					this.HScrollBarVisible = true;
					break;
				}
			} else {
				this.HScrollBarVisible = false;
			}
			if (this.viewportLayout.ContentSize.Height > 0) {
				switch (this.VScrollBarDisplayMode) {
				case BetterListViewScrollBarDisplayMode.Hide:
					this.VScrollBarVisible = false;
					break;
				case BetterListViewScrollBarDisplayMode.ShowIfNeeded:
					this.VScrollBarVisible = (this.viewportLayout.ColumnsHeightExceeded || this.viewportLayout.ItemsHeightExceeded);
					break;
				case BetterListViewScrollBarDisplayMode.ShowAlways:
					this.VScrollBarVisible = true;
					break;
				}
			} else {
				this.VScrollBarVisible = false;
			}
		}
	}
}
