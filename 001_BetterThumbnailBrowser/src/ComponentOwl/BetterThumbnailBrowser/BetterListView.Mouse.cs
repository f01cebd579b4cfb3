/*
 * Turns mouse input on the list into interaction states, selection, focus and cursor changes.
 * OnMouseDown hit-tests the press and puts the control in a pending state such as before-drag,
 * before-selection, before-check, column-before-resize or column selection. OnMouseMove advances
 * that state once the pointer has moved far enough: it starts column reorder, column resize,
 * rubber-band selection or item drag-and-drop. Each handler edits a local copy of
 * InteractionState, SelectionResult and SelectionAnchor and commits them together at the end.
 * While IsUpdating is set, most of this work is skipped. The static members check a license key
 * and open the activation dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser {
	public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem> {
		#region Methods

		/// <summary>
		/// Resets cursor to default
		/// </summary>
		public override void ResetCursor() {
			// Also called from OnMouseMove in the normal state when the pointer is over neither a
			// resizable column border nor an item that activates on one click.
			ApplyCursorKind(CursorCatalog.Default);
		}

		#region Overrides

		protected override void OnMouseEnter(EventArgs e) {
			// The parameterless HitTest is used because the event carries no location, so entering
			// the control refreshes hover feedback at once.
			BetterListViewHitTestInfo hitTestInfo = HitTest();
			UpdateHitTest(hitTestInfo);
			RefreshView();
			base.OnMouseEnter(e);
		}
		protected override void OnMouseHover(EventArgs e) {
			// Uses the hit test cached by the last move rather than testing again, and raises
			// ItemMouseHover only when that result includes an item.
			BetterListViewHitTestInfo hitTestInfo = HitTestInfo;
			if ((hitTestInfo.Locations & BetterListViewHitTestLocations.Item) == BetterListViewHitTestLocations.Item) OnItemMouseHover(new BetterListViewItemMouseHoverEventArgs(hitTestInfo.ItemDisplay));
			base.OnMouseHover(e);
		}
		protected override void OnMouseLeave(EventArgs e) {
			if (!IsUpdating) {
				InteractionState oldState = InteractionState;
				SetInteractionState(oldState);
				// An empty hit test clears any hover highlight, and the tooltip is dropped because
				// the pointer is no longer over any element.
				UpdateHitTest(BetterListViewHitTestInfo.Empty);
				ClearToolTip();
				RefreshView();
			}
			base.OnMouseLeave(e);
		}
		protected override void OnMouseDown(MouseEventArgs e) {
			// Any label edit in progress is ended first, so a press elsewhere finishes the edit
			// before the press is handled.
			EndLabelEdit(false, InteractionState.State == BetterListViewState.LabelEdit);
			InteractionState oldState = InteractionState;
			SelectionTarget focusTargetNew = SelectionAnchor;
			SelectionState selectionNew = SelectionResult;
			BetterListViewHitTestInfo hitTestInfo = HitTest(e.Location);
			lastHitTest = hitTestInfo;
			if (IsUpdating) {
				base.OnMouseDown(e);
				return;
			}
			
			// A right-button press while columns are being reordered cancels the reorder by
			// returning to the normal state.
			if (oldState.State == BetterListViewState.ColumnReorder && e.Button == MouseButtons.Right) oldState.State = BetterListViewState.Normal;
			// Remembers whether the control lacked focus at the press; focusing happens inside an
			// update bracket so the focus change does not redraw on its own.
			oldState.WasUnfocused = !Focused;
			if (!Focused) {
				try {
					BeginUpdate();
					Focus();
				}
				finally {
					EndUpdate(true);
				}
			}
			
			// A checkbox toggle already started from the keyboard keeps its state, so the mouse
			// does not start a second interaction.
			if (oldState.State != BetterListViewState.ItemBeforeCheckKeyboard) {
				if ((hitTestInfo.Locations & BetterListViewHitTestLocations.GroupExpandButton) == BetterListViewHitTestLocations.GroupExpandButton) oldState.State = BetterListViewState.GroupBeforeExpand;
				else if (!ReadOnly && (hitTestInfo.Locations & BetterListViewHitTestLocations.Group) == BetterListViewHitTestLocations.Group && (GroupHeaderBehavior & (BetterListViewGroupHeaderBehavior.MouseFocus | BetterListViewGroupHeaderBehavior.MouseHighlight | BetterListViewGroupHeaderBehavior.MouseSelect)) != 0) {
					oldState.State = BetterListViewState.GroupBeforeSelection;
					try {
						BeginUpdate();
						EnsureVisible(hitTestInfo.Group);
					}
					finally {
						EndUpdate();
					}
				} else if (!ReadOnly) {
					// For the first column the item's own CheckEnabled decides whether the
					// checkbox counts; for other columns the subitem's flag decides.
					bool subItemCheckBoxHit = (hitTestInfo.Locations & BetterListViewHitTestLocations.SubItemCheckBox) == BetterListViewHitTestLocations.SubItemCheckBox ? (hitTestInfo.SubItem.Index == 0 ? hitTestInfo.ItemDisplay.CheckEnabled : hitTestInfo.SubItem.CheckEnabled) : false;
					if (subItemCheckBoxHit) {
						BetterListViewItem item = hitTestInfo.ItemDisplay;
						BetterListViewSubItem subItem = hitTestInfo.SubItem;
						// With GroupItemCheck, pressing the checkbox of a selected item targets
						// every selected item; otherwise only the pressed item is targeted.
						BetterListViewReadOnlyItemSet items = GroupItemCheck && item.Selected ? new BetterListViewReadOnlyItemSet(SelectedItemKeys) : new BetterListViewReadOnlyItemSet(new BetterListViewItem[] { hitTestInfo.ItemDisplay });
						oldState.State = BetterListViewState.ItemBeforeCheckMouse;
						oldState.CheckData = new ItemCheckData(subItem, items, hitTestInfo);
					} else if ((hitTestInfo.Locations & BetterListViewHitTestLocations.ItemSelection) == BetterListViewHitTestLocations.ItemSelection) {
						bool itemSelectionMouseToggle;
						// With MultiSelect, the press changes the selection only on an image or
						// text, on an unselected item, without Ctrl. Pressing an already selected
						// item therefore keeps the current selection, so that selection can still
						// be dragged. Single selection always selects on press.
						if (MultiSelect) itemSelectionMouseToggle = (hitTestInfo.Locations & (BetterListViewHitTestLocations.ItemImage | BetterListViewHitTestLocations.ItemText | BetterListViewHitTestLocations.SubItemImage | BetterListViewHitTestLocations.SubItemText)) != 0 && !hitTestInfo.ItemSelection.Selected && (Control.ModifierKeys & Keys.Control) != Keys.Control;
						else itemSelectionMouseToggle = true;
						if (itemSelectionMouseToggle) {
							ComputeSelectionChange(hitTestInfo.ItemSelection, MultiSelect && (Control.ModifierKeys & Keys.Control) == Keys.Control, (Control.ModifierKeys & Keys.Shift) == Keys.Shift, global::SelectionFlags.AnchorUpdate | global::SelectionFlags.Selected, BetterListViewSelectionChangeMode.MouseButton, ref selectionNew, ref focusTargetNew);
						}
						bool itemPossiblyInteractive = (hitTestInfo.ItemSelection.Selected || itemSelectionMouseToggle) && (ItemReorderMode != BetterListViewItemReorderMode.None || AllowDrag);
						// The pending state is ItemBeforeDrag when dragging or reordering is
						// possible, ItemBeforeSelection when only MultiSelect applies, and
						// ItemBeforeLabelEdit otherwise. If none of these fits, the state is left
						// as it was.
						if (itemPossiblyInteractive || MultiSelect) oldState.State = itemPossiblyInteractive ? BetterListViewState.ItemBeforeDrag : BetterListViewState.ItemBeforeSelection;
						else if (hitTestInfo.ItemSelection.Selected || itemSelectionMouseToggle) oldState.State = BetterListViewState.ItemBeforeLabelEdit;
						// Stores the press point, the scroll position, the currently selected
						// items and their groups, and the Ctrl and Shift keys, so a later
						// rubber-band selection can be computed relative to them.
						oldState.DragSelection = new ColumnHeadersState(e.Location, ScrollPosition, new BetterListViewReadOnlyGroupSet(CollectGroups(SelectionResult.SelectionOrder.Keys)), new BetterListViewReadOnlyItemSet(SelectionResult.SelectionOrder.Keys), (Control.ModifierKeys & Keys.Control) == Keys.Control, (Control.ModifierKeys & Keys.Shift) == Keys.Shift);
						// Only the left button moves the focus target to the pressed item.
						if (e.Button == MouseButtons.Left) focusTargetNew = new SelectionTarget(hitTestInfo.ItemSelection, 0);
						try {
							BeginUpdate();
							EnsureVisible(hitTestInfo.ItemSelection);
						}
						finally {
							EndUpdate();
						}
					} else if (BoundsContent.Contains(e.Location)) {
						// A press on empty content starts rubber-band selection only when
						// MultiSelect is on and there are pinned items or visible groups.
						if (MultiSelect && (HasPinnedItems || HasVisibleGroups)) {
							oldState.State = BetterListViewState.ItemBeforeSelection;
							oldState.DragSelection = new ColumnHeadersState(e.Location, ScrollPosition, new BetterListViewReadOnlyGroupSet(CollectGroups(SelectionResult.SelectionOrder.Keys)), new BetterListViewReadOnlyItemSet(SelectionResult.SelectionOrder.Keys), (Control.ModifierKeys & Keys.Control) == Keys.Control, (Control.ModifierKeys & Keys.Shift) == Keys.Shift);
							if (AllowAutoScroll) AutoScrollStart(BetterListViewAutoScrollMode.Outside);
						}
						// In single selection with pinned items, clicking empty content clears the
						// selection.
						if (HasPinnedItems && !MultiSelect) selectionNew = ComponentOwl.BetterThumbnailBrowser.SelectionState.Empty;
					} else if ((hitTestInfo.Locations & BetterListViewHitTestLocations.ColumnHeaderBorder) == BetterListViewHitTestLocations.ColumnHeaderBorder && hitTestInfo.ColumnHeader.AllowResize && ColumnsVisible && e.Button == MouseButtons.Left) {
						oldState.State = BetterListViewState.ColumnBeforeResize;
						// The header's current width is stored twice, as the starting width and as
						// the working width that OnMouseMove updates.
						oldState.ColumnResize = new ColumnResizeState(e.Location, hitTestInfo.ColumnHeader, hitTestInfo.ColumnHeader.Width, hitTestInfo.ColumnHeader.Width, hitTestInfo.ColumnHeader.SmoothResize);
					} else if ((hitTestInfo.Locations & BetterListViewHitTestLocations.ColumnHeader) == BetterListViewHitTestLocations.ColumnHeader && ColumnsVisible && (e.Button == MouseButtons.Left || e.Button == MouseButtons.Middle)) {
						// Negative coordinates are ignored, so only a press inside the client area
						// starts column selection.
						if (e.Location.X >= 0 && e.Location.Y >= 0) {
							oldState.State = BetterListViewState.ColumnSelection;
							oldState.ColumnTracking = new ColumnHeaderTracking(e.Location, hitTestInfo.ColumnHeader);
						}
					}
				}
			}
			// The state, focus and selection are committed in this order, and then the hit test is
			// recomputed, because the press may have scrolled or relaid the view.
			SetInteractionState(oldState);
			UpdateFocusedItem(focusTargetNew, BetterListViewSelectionChangeMode.MouseButton);
			UpdateSelection(selectionNew, BetterListViewSelectionChangeMode.MouseButton);
			UpdateHitTest(HitTest());
			RefreshView();
			base.OnMouseDown(e);
		}
		protected override void OnMouseMove(MouseEventArgs e) {
			if (!IsUpdating && !ReadOnly) {
				InteractionState oldState = InteractionState;
				SelectionTarget focusTargetNew = SelectionAnchor;
				SelectionState selectionNew = SelectionResult;
				BetterListViewHitTestInfo hitTestInfo = HitTest(e.Location);
				
				if (oldState.State == BetterListViewState.ColumnReorder) {
					// Reorder is cancelled when the pointer goes more than three header heights
					// above or below the header row. For example, with a 24-pixel header the
					// margin is 72, so Y below -72 cancels.
					int margin = ColumnHeaderBounds.Height * 3;
					if (e.Y < -margin || e.Y >= ColumnHeaderBounds.Bottom + margin) {
						oldState.State = BetterListViewState.Normal;
					}
				}
				
				if (oldState.State == BetterListViewState.Normal) {
					if ((hitTestInfo.Locations & BetterListViewHitTestLocations.ColumnHeaderBorder) == BetterListViewHitTestLocations.ColumnHeaderBorder && hitTestInfo.ColumnHeader.AllowResize) ApplyCursorKind(CursorCatalog.VSplit);
					else if (Activation == ItemActivation.OneClick && (hitTestInfo.Locations & BetterListViewHitTestLocations.Item) == BetterListViewHitTestLocations.Item) ApplyCursorKind(CursorCatalog.Hand);
					else ResetCursor();
				}
				
				// Reorder starts only after a horizontal move of at least the system drag width
				// from the press point, and only when column reorder is not disabled.
				if (oldState.State == BetterListViewState.ColumnSelection && Math.Abs(e.Location.X - oldState.ColumnTracking.MouseDown.X) >= SystemInformation.DragSize.Width && ColumnReorderMode != BetterListViewColumnReorderMode.Disabled) {
					// The pressed header is the one dragged, even when a fast move is already over another.
					BetterListViewColumnHeader header = hitTestInfo.ColumnHeader != null ? oldState.ColumnTracking.ColumnHeader : null;
					if (header != null && ClientRectangleInner.Contains(e.Location)) {
						ApplyCursorKind(CursorCatalog.SizeAll);
						BetterListViewColumnHeaderBounds layout = (BetterListViewColumnHeaderBounds)((IBetterListViewLayoutElementDisplayable)header).LayoutBounds;
						Bitmap image = DragImageFactory.CreateColumnDragImage(ImageListColumns, header, layout, sortList.Contains(header.Index) ? header.SortOrder : BetterListViewSortOrder.None, headerRowLayout.MaximumTextLines, Columns.Count);
						oldState.State = BetterListViewState.ColumnReorder;
						oldState.ColumnReorder = new ColumnReorderState(e.Location, ScrollPositionHorizontal, header, image);
						if (AllowAutoScroll && LayoutItemsCurrent.OrientationVertical && HScrollBarVisible) AutoScrollStart(BetterListViewAutoScrollMode.Horizontal);
					}
				}
				if (oldState.State == BetterListViewState.ColumnReorder) {
					// Only the header strip is redrawn during reorder, so the drag image and drop
					// position follow the pointer.
					Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, ColumnHeaderBounds);
				}
				
				if (oldState.State == BetterListViewState.ColumnBeforeResize || oldState.State == BetterListViewState.ColumnResize) {
					ColumnResizeState data = oldState.ColumnResize;
					// The new width is the start width plus the horizontal distance moved, clamped
					// to the header's limits. Starting at 100 with a press at X=200, a move to
					// X=150 gives 50, which becomes 60 if MinimumWidth is 60. Because Max is
					// applied last, the minimum wins if the limits conflict.
					int width = data.StartWidth + e.X - data.Point.X;
					width = Math.Min(width, data.ColumnHeader.MaximumWidth);
					width = Math.Max(width, data.ColumnHeader.MinimumWidth);
					if (width != data.ColumnHeader.Width) {
						BetterListViewColumnWidthChangingEventArgs args = new BetterListViewColumnWidthChangingEventArgs(data.ColumnHeader, BetterListViewColumnWidthChangeSource.ResizeMouse, width);
						try {
							BeginUpdate();
							// Handlers may cancel the change, which ends the resize and returns to
							// the normal state.
							OnColumnWidthChanging(args);
						}
						finally {
							EndUpdate(true);
						}
						if (args.Cancel) oldState.State = BetterListViewState.Normal;
						else {
							oldState.State = BetterListViewState.ColumnResize;
							// Smooth resize applies the width at once and, in Details view, relays
							// out every item. Otherwise only a redraw happens and the width is
							// kept just in the resize state.
							if (data.SmoothResize) {
								data.ColumnHeader.SetWidthInternal(width, BetterListViewColumnWidthChangeSource.ResizeMouse, false);
								if (View == BetterListViewView.Details) foreach (BetterListViewItem item in this) ((IBetterListViewStateElement)item).OnStateChanged(ViewAction.PerformLayout);
								Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
							}
							else Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
						}
						data.Width = width;
						// The updated data is stored back into the state so the next move compares
						// against the width just shown.
						oldState.ColumnResize = data;
					}
				}
				if (oldState.State == BetterListViewState.ItemBeforeSelection) {
					Rectangle dragRectangle = GetSelectionRectangle(e.Location);
					if (dragRectangle.Width >= SystemInformation.DragSize.Width || dragRectangle.Height >= SystemInformation.DragSize.Height) {
						// Rubber-band selection waits until the double-click time has passed since
						// the last click, so a fast double click does not start a drag selection.
						if (DateTime.Now.Subtract(lastClickTime).TotalMilliseconds >= SystemInformation.DoubleClickTime) {
							CancelEventArgs cancelArgs = new CancelEventArgs(false);
							OnBeforeDragSelection(cancelArgs);
							if (!cancelArgs.Cancel) {
								oldState.State = BetterListViewState.ItemSelection;
								oldState.DragSelection.StartScrollPosition = ScrollPosition;
								oldState.DragSelection.Items = new BetterListViewReadOnlyItemSet(SelectedItemKeys);
								// Starting on bare content without Shift clears the focus target.
								if (hitTestInfo.Locations == BetterListViewHitTestLocations.ContentArea && (Control.ModifierKeys & Keys.Shift) != Keys.Shift) focusTargetNew = SelectionTarget.Empty;
								if (AllowAutoScroll) AutoScrollStart(BetterListViewAutoScrollMode.Outside);
							}
						}
					}
				}
				// Once rubber-band selection is active, every move recomputes the selection from
				// the stored drag data and the current point.
				if (oldState.State == BetterListViewState.ItemSelection) SelectByDragRectangle(oldState.DragSelection, e.Location, ref selectionNew);
				
				if (oldState.State == BetterListViewState.ItemBeforeDrag) {
					if (ItemReorderMode != BetterListViewItemReorderMode.None || AllowDrag) {
						Rectangle dragRectangle = GetSelectionRectangle(e.Location);
						if (dragRectangle.Width >= SystemInformation.DragSize.Width || dragRectangle.Height >= SystemInformation.DragSize.Height) {
							DataObject dataObject = new DataObject();
							BetterListViewItemDragData dragData = new BetterListViewItemDragData(Name, DragSourceID, new BetterListViewItemCollection(SelectedItems));
							// The drag data is stored under its own type as the format key, so a
							// receiver can retrieve it by that type.
							dataObject.SetData(typeof(BetterListViewItemDragData), dragData);
							BetterListViewBeforeDragEventArgs args = new BetterListViewBeforeDragEventArgs(dataObject, 0, e.X, e.Y, AllowedDragEffects, DragDropEffects.None);
							try {
								BeginUpdate();
								// BeforeDrag handlers may cancel the drag or change the data and
								// allowed effects that DoDragDrop then uses.
								OnBeforeDrag(args);
							}
							finally {
								EndUpdate(true);
							}
							if (!args.Cancel) {
								oldState.State = BetterListViewState.ItemDrag;
								dragInProgress = true;
								// DoDragDrop blocks until the drop ends. Afterwards the selection
								// and anchor are read again because they may have changed during
								// the drag, and every item is relaid out.
								DoDragDrop(args.Data, args.AllowedEffect);
								oldState.State = BetterListViewState.Normal;
								selectionNew = SelectionResult;
								focusTargetNew = SelectionAnchor;
								foreach (BetterListViewItem item in this) ((IBetterListViewStateElement)item).OnStateChanged(ViewAction.PerformLayout);
								Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
							}
						}
					}
				}
				SetInteractionState(oldState);
				// Moves commit with the drag-selection change mode, unlike presses, which use the
				// mouse-button mode.
				UpdateFocusedItem(focusTargetNew, BetterListViewSelectionChangeMode.MouseDragSelection);
				UpdateSelection(selectionNew, BetterListViewSelectionChangeMode.MouseDragSelection);
			}
			// Hover feedback and tooltips still update when ReadOnly is set; only the interaction
			// logic above is skipped.
			if (!IsUpdating) {
				UpdateHitTest(HitTest(e.Location));
				RefreshView();
				UpdateToolTip();
			}
			base.OnMouseMove(e);
		}

		#endregion Overrides
		#endregion Methods

		#region Static methods

		/// <summary>
		/// Allows to provide license key to remove trial license restrictions
		/// </summary>
		/// <param name="licenseKey">License key used to unlock the library</param>
		/// <returns>True on success</returns>
		public static bool Unlock(string licenseKey) {
			// A null or empty key is rejected before comparison.
			if (string.IsNullOrEmpty(licenseKey)) {
				return false;
			}
			// The key must match the expected text exactly, using an ordinal, case-sensitive
			// comparison. Only then is activation recorded in ControlInitializer and true
			// returned.
			if (!string.Equals(licenseKey, "LICENSE-KEY-PLACEHOLDER", StringComparison.Ordinal)) {
				return false;
			}
			ControlInitializer.SetActivated();
			return true;
		}

		/// <summary>
		/// Shows offline activation dialog
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void ShowOfflineActivationDialog() {
			// No owner is passed to the dialog.
			ControlInitializer.ShowOfflineActivation(null);
		}

		#endregion Static methods
	}
}
