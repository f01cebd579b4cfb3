/*
 * Turns mouse releases, double clicks, wheel turns and mouse-capture loss into list-view actions,
 * and adds several accessibility and appearance properties. OnMouseUp copies the interaction
 * state, selection and focus target into locals, lets each active interaction state change them,
 * then writes everything back in one order: interaction state, focus and selection, hit test, view
 * refresh, and last the context menu. It uses the state left by mouse-down handling, such as
 * lastHitTest, DragSelection.StartPosition and ColumnResize.Point. OnDoubleClick reads
 * dragInProgress, which OnMouseUp clears. The appearance setters skip equal values, then
 * invalidate at the level the change needs and call RefreshView.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
	public partial class BetterListView
	{
		/// <summary>
		/// Every branch below works on the local copies state, selection and focusTarget. They are
		/// applied together near the end, and only when changeMode has left Undefined, so a release
		/// that changes nothing never calls UpdateSelection.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(!IsUpdating) {
				ContextMenuStrip contextMenu = null;
				InteractionState state = InteractionState;
				SelectionTarget focusTarget = SelectionAnchor;
				SelectionState selection = SelectionResult;
				BetterListViewSelectionChangeMode changeMode = BetterListViewSelectionChangeMode.Undefined;
				BetterListViewHitTestInfo hitTest = HitTest(e.Location);

				ResetCursor();

				// A single click clears dragInProgress, and OnDoubleClick returns early while that
				// flag is set.
				if(e.Clicks == 1) {
					lastClickTime = DateTime.Now;
					dragInProgress = false;
				}

				if(state.State == BetterListViewState.Normal) {
					// The column-header menu takes priority over the general menu for right clicks
					// inside ColumnHeaderBounds.
					if(ColumnHeaderBounds.Contains(e.Location) && e.Button == MouseButtons.Right && ContextMenuStripColumns != null) {
						contextMenu = ContextMenuStripColumns;
					}
					else if(BoundsContent.Contains(e.Location) && e.Button == MouseButtons.Right && ContextMenuStrip != null) {
						// A right click in empty content with a menu attached clears the selection
						// and keeps only selection.FocusedElement.
						selection = new SelectionState(new BetterListViewGroup[0], new BetterListViewItem[0], selection.FocusedElement);
						changeMode = BetterListViewSelectionChangeMode.MouseButton;
						contextMenu = ContextMenuStrip;
					}
				}

				// A header action fires only when the button is released over the same header it
				// was pressed on. The middle-button flag goes to DoDefaultAction; in every other
				// case the header is only redrawn.
				if(state.State == BetterListViewState.ColumnSelection) {
					if(object.ReferenceEquals(hitTest.ColumnHeader, state.ColumnTracking.ColumnHeader)) {
						BetterListViewColumnHeaderStyle headerStyle = hitTest.ColumnHeader.GetColumnHeaderStyle(this);
						if(headerStyle == BetterListViewColumnHeaderStyle.Clickable || headerStyle == BetterListViewColumnHeaderStyle.Sortable || headerStyle == BetterListViewColumnHeaderStyle.Unsortable) {
							DoDefaultAction(state.ColumnTracking.ColumnHeader, e.Button == MouseButtons.Middle);
						}
						else {
							this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
						}
					}
					else {
						this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
					}
				}

				// BeginUpdate and EndUpdate(true) sit in try/finally so the update count stays
				// balanced even if a width-changed handler throws.
				if(state.State == BetterListViewState.ColumnResize) {
					try {
						BeginUpdate();
						ColumnResizeState resizeState = state.ColumnResize;
						// When resizeState.SmoothResize is set, no width is applied, yet OnColumnWidthChanged
						// is still raised.
						if(!resizeState.SmoothResize) {
							resizeState.ColumnHeader.SetWidthInternal(resizeState.Width, BetterListViewColumnWidthChangeSource.ResizeMouse, false);
							// In Details view each item is invalidated and re-measured, so its
							// sub-item cells follow the new column width; other views only redraw.
							if(View == BetterListViewView.Details) {
								foreach(BetterListViewItem item in this) {
									((IBetterListViewStateElement)item).OnStateChanged(ViewAction.Invalidate);
								}
								this.Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
							}
							else {
								this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
							}
						}
						OnColumnWidthChanged(new BetterListViewColumnWidthChangedEventArgs(state.ColumnResize.ColumnHeader, BetterListViewColumnWidthChangeSource.ResizeMouse));
					}
					finally {
						EndUpdate(true);
					}
				}

				if(state.State == BetterListViewState.ColumnReorder) {
					ColumnReorderState reorderState = state.ColumnReorder;
					Rectangle headerBounds = ColumnHeaderBounds;
					BetterListViewColumnHeader column = reorderState.HeaderOnClickDown;
					BetterListViewColumnHeaderBounds columnBounds = (BetterListViewColumnHeaderBounds)((IBetterListViewLayoutElementDisplayable)column).LayoutBounds;
					Point origin = ContentOrigin;
					BetterListViewColumnHeader targetColumn;
					BetterListViewHitPart hitPart;
					// The probe point is clamped to the header row, from headerBounds.Left to Left
					// + headerRowLayout.Width - 1, with Y fixed at the dragged column's top, so a
					// release outside the header still resolves to a column on that row.
					GetColumnHeaderAt(new Point(Math.Min(Math.Max(e.X, headerBounds.Left), headerBounds.Left + headerRowLayout.Width - 1), columnBounds.BoundsOuter.Top + origin.Y), out targetColumn, out hitPart);
					if(targetColumn != null) {
						BetterListViewColumnReorderedEventArgs reorderedArgs = null;
						try {
							BeginUpdate();
							int indexFrom = reorderState.HeaderOnClickDown.Index;
							// A release on the right part of target column 2 gives indexTo 3, and
							// on its left part indexTo 2, so the dragged column lands after or
							// before the target.
							int indexTo = (hitPart & BetterListViewHitPart.Right) == BetterListViewHitPart.Right ? targetColumn.Index + 1 : targetColumn.Index;
							BetterListViewColumnReorderEventArgs reorderArgs = new BetterListViewColumnReorderEventArgs(column, indexFrom, indexTo);
							OnColumnReorder(reorderArgs);
							// In Custom mode, or when a handler sets Cancel, no columns move and
							// reorderedArgs stays null, so no reordered event is raised. Enabled
							// mode passes ReorderItems; any other non-Custom mode passes None.
							if(ColumnReorderMode != BetterListViewColumnReorderMode.Custom && !reorderArgs.Cancel) {
								ReorderColumns(indexFrom, indexTo, ColumnReorderMode == BetterListViewColumnReorderMode.Enabled ? BetterListViewColumnReorderOptions.ReorderItems : BetterListViewColumnReorderOptions.None);
								reorderedArgs = new BetterListViewColumnReorderedEventArgs(column, indexFrom, indexTo);
							}
						}
						finally {
							EndUpdate(true);
						}
						// ColumnReordered is raised after EndUpdate, so its handlers run once the
						// update block has closed.
						if(reorderedArgs != null) {
							OnColumnReordered(reorderedArgs);
						}
					}
					// The drag state is disposed and replaced with Empty whether or not a target
					// column was found.
					reorderState.Dispose();
					state.ColumnReorder = ColumnReorderState.Empty;
					this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				}

				// The group toggles only if the release is still over the group's expand button.
				if(state.State == BetterListViewState.GroupBeforeExpand && (hitTest.Locations & BetterListViewHitTestLocations.GroupExpandButton) == BetterListViewHitTestLocations.GroupExpandButton) {
					try {
						BeginUpdate();
						BetterListViewGroup group = hitTest.Group;
						group.IsExpanded = !group.IsExpanded;
					}
					finally {
						EndUpdate(true);
					}
				}

				// Group selection needs the release to hit the same group that lastHitTest
				// recorded. changeMode is set even when only focus changes, so the final
				// UpdateFocusedItem call runs.
				if(state.State == BetterListViewState.GroupBeforeSelection && (hitTest.Locations & BetterListViewHitTestLocations.Group) == BetterListViewHitTestLocations.Group && object.ReferenceEquals(hitTest.Group, lastHitTest.Group)) {
					changeMode = BetterListViewSelectionChangeMode.MouseButton;
					// With MouseSelect, Ctrl and Shift shape the change and MouseFocus adds
					// AnchorUpdate; with only MouseFocus, the group gets focus and the selection
					// stays as it was.
					if((GroupHeaderBehavior & BetterListViewGroupHeaderBehavior.MouseSelect) == BetterListViewGroupHeaderBehavior.MouseSelect) {
						SelectionFlags flags = global::SelectionFlags.Selected;
						if((GroupHeaderBehavior & BetterListViewGroupHeaderBehavior.MouseFocus) == BetterListViewGroupHeaderBehavior.MouseFocus) {
							flags |= global::SelectionFlags.AnchorUpdate;
						}
						this.ComputeSelectionChange(hitTest.Group, (Control.ModifierKeys & Keys.Control) == Keys.Control, (Control.ModifierKeys & Keys.Shift) == Keys.Shift, flags, BetterListViewSelectionChangeMode.MouseButton, ref selection, ref focusTarget);
					}
					else if((GroupHeaderBehavior & BetterListViewGroupHeaderBehavior.MouseFocus) == BetterListViewGroupHeaderBehavior.MouseFocus) {
						focusTarget = new SelectionTarget(hitTest.Group);
					}
				}

				// The check box changes only for a left release on a sub-item check box of the
				// same item that was pressed, and only if that item is in checkData.Items.
				if(state.State == BetterListViewState.ItemBeforeCheckMouse && object.ReferenceEquals(hitTest.ItemDisplay, lastHitTest.ItemDisplay)) {
					ItemCheckData checkData = state.CheckData;
					if(e.Button == MouseButtons.Left && (hitTest.Locations & BetterListViewHitTestLocations.SubItemCheckBox) == BetterListViewHitTestLocations.SubItemCheckBox && checkData.Items.Contains(hitTest.ItemDisplay)) {
						BetterListViewSubItem checkSubItem = checkData.SubItem;
						try {
							BeginUpdate();
							// Clicking the check box of a selected item applies the change to all
							// of SelectedItems; for an unselected item only that one item changes.
							if(checkSubItem.Item.Selected) {
								this.ChangeCheckState(checkSubItem, SelectedItems, BetterListViewCheckStateChangeMode.Mouse);
							}
							else {
								BetterListViewItem[] checkItems = new BetterListViewItem[] { checkSubItem.Item };
								this.ChangeCheckState(checkSubItem, new BetterListViewItemCollection((IEnumerable<BetterListViewItem>)checkItems), BetterListViewCheckStateChangeMode.Mouse);
							}
						}
						finally {
							EndUpdate(true);
						}
						this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
					}
				}

				if(state.State == BetterListViewState.GroupBeforeSelection || state.State == BetterListViewState.ItemBeforeSelection || state.State == BetterListViewState.ItemSelection || state.State == BetterListViewState.ItemBeforeDrag || state.State == BetterListViewState.ItemBeforeLabelEdit) {
					// One-click activation needs a left single click released at exactly the
					// pressed position; any movement skips it. The state goes to Normal before
					// OnItemActivate, so handlers do not see a pending selection or drag.
					if(Activation == ItemActivation.OneClick && e.Button == MouseButtons.Left && e.Clicks == 1 && hitTest.ItemSelection != null) {
						if(e.Location.X == state.DragSelection.StartPosition.X && e.Location.Y == state.DragSelection.StartPosition.Y) {
							BetterListViewItemActivateEventArgs activateArgs = new BetterListViewItemActivateEventArgs(hitTest.ItemSelection, BetterListViewItemActivationSource.Mouse);
							try {
								BeginUpdate();
								state.State = BetterListViewState.Normal;
								this.SetInteractionState(state);
								OnItemActivate(activateArgs);
							}
							finally {
								EndUpdate(true);
							}
						}
					}

					// && binds tighter than ||, so this means a left release in any state but
					// ItemSelection, or a right release that ends a drag selection.
					if(e.Button == MouseButtons.Left && state.State != BetterListViewState.ItemSelection || e.Button == MouseButtons.Right && state.State == BetterListViewState.ItemSelection) {
						if(hitTest.Group == null && object.ReferenceEquals(hitTest.ItemSelection, lastHitTest.ItemSelection)) {
							// The selection rectangle built from the release point is tested
							// against each pinned display item's extended outer bounds, moved by
							// ItemPositionOffset. hitItem keeps the last match.
							Rectangle selectionRectangle = this.GetSelectionRectangle(e.Location);
							BetterListViewItem hitItem = null;
							int hitCount = 0;

							// Hits are counted only among pinned display items from visibleSelectableRange.First to
							// visibleSelectableRange.Last inclusive. Without pinned items, hitCount stays 0 and
							// hitItem stays null.
							if(HasPinnedItems) {
								Point offset = ItemPositionOffset;
								for(int index = visibleSelectableRange.First; index <= visibleSelectableRange.Last; index++) {
									BetterListViewItem item = displayItems[index];
									Rectangle itemBounds = ((IBetterListViewLayoutElementDisplayable)item).LayoutBounds.BoundsOuterExtended;
									itemBounds.Offset(offset);
									if(selectionRectangle.IntersectsWith(itemBounds)) {
										hitItem = item;
										hitCount++;
									}
								}
							}

							// Only a release on bare content, where Locations is exactly
							// ContentArea with no other flag, clears SelectedItemKeys. That sets
							// the property directly, outside the selection local.
							if(hitCount == 0 && hitTest.Locations == BetterListViewHitTestLocations.ContentArea) {
								SelectedItemKeys = new BetterListViewItem[0];
							}
							else if(hitCount == 1 && (hitTest.Locations & BetterListViewHitTestLocations.ColumnHeader) != BetterListViewHitTestLocations.ColumnHeader && (hitTest.Locations & BetterListViewHitTestLocations.SubItemCheckBox) != BetterListViewHitTestLocations.SubItemCheckBox) {
								bool singleClick = (LabelEditActivation & BetterListViewLabelEditActivation.SingleClick) == BetterListViewLabelEditActivation.SingleClick;
								bool clickThrough = (LabelEditActivation & BetterListViewLabelEditActivation.ClickThrough) == BetterListViewLabelEditActivation.ClickThrough;
								bool labelEditStarted = false;
								BetterListViewSubItem editSubItem;

								// The sub-item to edit is the one hit, else the first sub-item of
								// the hit item, else null. A null here rules out editing.
								if(hitTest.SubItem != null) {
									editSubItem = hitTest.SubItem;
								}
								else if(hitTest.ItemSelection != null) {
									editSubItem = hitTest.ItemSelection.SubItems[0];
								}
								else {
									editSubItem = null;
								}

								bool canEdit = false;
								// Editing needs LabelEdit on, a left button, no modifier keys and
								// exactly one item in the selection.
								if(LabelEdit && editSubItem != null && e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.None && selection.SelectionOrder.Count == 1) {
									// Unless ClickThrough is set, a click that also gave the
									// control focus (WasUnfocused) never starts an edit.
									if(clickThrough || !InteractionState.WasUnfocused) {
										BetterListViewItemBounds itemBounds = (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)editSubItem.Item).LayoutBounds.Clone();
										itemBounds.Offset(ItemPositionOffset);
										if((hitTest.Locations & BetterListViewHitTestLocations.SubItem) == BetterListViewHitTestLocations.SubItem) {
											// Column 0 is checked against LabelEditCurrentState
											// and the other columns against LabelEditDefaultState.
											// The click must fall inside the cell, and the edited
											// item must be the single selected key.
											if(hitTest.SubItem.Index == 0 && LabelEditCurrentState != LabelEditStatus.None || hitTest.SubItem.Index != 0 && LabelEditDefaultState != LabelEditStatus.None) {
												canEdit = itemBounds.SubItemBounds[editSubItem.Index].BoundsCell.Contains(e.Location);
												BetterListViewItem[] selectedKeys = new BetterListViewItem[selection.SelectionOrder.Count];
												selection.SelectionOrder.Keys.CopyTo(selectedKeys, 0);
												canEdit &= object.ReferenceEquals(editSubItem.Item, selectedKeys[0]);
											}
										}
										else if((hitTest.Locations & BetterListViewHitTestLocations.Item) == BetterListViewHitTestLocations.Item) {
											// A hit on the item but not on a sub-item can only
											// edit the first sub-item, so it is checked against
											// cell 0.
											if(LabelEditCurrentState != LabelEditStatus.None) {
												canEdit = itemBounds.SubItemBounds[0].BoundsCell.Contains(e.Location);
												BetterListViewItem[] selectedKeys = new BetterListViewItem[selection.SelectionOrder.Count];
												selection.SelectionOrder.Keys.CopyTo(selectedKeys, 0);
												canEdit &= object.ReferenceEquals(hitTest.ItemSelection, selectedKeys[0]);
											}
										}
									}
								}

								if(canEdit) {
									// Editing starts at once in single-click mode. Otherwise it
									// starts only when InteractionState.DragSelection.Items holds the same items as
									// the selection, so clicking an already selected item edits
									// it.
									if(singleClick || InteractionState.DragSelection.Items.EqualsContent(new ComponentOwl.BetterThumbnailBrowser.Collections.Set<BetterListViewItem>((IEnumerable<BetterListViewItem>)selection.SelectionOrder.Keys))) {
										// state is read again from InteractionState after queuing,
										// so the reset and SetInteractionState below work on the
										// value current after QueueLabelEdit, not the earlier
										// snapshot.
										this.QueueLabelEdit(editSubItem, (LabelEditActivation & BetterListViewLabelEditActivation.Immediate) == BetterListViewLabelEditActivation.Immediate);
										state = InteractionState;
										labelEditStarted = true;
									}
								}

								// Selection is not recomputed when an edit was queued or
								// MultiSelect is off.
								if(!labelEditStarted && MultiSelect) {
									SelectionFlags flags = global::SelectionFlags.Selected;
									// Releases that end a click or a pending drag move the anchor.
									// A drag selection keeps its anchor and reports
									// MouseDragSelection.
									if(state.State == BetterListViewState.ItemBeforeDrag || state.State == BetterListViewState.ItemBeforeSelection) {
										flags |= global::SelectionFlags.AnchorUpdate;
									}
									if(state.State == BetterListViewState.ItemSelection) {
										changeMode = BetterListViewSelectionChangeMode.MouseDragSelection;
									}
									else {
										changeMode = BetterListViewSelectionChangeMode.MouseButton;
									}
									this.ComputeSelectionChange(hitItem, (Control.ModifierKeys & Keys.Control) == Keys.Control, (Control.ModifierKeys & Keys.Shift) == Keys.Shift, flags, changeMode, ref selection, ref focusTarget);
								}
							}
						}
					}

					// Right button: a selected item shows the items menu, or the general menu if
					// there is none. An unselected item or empty content clears the selection
					// first, and a group shows the group menu.
					if(e.Button == MouseButtons.Right) {
						if((hitTest.Locations & BetterListViewHitTestLocations.Item) == BetterListViewHitTestLocations.Item) {
							if(hitTest.ItemDisplay != null && hitTest.ItemDisplay.Selected) {
								if(ContextMenuStripItems != null) {
									contextMenu = ContextMenuStripItems;
								}
								else {
									contextMenu = ContextMenuStrip;
								}
							}
							else {
								selection = new SelectionState(new BetterListViewGroup[0], new BetterListViewItem[0], selection.FocusedElement);
								changeMode = BetterListViewSelectionChangeMode.MouseButton;
								contextMenu = ContextMenuStrip;
							}
						}
						else if((hitTest.Locations & BetterListViewHitTestLocations.Group) == BetterListViewHitTestLocations.Group && ContextMenuStripGroups != null) {
							contextMenu = ContextMenuStripGroups;
						}
						else if(BoundsContent.Contains(e.Location) && ContextMenuStrip != null) {
							selection = new SelectionState(new BetterListViewGroup[0], new BetterListViewItem[0], selection.FocusedElement);
							changeMode = BetterListViewSelectionChangeMode.MouseButton;
							contextMenu = ContextMenuStrip;
						}
					}

					// A finished drag selection raises its change event with the set of items
					// collected while dragging.
					if(state.State == BetterListViewState.ItemSelection) {
						this.RaiseSelectedItemsChanged(state.DragSelection.Items);
					}
				}

				// Label-edit states survive the release so the edit that was queued or started is
				// not cancelled; every other state returns to Normal.
				if(state.State != BetterListViewState.LabelEditInit && state.State != BetterListViewState.LabelEdit) {
					state.State = BetterListViewState.Normal;
				}

				this.SetInteractionState(state);

				// Focus is updated before the selection so the selection change sees the new
				// focused element.
				if(changeMode != BetterListViewSelectionChangeMode.Undefined) {
					this.UpdateFocusedItem(focusTarget, changeMode);
					this.UpdateSelection(selection, changeMode);
				}

				// The hit test is refreshed at the current cursor position, since an action above
				// may have moved elements.
				this.UpdateHitTest(HitTest());
				RefreshView();

				// The menu opens last, after selection and view are updated, at the release point
				// in screen coordinates.
				if(contextMenu != null) {
					this.ShowContextMenu(contextMenu, PointToScreen(e.Location), ContextMenuStripPlacement);
				}
			}

			base.OnMouseUp(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			// A click series that turned into a drag never counts as a double click.
			if(dragInProgress) {
				return;
			}

			// The handler needs a position and a button, so a plain EventArgs goes straight to the
			// base class.
			MouseEventArgs mouseArgs = e as MouseEventArgs;
			InteractionState state = InteractionState;
			BetterListViewHitTestInfo hitTest = mouseArgs != null ? HitTest(mouseArgs.Location) : HitTestInfo;

			if(IsUpdating || ReadOnly || mouseArgs == null || mouseArgs.Button != MouseButtons.Left) {
				base.OnDoubleClick(e);
				return;
			}

			// A double click on a column border in Details view auto-sizes that column to fit both
			// its header and its content. It counts only within SystemInformation.DoubleClickSize
			// of the point where the resize was pressed, and only when there are items.
			if(InteractionState.State == BetterListViewState.ColumnBeforeResize && (hitTest.Locations & BetterListViewHitTestLocations.ColumnHeaderBorder) == BetterListViewHitTestLocations.ColumnHeaderBorder && View == BetterListViewView.Details && Items.Count != 0) {
				if(Math.Abs(mouseArgs.X - InteractionState.ColumnResize.Point.X) <= SystemInformation.DoubleClickSize.Width && Math.Abs(mouseArgs.Y - InteractionState.ColumnResize.Point.Y) <= SystemInformation.DoubleClickSize.Height) {
					Dictionary<BetterListViewColumnHeader, BetterListViewColumnHeaderAutoResizeStyle> resizeStyles = new Dictionary<BetterListViewColumnHeader, BetterListViewColumnHeaderAutoResizeStyle>();
					resizeStyles.Add(hitTest.ColumnHeader, BetterListViewColumnHeaderAutoResizeStyle.HeaderSize | BetterListViewColumnHeaderAutoResizeStyle.ColumnContent);
					this.ApplyAutoResizeStyles(resizeStyles, 0, false);
				}
			}

			// Standard and TwoClick activation fire on a double click close to the press point;
			// OneClick is handled in OnMouseUp.
			if(InteractionState.State == BetterListViewState.ItemBeforeDrag || InteractionState.State == BetterListViewState.ItemBeforeLabelEdit || InteractionState.State == BetterListViewState.ItemBeforeSelection || InteractionState.State == BetterListViewState.ItemSelection) {
				if((hitTest.Locations & BetterListViewHitTestLocations.ItemSelection) == BetterListViewHitTestLocations.ItemSelection) {
					if(Activation == ItemActivation.Standard || Activation == ItemActivation.TwoClick) {
						if(Math.Abs(mouseArgs.X - InteractionState.DragSelection.StartPosition.X) <= SystemInformation.DoubleClickSize.Width && Math.Abs(mouseArgs.Y - InteractionState.DragSelection.StartPosition.Y) <= SystemInformation.DoubleClickSize.Height) {
							BetterListViewItemActivateEventArgs activateArgs = new BetterListViewItemActivateEventArgs(hitTest.ItemSelection, BetterListViewItemActivationSource.Mouse);
							state.State = BetterListViewState.Normal;
							this.SetInteractionState(state);
							OnItemActivate(activateArgs);
						}
					}
				}
			}

			// Only a double click in the content area resets the state and raises the base
			// DoubleClick event.
			if((hitTest.Locations & BetterListViewHitTestLocations.ContentArea) == BetterListViewHitTestLocations.ContentArea) {
				state.State = BetterListViewState.Normal;
				this.SetInteractionState(state);
				base.OnDoubleClick(e);
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// The wheel is ignored while updating, in read-only mode, or with any modifier other
			// than Shift.
			if(!IsUpdating && !ReadOnly && (Control.ModifierKeys & ~Keys.Shift) == Keys.None) {
				if(e.Delta != 0 && (HScrollBarVisible || VScrollBarVisible)) {
					// One wheel notch is 120 units. With Delta 120 and a MouseWheelScrollExtent of
					// 3, scrollAmount is -3, so a SmallChange of 10 moves the position by -30.
					float scrollAmount = -e.Delta * MouseWheelScrollExtent / 120f;
					bool vertical = LayoutItemsCurrent.OrientationVertical;

					// Shift, or a missing scroll bar on the layout's main axis, switches scrolling
					// to the other axis. A vertical layout with no vertical bar therefore scrolls
					// horizontally.
					if(Control.ModifierKeys == Keys.Shift || (vertical && !VScrollBarVisible || !vertical && !HScrollBarVisible)) {
						vertical = !vertical;
					}

					if(vertical) {
						int oldPosition = ScrollPositionVertical;
						// The new position is clamped to Minimum through Maximum - LargeChange +
						// 1. With Maximum 500 and LargeChange 100 it stops at 401. The property is
						// set only when the value changes.
						int newPosition = Math.Min(Math.Max(ScrollPositionVertical + (int)Math.Round((double)(VScrollBar.SmallChange * scrollAmount)), VScrollBar.Minimum), VScrollBar.Maximum - VScrollBar.LargeChange + 1);
						if(newPosition != oldPosition) {
							ScrollPositionVertical = newPosition;
						}
					}
					else {
						int oldPosition = ScrollPositionHorizontal;
						int newPosition = Math.Min(Math.Max(ScrollPositionHorizontal + (int)Math.Round((double)(HScrollBar.SmallChange * scrollAmount)), HScrollBar.Minimum), HScrollBar.Maximum - HScrollBar.LargeChange + 1);
						if(newPosition != oldPosition) {
							ScrollPositionHorizontal = newPosition;
						}
					}
				}
			}

			base.OnMouseWheel(e);
		}

		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			InteractionState previousState = InteractionState;

			// When capture is lost in the middle of a drag selection, the change event is still
			// raised with the items collected so far.
			if(previousState.State == BetterListViewState.ItemSelection) {
				this.RaiseSelectedItemsChanged(InteractionState.DragSelection.Items);
			}

			// Capture loss resets every state to Normal except an item drag and the label-edit
			// states.
			if(InteractionState.State != BetterListViewState.ItemDrag && InteractionState.State != BetterListViewState.LabelEditInit && InteractionState.State != BetterListViewState.LabelEdit) {
				InteractionState state = InteractionState;
				state.State = BetterListViewState.Normal;
				this.SetInteractionState(state);
			}

			base.OnMouseCaptureChanged(e);
		}

		/// <summary>
		/// Setting base.Cursor changes the displayed cursor without touching the cursor field.
		/// Default restores that field, and an unlisted kind leaves the cursor as it is.
		/// </summary>
		private void ApplyCursorKind(CursorCatalog cursorKind)
		{
			switch(cursorKind) {
				case CursorCatalog.SizeAll:
					base.Cursor = Cursors.SizeAll;
					return;
				case CursorCatalog.VSplit:
					base.Cursor = Cursors.VSplit;
					return;
				case CursorCatalog.Default:
					base.Cursor = cursor;
					return;
				case CursorCatalog.Hand:
					// Like the other kinds, set on base so the stored default cursor stays.
					base.Cursor = Cursors.Hand;
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// The accessibility properties are redeclared with new only to attach designer attributes;
		/// each getter and setter passes straight through to the base Control property.
		/// </summary>
		[DefaultValue("")]
		[Category("Accessibility")]
		public new string AccessibleDefaultActionDescription {
			get {
				return base.AccessibleDefaultActionDescription;
			}
			set {
				base.AccessibleDefaultActionDescription = value;
			}
		}

		[DefaultValue("List Control")]
		[Category("Accessibility")]
		public new string AccessibleDescription {
			get {
				return base.AccessibleDescription;
			}
			set {
				base.AccessibleDescription = value;
			}
		}

		[DefaultValue("BetterListView")]
		[Category("Accessibility")]
		public new string AccessibleName {
			get {
				return base.AccessibleName;
			}
			set {
				base.AccessibleName = value;
			}
		}

		[Category("Accessibility")]
		[DefaultValue(AccessibleRole.List)]
		public new AccessibleRole AccessibleRole {
			get {
				return base.AccessibleRole;
			}
			set {
				base.AccessibleRole = value;
			}
		}

		/// <summary>
		/// Setting an equal value does nothing. Otherwise a draw-only invalidation followed by
		/// RefreshView repaints without re-measuring.
		/// </summary>
		[Description("Background image alignment; works with BackgroundImageLayout.None")]
		[Category("Appearance")]
		public ContentAlignment BackgroundImageAlignment {
			get {
				return backgroundImageAlignment;
			}
			set {
				if(backgroundImageAlignment == value) {
					return;
				}
				backgroundImageAlignment = value;
				this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}

		[Description("Gets or sets the background image layout as defined in the System.Windows.Forms.ImageLayout enumeration.")]
		[Category("Appearance")]
		public override ImageLayout BackgroundImageLayout {
			get {
				return base.BackgroundImageLayout;
			}
			set {
				if(base.BackgroundImageLayout == value) {
					return;
				}
				base.BackgroundImageLayout = value;
				this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}

		[Category("Appearance")]
		[Description("Background image opacity")]
		public byte BackgroundImageOpacity {
			get {
				return backgroundImageOpacity;
			}
			set {
				if(backgroundImageOpacity == value) {
					return;
				}
				backgroundImageOpacity = value;
				this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}

		[Category("Appearance")]
		[Description("Display of the check boxes")]
		public BetterListViewCheckBoxes CheckBoxes {
			get {
				return checkBoxMode;
			}
			// Switching to TwoState first turns every Indeterminate item Unchecked, marked as a
			// UserCode change, so no item keeps a state two-state mode cannot show.
			set {
				if(checkBoxMode == value) {
					return;
				}
				checkBoxMode = value;
				if(value == BetterListViewCheckBoxes.TwoState) {
					foreach(BetterListViewItem item in Items) {
						if(item.CheckState == CheckState.Indeterminate) {
							item.SetCheckState(CheckState.Unchecked, BetterListViewCheckStateChangeMode.UserCode, false);
						}
					}
				}
				// Check boxes change item size, so each item is invalidated and the layout is
				// re-measured and repositioned.
				foreach(BetterListViewItem item in this) {
					((IBetterListViewStateElement)item).OnStateChanged(ViewAction.Invalidate);
				}
				this.Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}

		[Category("Appearance")]
		[Description("Keep items with hidden check box aligned the same way as items with visible check box")]
		[DefaultValue(true)]
		public bool CheckBoxesAlign {
			get {
				return checkBoxesAlign;
			}
			// Alignment changes item layout, so this setter invalidates every item and re-measures
			// just as CheckBoxes does.
			set {
				if(checkBoxesAlign == value) {
					return;
				}
				checkBoxesAlign = value;
				foreach(BetterListViewItem item in this) {
					((IBetterListViewStateElement)item).OnStateChanged(ViewAction.Invalidate);
				}
				this.Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}

		[Description("Color of the column resizing line")]
		[Category("Appearance")]
		public Color ColorColumnResizeLine {
			get {
				return colorColumnResizeLine;
			}
			set {
				// Empty falls back to DefaultColorColumnResizeLine. This setter requests no redraw.
				colorColumnResizeLine = value.IsEmpty ? DefaultColorColumnResizeLine : value;
			}
		}

		[Description("Color of the grid lines")]
		[Category("Appearance")]
		public Color ColorGridLines {
			get {
				return colorGridLines;
			}
			set {
				if(colorGridLines == value) {
					return;
				}
				// The comparison runs before Empty is replaced, so assigning Empty always stores
				// DefaultColorGridLines.
				colorGridLines = value.IsEmpty ? DefaultColorGridLines : value;
				this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}

		[Description("Color of the insertion mark (column headers)")]
		[Category("Appearance")]
		public Color ColorInsertionMark {
			get {
				return insertionMarkColor;
			}
			// Assigning Empty stores the color of BetterListViewInsertionMark.Empty. This setter
			// only stores the value and requests no redraw.
			set {
				if(insertionMarkColor == value) {
					return;
				}
				insertionMarkColor = value.IsEmpty ? BetterListViewInsertionMark.Empty.Color : value;
			}
		}

		[Category("Appearance")]
		[Description("Color of the label highlight rectangle.")]
		public Color ColorSearchHighlight {
			get {
				return searchHighlightColor;
			}
			// Assigning Empty stores HighlightColor instead, then the control redraws.
			set {
				if(searchHighlightColor == value) {
					return;
				}
				searchHighlightColor = value.IsEmpty ? HighlightColor : value;
				this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}
	}
}
