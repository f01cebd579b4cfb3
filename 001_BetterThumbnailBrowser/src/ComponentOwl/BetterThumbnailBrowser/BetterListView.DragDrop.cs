/*
 * Handles drag and drop for the list view and includes helpers that draw column headers. During a
 * drag, UpdateDragOver negotiates the drop effect, places the insertion mark and starts or stops
 * auto-scroll, while an auto-expand timer opens the group under the cursor. OnDragDrop either
 * reorders the dragged items or raises ItemDrop for other data, then resets the interaction state,
 * focus and selection inside one update. A reorder records each item's address before it moves,
 * removes the items from their owner collections, fixes their group membership and reinserts them
 * at the target. It then builds an old-to-new address map for the ItemReorder and ItemReordered
 * events. Exceptions in each handler go to OnDragDropException, which can ask for an error dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
	public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>, IEnumerable
	{
		#region Protected Methods
		/// <summary>
		/// Does nothing in design mode or when read-only. Any exception, including those from event
		/// handlers, is caught at the bottom and reported through OnDragDropException with a debug
		/// report.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			if (DesignMode || ReadOnly)
				return;

			try
			{
				// Captures the selection before anything moves; after an Enabled reorder it is
				// rebuilt from the items still in the control, and in Custom mode it is read again
				// after the handlers run.
				SelectionState state = SelectionResult;
				BetterListViewInsertionLocation dropInfo = this.GetDropInfo(drgevent.X, drgevent.Y, false);
				BetterListViewItem dropItem = (!dropInfo.IsEmpty ? this.GetItemFromAddress(dropInfo.Address) : null);
				// Drop info is computed twice: the first pass only finds the item under the
				// cursor, whose drop display then decides whether the insertion-mark layout is
				// used for the real location.
				dropInfo = this.GetDropInfo(drgevent.X, drgevent.Y, GetDropDisplayFor(dropItem) == BetterListViewDragDropDisplay.InsertionMark);

				// Timers are stopped before items change, so a group cannot auto-expand and the
				// view cannot scroll while the collections are being rebuilt.
				StopAutoExpandTimer();
				AutoScrollStop();
				// Raised as ItemReordered once the update has ended, as for columns.
				BetterListViewItemReorderEventArgs reorderedArgs = null;

				try
				{
					// BeginUpdate and SuppressSelectionChanged pair with EndUpdate and
					// ResumeSelectionChanged in the finally block below; removing either call
					// unbalances them.
					BeginUpdate();
					this.SuppressSelectionChanged();

					if (!dropInfo.IsEmpty)
					{
						// Only drags of this control's own items reorder; every other drag with a
						// non-empty location raises ItemDrop instead.
						if (InteractionState.DragDropData.Mode == DragMode.InternalItems)
						{
							BetterListViewItemDragData drag = (BetterListViewItemDragData)drgevent.Data.GetData(typeof(BetterListViewItemDragData));

							BetterListViewCheckItemReorderEventArgs checkEventArgs = new BetterListViewCheckItemReorderEventArgs(
								drgevent.Data, drgevent.KeyState, drgevent.X, drgevent.Y, drgevent.AllowedEffect,
								drgevent.Effect, drag.Items, dropInfo, ItemReorderOptions);

							// Handlers can veto the reorder. When IsValid is false nothing moves,
							// but the insertion mark, interaction state, focus and selection below
							// are still reset.
							OnCheckItemReorder(checkEventArgs);
							if (checkEventArgs.IsValid)
							{
								BetterListViewItemCollection items = new BetterListViewItemCollection();
								items.AddRange(drag.Items);

								// Save original addresses
								BetterListViewAddress[] originalAddresses = new BetterListViewAddress[items.Count];
								// Addresses must be read before RemoveRange, because removal
								// renumbers the remaining items and clears the dragged items'
								// positions.
								for (int i = 0; i < items.Count; ++i)
									originalAddresses[i] = items[i].Address;

								// Store items by owner collection in case they come from multiple collections
								Dictionary<BetterListViewItemCollection, List<BetterListViewItem>> bycollection = new Dictionary<BetterListViewItemCollection, List<BetterListViewItem>>();
								// Items with no owner collection are left out of this grouping, so
								// they are not removed, but they are still inserted later through
								// items.
								foreach (BetterListViewItem item in items)
								{
									BetterListViewItemCollection itemCollection = (BetterListViewItemCollection)item.OwnerCollection;
									if (itemCollection != null)
									{
										List<BetterListViewItem> itemList;
										if (bycollection.TryGetValue(itemCollection, out itemList))
											itemList.Add(item);
										else
											bycollection.Add(itemCollection, new List<BetterListViewItem>(new BetterListViewItem[] { item }));
									}
								}

								BetterListViewAddress dropAddress = this.GetAddressFromLocation(dropInfo);
								BetterListViewGroup dropGroup = this.GetGroupFromAddress(dropAddress, true);

								BetterListViewItemCollection targetCollection;
								BetterListViewAddress startAddress;
								// A drop on a group header inserts into the top-level Items at
								// index 0, taking the parent address from the group's first item
								// when the group has any.
								if (dropAddress.IsGroup)
								{
									ReadOnlyCollection<BetterListViewItem> groupItems = dropGroup.GetItems(this);
									if (groupItems.Count != 0)
										startAddress = new BetterListViewAddress(0, groupItems[0].Parent.Address);
									else
										startAddress = new BetterListViewAddress(0, (BetterListViewAddress)null);
									targetCollection = Items;
								}
								else
								{
									// Dropping at address

									BetterListViewItem parentItem = (dropAddress.ParentAddress != null ? GetItemFromAddress(dropAddress.ParentAddress) : null);
									// A drop at an item address targets the child collection of
									// the parent item, or the top-level Items when there is no
									// parent.
									targetCollection = (parentItem != null ? parentItem.ChildItems : Items);

									// Adjust index for removal of dragged items before drop address
									int count = 0;
									// Each dragged item that sits before the drop index in the
									// same collection will be removed first, so the index shifts
									// left. For example, dropping at 5 with dragged items at 1 and
									// 3 gives count -2 and a start index of 3.
									foreach (BetterListViewItem item in drag.Items)
									{
										if (object.ReferenceEquals(item.OwnerCollection, targetCollection) && item.Index < dropAddress.Index)
											--count;
									}

									startAddress = new BetterListViewAddress(dropAddress.Index + count, dropAddress.ParentAddress);
								}

								// Enabled mode moves the items here. In Custom mode nothing is
								// moved, and the ItemReorder handlers receive the same address map
								// and are expected to apply it.
								if (ItemReorderMode == BetterListViewItemReorderMode.Enabled)
								{
									if (dataSource != null)
										throw new InvalidOperationException("Internal error: expected null restoreState");

									foreach (BetterListViewItemCollection itemCollection in bycollection.Keys)
									{
										// Unsort runs at most once, and only if some source
										// collection has no ParentItem. It runs before anything is
										// removed.
										if (itemCollection.ParentItem == null)
										{
											Unsort();
											break;
										}
									}

									// For each item collection, remove the list of items
									foreach (KeyValuePair<BetterListViewItemCollection, List<BetterListViewItem>> pair in bycollection)
									{
										BetterListViewItemCollection itemCollection = pair.Key;
										List<BetterListViewItem> itemList = pair.Value;
										// Removal happens once for each owner collection, after
										// any Unsort and before the group changes and the
										// insertion.
										itemCollection.RemoveRange(itemList);
									}

									// If dragged items originally had a Group, should we retain that membership?
									if ((ItemReorderOptions & BetterListViewItemReorderOptions.KeepGroups) != BetterListViewItemReorderOptions.KeepGroups)
									{
										if (startAddress.Level == 0)
										{
											// Targetting a Group or a top-level item
											// In either case, dragged items should show up as members of this Group,
											// unless the target is the default group
											if (object.ReferenceEquals(dropGroup, defaultGroup))
											{
												foreach (BetterListViewItem item in items)
													item.Group = null;
											}
											else
											{
												// Automatic updates of the group's item collection
												// are paused while each item is assigned, then set
												// back to their previous value.
												GroupItemCollection col = (GroupItemCollection)dropGroup.Items;
												bool prevAutoUpdate = col.AutoUpdate;
												col.AutoUpdate = false;

												foreach (BetterListViewItem item in items)
													item.Group = dropGroup;

												col.AutoUpdate = prevAutoUpdate;
											}
										}
										else
										{
											// If dropping into a sub-level, then items need to be removed from any Groups
											foreach (BetterListViewItem item in items)
												item.Group = null;
										}
									}

									// The items go in as one block in drag order, starting at the
									// adjusted index.
									targetCollection.InsertRange(startAddress.Index, items);

									// Keeps only the previously selected items that are still in
									// the control, and recomputes their groups for the new
									// selection state.
									BetterListViewItemSet newItemStates = new BetterListViewItemSet();
									foreach (BetterListViewItem item in state.ItemStates.Keys)
									{
										if (Contains(item))
											newItemStates.Add(item);
									}
									state = new SelectionState(CollectGroups(newItemStates), newItemStates, null);
								}

								// Address map
								Dictionary<BetterListViewAddress, BetterListViewAddress> addressMap = new Dictionary<BetterListViewAddress, BetterListViewAddress>();
								int offset = 0;
								// offset counts the dragged items only, which get consecutive
								// indexes under startAddress.ParentAddress; descendants are
								// numbered from 0 under their parent's new address. For example,
								// with start 3, A with two children, then B: A is 3, its children
								// are 3.0 and 3.1, and B is 4.
								MapReorderedAddresses(startAddress, originalAddresses, items, addressMap, ref offset);

								// ItemReorder is raised inside the update in both modes; in
								// Enabled mode the items have already moved when it runs.
								OnItemReorder(new BetterListViewItemReorderEventArgs(drgevent.Data, drgevent.KeyState, drgevent.X, drgevent.Y, drgevent.AllowedEffect,
									drgevent.Effect, new ComponentOwl.BetterThumbnailBrowser.Collections.ReadOnlyDictionary<BetterListViewAddress, BetterListViewAddress>(addressMap), items, dropAddress, startAddress));

								// Custom handlers may have changed the selection, so it is read
								// back. Otherwise the arguments are kept so that ItemReordered can
								// be raised after EndUpdate.
								if (ItemReorderMode == BetterListViewItemReorderMode.Custom)
								{
									state = SelectionResult;
								}
								else
								{
									reorderedArgs = new BetterListViewItemReorderEventArgs(drgevent.Data, drgevent.KeyState, drgevent.X, drgevent.Y, drgevent.AllowedEffect,
										drgevent.Effect, new ComponentOwl.BetterThumbnailBrowser.Collections.ReadOnlyDictionary<BetterListViewAddress, BetterListViewAddress>(addressMap), items, dropAddress, startAddress);
								}

							} // if check passed

						} // if itemdrag
						else
						{
							// A non-item drag passes the item at the drop address and the drop
							// part (before or after) to ItemDrop handlers.
							BetterListViewItemDropEventArgs e = new BetterListViewItemDropEventArgs(drgevent.Data, drgevent.KeyState, drgevent.X,
								drgevent.Y, drgevent.AllowedEffect, drgevent.Effect, GetItemFromAddress(dropInfo.Address), dropInfo.DropPart);

							OnItemDrop(e);
						}
					} // if dropinfo.IsEmpty

					// The mark is cleared using the same display rule that decided whether it was
					// shown during the drag.
					if (GetDropDisplayFor(dropItem) == BetterListViewDragDropDisplay.InsertionMark)
					{
						insertionMark = BetterListViewInsertionMark.Empty;
						Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
					}

					// Update display
					InteractionState interactionState = InteractionState;
					// The state goes back to Normal before focus and selection are applied, so
					// they are not updated while the control still counts as mid-drag.
					interactionState.State = BetterListViewState.Normal;
					BetterListViewItem focusItem = null;
					// The first enumerated selected item becomes the focused item. With no
					// selection the focus target is SelectionTarget.Empty.
					foreach (BetterListViewItem selectedItem in state.ItemStates.Keys)
					{
						focusItem = selectedItem;
						break;
					}
					SelectionTarget focusTarget = (focusItem != null ? new SelectionTarget(focusItem, 0) : SelectionTarget.Empty);
					SetInteractionState(interactionState);
					// The focus is set before the selection, and both are tagged as DragDrop
					// changes.
					UpdateFocusedItem(focusTarget, BetterListViewSelectionChangeMode.DragDrop);
					UpdateSelection(state, BetterListViewSelectionChangeMode.DragDrop);
				}
				finally
				{
					// Resumed here so an exception from a handler does not leave selection change
					// notifications suppressed.
					ResumeSelectionChanged();
					EndUpdate();
				}

				// This is null when the drop was empty, was not an item drag, failed the check or
				// used Custom mode.
				if (reorderedArgs != null)
				{
					OnItemReordered(reorderedArgs);
				}

				// The base DragDrop event is raised only after the reorder and the selection work
				// have finished, and it is skipped if an exception was thrown.
				base.OnDragDrop(drgevent);
			}
			catch (Exception ex)
			{
				// The debug report becomes the message of an ApplicationException that wraps the
				// original exception for the event; the dialog shows only the original exception.
				StringBuilder builder = new StringBuilder();
				AppendDebugReport(ref builder);
				BetterListViewDragDropExceptionEventArgs e = new BetterListViewDragDropExceptionEventArgs(new ApplicationException(builder.ToString(), ex));
				OnDragDropException(e);
				if (e.ShowExceptionDialog)
					ShowDragDropError(ex);
			}
		}

		// When dragging outside of control, remove hightlighting, clear any drop insertion, and redraw control
		protected override void OnDragLeave(EventArgs e)
		{
			if (DesignMode || ReadOnly)
				return;

			try
			{
				// No item is under the cursor once it has left the control, so the control-wide
				// drop display decides whether a mark has to be erased.
				StopAutoExpandTimer();
				AutoScrollStop();
				if (GetDefaultDropDisplay() == BetterListViewDragDropDisplay.InsertionMark)
				{
					insertionMark = BetterListViewInsertionMark.Empty;
					Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				}

				InteractionState state = InteractionState;
				state.State = BetterListViewState.Normal;
				SetInteractionState(state);
				// Clearing the hit test removes any hot highlighting left by the drag.
				UpdateHitTest(BetterListViewHitTestInfo.Empty);
				RefreshView();
				base.OnDragLeave(e);
			}
			catch (Exception ex)
			{
				// Unlike OnDragDrop, the exception is passed on as it is, without a debug report.
				BetterListViewDragDropExceptionEventArgs args = new BetterListViewDragDropExceptionEventArgs(ex);
				OnDragDropException(args);
				if (args.ShowExceptionDialog)
					ShowDragDropError(ex);
			}
		}

		protected override void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent)
		{
			if (DesignMode || ReadOnly)
				return;

			try
			{
				// If we're "dragging", but not really AllowDrop, then we need to cancel the drag in these
				// cases to provide a better experience:

				if (!AllowDrop)
				{
					// Releasing the left button, pressing another one, or pressing Escape returns
					// the control to Normal and repaints it; the drag action in qcdevent is left
					// unchanged.
					if (qcdevent.EscapePressed || Control.MouseButtons != MouseButtons.Left)
					{
						InteractionState state = InteractionState;
						state.State = BetterListViewState.Normal;
						SetInteractionState(state);
						RefreshView();
					}
				}

				base.OnQueryContinueDrag(qcdevent);
			}
			catch (Exception ex)
			{
				BetterListViewDragDropExceptionEventArgs e = new BetterListViewDragDropExceptionEventArgs(ex);
				OnDragDropException(e);
				if (e.ShowExceptionDialog)
					ShowDragDropError(ex);
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Shows the full exception text, stack trace included, in a modal box.
		/// </summary>
		static void ShowDragDropError(Exception ex)
		{
			MessageBox.Show(ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		/// <summary>
		/// Recursively maps each original address to its new one. originalAddresses and items are
		/// parallel by index, and offset numbers only the entries at this level.
		/// </summary>
		static void MapReorderedAddresses(BetterListViewAddress startAddress, BetterListViewAddress[] originalAddresses, BetterListViewItemCollection items, Dictionary<BetterListViewAddress, BetterListViewAddress> addressMap, ref int offset)
		{
			for (int index = 0; index < originalAddresses.Length; ++index)
			{
				BetterListViewAddress originalAddress = originalAddresses[index];
				// An address that is already mapped is skipped without advancing offset, so a
				// duplicate does not take up a slot in the new numbering.
				if (!addressMap.ContainsKey(originalAddress))
				{
					BetterListViewAddress newAddress = new BetterListViewAddress(startAddress.Index + offset, startAddress.ParentAddress);
					addressMap.Add(originalAddress, newAddress);

					++offset;
					BetterListViewItem item = items[index];
					BetterListViewItemCollection childItems = item.ChildItems;
					if (childItems.Count > 0)
					{
						// The children's old addresses are rebuilt from the parent's original
						// address, because they keep their positions relative to the parent.
						BetterListViewAddress[] childAddresses = new BetterListViewAddress[childItems.Count];
						for (int childIndex = 0; childIndex < childItems.Count; ++childIndex)
							childAddresses[childIndex] = new BetterListViewAddress(childIndex, originalAddress);
						// Children keep their places under the parent's new address and take no
						// index among the dragged items.
						int childOffset = 0;
						MapReorderedAddresses(new BetterListViewAddress(0, newAddress), childAddresses, childItems, addressMap, ref childOffset);
					}
				}
			}
		}

		/// <summary>
		/// As in MapReorderedAddresses, children are mapped under their parent's new address,
		/// starting again at index 0. Unlike it, Dictionary.Add throws if an original address
		/// appears twice.
		/// </summary>
		static void MapItemAddresses(BetterListViewAddress startAddress, BetterListViewAddress[] originalAddresses, BetterListViewItemCollection items, Dictionary<BetterListViewAddress, BetterListViewAddress> addressMap)
		{
			for (int index = 0; index < originalAddresses.Length; ++index)
			{
				BetterListViewAddress originalAddress = originalAddresses[index];
				// The new index is just start plus the position in the array. For example, a start
				// of 2 gives 2, 3 and 4 for three entries, with no skipping of duplicates.
				BetterListViewAddress newAddress = new BetterListViewAddress(startAddress.Index + index, startAddress.ParentAddress);
				addressMap.Add(originalAddress, newAddress);

				BetterListViewItem item = items[index];
				BetterListViewItemCollection childItems = item.ChildItems;
				if (childItems.Count > 0)
				{
					BetterListViewAddress childStart = new BetterListViewAddress(0, newAddress);
					BetterListViewAddress[] childAddresses = new BetterListViewAddress[childItems.Count];
					for (int childIndex = 0; childIndex < childItems.Count; ++childIndex)
						childAddresses[childIndex] = new BetterListViewAddress(childIndex, originalAddress);
					MapItemAddresses(childStart, childAddresses, childItems, addressMap);
				}
			}
		}

		/// <summary>
		/// A Windows Forms timer raises Tick on the UI thread. Its interval is set each time
		/// RestartAutoExpandTimer starts it.
		/// </summary>
		void InitializeAutoExpandTimer()
		{
			autoExpandTimer = new Timer();
			autoExpandTimer.Tick += new EventHandler(OnAutoExpandTick);
		}

		BetterListViewDragDropDisplay GetDefaultDropDisplay()
		{
			// With no hot item, only the control-wide settings for internal or external drags
			// apply.
			return GetDropDisplayFor(null);
		}

		BetterListViewDragDropDisplay GetDropDisplayFor(BetterListViewItem hotItem)
		{
			// A display other than None is possible only during ItemDrag. An item's own setting
			// overrides the control's unless it is Default, and an unknown drag mode throws.
			switch (InteractionState.State)
			{
			case BetterListViewState.ItemDrag:
				switch (InteractionState.DragDropData.Mode)
				{
				case DragMode.External:
					if (hotItem == null || hotItem.CustomDropDisplayExternal == BetterListViewDragDropDisplay.Default)
						return ItemDropDisplayExternal;
					else
						return hotItem.CustomDropDisplayExternal;

				case DragMode.Internal:
				case DragMode.InternalItems:
					if (hotItem == null || hotItem.CustomDropDisplayInternal == BetterListViewDragDropDisplay.Default)
						return ItemDropDisplayInternal;
					else
						return hotItem.CustomDropDisplayInternal;

				default:
					throw new ApplicationException(string.Format("ItemDragType.{0} is not valid", InteractionState.DragDropData.Mode));
				}

			default:
				return BetterListViewDragDropDisplay.None;
			}
		}

		// Set drop mark state and update display
		bool SetInsertionMark(BetterListViewInsertionMark mark)
		{
			// Returns false and skips the redraw when the mark is unchanged, so repeated drag-over
			// calls at the same spot do not repaint.
			if (mark == insertionMark)
				return false;

			insertionMark = mark;
			Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);

			return true;
		}

		void UpdateDragOver(DragEventArgs drgevent)
		{
			InteractionState state = InteractionState;
			DragInfo drag = state.DragDropData;
			bool isItemDrag = drag.Mode == DragMode.InternalItems;

			// Handlers choose the effect first. An item reorder in Enabled mode that is left at
			// None becomes Move, so an unhandled reorder still works.
			BetterListViewDragDropEffectSettingEventArgs e = new BetterListViewDragDropEffectSettingEventArgs(
				drgevent.Data, drgevent.KeyState, drgevent.X, drgevent.Y, drgevent.AllowedEffect, drgevent.Effect, isItemDrag, true);
			OnDragDropEffectSetting(e);
			if (e.Effect == DragDropEffects.None && isItemDrag && ItemReorderMode == BetterListViewItemReorderMode.Enabled)
				drgevent.Effect = DragDropEffects.Move;
			else
				drgevent.Effect = e.Effect;

			BetterListViewInsertionLocation location = GetDropInfo(drgevent.X, drgevent.Y, true);
			BetterListViewItem overItem = (!location.IsEmpty ? GetItemFromAddress(location.Address) : null);

			// A mark appears only for an accepted effect, an insertion-mark display and a real
			// location. For item drags it is placed with show set to the reorder check result, so
			// a rejected spot can keep an invisible mark.
			if (drgevent.Effect != DragDropEffects.None &&
				GetDropDisplayFor(overItem) == BetterListViewDragDropDisplay.InsertionMark && !location.IsEmpty)
			{
				bool show;
				if (isItemDrag)
				{
					BetterListViewItemDragData dragData = (BetterListViewItemDragData)drgevent.Data.GetData(typeof(BetterListViewItemDragData));

					BetterListViewCheckItemReorderEventArgs checkEventArgs = new BetterListViewCheckItemReorderEventArgs(drgevent.Data, drgevent.KeyState, drgevent.X, drgevent.Y,
						drgevent.AllowedEffect, drgevent.Effect, dragData.Items, location, ItemReorderOptions);

					OnCheckItemReorder(checkEventArgs);
					show = checkEventArgs.IsValid;
				}
				else
					show = true;

				// Color.Empty is passed as the mark's colour.
				SetInsertionMark(new BetterListViewInsertionMark(location, Color.Empty, show));
			}
			else if (e.UpdateInsertionMark)
				SetInsertionMark(BetterListViewInsertionMark.Empty);

			// AutoScrollEnabled is actually the current state
			if ((drgevent.AllowedEffect & DragDropEffects.Scroll) == DragDropEffects.Scroll)
			{
				// Auto-scroll is started only if it is not already running, and Scroll is added to
				// the effect so that the source sees it. If the source does not allow scrolling,
				// any running auto-scroll is stopped.
				if (AllowAutoScroll && AutoScrollEnabled == false)
				{
					AutoScrollStart(BetterListViewAutoScrollMode.Inside);
					drgevent.Effect |= DragDropEffects.Scroll;
				}
			}
			else if (AutoScrollEnabled)
				AutoScrollStop();
		}

		BetterListViewDropPart GetDropPart(bool directionVertical, BetterListViewHitPart hitPart)
		{
			// Horizontal layouts split the hit at the horizontal middle, where Right means After.
			// Vertical layouts split vertically, where Bottom means After.
			return !directionVertical ?
				((hitPart & BetterListViewHitPart.Right) == BetterListViewHitPart.Right ? BetterListViewDropPart.After : BetterListViewDropPart.Before) :
				((hitPart & BetterListViewHitPart.Bottom) == BetterListViewHitPart.Bottom ? BetterListViewDropPart.After : BetterListViewDropPart.Before);
		}

		void RestartAutoExpandTimer()
		{
			// Stopping first makes the delay count from this call. A delay of zero expands at once
			// instead of using the timer.
			autoExpandTimer.Stop();

			if (AutoExpandDelay != 0)
			{
				autoExpandTimer.Interval = AutoExpandDelay;
				// The timer keeps ticking until it is stopped, so the group under the cursor is
				// checked again on every interval.
				autoExpandTimer.Start();
			}
			else
				ExpandGroupUnderCursor();
		}

		void StopAutoExpandTimer()
		{
			autoExpandTimer.Stop();
		}

		void OnAutoExpandTick(object sender, EventArgs e)
		{
			ExpandGroupUnderCursor();
		}

		void ExpandGroupUnderCursor()
		{
			InteractionState state = InteractionState;
			// Only acts during an item drag, so a late tick after the drag ends does nothing.
			if (state.State != BetterListViewState.ItemDrag)
				return;

			Point clientPoint = PointToClient(Control.MousePosition);
			BetterListViewGroup group = GetGroupAt(clientPoint);
			if (group != null)
			{
				// The group must still be the drag's hot group; if the cursor has moved to a
				// different group, nothing expands.
				if (object.ReferenceEquals(group, InteractionState.DragDropData.HotGroup))
					group.IsExpanded = true;
			}
		}

		BetterListViewGroup GetGroupFromAddress(BetterListViewAddress address, bool useDefault)
		{
			// An IndexGroup of -1 stands for the default group when useDefault is set. Any other
			// index outside Groups gives null.
			int index = address.IndexGroup;
			if (index == -1)
			{
				if (!useDefault)
					return null;

				return defaultGroup;
			}

			if (index < 0 || index >= Groups.Count)
				return null;

			return Groups[index];
		}

		void RaiseDrawColumnHeaderBackground(Graphics graphics, BetterListViewColumnHeader columnHeader, BetterListViewColumnHeaderBounds bounds)
		{
			// Only the header currently under the hit test gets its hit locations; every other
			// header is drawn with no locations.
			BetterListViewColumnHeaderStateInfo stateInfo = GetColumnHeaderStateInfo(columnHeader, (object.ReferenceEquals(HitTestInfo.ColumnHeader, columnHeader) ? HitTestInfo.Locations : 0));
			OnDrawColumnHeaderBackground(new BetterListViewDrawColumnHeaderBackgroundEventArgs(graphics, columnHeader, bounds, stateInfo));
		}

		void RaiseDrawColumnHeader(Graphics graphics, BetterListViewColumnHeader columnHeader, BetterListViewColumnHeaderBounds bounds)
		{
			BetterListViewColumnHeaderStateInfo stateInfo = GetColumnHeaderStateInfo(columnHeader, (object.ReferenceEquals(HitTestInfo.ColumnHeader, columnHeader) ? HitTestInfo.Locations : 0));
			OnDrawColumnHeader(new BetterListViewDrawColumnHeaderEventArgs(graphics, columnHeader, bounds, stateInfo));
		}

		/// <summary>
		/// Chooses the First, Last or Middle draw state by column position. A disabled control
		/// always gets the Normal variant, and a header state not listed here leaves the part as
		/// None.
		/// </summary>
		void GetColumnHeaderPart(int columnIndex, BetterListViewColumnHeaderStateInfo stateInfo, out ColumnHeaderDrawState part)
		{
			part = ColumnHeaderDrawState.None;

			if (columnIndex == 0)
			{
				// First column
				if (!Enabled)
				{
					part = ColumnHeaderDrawState.FirstNormal;
					return;
				}

				switch (stateInfo.ColumnHeaderState)
				{
				case BetterListViewColumnHeaderState.Normal:
					part = ColumnHeaderDrawState.FirstNormal;
					break;

				case BetterListViewColumnHeaderState.Hot:
					part = ColumnHeaderDrawState.FirstHot;
					break;

				case BetterListViewColumnHeaderState.Pressed:
					part = ColumnHeaderDrawState.FirstPressed;
					break;

				case BetterListViewColumnHeaderState.Sorted:
					part = ColumnHeaderDrawState.FirstSorted;
					break;
				}
				return;
			}

			// Index 0 is checked first, so a single column is drawn as First, never as Last.
			if (columnIndex == Columns.Count - 1)
			{
				// Last column
				if (!Enabled)
				{
					part = ColumnHeaderDrawState.LastNormal;
					return;
				}

				switch (stateInfo.ColumnHeaderState)
				{
				case BetterListViewColumnHeaderState.Normal:
					part = ColumnHeaderDrawState.LastNormal;
					break;

				case BetterListViewColumnHeaderState.Hot:
					part = ColumnHeaderDrawState.LastHot;
					break;

				case BetterListViewColumnHeaderState.Pressed:
					part = ColumnHeaderDrawState.LastPressed;
					break;

				case BetterListViewColumnHeaderState.Sorted:
					part = ColumnHeaderDrawState.LastSorted;
					break;
				}
				return;
			}

			// Middle column
			if (!Enabled)
			{
				part = ColumnHeaderDrawState.MiddleNormal;
				return;
			}

			switch (stateInfo.ColumnHeaderState)
			{
			case BetterListViewColumnHeaderState.Normal:
				part = ColumnHeaderDrawState.MiddleNormal;
				break;

			case BetterListViewColumnHeaderState.Hot:
				part = ColumnHeaderDrawState.MiddleHot;
				break;

			case BetterListViewColumnHeaderState.Pressed:
				part = ColumnHeaderDrawState.MiddlePressed;
				break;

			case BetterListViewColumnHeaderState.Sorted:
				part = ColumnHeaderDrawState.MiddleSorted;
				break;
			}
		}
		#endregion
	}
}
