/*
 * Keeps the list control consistent when its columns, groups, items or sub-items change, when a
 * single element's property changes, or when a layout setting changes. The collection and element
 * handlers first move the call to the UI thread if needed. They save the selection anchor and
 * selection state, mark elements for remeasure, and invalidate the view at the level the change
 * needs. They also resort and write values back to a bound data source when that applies, and then
 * reapply focus and selection. The same partial class also clears data and collections on dispose,
 * resets interaction state on focus loss, enumerates items, and reads bound values for a cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
	public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>
	{
		/// <summary>
		/// Handles an Add, Remove or Set on one element collection, choosing branches by the
		/// runtime type of the collection. All work runs between BeginUpdate and EndUpdate, and the
		/// finally block closes the update even if a step throws.
		/// </summary>
		internal override void OnCollectionChanged(BetterListViewElementCollectionBase collection, BetterListViewElementCollectionChangeInfo changeInfo)
		{
			// A call from a worker thread is posted to the UI thread with BeginInvoke and returns
			// at once, so the caller does not wait for the change to be processed.
			if (this.InvokeRequired)
			{
				BeginInvoke(new CollectionChangedHandler(OnCollectionChanged), collection, changeInfo);
				return;
			}
			
			Guard.RequireNotNull(collection, EmbeddedStrings.LookupString(28520));
			Guard.RequireNotNull(changeInfo, EmbeddedStrings.LookupString(28445));
			
			// Anchor and selection are saved before anything changes. The code below edits these
			// local values and passes them back through UpdateFocusedItem and UpdateSelection at
			// the end.
			SelectionTarget anchor = this.SelectionAnchor;
			SelectionState selection = this.SelectionResult;
			
			try
			{
				this.BeginUpdate();
				BetterListViewColumnHeaderCollection columnHeaderCollection = (collection as BetterListViewColumnHeaderCollection);
				if (columnHeaderCollection != null)
				{
					// BetterListView.Columns
					this.sortList.Clear();
					// sortList holds column indices (it is tested against sub-item indices below),
					// so the indices are dropped when the column set changes rather than left
					// pointing at other columns.
					this.HandleListChanged(ListChangedType.PropertyDescriptorChanged, -1);
					foreach (BetterListViewItem item in this)
					{
						((IBetterListViewStateElement)(item)).OnStateChanged(ViewAction.Remeasure);
					}
					this.Invalidate(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				}
				BetterListViewGroupCollection groupCollection = (collection as BetterListViewGroupCollection);
				if (groupCollection != null)
				{
					// BetterListView.Groups
					if (changeInfo.ChangeType == BetterListViewElementCollectionChangeType.Remove)
					{
						// When groups are removed, every item of each removed group is taken out
						// of the selected set, and the group selection is then rebuilt from the
						// remaining items through CollectGroups.
						SelectionState currentSelection = this.SelectionResult;
						BetterListViewItemSet selectedItemSet = new BetterListViewItemSet(currentSelection.SelectedItems.Keys);
						foreach (KeyValuePair<BetterListViewElementBase, int> changedElementItemIndexPair in changeInfo.Elements)
						{
							BetterListViewGroup group = (BetterListViewGroup)(changedElementItemIndexPair.Key);
							selectedItemSet.RemoveRange(group.GetItems(this));
						}
						selection.SetItemSelection(this.CollectGroups(selectedItemSet), selectedItemSet);
					}
					// The cached checked-index and checked-item lists and the selection's element
					// cache are cleared so they are rebuilt against the new group set.
					this.checkedIndices.Invalidate();
					this.checkedItems.Invalidate();
					selection.ElementCache = null;
					this.Invalidate(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				}
				BetterListViewItemCollection itemCollection = (collection as BetterListViewItemCollection);
				if (itemCollection != null)
				{
					// BetterListView.Items
					List<BetterListViewElementBase> itemsAdded = new List<BetterListViewElementBase>();
					List<BetterListViewElementBase> itemsRemoved = new List<BetterListViewElementBase>();
					if (changeInfo.ChangeType == BetterListViewElementCollectionChangeType.Add)
					{
						itemsAdded.AddRange(changeInfo.Elements.Keys);
					}
					if (changeInfo.ChangeType == BetterListViewElementCollectionChangeType.Add || changeInfo.ChangeType == BetterListViewElementCollectionChangeType.Set)
					{
						// An OwnerElement of null marks the control's own top-level Items
						// collection, as opposed to a child item collection. Only that collection
						// is resorted automatically, and only when sort columns exist, automatic
						// sorting is on, sorting is not suspended and not virtual.
						if (itemCollection.OwnerElement == null && this.sortList.Count != 0 && this.SortOnCollectionChange && !this.IsSortSuspended && !this.SortVirtual)
						{
							this.RefreshSortedItems(false, false);
						}
					}
					if (changeInfo.ChangeType == BetterListViewElementCollectionChangeType.Set)
					{
						// For Set, the code takes key 0 as the replaced item and key 1 as the new
						// one. Copying into a two-slot array requires that the change carry no
						// more than two keys.
						BetterListViewElementBase[] itemsSetElements = new BetterListViewElementBase[2];
						changeInfo.Elements.Keys.CopyTo(itemsSetElements, 0);
						itemsAdded.Add(itemsSetElements[1]);
						itemsRemoved.Add(itemsSetElements[0]);
					}
					if (changeInfo.ChangeType == BetterListViewElementCollectionChangeType.Remove)
					{
						itemsRemoved.AddRange(changeInfo.Elements.Keys);
					}
					if (changeInfo.ChangeType == BetterListViewElementCollectionChangeType.Remove || changeInfo.ChangeType == BetterListViewElementCollectionChangeType.Set)
					{
						// Removed or replaced items leave the selection. For example, selected {A,
						// B, C} with B removed becomes {A, C}, and the selected groups are then
						// recomputed from that set.
						BetterListViewItemSet selectedItemSet = new BetterListViewItemSet(this.SelectionResult.SelectedItems.Keys);
						foreach (KeyValuePair<BetterListViewElementBase, int> changedElementItemIndexPair in changeInfo.Elements)
						{
							BetterListViewItem item = (BetterListViewItem)(changedElementItemIndexPair.Key);
							selectedItemSet.Remove(item);
						}
						selection.SetItemSelection(this.CollectGroups(selectedItemSet), selectedItemSet);
					}
					// With tooltips active, an added item that belongs to any group forces every
					// item to be remeasured. The added branch checks !itemsHaveChildren and the
					// removed branch below checks itemsHaveChildren, so at most one of them runs
					// per call.
					if (itemsAdded.Count != 0 && this.ToolTipsActive && !this.itemsHaveChildren)
					{
						bool invalidateItems = false;
						foreach (BetterListViewItem item in itemsAdded)
						{
							if (item.GroupMembership.Count != 0)
							{
								invalidateItems = true;
								break;
							}
						}
						if (invalidateItems)
						{
							foreach (BetterListViewItem item in this)
							{
								((IBetterListViewStateElement)(item)).OnStateChanged(ViewAction.Remeasure);
							}
						}
					}
					if (itemsRemoved.Count != 0 && this.ToolTipsActive && this.itemsHaveChildren)
					{
						bool invalidateItems = false;
						foreach (BetterListViewItem item in itemsRemoved)
						{
							if (item.GroupMembership.Count != 0)
							{
								invalidateItems = true;
								break;
							}
						}
						if (invalidateItems)
						{
							foreach (BetterListViewItem item in this)
							{
								((IBetterListViewStateElement)(item)).OnStateChanged(ViewAction.Remeasure);
							}
						}
					}
					// Item positions may have shifted, so every cached selected/checked list and
					// every group's cache, the default group included, is cleared.
					this.selectedIndices.Invalidate();
					this.selectedItems.Invalidate();
					this.checkedIndices.Invalidate();
					this.checkedItems.Invalidate();
					this.defaultGroup.Invalidate();
					foreach (BetterListViewGroup group in this.Groups)
					{
						group.Invalidate();
					}
					selection.ElementCache = null;
					this.Invalidate(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
					// Changes are pushed to the data source only for the top-level collection, and
					// not while that collection is in its own update.
					if (!itemCollection.IsUpdating && itemCollection.OwnerElement == null)
					{
						this.ApplyElementChangeToData(changeInfo);
					}
				}
				BetterListViewSubItemCollection subItemCollection = (collection as BetterListViewSubItemCollection);
				if (subItemCollection != null)
				{
					// BetterListView.Item.SubItems
					bool sortOnCollectionChange = false;
					// A sub-item change triggers a resort only if one of the sub-items sits in a
					// sorted column. For example, with sortList containing 2 and sub-items at
					// indices 0 to 3, the loop stops at index 2 and sorting runs.
					foreach (BetterListViewSubItem subItem in subItemCollection)
					{
						if (this.sortList.Contains(subItem.Index))
						{
							sortOnCollectionChange = true;
							break;
						}
					}
					((IBetterListViewStateElement)(subItemCollection.OwnerItem)).OnStateChanged(ViewAction.Remeasure);
					if (sortOnCollectionChange && this.SortOnCollectionChange && !this.IsSortSuspended)
					{
						this.RefreshSortedItems(false, false);
					}
					this.Invalidate(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
					// Only level-0 items map to data rows. The loop stops at whichever is smaller,
					// the sub-item count or the column count: 5 sub-items and 3 columns write back
					// indices 0, 1 and 2.
					if (subItemCollection.OwnerItem.Level == 0 && !this.dataUpdateSuppressed && this.dataManager != null)
					{
						int subItemIndex;
						for (subItemIndex = 0; subItemIndex < Math.Min(subItemCollection.Count, this.Columns.Count); ++subItemIndex)
						{
							this.DataUpdateSubItemToSource(this.dataManager, this.bindingMembers, subItemCollection[subItemIndex]);
						}
					}
				}
				// This second pass follows the invalidation above and attaches the elements that
				// are new to the control. Items added to a child collection also make their owner
				// element remeasure.
				if (changeInfo.ChangeType == BetterListViewElementCollectionChangeType.Add)
				{
					if (itemCollection != null)
					{
						// BetterListView.Items
						if (itemCollection.OwnerElement != null)
						{
							((IBetterListViewStateElement)(itemCollection.OwnerElement)).OnStateChanged(ViewAction.Remeasure);
						}
						foreach (BetterListViewItem item in changeInfo.Elements.Keys)
						{
							((IBetterListViewStateElement)(item)).OnStateChanged(ViewAction.Attach);
							item.LayoutInitialize();
						}
					}
					else if (subItemCollection != null)
					{
						// BetterListView.Item.SubItems
						foreach (BetterListViewSubItem subItem in subItemCollection)
						{
							subItem.LayoutInitialize();
						}
					}
					else if (columnHeaderCollection != null || groupCollection != null)
					{
						// BetterListView.Columns || BetterListView.Groups
						foreach (BetterListViewElementBase element in changeInfo.Elements.Keys)
						{
							((IBetterListViewStateElement)(element)).OnStateChanged(ViewAction.Attach);
						}
					}
				}
				else if (changeInfo.ChangeType == BetterListViewElementCollectionChangeType.Remove)
				{
					if (itemCollection != null && itemCollection.OwnerElement != null)
					{
						// BetterListView.Items
						((IBetterListViewStateElement)(itemCollection.OwnerElement)).OnStateChanged(ViewAction.Remeasure);
					}
				}
				else if (changeInfo.ChangeType == BetterListViewElementCollectionChangeType.Set)
				{
					if (itemCollection != null)
					{
						// BetterListView.Items
						foreach (BetterListViewItem item in changeInfo.Elements.Keys)
						{
							// A Set change lists both the old and the new element, so only
							// elements whose ListView is still this control are attached.
							if (object.ReferenceEquals(item.ListView, this))
							{
								((IBetterListViewStateElement)(item)).OnStateChanged(ViewAction.Attach);
							}
						}
					}
					else if (columnHeaderCollection != null || groupCollection != null)
					{
						// BetterListView.Columns || BetterListView.Groups
						foreach (BetterListViewElementBase element in changeInfo.Elements.Keys)
						{
							if (object.ReferenceEquals(element.OwnerCollection.OwnerControl, this))
							{
								((IBetterListViewStateElement)(element)).OnStateChanged(ViewAction.Attach);
							}
						}
					}
				}
				// A SubItemIndex of -1 or 0 means the anchor is a group or item itself, which is
				// kept only while it still belongs to this control. A larger index refers to a
				// sub-item. For example, an anchor on sub-item 3 of an item that now has 3
				// sub-items fails 3 >= 3 and is cleared.
				if (!anchor.IsEmpty)
				{
					if (anchor.SubItemIndex == -1 || anchor.SubItemIndex == 0)
					{
						BetterListViewElementBase element = anchor.Element;
						BetterListViewGroup groupElement = (element as BetterListViewGroup);
						if (groupElement != null && !object.ReferenceEquals(groupElement.ListView, this))
						{
							anchor = SelectionTarget.Empty;
						}
						BetterListViewItem itemElement = (element as BetterListViewItem);
						if (itemElement != null && !object.ReferenceEquals(itemElement.ListView, this))
						{
							anchor = SelectionTarget.Empty;
						}
					}
					else
					{
						BetterListViewItem item = (BetterListViewItem)(anchor.Element);
						if (anchor.SubItemIndex >= item.SubItems.Count || !object.ReferenceEquals(item.SubItems[anchor.SubItemIndex].ListView, this))
						{
							anchor = SelectionTarget.Empty;
						}
					}
				}
				
				// Any stored hit-test result is cleared so that none of it refers to elements that
				// changed.
				this.UpdateHitTest(BetterListViewHitTestInfo.Empty);
				
				// Restore Selection State
				this.UpdateFocusedItem(anchor, BetterListViewSelectionChangeMode.UserCode);
				this.UpdateSelection(selection, BetterListViewSelectionChangeMode.UserCode);
				this.AccessibilityNotifyClients(AccessibleEvents.Reorder, 0);
			}
			finally
			{
				this.EndUpdate();
			}
		}
		/// <summary>
		/// Reacts to a change in one property of one element, choosing branches by property type
		/// and by which of the four element types the element is. Property types not handled here
		/// throw. Only a group collapse sets a selection change mode, which makes the end of the
		/// method reapply focus and selection. RefreshView runs last unless the image branch
		/// returns early.
		/// </summary>
		internal override void OnElementPropertyChanged(BetterListViewElementCollectionBase collection, ElementProperty elementPropertyType, BetterListViewElementBase element, object oldValue, EventArgs eventArgs)
		{
			// Invoke from thread.
			if (this.InvokeRequired)
			{
				BeginInvoke(new ElementPropertyChangedHandler(OnElementPropertyChanged), collection, elementPropertyType, element, oldValue, eventArgs);
				return;
			}
			
			// The default group may arrive without an owner collection, so the null check is
			// skipped for it.
			if (!object.ReferenceEquals(element, this.defaultGroup))
			{
				Guard.RequireNotNull(collection, EmbeddedStrings.LookupString(28520));
			}
			
			SelectionTarget anchor = this.SelectionAnchor;
			SelectionState selection = this.SelectionResult;
			
			BetterListViewSelectionChangeMode selectionChangeMode = BetterListViewSelectionChangeMode.Undefined;
			
			BetterListViewColumnHeader columnHeaderElement = (element as BetterListViewColumnHeader);
			BetterListViewItem itemElement = (element as BetterListViewItem);
			BetterListViewSubItem subItemElement = (element as BetterListViewSubItem);
			BetterListViewGroup groupElement = (element as BetterListViewGroup);
			
			// An element that is currently shown repaints itself, and a sub-item repaints through
			// its item. Otherwise the whole control is redrawn without any layout work.
			if (elementPropertyType == ElementProperty.Visibility)
			{
				// Visibility.
				if (columnHeaderElement != null && ((IBetterListViewStateElement)(columnHeaderElement)).State == ViewState.Shown)
				{
					columnHeaderElement.Invalidate();
				}
				else if (itemElement != null && ((IBetterListViewStateElement)(itemElement)).State == ViewState.Shown)
				{
					itemElement.Invalidate();
				}
				else if (subItemElement != null && ((IBetterListViewStateElement)(subItemElement.Item)).State == ViewState.Shown)
				{
					subItemElement.Item.Invalidate();
				}
				else if (groupElement != null && ((IBetterListViewStateElement)(groupElement)).State == ViewState.Shown)
				{
					groupElement.Invalidate();
				}
				else
				{
					this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				}
			}
			else if (elementPropertyType == ElementProperty.ItemCheck)
			{
				// Item check.
				BetterListViewItemCheckedEventArgs itemCheckedEventArgs = (BetterListViewItemCheckedEventArgs)(eventArgs);
				this.checkedIndices.Invalidate();
				this.checkedItems.Invalidate();
				if (((IBetterListViewStateElement)(itemCheckedEventArgs.Item)).State == ViewState.Shown)
				{
					itemCheckedEventArgs.Item.Invalidate();
				}
				this.OnItemChecked(itemCheckedEventArgs);
			}
			else if (elementPropertyType == ElementProperty.GroupCollapse)
			{
				// Group collapse.
				BetterListViewItem anchorItem = (!anchor.IsEmpty ? (anchor.Element as BetterListViewItem) : null);
				if (itemElement != null)
				{
					((IBetterListViewStateElement)(itemElement)).OnStateChanged(ViewAction.Remeasure);
				}
				else if (groupElement != null)
				{
					if (anchorItem != null)
					{
						foreach (BetterListViewItem groupItem in groupElement)
						{
							if (object.ReferenceEquals(groupItem, anchorItem))
							{
								anchor = new SelectionTarget(groupElement);
								break;
							}
						}
					}
				}
				selectionChangeMode = BetterListViewSelectionChangeMode.Collapse;
				this.Invalidate(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			}
			else if (elementPropertyType == ElementProperty.Value || elementPropertyType == ElementProperty.Sort)
			{
				// Value || Sort.
				if (columnHeaderElement != null)
				{
					// Column.
					if (!this.IsSortSuspended)
					{
						this.RefreshSortedItems(false, false);
					}
				}
				else
				{
					// The item text counts as column 0, a sub-item uses its own index, and any
					// other element gets -1. For example, a sub-item at index 2 on a level-0 item
					// with 2 in sortList triggers a resort. The same change on a level-1 item only
					// invalidates layout.
					int itemOrSubItemIndex;
					int itemLevel;
					if (itemElement != null)
					{
						// Item.
						itemOrSubItemIndex = 0;
						itemLevel = itemElement.Level;
						((IBetterListViewStateElement)(itemElement)).OnStateChanged(ViewAction.Remeasure);
					}
					else if (subItemElement != null)
					{
						// SubItem.
						itemOrSubItemIndex = subItemElement.Index;
						itemLevel = subItemElement.Item.Level;
						((IBetterListViewStateElement)(subItemElement.Item)).OnStateChanged(ViewAction.Remeasure);
					}
					else
					{
						itemOrSubItemIndex = -1;
						itemLevel = 0;
					}
					if (itemOrSubItemIndex != -1 && itemLevel == 0 && this.sortList.Contains(itemOrSubItemIndex) && !this.IsSortSuspended)
					{
						this.RefreshSortedItems(false, false);
					}
					else
					{
						this.Invalidate(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
					}
				}
				
				// Only a Value change on a sub-item of a level-0 item that falls inside the column
				// range is written back to the bound data.
				if (elementPropertyType == ElementProperty.Value && subItemElement != null)
				{
					// SubItem value changed, update the data source.
					if (subItemElement.Item.Level == 0 && subItemElement.Index < this.Columns.Count && !this.dataUpdateSuppressed && this.dataManager != null)
					{
						this.DataUpdateSubItemToSource(this.dataManager, this.bindingMembers, subItemElement);
					}
				}
			}
			else if (elementPropertyType == ElementProperty.GroupMembership)
			{
				// Group membership.
				this.defaultGroup.Invalidate();
				this.Invalidate(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			}
			else if (elementPropertyType == ElementProperty.Focused)
			{
				// Focus.
				((IBetterListViewStateElement)(itemElement)).OnStateChanged(ViewAction.Remeasure);
				this.Invalidate(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			}
			else if (elementPropertyType == ElementProperty.HotTracking)
			{
				// Mouse Hover.
				this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
			}
			else if (elementPropertyType == ElementProperty.Text)
			{
				// Text.
				if (columnHeaderElement != null)
				{
					((IBetterListViewStateElement)(columnHeaderElement)).OnStateChanged(ViewAction.Remeasure);
					// In Details view a column's text can change the layout of every row, so all
					// items are remeasured, not just the header.
					if (this.View == BetterListViewView.Details)
					{
						foreach (BetterListViewItem item in this)
						{
							((IBetterListViewStateElement)(item)).OnStateChanged(ViewAction.Remeasure);
						}
					}
				}
				else if (itemElement != null)
				{
					((IBetterListViewStateElement)(itemElement)).OnStateChanged(ViewAction.Remeasure);
				}
				else if (subItemElement != null)
				{
					((IBetterListViewStateElement)(subItemElement.Item)).OnStateChanged(ViewAction.Remeasure);
				}
				else if (groupElement != null)
				{
					((IBetterListViewStateElement)(groupElement)).OnStateChanged(ViewAction.Remeasure);
				}
				this.Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			}
			else if (elementPropertyType == ElementProperty.Image)
			{
				// Image.
				int subItemDisplayIndex;
				// A sub-item with DisplayIndex -1 is not displayed, so the method returns here and
				// skips the event and RefreshView steps at the end.
				if (subItemElement != null)
				{
					subItemDisplayIndex = subItemElement.DisplayIndex;
					if (subItemDisplayIndex == -1)
					{
						return;
					}
				}
				else
				{
					subItemDisplayIndex = -1;
				}
				
				ImageList imageList = this.ImageListCurrent;
				
				// Get old size.
				Image oldImage;
				// The old image may arrive as an Image, an int index or a string key, which
				// ImageHelper.GetImage resolves against the current image list. Null means there
				// was no image, and any other type throws.
				if (oldValue == null)
				{
					oldImage = null;
				}
				else
				{
					int oldImageIndex;
					string oldImageKey;
					if (oldValue is Image)
					{
						oldImage = (Image)oldValue;
						oldImageIndex = -1;
						oldImageKey = string.Empty;
					}
					else if (oldValue is int)
					{
						oldImage = null;
						oldImageIndex = (int)oldValue;
						oldImageKey = string.Empty;
					}
					else if (oldValue is string)
					{
						oldImage = null;
						oldImageIndex = -1;
						oldImageKey = (string)oldValue;
					}
					else
					{
						throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(28418), oldValue.GetType().FullName));
					}
					oldImage = ImageHelper.GetImage(oldImage, oldImageIndex, oldImageKey, imageList);
				}
				Size oldImageSize = (oldImage != null) ? oldImage.Size : Size.Empty;
				
				// Get size.
				Image newImage = ImageHelper.GetElementImage(element, imageList);
				Size newImageSize = (newImage != null) ? newImage.Size : Size.Empty;
				
				// Determine how to handle the change.
				bool autoSizeImages;
				BetterListViewImageSize imageSize;
				IBetterListViewStateElement stateElement;
				IBetterListViewLayoutElementDisplayable itemElementDisplayable;
				bool itemElementImageFrameIsEmpty;
				// For each element type, picks the matching layout's auto-size flag and image
				// size, plus whether the element's image frame is currently empty. For a sub-item
				// whose display index lies beyond the measured bounds, the frame counts as empty.
				if (itemElement != null)
				{
					autoSizeImages = this.LayoutItemsCurrent.AutoSizeImages;
					imageSize = this.LayoutItemsCurrent.ImageSize;
					stateElement = itemElement;
					itemElementDisplayable = itemElement;
					itemElementImageFrameIsEmpty = (((BetterListViewItemBounds)(itemElementDisplayable.LayoutBounds)).SubItemBounds[0].BoundsImageFrame.IsEmpty);
				}
				else if (subItemElement != null)
				{
					autoSizeImages = this.LayoutItemsCurrent.AutoSizeImages;
					imageSize = this.LayoutItemsCurrent.GetImageSize(subItemElement.Index);
					stateElement = subItemElement.Item;
					itemElementDisplayable = subItemElement.Item;
					if (subItemDisplayIndex < ((BetterListViewItemBounds)(itemElementDisplayable.LayoutBounds)).SubItemBounds.Count)
					{
						itemElementImageFrameIsEmpty = (((BetterListViewItemBounds)(itemElementDisplayable.LayoutBounds)).SubItemBounds[subItemDisplayIndex].BoundsImageFrame.IsEmpty);
					}
					else
					{
						itemElementImageFrameIsEmpty = true;
					}
				}
				else if (columnHeaderElement != null)
				{
					autoSizeImages = this.LayoutColumns.AutoSizeImages;
					imageSize = this.LayoutColumns.ImageSize;
					stateElement = columnHeaderElement;
					itemElementDisplayable = columnHeaderElement;
					itemElementImageFrameIsEmpty = (((BetterListViewColumnHeaderBounds)(itemElementDisplayable.LayoutBounds)).BoundsImageFrame.IsEmpty);
				}
				else if (groupElement != null)
				{
					autoSizeImages = this.LayoutGroupsCurrent.AutoSizeImages;
					imageSize = this.LayoutGroupsCurrent.ImageSize;
					stateElement = groupElement;
					itemElementDisplayable = groupElement;
					itemElementImageFrameIsEmpty = (((BetterListViewGroupBounds)(itemElementDisplayable.LayoutBounds)).BoundsImageFrame.IsEmpty);
				}
				else
				{
					throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(28472), element.GetType().FullName));
				}
				
				// Same size: only the element's spacing bounds are repainted. Different size with
				// auto-sizing, a non-fixed image size or no frame yet: the element is remeasured.
				// Otherwise the image is re-placed inside its existing frame; for example, a fixed
				// 32x32 frame going from a 16x16 to a 24x24 image takes that last path.
				if (oldImageSize == newImageSize)
				{
					// Refresh.
					if (stateElement.State == ViewState.Shown)
					{
						Rectangle spacingInvalidationBounds = itemElementDisplayable.LayoutBounds.BoundsSpacing;
						// Layout bounds are shifted by ItemPositionOffset so that the repainted
						// rectangle matches where the element is drawn.
						spacingInvalidationBounds.Offset(this.ItemPositionOffset);
						this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, spacingInvalidationBounds);
					}
				}
				else if (autoSizeImages || !imageSize.IsFixed || itemElementImageFrameIsEmpty)
				{
					// The element size might have changed, so the elements are measured again.
					stateElement.OnStateChanged(ViewAction.Remeasure);
					this.Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				}
				else if (stateElement.State == ViewState.Measured || stateElement.State == ViewState.Shown)
				{
					// Reposition element image.
					if (itemElement != null)
					{
						BetterListViewSubItemBounds subItemBounds = ((BetterListViewItemBounds)(itemElementDisplayable.LayoutBounds)).SubItemBounds[0];
						// GetLocation aligns the new image size inside the unchanged frame using
						// the element's own image alignment.
						subItemBounds.BoundsImage = BetterListViewImageSize.GetLocation(subItemBounds.BoundsImageFrame, newImageSize, itemElement.AlignHorizontalImage, itemElement.AlignVerticalImage);
					}
					else if (subItemElement != null)
					{
						BetterListViewSubItemBounds subItemBounds = ((BetterListViewItemBounds)(itemElementDisplayable.LayoutBounds)).SubItemBounds[subItemDisplayIndex];
						subItemBounds.BoundsImage = BetterListViewImageSize.GetLocation(subItemBounds.BoundsImageFrame, newImageSize, subItemElement.AlignHorizontalImage, subItemElement.AlignVerticalImage);
					}
					else if (columnHeaderElement != null)
					{
						BetterListViewColumnHeaderBounds elementBounds = (BetterListViewColumnHeaderBounds)(itemElementDisplayable.LayoutBounds);
						elementBounds.BoundsImage = BetterListViewImageSize.GetLocation(elementBounds.BoundsImageFrame, newImageSize, columnHeaderElement.AlignHorizontalImage, columnHeaderElement.AlignVerticalImage);
					}
					else
					{
						BetterListViewGroupBounds elementBounds = (BetterListViewGroupBounds)(itemElementDisplayable.LayoutBounds);
						elementBounds.BoundsImage = BetterListViewImageSize.GetLocation(elementBounds.BoundsImageFrame, newImageSize, groupElement.HeaderAlignmentHorizontalImage, groupElement.HeaderAlignmentVerticalImage);
					}
					
					// Refresh.
					if (stateElement.State == ViewState.Shown)
					{
						Rectangle spacingInvalidationBounds = itemElementDisplayable.LayoutBounds.BoundsSpacing;
						spacingInvalidationBounds.Offset(this.ItemPositionOffset);
						this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, spacingInvalidationBounds);
					}
				}
			}
			else if (elementPropertyType == ElementProperty.ImageSize)
			{
				// ImageSize.
				if (columnHeaderElement != null)
				{
					((IBetterListViewStateElement)(columnHeaderElement)).OnStateChanged(ViewAction.Remeasure);
				}
				else if (itemElement != null)
				{
					((IBetterListViewStateElement)(itemElement)).OnStateChanged(ViewAction.Remeasure);
				}
				else if (subItemElement != null)
				{
					((IBetterListViewStateElement)(subItemElement.Item)).OnStateChanged(ViewAction.Remeasure);
				}
				else if (groupElement != null)
				{
					((IBetterListViewStateElement)(groupElement)).OnStateChanged(ViewAction.Remeasure);
				}
				else
				{
					// Only column headers, items, sub-items and groups carry an image size, so any
					// other element type throws.
					throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(28472), element.GetType().FullName));
				}
				this.Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			}
			else if (elementPropertyType == ElementProperty.ControlStyle)
			{
				// ControlStyle.
				this.Invalidate(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			}
			else if (elementPropertyType == ElementProperty.ItemLayout)
			{
				// Item layout.
				if (itemElement != null)
				{
					((IBetterListViewStateElement)(itemElement)).OnStateChanged(ViewAction.Remeasure);
				}
				this.Invalidate(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			}
			else
			{
				// Any property type without a branch above throws, so each new ElementProperty
				// value needs its own branch here.
				throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(27867), elementPropertyType));
			}
			
			// After the state work, column width and group collapse or expand events are raised
			// when eventArgs has the matching type.
			if (columnHeaderElement != null)
			{
				BetterListViewColumnWidthChangedEventArgs listViewColumnWidthChangedEventArgs = (eventArgs as BetterListViewColumnWidthChangedEventArgs);
				if (listViewColumnWidthChangedEventArgs != null)
				{
					this.OnColumnWidthChanged(listViewColumnWidthChangedEventArgs);
				}
			}
			
			if (groupElement != null)
			{
				BetterListViewGroupCollapseEventArgs listViewGroupCollapseEventArgs = (eventArgs as BetterListViewGroupCollapseEventArgs);
				if (listViewGroupCollapseEventArgs != null)
				{
					this.OnGroupCollapse(listViewGroupCollapseEventArgs);
				}
				BetterListViewGroupExpandEventArgs listViewGroupExpandEventArgs = (eventArgs as BetterListViewGroupExpandEventArgs);
				if (listViewGroupExpandEventArgs != null)
				{
					this.OnGroupExpand(listViewGroupExpandEventArgs);
				}
			}
			
			// Only the group-collapse branch sets a change mode, so focus and selection are
			// reapplied just for that case.
			if (selectionChangeMode != BetterListViewSelectionChangeMode.Undefined)
			{
				this.UpdateFocusedItem(anchor, selectionChangeMode);
				this.UpdateSelection(selection, selectionChangeMode);
			}
			
			this.RefreshView();
		}
		/// <summary>
		/// Runs on the calling thread without marshaling. A View or Size change re-initializes
		/// every element of the layout that changed. Groups are remeasured again for any
		/// group-layout property, and all items are remeasured for every layout property, whichever
		/// layout changed, before the base class handles the change.
		/// </summary>
		internal override void OnLayoutPropertyChanged(BetterListViewLayoutBase layout, LayoutProperty layoutPropertyType)
		{
			Guard.RequireNotNull(layout, EmbeddedStrings.LookupString(28281));
			
			BetterListViewLayoutColumns layoutColumns = (layout as BetterListViewLayoutColumns);
			BetterListViewLayoutItems layoutItems = (layout as BetterListViewLayoutItems);
			BetterListViewLayoutGroups layoutGroups = (layout as BetterListViewLayoutGroups);
			if (layoutPropertyType == LayoutProperty.View || layoutPropertyType == LayoutProperty.Size)
			{
				if (layoutColumns != null)
				{
					foreach (BetterListViewColumnHeader columnHeader in this.Columns)
					{
						((IBetterListViewStateElement)(columnHeader)).OnStateChanged(ViewAction.Remeasure);
						columnHeader.LayoutInitialize();
					}
				}
				else if (layoutItems != null)
				{
					foreach (BetterListViewItem item in this)
					{
						((IBetterListViewStateElement)(item)).OnStateChanged(ViewAction.Remeasure);
						item.LayoutInitialize();
					}
				}
				else if (layoutGroups != null)
				{
					((IBetterListViewStateElement)(this.defaultGroup)).OnStateChanged(ViewAction.Remeasure);
					// The default group is re-initialized only here; the group loop below covers
					// only the Groups collection.
					this.defaultGroup.LayoutInitialize();
					foreach (BetterListViewGroup group in this.Groups)
					{
						((IBetterListViewStateElement)(group)).OnStateChanged(ViewAction.Remeasure);
						group.LayoutInitialize();
					}
				}
			}
			
			if (layoutGroups != null)
			{
				foreach (BetterListViewGroup group in this.Groups)
				{
					((IBetterListViewStateElement)(group)).OnStateChanged(ViewAction.Remeasure);
				}
			}
			foreach (BetterListViewItem item in this)
			{
				((IBetterListViewStateElement)(item)).OnStateChanged(ViewAction.Remeasure);
			}
			
			base.OnLayoutPropertyChanged(layout, layoutPropertyType);
		}
		/// <summary>
		/// Tear-down runs inside an update with selection-changed notifications suppressed. The
		/// data source is detached before the columns, groups and items are cleared. The finally
		/// block resumes notifications and ends the update even if clearing throws, and
		/// base.Dispose runs in every case.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.BeginUpdate();
					this.SuppressSelectionChanged();
					
					// No data source
					this.DataSource = null;
					
					// Clear columns
					this.columnCollection.Clear();
					
					// Clear groups
					this.groupCollection.Clear();
					
					// Clear items
					this.itemCollection.Clear();
				}
				finally
				{
					this.ResumeSelectionChanged();
					this.EndUpdate(true);
				}
				
				this.DisposeToolTip();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Redraws without layout so that focus-dependent drawing updates.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			
			this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
			
			this.RefreshView();
		}
		protected override void OnLostFocus(EventArgs e)
		{
			// The interaction state is read, changed and handed back through SetInteractionState.
			// A pending drag loses its insertion mark, and a drag selection in progress reports
			// the items it gathered before the state returns to Normal.
			InteractionState selectionState = this.InteractionState;
			if (selectionState.State == BetterListViewState.ItemDrag)
			{
				this.SetInsertionMark(BetterListViewInsertionMark.Empty);
			}
			if (selectionState.State == BetterListViewState.ItemSelection)
			{
				this.RaiseSelectedItemsChanged(selectionState.DragSelection.Items);
			}
			selectionState.State = BetterListViewState.Normal;
			this.SetInteractionState(selectionState);
			
			this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
			
			this.RefreshView();
			
			// The base handler runs after the control has reset its own state.
			base.OnLostFocus(e);
		}
		private void OnScrollBarGotFocus(object sender, EventArgs e)
		{
			// Any label edit in progress is cancelled once a scroll bar takes focus.
			this.CancelLabelEdit(true);
		}
		/// <summary>
		/// Every foreach over this control in the handlers above walks this enumerator of the item
		/// collection.
		/// </summary>
		public IEnumerator<BetterListViewItem> GetEnumerator()
		{
			return this.itemCollection.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
		internal void RebindSource()
		{
			// Rebinds the current data source using the first binding member.
			this.RebindData(this.dataSource, this.bindingMembers[0], false);
		}
		/// <summary>
		/// Returns the bound value behind one cell. The row must exist, and with no columns only
		/// index 0 is accepted. There is no value when no data manager is set. The column's
		/// ValueMember is used first, then the control's ValueMember for column 0.
		/// </summary>
		internal object GetDataValue(int index, int subItemIndex)
		{
			Guard.RequireBoolTrue(this.Items.Count != 0, EmbeddedStrings.LookupString(27896));
			Guard.RequireInRange(index, 0, this.Items.Count - 1, EmbeddedStrings.LookupString(27799));
			if (this.Columns.Count != 0)
			{
				Guard.RequireInRange(subItemIndex, 0, this.Columns.Count - 1, EmbeddedStrings.LookupString(27806));
			}
			else
			{
				Guard.RequireEqualValues(subItemIndex, 0, EmbeddedStrings.LookupString(27806), EmbeddedStrings.LookupString(32584));
			}
			
			if (this.dataManager == null)
			{
				return null;
			}
			
			string valueMember;
			// The index test matters because with zero columns the guard still lets index 0
			// through, and Columns[0] would be out of range.
			if (subItemIndex < this.Columns.Count && !string.IsNullOrEmpty(this.Columns[subItemIndex].ValueMember))
			{
				valueMember = this.Columns[subItemIndex].ValueMember;
			}
			else if (subItemIndex == 0 && !string.IsNullOrEmpty(this.ValueMember))
			{
				valueMember = this.ValueMember;
			}
			else
			{
				valueMember = null;
			}
			
			object listItem = this.dataManager.List[index];
			// Without a value member, column 0 returns the whole list object and any other column
			// returns null.
			if (string.IsNullOrEmpty(valueMember))
			{
				if (subItemIndex == 0)
				{
					return listItem;
				}
				else
				{
					return null;
				}
			}
			
			// The property is found by exact, case-sensitive name, and a name that matches no
			// property yields null instead of throwing.
			PropertyDescriptor valueMemberPropertyDescriptor = this.dataManager.GetItemProperties().Find(valueMember, false);
			if (valueMemberPropertyDescriptor == null)
			{
				return null;
			}
			
			return valueMemberPropertyDescriptor.GetValue(listItem);
		}
	}
}
