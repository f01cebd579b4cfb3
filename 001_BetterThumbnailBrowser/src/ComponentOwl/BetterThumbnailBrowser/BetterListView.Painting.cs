/*
 * Paints the list control in layers and supplies the state mapping behind its draw events.
 * DrawingRedrawCore first clips to the invalidated region and draws the background. Inside the
 * content area it then draws group backgrounds, item backgrounds, grid lines, items, group
 * headers, the insertion mark and the drag-selection rectangle. After that come the column header
 * row, column reorder and resize feedback, the scroll bar corner and the debug overlay, and
 * finally the base redraw. The paint helpers turn hit-test results into state info and raise the
 * matching draw events. Property setters and change handlers pair an Invalidate call, at draw or
 * measure level, with RefreshView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ComponentOwl.BetterThumbnailBrowser {
	public partial class BetterListView: BetterListViewBase, IEnumerable< BetterListViewItem > {
		#region Drawing
		#region Methods
		/// <summary>
		/// Each drawn element's layout bounds are cloned and shifted into client coordinates, then
		/// tested against the invalidated region, so only elements that touch it raise draw events.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void DrawingRedrawCore(Graphics graphics) {
			// A client area with zero or negative width or height draws nothing at all, not even
			// the base redraw.
			Rectangle bounds = ClientRectangleInner;
			if ((bounds.Width <= 0) || (bounds.Height <= 0)) {
				return;
			}

			// Column headers are shifted by scrollPosition, while items, groups and the insertion
			// mark are shifted by itemOffset.
			Point scrollPosition = ContentOrigin;
			Point itemOffset = ItemPositionOffset;

			// An empty invalidation region means the whole inner client area is repainted.
			Rectangle clipBounds = InvalidationInfo.Region;
			if (clipBounds.IsEmpty) {
				clipBounds = ClientRectangleInner;
			}
			graphics.SetClip(clipBounds);

			// ShowAlways picks the first sort entry whenever any column is sorted, and
			// ShowMultiColumnOnly needs at least two entries. For example, sorting by one column
			// under ShowMultiColumnOnly leaves this null, so the background event receives no
			// header bounds.
			BetterListViewColumnHeaderBounds headerBoundsForHighlight = null;
			switch (SortedColumnsRowsHighlight) {
				case BetterListViewSortedColumnsRowsHighlight.ShowAlways:
					if (sortList.Count > 0) {
						BetterListViewColumnHeader headerForHighlight = Columns[sortList[0].ColumnIndex];
						if (headerForHighlight != null) {
							headerBoundsForHighlight = (BetterListViewColumnHeaderBounds)((IBetterListViewLayoutElementDisplayable)headerForHighlight).LayoutBounds;
						}
					}
					break;
				case BetterListViewSortedColumnsRowsHighlight.ShowMultiColumnOnly:
					if (sortList.Count > 1) {
						BetterListViewColumnHeader headerForHighlight = Columns[sortList[0].ColumnIndex];
						if (headerForHighlight != null) {
							headerBoundsForHighlight = (BetterListViewColumnHeaderBounds)((IBetterListViewLayoutElementDisplayable)headerForHighlight).LayoutBounds;
						}
					}
					break;
				case BetterListViewSortedColumnsRowsHighlight.Hide: break;
			}
			// Offset works on a clone, so the header's stored LayoutBounds keep their unshifted
			// values.
			if (headerBoundsForHighlight != null) {
				headerBoundsForHighlight = (BetterListViewColumnHeaderBounds)headerBoundsForHighlight.Clone();
				headerBoundsForHighlight.Offset(scrollPosition);
			}

			// The background is drawn only when the content area, computed for the current scroll
			// bar visibility, has a positive size.
			Rectangle boundsContent = GetContentBounds(HScrollBarVisible, VScrollBarVisible);
			if ((boundsContent.Width > 0) && (boundsContent.Height > 0)) {
				OnDrawBackground(new BetterListViewDrawBackgroundEventArgs(graphics, boundsContent, headerBoundsForHighlight));
			}

			graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

			// The mouse position is read once here and reused by the column reorder drawing below.
			Point mousePositionClient = PointToClient(Control.MousePosition);

			Rectangle cols = ColumnHeaderBounds;

			Rectangle realBoundsContent = BoundsContent;

			BetterListViewEmptyText emptyText = EmptyText;
			// The empty text is drawn only when there are no items, the text is set and the
			// invalidated region touches the content. It is centred, and PreserveGraphicsClipping
			// keeps it inside the current clip.
			if ((Items.Count == 0) && !emptyText.IsEmpty && clipBounds.IntersectsWith(realBoundsContent)) {
				TextRenderer.DrawText(graphics, emptyText.Text, emptyText.Font, realBoundsContent, emptyText.Color, TextFormatFlags.Default | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.WordEllipsis | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding);
			}

			// From here on the clip is the content bounds intersected with the invalidated region,
			// so items and groups cannot paint over the header row.
			graphics.SetClip(realBoundsContent);
			graphics.IntersectClip(clipBounds);

			// Group backgrounds go first so that items paint over them. When the control is
			// disabled, group and item backgrounds are skipped, but items and group headers are
			// still drawn. The default group is skipped while its header is hidden.
			if (HasVisibleGroups && Enabled) {
				for (int visualGroupIndex = visibleGroupRange.First; visualGroupIndex <= visibleGroupRange.Last; visualGroupIndex++) {
					BetterListViewGroup group = groupList[visualGroupIndex];
					if (ReferenceEquals(group, defaultGroup) && !ShowDefaultGroupHeader)
						continue;
					BetterListViewGroupBounds groupBounds = (BetterListViewGroupBounds)((IBetterListViewLayoutElementDisplayable)group).LayoutBounds.Clone();
					groupBounds.Offset(itemOffset);
					if (!clipBounds.IntersectsWith(groupBounds.BoundsSpacing))
						continue;
					PaintGroupBackground(graphics, group, groupBounds);
				}
			}
			if (HasVisibleItems) {
				if (Enabled) {
					for (int visualItemIndex = visibleItemRange.First; visualItemIndex <= visibleItemRange.Last; visualItemIndex++) {
						BetterListViewItem item = itemList[visualItemIndex];
						BetterListViewItemBounds itemBounds = (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)item).LayoutBounds.Clone();
						itemBounds.Offset(itemOffset);
						// The same visibility test is repeated in the item loop below, because
						// backgrounds and contents are drawn in separate passes.
						if (!clipBounds.IntersectsWith(itemBounds.BoundsOuterExtended))
							continue;

						PaintItemBackground(graphics, item, itemBounds);
					}
				}

				// Grid lines are drawn only in Details view, after item backgrounds and before
				// item contents, so item contents are painted on top of the lines.
				if ((GridLines != BetterListViewGridLines.None) && (View == BetterListViewView.Details) && realBoundsContent.Width > 0 && realBoundsContent.Height > 0) {
					DragImageFactory.DrawGridLines(graphics, GridLines, columnHeaders, visibleColumnRange, displayItems, visibleSelectableRange, realBoundsContent, ItemPositionOffset, ColorGridLines);
				}

				for (int visualItemIndex = visibleItemRange.First; visualItemIndex <= visibleItemRange.Last; visualItemIndex++) {

					BetterListViewItem item = itemList[visualItemIndex];

					// Entries whose ListView is not this control are skipped before their bounds
					// are read.
					if (!ReferenceEquals(item.ListView, this))
						continue;

					BetterListViewItemBounds itemBounds = (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)item).LayoutBounds.Clone();
					itemBounds.Offset(itemOffset);
					if (!clipBounds.IntersectsWith(itemBounds.BoundsOuterExtended))
						continue;

					PaintItem(graphics, item, itemBounds);
				}
			}

			// Group headers are painted after all items so they lie on top. Unlike the background
			// pass, this loop has no clip test and no Enabled check.
			if (HasVisibleGroups) {
				for (int visualGroupIndex = visibleGroupRange.First; visualGroupIndex <= visibleGroupRange.Last; visualGroupIndex++) {

					BetterListViewGroup group = groupList[visualGroupIndex];
					if (ReferenceEquals(group, defaultGroup) && !ShowDefaultGroupHeader)
						continue;
					BetterListViewGroupBounds groupBounds = (BetterListViewGroupBounds)((IBetterListViewLayoutElementDisplayable)group).LayoutBounds.Clone();
					groupBounds.Offset(itemOffset);

					PaintGroup(graphics, group, groupBounds);
				}
			}

			// The insertion mark is drawn after items and groups so it stays visible.
			// PaintInsertionMark itself returns when the control is disabled.
			if (HasVisibleItems || HasVisibleGroups) {
				PaintInsertionMark(graphics, InsertionMark);
			}

			if (InteractionState.State == BetterListViewState.ItemSelection) {
				OnDrawDragSelection(new BetterListViewDrawDragSelectionEventArgs(graphics, GetSelectionRectangle(PointToClient(Control.MousePosition))));
			}

			// The clip now moves to the header row, intersected with the invalidated region, so
			// header drawing cannot spill into the content area.
			graphics.SetClip(cols);
			graphics.IntersectClip(clipBounds);

			// Headers are drawn only when there is at least one column, the visible column range
			// is non-empty and the header row has height.
			if (ColumnHeadersShown && (cols.Height > 0)) {
				// Erase the entire background
				Brush backgroundBrush = new SolidBrush(BackColor);
				graphics.FillRectangle(backgroundBrush, cols);
				backgroundBrush.Dispose();

				for (int visualColumnIndex = visibleColumnRange.First; visualColumnIndex <= visibleColumnRange.Last; visualColumnIndex++) {
					BetterListViewColumnHeader header = columnHeaders[visualColumnIndex];

					BetterListViewColumnHeaderBounds headerBounds = (BetterListViewColumnHeaderBounds)((IBetterListViewLayoutElementDisplayable)header).LayoutBounds.Clone();
					headerBounds.Offset(scrollPosition);


					if (clipBounds.IntersectsWith(headerBounds.BoundsOuter)) {
						RaiseDrawColumnHeaderBackground(graphics, header, headerBounds);
						RaiseDrawColumnHeader(graphics, header, headerBounds);
					}
				}

				// The right edge of the last visible header is shifted by the horizontal scroll,
				// and any gap up to the row's end is drawn as an empty header. For example, with
				// cols at Left 0 and Width 500 and the last right edge at 420, the filler starts
				// at 420 with width 82. That reaches 502, and the clip trims the excess.
				int columnRightMostRight = visibleColumnRange.IsEmpty ? 0 : ((IBetterListViewLayoutElementDisplayable)columnHeaders[visibleColumnRange.Last]).LayoutBounds.BoundsOuter.Right;
				columnRightMostRight += scrollPosition.X;
				if (columnRightMostRight < cols.Right) {
					Rectangle fillerBounds = new Rectangle(columnRightMostRight, cols.Top, cols.Width - columnRightMostRight + 2, cols.Height);
				
					if (clipBounds.IntersectsWith(fillerBounds)) {
						DragImageFactory.DrawColumnHeaderSub(graphics, fillerBounds, ColumnHeaderDrawState.Normal);
					}
				}
			}

			#region Drawing: Column Reorder
			if (InteractionState.State == BetterListViewState.ColumnReorder) {
				ColumnReorderState columnActionInfo = InteractionState.ColumnReorder;
				BetterListViewColumnHeaderBounds captionBoundsOriginal = (BetterListViewColumnHeaderBounds)((IBetterListViewLayoutElementDisplayable)columnActionInfo.HeaderOnClickDown).LayoutBounds.Clone();
				captionBoundsOriginal.Offset(scrollPosition);

				// The header image follows the mouse plus any scroll change since the click. For
				// example, with the original left at 100, the mouse moved from 150 to 190 and the
				// scroll unchanged, the image is drawn at left 140.
				Rectangle captionBoundsCurrent = new Rectangle(captionBoundsOriginal.BoundsOuter.Left + (ScrollPositionHorizontal - columnActionInfo.HorizontalScrollPosition)
					+ (mousePositionClient.X - columnActionInfo.ClickPosition.X), captionBoundsOriginal.BoundsOuter.Top, captionBoundsOriginal.BoundsOuter.Width,
					captionBoundsOriginal.BoundsOuter.Height);

				Bitmap image = InteractionState.ColumnReorder.HeaderImage;
				graphics.DrawImage(image, captionBoundsCurrent, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);

				BetterListViewColumnHeader columnAtMousePosition;
				BetterListViewHitPart hitPart;
				// X is clamped into cols.Left .. cols.Left + headerRowLayout.Width - 1 and Y is pinned
				// to the header top. This keeps the hit test in the header row even while the
				// mouse is above, below or beside it.
				GetColumnHeaderAt(new Point(Math.Min(Math.Max(mousePositionClient.X, cols.Left), cols.Left + headerRowLayout.Width - 1), cols.Top), out columnAtMousePosition, out hitPart);

				// When no header is found, the mouse counts as past the right part of the last
				// column.
				if (columnAtMousePosition == null) {
					columnAtMousePosition = Columns[Columns.Count - 1];
					hitPart = BetterListViewHitPart.Right;
				}

				BetterListViewColumnHeaderBounds captionBounds = (BetterListViewColumnHeaderBounds)((IBetterListViewLayoutElementDisplayable)columnAtMousePosition).LayoutBounds.Clone();
				// lineX marks the drop slot. On the last column's right part it is that column's
				// right edge; on any left part it is the hit column's left edge; on another
				// column's right part it is the next column's left edge, if that column is
				// visible. A value of -1 means no line is drawn.
				int lineX = -1;
				if ((columnAtMousePosition.Index == (Columns.Count - 1)) && ((hitPart & BetterListViewHitPart.Right) == BetterListViewHitPart.Right)) {
					lineX = (captionBounds.BoundsOuter.Right - 1) + scrollPosition.X;
				}
				else {
					if ((hitPart & BetterListViewHitPart.Right) != BetterListViewHitPart.Right) {
						lineX = captionBounds.BoundsOuter.Left + scrollPosition.X;
					}
					else if ((columnAtMousePosition.Index < (Columns.Count - 1)) && ((IBetterListViewStateElement)Columns[columnAtMousePosition.Index + 1]).IsVisible) {
						lineX = ((IBetterListViewLayoutElementDisplayable)Columns[columnAtMousePosition.Index + 1]).LayoutBounds.BoundsOuter.Left + scrollPosition.X;
					}
				}

				if (lineX != -1) {
					// The chisel starts at the header top and spans the header height plus the
					// vertical scroll offset. Its colour is ColorInsertionMark, or ForeColor when
					// that is empty.
					ImageHelper.DrawChisel(graphics, new Point(lineX, captionBounds.BoundsOuter.Top), captionBounds.BoundsOuter.Height + scrollPosition.Y, false, ColorInsertionMark.IsEmpty ? ForeColor : ColorInsertionMark, true);
				}
			}
			#endregion Drawing: Column Reorder

			// The clip returns to the whole inner area so the resize line can cross both the
			// header row and the content.
			graphics.SetClip(bounds);

			#region Drawing: Column Resize
			if (InteractionState.State == BetterListViewState.ColumnResize) {

				ColumnResizeState columnActionInfo = InteractionState.ColumnResize;
				// SmoothResize (the column resizes live) suppresses the line.
				if (!columnActionInfo.SmoothResize) {
					// X is the clicked header's left edge plus the scroll X plus the new Width,
					// minus 1.
					int resizeLineX = ((IBetterListViewLayoutElementDisplayable)columnActionInfo.ColumnHeader).LayoutBounds.BoundsOuter.Left + scrollPosition.X +
						columnActionInfo.Width - 1;

					Pen penResize = new Pen(ColorColumnResizeLine);

					// In Details view the resize line runs down to the content bottom; in other
					// views it stops at the header's bottom edge.
					if (View == BetterListViewView.Details) {
						graphics.DrawLine(penResize, resizeLineX, bounds.Top, resizeLineX, realBoundsContent.Bottom - 1);
					}
					else {
						graphics.DrawLine(penResize, resizeLineX, bounds.Top, resizeLineX, ((IBetterListViewLayoutElementDisplayable)columnActionInfo.ColumnHeader).LayoutBounds.BoundsOuter.Bottom - 1);
					}
					penResize.Dispose();
				}
			}
			#endregion Drawing: Column Resize
			#region Draw Scroll Bar Filler
			// Where both scroll bars show, the square corner between them is filled with the
			// system control colour.
			if (HScrollBarVisible && VScrollBarVisible && (bounds.Width > 0) && (bounds.Height > 0)) {
				graphics.FillRectangle(SystemBrushes.Control, bounds.Right - VScrollBarWidth, bounds.Bottom - HScrollBarHeight, VScrollBarWidth, HScrollBarHeight);
			}
			#endregion Draw Scroll Bar Filler

			#region Drawing: Debug
			// The debug overlay is limited to the invalidated part of the inner area, and the clip
			// is then widened back to the full area.
			if (ControlInitializer.DebugMode) {

				graphics.SetClip(bounds);
				graphics.IntersectClip(clipBounds);
				ImageHelper.DrawDebugOverlay(graphics, bounds);

				graphics.SetClip(bounds);
			}
			#endregion

			// The clip is cleared before the base redraw runs.
			graphics.ResetClip();

			base.DrawingRedrawCore(graphics);
		}

		#endregion Drawing Methods

		#region Objects
		/// <summary>
		/// Setting the same value does nothing. A change queues a draw-only invalidation, with no
		/// remeasure or relayout.
		/// </summary>
		private bool FocusRectangleShown {
			get { return focusRectangleShown; }
			set {
				if (focusRectangleShown != value) {
					focusRectangleShown = value;
					Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				}
			}
		}

		/// <summary>
		/// Each of these checks requires both a non-empty collection and a non-empty visible range.
		/// DrawingRedrawCore reads a range's First and Last only after the matching check passes.
		/// </summary>
		private bool ColumnHeadersShown {
			get { return columnHeaders.Count != 0 && !visibleColumnRange.IsEmpty; }
		}

		/// <summary>
		/// These are the same display list and range that are handed to grid line drawing.
		/// </summary>
		private bool HasPinnedItems {
			get { return displayItems.Count != 0 && !visibleSelectableRange.IsEmpty; }
		}

		private bool HasVisibleItems {
			get { return itemList.Count != 0 && !visibleItemRange.IsEmpty; }
		}

		/// <summary>
		/// This also requires ShowGroups, so with groups switched off neither group backgrounds nor
		/// group headers are painted.
		/// </summary>
		private bool HasVisibleGroups {
			get { return groupList.Count != 0 && !visibleGroupRange.IsEmpty && ShowGroups; }
		}
		#endregion Objects
		#region Methods
		/// <summary>
		/// Returns without queuing anything when there are neither items nor groups. Otherwise it
		/// queues a draw-only invalidation followed by RefreshView.
		/// </summary>
		public void RedrawItems() {
			if ((Items.Count == 0) && (Groups.Count == 0)) {
				return;
			}
			Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
			RefreshView();
		}

		/// <summary>
		/// The FocusRectangleShown setter already queues a redraw when the value changes, and
		/// RefreshView follows in every case.
		/// </summary>
		public void ResetFocusRectangleDisplay() {
			FocusRectangleShown = false;
			RefreshView();
		}

		/// <summary>
		/// Image lists are kept per view, and passing null removes the entry for that view. changed
		/// is true only on an add, on a swap to a different instance, or on a removal; passing the
		/// same list again does nothing. Items are remeasured only when the affected view is the
		/// current View. For example, setting a Details list while View is LargeIcon only stores
		/// it.
		/// </summary>
		public void SetImageListItems(BetterListViewView view, ImageList imageList) {
			bool changed;
			if (imageList != null) {

				if (!imageListsByView.ContainsKey(view)) {
					imageListsByView.Add(view, imageList);
					changed = true;
				}
				else if (!ReferenceEquals(imageListsByView[view], imageList)) {
					imageListsByView[view] = imageList;
					changed = true;
				}
				else {
					changed = false;
				}
			}
			else {
				if (imageListsByView.ContainsKey(view)) {
					imageListsByView.Remove(view);
					changed = true;
				}
				else {
					changed = false;
				}
			}

			if ((View == view) && changed) {
				// Only items that take their image from the list, with no own Image but with an
				// index or key, lose their cached size and are queued for measuring.
				foreach (BetterListViewItem item in this) {
					// if imagelist has changed, reset image sizes of items
					if ((item.Image == null) && ((item.ImageIndex != -1) || (item.ImageKey.Length > 0))) {
						item.ResetCachedSize();
						((IBetterListViewStateElement)item).OnStateChanged(ViewAction.MeasureElement);
					}
				}
				Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		protected override void OnBackColorChanged(EventArgs e) {
			base.OnBackColorChanged(e);
			Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
			RefreshView();
		}

		/// <summary>
		/// Any open label edit is cancelled before the redraw, and the base event is raised last,
		/// after the redraw has been queued.
		/// </summary>
		protected override void OnEnabledChanged(EventArgs e) {
			CancelLabelEdit(true);
			Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
			RefreshView();
			base.OnEnabledChanged(e);
		}

		/// <summary>
		/// Occurs when the System.Windows.Forms.Control.Font property value changes.
		/// </summary>
		/// <param name="e"></param>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		protected override void OnFontChanged(EventArgs e) {
			// Every cached text size is dropped: for columns, items, the default group, the groups
			// in Groups and all sub-items. After that, every item is queued for measuring and the
			// layout is invalidated at MeasureElements with position and draw.
			base.OnFontChanged(e);
			foreach (BetterListViewColumnHeader column in Columns) {
				column.ResetFontAndStringSize();
			}
			foreach (BetterListViewItem item in this) {
				item.ResetCachedSize();
			}
			defaultGroup.ResetFontAndStringSize();
			foreach (BetterListViewGroup group in Groups) {
				group.ResetFontAndStringSize();
			}
			foreach (BetterListViewItem item in this) {
				foreach (BetterListViewSubItem subitem in item.SubItems) {
					subitem.ResetFontAndStringSize();
				}
			}
			foreach (BetterListViewItem item in this) {
				((IBetterListViewStateElement)item).OnStateChanged(ViewAction.MeasureElement);
			}
			Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			RefreshView();
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		protected override void OnForeColorChanged(EventArgs e) {
			base.OnForeColorChanged(e);
			Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
			RefreshView();
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		protected override void OnPaint(PaintEventArgs eventArgs) {
			// When either check holds, every item is queued for remeasure (unless a label edit is
			// open) and the method returns without calling base.OnPaint. Painting is left to the
			// RefreshView call, whose frame is copied onto this paint's surface.
			if ((DragImageFactory.IsMono() || ImageHelper.RequiresRemeasure()) && InteractionState.State == BetterListViewState.LabelEdit) {
				// The remeasure would lay out again, which closes an open label editor: redraw only.
				Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				RefreshView();
				DrawingRedrawCopy(eventArgs.Graphics);
				return;
			}
			if (DragImageFactory.IsMono() || ImageHelper.RequiresRemeasure()) {
				foreach (BetterListViewItem item in this) {
					((IBetterListViewStateElement)item).OnStateChanged(ViewAction.MeasureElement);
				}
				Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				RefreshView();
				// the frame RefreshView drew also goes to this paint's surface (DrawToBitmap)
				DrawingRedrawCopy(eventArgs.Graphics);
				return;
			}
			// The usual paint path runs only when neither check above holds.
			base.OnPaint(eventArgs);
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		protected override void OnVisibleChanged(EventArgs eventArgs) {
			// A label edit is cancelled on any visibility change, before the base raises
			// VisibleChanged.
			CancelLabelEdit(true);
			base.OnVisibleChanged(eventArgs);
		}

		private void PaintGroupBackground(Graphics graphics, BetterListViewGroup group, BetterListViewGroupBounds groupBounds) {
			OnDrawGroupBackground(new BetterListViewDrawGroupBackgroundEventArgs(graphics, group, groupBounds));
		}

		private void PaintGroup(Graphics graphics, BetterListViewGroup group, BetterListViewGroupBounds groupBounds) {
			// Hit locations are passed only for the group the mouse is over; every other group
			// gets None, so only that one group can draw as hot.
			BetterListViewGroupStateInfo groupState = GetGroupStateInfo(group, ReferenceEquals(HitTestInfo.Group, group) ? HitTestInfo.Locations : BetterListViewHitTestLocations.None);

			OnDrawGroup(new BetterListViewDrawGroupEventArgs(graphics, group, groupBounds, groupState));
		}

		/// <summary>
		/// Later assignments override earlier ones: selection beats hot, which beats focus. A
		/// layout without expandable groups treats every group as expanded. For example, a
		/// collapsed group that is focused, hot, selected and enabled ends as PressedHot, losing
		/// focus, while an expanded group in the same state keeps it as ExpandedPressedHotFocused.
		/// </summary>
		private void GetGroupStateAppearance(BetterListViewGroup group, BetterListViewGroupStateInfo stateInfo, out GroupTextStyle elementStyle, out GroupExpandButtonVisual state) {
			bool focused = (stateInfo.GroupState & BetterListViewGroupState.Focused) == BetterListViewGroupState.Focused;
			bool highlighted = (stateInfo.GroupState & BetterListViewGroupState.Hot) == BetterListViewGroupState.Hot;
			bool groupExpanded = !LayoutGroupsCurrent.AllowsExpandableGroups || group.IsExpanded;
			bool selected = SelectionResult.SelectedGroups.Contains(group);
			bool enabled = Enabled;

			elementStyle = GroupTextStyle.Normal;
			if (focused) elementStyle = GroupTextStyle.Focused;

			// An expanded group that is focused but neither hot nor selected keeps plain Focused,
			// because no expanded-only variant is assigned for that case.
			if (!groupExpanded) {
				if (highlighted) {
					if (!focused) elementStyle = GroupTextStyle.Hot;
					if (focused) elementStyle = GroupTextStyle.HotFocused;
				}
				if (selected) {
					if (!enabled) {
						if (!highlighted) elementStyle = GroupTextStyle.PressedDisabled;
						if (highlighted) elementStyle = GroupTextStyle.PressedDisabledHot;
					}
					if (enabled) {
						if (!highlighted) elementStyle = GroupTextStyle.Pressed;
						if (highlighted) elementStyle = GroupTextStyle.PressedHot;
					}
				}
			}
			else {
				if (highlighted) {
					if (!focused) elementStyle = GroupTextStyle.ExpandedHot;
					if (focused) elementStyle = GroupTextStyle.ExpandedHotFocused;
				}
				if (selected) {
					if (!enabled) {
						if (!highlighted) elementStyle = GroupTextStyle.ExpandedPressedDisabled;
						if (highlighted) elementStyle = GroupTextStyle.ExpandedPressedDisabledHot;
					}
					if (enabled) {
						if (!highlighted) {
							if (!focused) elementStyle = GroupTextStyle.ExpandedPressed;
							if (focused) elementStyle = GroupTextStyle.ExpandedPressedFocused;
						}
						if (highlighted) {
							if (!focused) elementStyle = GroupTextStyle.ExpandedPressedHot;
							if (focused) elementStyle = GroupTextStyle.ExpandedPressedHotFocused;
						}
					}
				}
			}

			state = GroupExpandButtonVisual.None;

			BetterListViewGroupExpandButtonState expandButtonState = stateInfo.ExpandButtonState;
			// Only collapsed states have Active variants, chosen when the group holds selected
			// items (SelectionResult.SelectedGroups). An unknown state throws ApplicationException.
			switch (expandButtonState) {
				case BetterListViewGroupExpandButtonState.CollapsedNormal:
					state = selected ? GroupExpandButtonVisual.CollapsedActive : GroupExpandButtonVisual.Collapsed;
					break;
				case BetterListViewGroupExpandButtonState.CollapsedHot:
					state = selected ? GroupExpandButtonVisual.CollapsedActiveHot : GroupExpandButtonVisual.CollapsedHot;
					break;
				case BetterListViewGroupExpandButtonState.CollapsedPressed:
					state = selected ? GroupExpandButtonVisual.CollapsedActivePressed : GroupExpandButtonVisual.CollapsedPressed;
					break;
				case BetterListViewGroupExpandButtonState.ExpandedNormal:
					state = GroupExpandButtonVisual.Expanded;
					break;
				case BetterListViewGroupExpandButtonState.ExpandedHot:
					state = GroupExpandButtonVisual.ExpandedHot;
					break;
				case BetterListViewGroupExpandButtonState.ExpandedPressed:
					state = GroupExpandButtonVisual.ExpandedPressed;
					break;
				default: throw new ApplicationException("Unknown button state " + stateInfo.ExpandButtonState);
			}
		}

		/// <summary>
		/// Nothing is drawn when the control is disabled, when the mark or its location is empty,
		/// or when the drop part is On. From the target's bounds it derives a start point and a
		/// length (minimum) for the line, then raises OnDrawInsertionMark.
		/// </summary>
		private void PaintInsertionMark(Graphics graphics, BetterListViewInsertionMark mark) {
			bool enabled = Enabled;

			if (!enabled) return;
			if (mark.IsEmpty) return;
			BetterListViewInsertionLocation location = mark.InsertionLocation;
			if (location.IsEmpty) return;
			if (mark.InsertionLocation.DropPart == BetterListViewDropPart.On) return;

			Point point;
			int minimum;
			bool vertical;
			// For a group target, the line lies along the bottom of the selection bounds, indented
			// by the group's level offset.
			if (mark.InsertionLocation.Address.IsGroup) {
				BetterListViewGroup group = GetGroupFromAddress(mark.InsertionLocation.Address, true);
				BetterListViewGroupBounds boundsDisplayable = (BetterListViewGroupBounds)((IBetterListViewLayoutElementDisplayable)group).LayoutBounds.Clone();
				//Move the insertion mark to the scrolling position
				boundsDisplayable.Offset(ItemPositionOffset);

				//Move the insertion mark to the level position for the group
				int offset = LayoutGroupsCurrent.GetSpacingLevelOffset(group);
				boundsDisplayable.Offset(new Point(offset, 0));

				// For example, with selection bounds at left 10 and width 200 and a level offset
				// of 16, the line starts at x 26 and is 184 long.
				point = new Point(boundsDisplayable.BoundsSelection.Left, boundsDisplayable.BoundsSelection.Bottom - 1);
				minimum = boundsDisplayable.BoundsSelection.Width - offset;
				vertical = true;
			}
			else {
				BetterListViewItem item = GetItemFromAddress(mark.InsertionLocation.Address);

				// Items that are not in the Shown state get no mark.
				if (((IBetterListViewStateElement)item).State != ViewState.Shown) {
					return;
				}

				Point displayBoundsLocationsInner = ItemPositionOffset;

				BetterListViewItemBounds boundsDisplayable = (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)item).LayoutBounds.Clone();
				boundsDisplayable.Offset(displayBoundsLocationsInner);

				bool viewdetails = (View == BetterListViewView.Details);

				// In Details view, when the target level is shallower than the item, parents are
				// climbed until the level fits. For example, an item at level 2 with target 0
				// climbs two parents. The line then takes the ancestor's left edge and width, but
				// its vertical position from the item itself.
				if (viewdetails && mark.InsertionLocation.Level != -1 && mark.InsertionLocation.Level < item.Level) {
					BetterListViewItem itemSub = item;
					if (mark.InsertionLocation.Level != -1) {
						while (itemSub.Parent != null && mark.InsertionLocation.Level < itemSub.Level) {
							itemSub = itemSub.Parent;
						}
					}
					BetterListViewItemBounds boundsDisplayableSub = (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)itemSub).LayoutBounds.Clone();
					boundsDisplayableSub.Offset(displayBoundsLocationsInner);

					point = new Point(boundsDisplayableSub.BoundsOuterExtended.Left, mark.ShowAfterItem ? boundsDisplayable.BoundsSpacing.Bottom : boundsDisplayable.BoundsOuterExtended.Top);
					minimum = boundsDisplayableSub.BoundsOuterExtended.Width;
				}
				else {
					// An Inside drop in Details view puts the line under the item, indented by the
					// child offset for the next level; its length never goes below 0.
					if (viewdetails && mark.InsertionLocation.DropPart == BetterListViewDropPart.Inside) {
						int defaultLevelOffset = LayoutItemsCurrent.GetChildItemOffset(graphics, ItemSpacing, item.Level + 1);

						point = new Point(boundsDisplayable.BoundsOuterExtended.Left + defaultLevelOffset, boundsDisplayable.BoundsSpacing.Bottom);
						minimum = Math.Max(boundsDisplayable.BoundsOuterExtended.Width - defaultLevelOffset, 0);
					}
					else {
						// With vertical layout the line spans the item's width, at its top or
						// after its spacing bottom. Otherwise it spans the height, at its left or
						// after its spacing right.
						if (LayoutItemsCurrent.DirectionVertical) {

							point = mark.ShowAfterItem ? new Point(boundsDisplayable.BoundsOuterExtended.Left, boundsDisplayable.BoundsSpacing.Bottom) : boundsDisplayable.BoundsOuterExtended.Location;
							minimum = boundsDisplayable.BoundsOuterExtended.Width;
						}
						else {
							point = mark.ShowAfterItem ? new Point(boundsDisplayable.BoundsSpacing.Right, boundsDisplayable.BoundsOuterExtended.Top) : boundsDisplayable.BoundsOuterExtended.Location;
							minimum = boundsDisplayable.BoundsOuterExtended.Height;
						}
					}
				}
				vertical = LayoutItemsCurrent.DirectionVertical;
			}
			// The mark's offset is capped at the line length and moves the start along the line,
			// shortening it. For example, length 200 with offset 30 starts 30 further on and is
			// 170 long; an offset of 250 is capped at 200, leaving length 0.
			int markOffset = Math.Min(mark.InsertionLocation.Offset, minimum);
			if (markOffset != 0) {
				if (vertical) {
					point = new Point(point.X + markOffset, point.Y);
				}
				else {
					point = new Point(point.X, point.Y + markOffset);
				}
				minimum -= markOffset;
			}
			// The colour comes from the mark, then ColorInsertionMark, then the mark's default
			// colour, whichever is first non-empty.
			Color color = mark.Color;
			if (color.IsEmpty) {
				color = ColorInsertionMark;
				if (color.IsEmpty) {
					color = BetterListViewInsertionMark.DefaultColor;
				}
			}
			BetterListViewDrawInsertionMarkEventArgs eventArgs = new BetterListViewDrawInsertionMarkEventArgs(graphics, mark.InsertionLocation, point, minimum, vertical, color, mark.Enabled);
			OnDrawInsertionMark(eventArgs);
		}

		private void PaintItemBackground(Graphics graphics, BetterListViewItem item, BetterListViewItemBounds bounds) {
			OnDrawItemBackground(new BetterListViewDrawItemBackgroundEventArgs(graphics, item, bounds));
		}

		/// <summary>
		/// Hit info counts in three cases. If the hovered item is this item, its sub-item and all
		/// locations are used. If the hovered selectable item is this item's SelectableItem with an
		/// ItemSelection location, only ItemSelection is used. Otherwise no sub-item and Custom are
		/// passed.
		/// </summary>
		private void PaintItem(Graphics graphics, BetterListViewItem item, BetterListViewItemBounds bounds) {
			BetterListViewHitTestInfo hitInfo = HitTestInfo;
			BetterListViewSubItem subItem;
			BetterListViewHitTestLocations hitLocation;
			if (ReferenceEquals(hitInfo.ItemDisplay, item)) {
				subItem = hitInfo.SubItem;
				hitLocation = hitInfo.Locations;
			}
			else if ((hitInfo.ItemSelection != null) && ReferenceEquals(hitInfo.ItemSelection, item.SelectableItem) && (hitInfo.Locations & BetterListViewHitTestLocations.ItemSelection) == BetterListViewHitTestLocations.ItemSelection) {
				subItem = hitInfo.SubItem;
				hitLocation = BetterListViewHitTestLocations.ItemSelection;
			}
			else {
				subItem = null;
				hitLocation = BetterListViewHitTestLocations.Custom;
			}

			BetterListViewItemStateInfo itemState = GetItemStateInfo(item, subItem, hitLocation);
			OnDrawItem(new BetterListViewDrawItemEventArgs(graphics, Enabled, Focused, item, bounds, itemState));
		}

		/// <summary>
		/// Here focused is the control's focus, while focus is the item's own Focused flag. A
		/// disabled control shows only selection, as DisabledSelected, and the returned layer is
		/// always Default.
		/// </summary>
		private void GetItemStateAppearance(bool enabled, bool focused, BetterListViewItem item, BetterListViewItemStateInfo stateInfo, out ItemDrawContext elementStyle, out ItemDrawLayer state) {
			BetterListViewItemState itemState = stateInfo.ItemState;
			// With HideSelectionMode.Hide and an unfocused control, the Selected and Focused flags
			// are stripped, so a selected hot item draws as plain Hot.
			bool hideSelection = (HideSelectionMode == BetterListViewHideSelectionMode.Hide) && !focused;
			if (hideSelection) {
				itemState &= ~(BetterListViewItemState.Selected | BetterListViewItemState.Focused);
			}
			// During an item drag, DropHighlight survives only for items whose drop display is
			// Highlight.
			if ((InteractionState.State == BetterListViewState.ItemDrag) && (GetDropDisplayFor(item) != BetterListViewDragDropDisplay.Highlight)) {
				itemState &= (~BetterListViewItemState.DropHighlight);
			}

			elementStyle = ItemDrawContext.Normal;

			bool selected = (itemState & BetterListViewItemState.Selected) == BetterListViewItemState.Selected;
			bool hot = (itemState & BetterListViewItemState.Hot) == BetterListViewItemState.Hot;
			bool focus = (itemState & BetterListViewItemState.Focused) == BetterListViewItemState.Focused;
			bool drop = (InteractionState.State == BetterListViewState.ItemDrag) && (itemState & BetterListViewItemState.DropHighlight) == BetterListViewItemState.DropHighlight;

			// A drop highlight outranks hot and focus: it draws as SelectedFocused when the item
			// is selected and as Selected otherwise. For selected items in an unfocused control,
			// KeepSelection keeps the active styles and other modes switch to the Inactive styles.
			if (enabled) {
				if (drop) {
					if (selected) {
						elementStyle = ItemDrawContext.SelectedFocused;
					}
					else {
						elementStyle = ItemDrawContext.Selected;
					}
				}
				else {
					if (selected) {
						if (hot) {
							if (focused) {
								elementStyle = focus ? ItemDrawContext.HotSelectedFocused : ItemDrawContext.HotSelected;
							}
							else {
								elementStyle = (HideSelectionMode == BetterListViewHideSelectionMode.KeepSelection) ? ItemDrawContext.HotSelected : ItemDrawContext.HotSelectedInactive;
							}
						}
						else {
							if (focused) {
								elementStyle = focus ? ItemDrawContext.SelectedFocused : ItemDrawContext.Selected;
							}
							else {
								elementStyle = (HideSelectionMode == BetterListViewHideSelectionMode.KeepSelection) ? ItemDrawContext.Selected : ItemDrawContext.SelectedInactive;
							}
						}
					}
					else {
						if (hot) {
							elementStyle = focus ? ItemDrawContext.HotFocused : ItemDrawContext.Hot;
						}
						else if (focus) {
							elementStyle = ItemDrawContext.Focused;
						}
					}
				}
			}
			else if (selected) {
				elementStyle = ItemDrawContext.DisabledSelected;
			}

			state = ItemDrawLayer.Default;
		}


		#endregion Methods
		#endregion Drawing
	}
}
