/*
 * Exposes the control's runtime state as properties hidden from the designer: header visibility,
 * focus, image lists, insertion mark, selection, sorting, layouts, the top and visible elements,
 * and data-binding options. The three focus setters share one path: cancel any label edit, check
 * that the new target belongs to this control, build a SelectionTarget, hand it to
 * UpdateFocusedItem, then refresh the view. Value-based selection goes through SelectedItemKeys,
 * which writes into SelectionResult and calls UpdateSelection. The visible column, group and item
 * lists are built from the visible ranges on first read and cached, and per-view layouts come from
 * dictionaries keyed by ViewInternal.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>, IEnumerable
    {
        /// <summary>
        /// Reports whether a header row would actually appear. None mode or an empty Columns
        /// collection gives false at once. ShowDetails mode outside Details view also gives false.
        /// Otherwise the answer is true only if at least one column's resolved style is not Hidden.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ColumnsVisible
        {
            get
            {
                if (ColumnsDisplayMode == BetterListViewColumnHeaderDisplayMode.None || Columns.Count == 0)
                {
                    return false;
                }
                // Only ShowDetails is tied to Details view here; any other display mode skips this
                // check and goes straight to the per-column test.
                if (ColumnsDisplayMode == BetterListViewColumnHeaderDisplayMode.ShowDetails && View != BetterListViewView.Details)
                {
                    return false;
                }
                // The style is resolved against this control, so a column whose own setting defers
                // to the control can still count as hidden.
                foreach (BetterListViewColumnHeader current in Columns)
                {
                    if (current.GetColumnHeaderStyle(this) != BetterListViewColumnHeaderStyle.Hidden)
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                // The setter only switches the mode between ShowDetails and None. Setting true can
                // therefore still read back false, for example when View is not Details, when
                // there are no columns, or when every column resolves to Hidden.
                ColumnsDisplayMode = (value ? BetterListViewColumnHeaderDisplayMode.ShowDetails : BetterListViewColumnHeaderDisplayMode.None);
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override System.Windows.Forms.Cursor Cursor
        {
            get
            {
                return base.Cursor;
            }
            set
            {
                // The assigned cursor is also kept in the cursor field before it is passed to the
                // base control; the getter reads only the base value.
                this.cursor = value;
                base.Cursor = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewGroup FocusedGroup
        {
            get
            {
                // The anchor is shared with FocusedItem and FocusedSubItem. This getter returns
                // null when the anchor is empty or when its element is not a group, for example
                // when an item has focus.
                SelectionTarget anchor = this.SelectionAnchor;
                if (anchor.IsEmpty)
                {
                    return null;
                }
                return this.SelectionAnchor.Element as BetterListViewGroup;
            }
            set
            {
                // The label edit is cancelled before the no-change test, so assigning the group
                // that already has focus still ends an edit in progress.
                this.CancelLabelEdit(true);
                if (object.ReferenceEquals(this.FocusedGroup, value))
                {
                    return;
                }
                // Stays Empty when value is null, belongs to no collection, or belongs to another
                // control; all of these clear focus instead of throwing.
                SelectionTarget target = SelectionTarget.Empty;
                if (value != null && value.OwnerCollection != null)
                {
                    BetterListViewBase ownerControl = value.OwnerCollection.OwnerControl;
                    if (ownerControl != null && object.ReferenceEquals(ownerControl, this))
                    {
                        target = new SelectionTarget(value);
                    }
                }
                // The change is reported with UserCode mode, and the view is refreshed afterwards
                // so the new focus is drawn.
                this.UpdateFocusedItem(target, BetterListViewSelectionChangeMode.UserCode);
                base.RefreshView();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewItem FocusedItem
        {
            get
            {
                SelectionTarget anchor = this.SelectionAnchor;
                if (anchor.IsEmpty)
                {
                    return null;
                }
                // Returns null when a group holds the anchor, because the cast fails.
                return this.SelectionAnchor.Element as BetterListViewItem;
            }
            set
            {
                // As in FocusedGroup, any label edit is cancelled first, even when the focus does
                // not change.
                this.CancelLabelEdit(true);
                if (object.ReferenceEquals(this.FocusedItem, value))
                {
                    return;
                }
                SelectionTarget target = SelectionTarget.Empty;
                // An item that is not effectively selectable is treated like a foreign or null
                // item: focus is cleared rather than moved to it.
                if (value != null && value.OwnerCollection != null && value.IsSelectableEffective)
                {
                    BetterListViewBase ownerControl = value.OwnerCollection.OwnerControl;
                    if (ownerControl != null && object.ReferenceEquals(ownerControl, this))
                    {
                        // Sub-item index 0 is used, so FocusedSubItem afterwards returns
                        // SubItems[0] of this item.
                        target = new SelectionTarget(value, 0);
                    }
                }
                this.UpdateFocusedItem(target, BetterListViewSelectionChangeMode.UserCode);
                base.RefreshView();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewSubItem FocusedSubItem
        {
            get
            {
                SelectionTarget anchor = this.SelectionAnchor;
                if (anchor.IsEmpty)
                {
                    return null;
                }
                BetterListViewItem betterListViewItem = this.SelectionAnchor.Element as BetterListViewItem;
                if (betterListViewItem == null)
                {
                    return null;
                }
                // The anchor's SubItemIndex picks the sub-item. After FocusedItem is set that
                // index is 0; after FocusedSubItem is set it is the assigned sub-item's Index.
                return betterListViewItem.SubItems[this.SelectionAnchor.SubItemIndex];
            }
            set
            {
                this.CancelLabelEdit(true);
                if (object.ReferenceEquals(this.FocusedSubItem, value))
                {
                    return;
                }
                SelectionTarget target = SelectionTarget.Empty;
                // No IsSelectableEffective test is made here, unlike in FocusedItem. Only
                // ownership by this control is checked.
                if (value != null && value.OwnerCollection != null)
                {
                    BetterListViewBase ownerControl = value.OwnerCollection.OwnerControl;
                    if (ownerControl != null && object.ReferenceEquals(ownerControl, this))
                    {
                        // The anchor stores the owning item plus the sub-item's Index, which is
                        // how the getter above finds the same sub-item again.
                        target = new SelectionTarget(value.Item, value.Index);
                    }
                }
                this.UpdateFocusedItem(target, BetterListViewSelectionChangeMode.UserCode);
                base.RefreshView();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Windows.Forms.ImageList ImageListCurrent
        {
            get
            {
                System.Windows.Forms.ImageList result;
                // Looked up by the public View, not ViewInternal, so Details view uses one entry
                // whether or not headers show. Returns null when no list is registered for the
                // current view.
                if (this.imageListsByView.TryGetValue(this.View, out result))
                {
                    return result;
                }
                return null;
            }
            set
            {
                // Assigning stores the list for the current view only; other views keep their own
                // image lists.
                this.SetImageListItems(this.View, value);
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewInsertionMark InsertionMark
        {
            get
            {
                return this.insertionMark;
            }
            set
            {
                this.CancelLabelEdit(true);
                // The view is redrawn only when SetInsertionMark reports a change. The label edit
                // is cancelled in every case.
                if (!this.SetInsertionMark(value))
                {
                    return;
                }
                base.RefreshView();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsAnythingSelected
        {
            get
            {
                // True when SelectionResult holds at least one item state, so the answer follows
                // the same keys that SelectedItemKeys exposes.
                return this.SelectionResult.ItemStates.Count != 0;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsSelectionChangedSuspended
        {
            get
            {
                // True whenever selectionChangedSuspendCount is non-zero.
                return this.selectionChangedSuspendCount != 0;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool IsSortSuspended
        {
            get
            {
                // True whenever sortSuspendCount is non-zero. While it is, the ItemComparer setter
                // stores a new comparer without sorting.
                return this.sortSuspendCount != 0;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewItemComparer ItemComparer
        {
            get
            {
                return this.itemComparer;
            }
            set
            {
                // Null installs a new default comparer. Because each null assignment creates a new
                // instance, the reference test below fails and a second null assignment sorts
                // again.
                BetterListViewItemComparer betterListViewItemComparer = value ?? new BetterListViewItemComparer();
                if (object.ReferenceEquals(this.itemComparer, betterListViewItemComparer))
                {
                    return;
                }
                this.itemComparer = betterListViewItemComparer;
                // While sorting is suspended the comparer is stored but the items are not
                // re-sorted.
                if (this.IsSortSuspended)
                {
                    return;
                }
                this.Sort();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public BetterListViewLayoutColumns LayoutColumns
        {
            get
            {
                return this.layoutColumns;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewLayoutGroups LayoutGroupsCurrent
        {
            get
            {
                BetterListViewLayoutGroups result;
                // Uses TryGetValue, so views with no group layout give null. The LayoutItems
                // getters below index their dictionary directly instead.
                if (this.layoutGroupsByView.TryGetValue(this.ViewInternal, out result))
                {
                    return result;
                }
                return null;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewLayoutGroupsHorizontal LayoutGroupsHorizontal
        {
            get
            {
                return this.layoutGroupsHorizontal;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public BetterListViewLayoutGroupsVertical LayoutGroupsVertical
        {
            get
            {
                return this.layoutGroupsVertical;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public BetterListViewLayoutItems LayoutItemsCurrent
        {
            get
            {
                // Keyed by ViewInternal, so in Details view this returns the DetailsColumns layout
                // when ColumnsVisible is true and the Details layout otherwise.
                return this.layoutItemsByView[this.ViewInternal];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewLayoutItems LayoutItemsDetails
        {
            get
            {
                return this.layoutItemsByView[BetterListViewViewInternal.Details];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewLayoutItems LayoutItemsDetailsColumns
        {
            get
            {
                return this.layoutItemsByView[BetterListViewViewInternal.DetailsColumns];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewLayoutItems LayoutItemsLargeIcon
        {
            get
            {
                return this.layoutItemsByView[BetterListViewViewInternal.LargeIcon];
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public BetterListViewLayoutItems LayoutItemsList
        {
            get
            {
                return this.layoutItemsByView[BetterListViewViewInternal.List];
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public BetterListViewLayoutItems LayoutItemsSmallIcon
        {
            get
            {
                return this.layoutItemsByView[BetterListViewViewInternal.SmallIcon];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewLayoutItems LayoutItemsThumbnails
        {
            get
            {
                return this.layoutItemsByView[BetterListViewViewInternal.Thumbnails];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewLayoutItems LayoutItemsTile
        {
            get
            {
                return this.layoutItemsByView[BetterListViewViewInternal.Tile];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewSelectedIndexCollection SelectedIndices
        {
            get
            {
                return this.selectedIndices;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewSelectedItemCollection SelectedItems
        {
            get
            {
                return this.selectedItems;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public object SelectedValue
        {
            get
            {
                // Returns the Value of the first selected item, in the order the selection keys
                // enumerate, whose Value is not null. Items with null values are skipped rather
                // than ending the search.
                foreach (BetterListViewItem current in this.SelectedItemKeys)
                {
                    object value = current.Value;
                    if (value != null)
                    {
                        return value;
                    }
                }
                return null;
            }
            set
            {
                foreach (BetterListViewItem current in this.Items)
                {
                    object itemValue = current.Value;
                    // Matches by value, so a separately boxed number selects its item too. The
                    // first matching item in Items order wins.
                    if (itemValue != null && object.Equals(value, itemValue))
                    {
                        this.SelectedItemKeys = new BetterListViewItem[]
                        {
                            current
                        };
                        return;
                    }
                }
                // Reached when no item's non-null Value equals the argument. This includes a null
                // argument, so assigning null clears the selection.
                this.SelectedItemKeys = new BetterListViewItem[0];
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ReadOnlyCollection<object> SelectedValues
        {
            get
            {
                // Collects the non-null Values of all selected items, in key order. Duplicate
                // values from different items each appear once per item.
                List<object> list = new List<object>();
                foreach (BetterListViewItem current in this.SelectedItemKeys)
                {
                    object value = current.Value;
                    if (value != null)
                    {
                        list.Add(value);
                    }
                }
                return list.AsReadOnly();
            }
            set
            {
                // Membership is tested through the set. Every item whose non-null Value is in it
                // is selected, not only the first, and the new selection replaces the old one
                // whole.
                Collections.Set<object> set = new Collections.Set<object>(value);
                BetterListViewItemSet betterListViewItemSet = new BetterListViewItemSet();
                foreach (BetterListViewItem current in this.Items)
                {
                    object itemValue = current.Value;
                    if (itemValue != null && set.Contains(itemValue))
                    {
                        betterListViewItemSet.Add(current);
                    }
                }
                this.SelectedItemKeys = betterListViewItemSet;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewSortList SortList
        {
            get
            {
                // Returns a copy, so editing the returned list does not change sorting. The edited
                // list must be assigned back through the setter to take effect.
                return (BetterListViewSortList)this.sortList.Clone();
            }
            set
            {
                if (value != null)
                {
                    // The assigned list is copied and bound to this control's Columns before the
                    // sorted order is rebuilt, so later changes to the caller's object have no
                    // effect here.
                    this.sortList = (BetterListViewSortList)value.Clone();
                    this.sortList.BindColumns(this.Columns);
                    this.RefreshSortedItems(false, false);
                    base.RefreshView();
                }
                else
                {
                    // Null means "no sorting" and goes through Unsort instead of storing an empty
                    // list.
                    this.Unsort();
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Passes straight through. The override exists only to carry the attributes that
                // hide Text from the property grid and from designer serialization.
                base.Text = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewColumnHeader TopColumn
        {
            get
            {
                // Returns the column at the start of the visible range. The range's own First is
                // used without checking the column's Visible flag, unlike VisibleColumns.
                if (this.visibleColumnRange.IsEmpty)
                {
                    return null;
                }
                return this.columnHeaders[this.visibleColumnRange.First];
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public int TopColumnIndex
        {
            get
            {
                BetterListViewColumnHeader topColumn = this.TopColumn;
                if (topColumn != null)
                {
                    return topColumn.Index;
                }
                // -1 means no column is in the visible range.
                return -1;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewGroup TopGroup
        {
            get
            {
                if (this.visibleGroupRange.IsEmpty)
                {
                    return null;
                }
                BetterListViewGroup betterListViewGroup = this.groupList[this.visibleGroupRange.First];
                // The default group is never reported. With it on top, TopGroup is null and
                // TopGroupIndex is -1, the same as when no group is visible.
                if (object.ReferenceEquals(betterListViewGroup, this.defaultGroup))
                {
                    return null;
                }
                return betterListViewGroup;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int TopGroupIndex
        {
            get
            {
                BetterListViewGroup topGroup = this.TopGroup;
                if (topGroup != null)
                {
                    return topGroup.Index;
                }
                return -1;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BetterListViewItem TopItem
        {
            get
            {
                if (this.visibleItemRange.IsEmpty)
                {
                    return null;
                }
                // The item at the start of the visible item range; TopItemIndex returns -1 when
                // that range is empty.
                return this.itemList[this.visibleItemRange.First];
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public int TopItemIndex
        {
            get
            {
                BetterListViewItem topItem = this.TopItem;
                if (topItem != null)
                {
                    return topItem.Index;
                }
                return -1;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ReadOnlyCollection<BetterListViewColumnHeader> VisibleColumns
        {
            get
            {
                // Built once and reused for as long as cachedColumns stays non-null, so the list
                // shows the range as it was on first read.
                if (this.cachedColumns == null)
                {
                    if (!this.visibleColumnRange.IsEmpty)
                    {
                        // For example, with First = 2 and Last = 5 the capacity is 4. Columns 2 to
                        // 5 are scanned and any with Visible false are skipped, so fewer than 4
                        // may be returned.
                        List<BetterListViewColumnHeader> list = new List<BetterListViewColumnHeader>(this.visibleColumnRange.Last - this.visibleColumnRange.First + 1);
                        int index = this.visibleColumnRange.First;
                        while (index <= this.visibleColumnRange.Last)
                        {
                            BetterListViewColumnHeader columnHeader = this.columnHeaders[index];
                            if (columnHeader.Visible)
                            {
                                list.Add(columnHeader);
                            }
                            index++;
                        }
                        this.cachedColumns = list.AsReadOnly();
                    }
                    else
                    {
                        // An empty range caches an empty list rather than null, so later reads do
                        // not rebuild it.
                        this.cachedColumns = new ReadOnlyCollection<BetterListViewColumnHeader>(new BetterListViewColumnHeader[0]);
                    }
                }
                return this.cachedColumns;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ReadOnlyCollection<BetterListViewGroup> VisibleGroups
        {
            get
            {
                if (this.cachedGroups == null)
                {
                    if (!this.visibleGroupRange.IsEmpty)
                    {
                        // Unlike TopGroup, every group in the range is included, the default group
                        // too. Same caching rule as VisibleColumns.
                        List<BetterListViewGroup> list = new List<BetterListViewGroup>(this.visibleGroupRange.Last - this.visibleGroupRange.First + 1);
                        int index = this.visibleGroupRange.First;
                        while (index <= this.visibleGroupRange.Last)
                        {
                            list.Add(this.groupList[index]);
                            index++;
                        }
                        this.cachedGroups = list.AsReadOnly();
                    }
                    else
                    {
                        this.cachedGroups = new ReadOnlyCollection<BetterListViewGroup>(new BetterListViewGroup[0]);
                    }
                }
                return this.cachedGroups;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ReadOnlyCollection<BetterListViewItem> VisibleItems
        {
            get
            {
                if (this.cachedItems == null)
                {
                    if (!this.visibleItemRange.IsEmpty)
                    {
                        // Same caching as above. For example, First = 10 and Last = 19 gives the
                        // ten items at itemList positions 10 to 19, with no visibility filter.
                        List<BetterListViewItem> list = new List<BetterListViewItem>(this.visibleItemRange.Last - this.visibleItemRange.First + 1);
                        int index = this.visibleItemRange.First;
                        while (index <= this.visibleItemRange.Last)
                        {
                            list.Add(this.itemList[index]);
                            index++;
                        }
                        this.cachedItems = list.AsReadOnly();
                    }
                    else
                    {
                        this.cachedItems = new ReadOnlyCollection<BetterListViewItem>(new BetterListViewItem[0]);
                    }
                }
                return this.cachedItems;
            }
        }

        internal ICollection<BetterListViewItem> SelectedItemKeys
        {
            get
            {
                // Exposes the keys of the current item states directly, so the collection reflects
                // the selection at the time it is read.
                return this.SelectionResult.ItemStates.Keys;
            }
            set
            {
                // A null collection is rejected; an empty one is allowed and clears the selection.
                Guard.RequireNotNull(value, EmbeddedStrings.LookupString(31908));
                SelectionState context = this.SelectionResult;
                // The groups touched by the new items are collected first and passed with them, so
                // item and group selection are set in one step. UpdateSelection then applies the
                // state with UserCode mode before the view is redrawn.
                context.SetItemSelection(this.CollectGroups(value), value);
                this.UpdateSelection(context, BetterListViewSelectionChangeMode.UserCode);
                this.RefreshView();
            }
        }

        protected internal BetterListViewViewInternal ViewInternal
        {
            get
            {
                // Maps the public view onto the internal layout key. Only Details splits in two,
                // depending on ColumnsVisible, because header visibility changes the layout used.
                switch (this.currentView)
                {
                    case BetterListViewView.Details:
                        return this.ColumnsVisible ? BetterListViewViewInternal.DetailsColumns : BetterListViewViewInternal.Details;
                    case BetterListViewView.SmallIcon:
                        return BetterListViewViewInternal.SmallIcon;
                    case BetterListViewView.LargeIcon:
                        return BetterListViewViewInternal.LargeIcon;
                    case BetterListViewView.List:
                        return BetterListViewViewInternal.List;
                    case BetterListViewView.Tile:
                        return BetterListViewViewInternal.Tile;
                    case BetterListViewView.Thumbnails:
                        return BetterListViewViewInternal.Thumbnails;
                }
                // A view value outside the six handled cases throws, with the value formatted into
                // the message.
                throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(27063), this.currentView));
            }
        }

        protected override Size DefaultSize
        {
            get
            {
                // A new control is 256 by 256 pixels unless the form sets another size.
                return new Size(256, 256);
            }
        }

        private void ResetForeColor()
        {
            // Reset and ShouldSerialize methods with the property's name are found by the designer
            // by naming convention. Together they make ControlText the fore color's default.
            this.ForeColor = SystemColors.ControlText;
        }

        private bool ShouldSerializeForeColor()
        {
            // The fore color is written to designer code only when it differs from ControlText.
            return this.ForeColor != SystemColors.ControlText;
        }

        [Category("Data"), Description("Synchronize columns with the bound data structure"), DefaultValue(false)]
        public bool DataBindColumns
        {
            get
            {
                // Backed by dataBindColumns.
                return this.dataBindColumns;
            }
            set
            {
                if (this.dataBindColumns == value)
                {
                    return;
                }
                this.dataBindColumns = value;
                // Only turning the option on with a bound source rebuilds columns and items (a forced
                // rebind would skip an unchanged list). Turning it off keeps the existing columns.
                if (this.dataSource != null && value)
                {
                    this.HandleListChanged(ListChangedType.PropertyDescriptorChanged, -1);
                }
            }
        }

        [Description("Synchronize selected item with the current position in bound data structure"), Category("Data"), DefaultValue(true)]
        public bool DataBindPosition
        {
            get
            {
                // Backed by dataBindPosition.
                return this.dataBindPosition;
            }
            set
            {
                if (this.dataBindPosition == value)
                {
                    return;
                }
                this.dataBindPosition = value;
                // Turning the option on with a data manager present moves the selection to the
                // current data position at once. Turning it off leaves the present selection as it
                // is.
                if (value && this.dataManager != null)
                {
                    this.SelectItemAtDataPosition();
                }
            }
        }

        [Description("Data source for this control"), TypeConverter("System.Windows.Forms.Design.DataSourceConverter, System.Design"), Category("Data"), DefaultValue((string)null)]
        public object DataSource
        {
            get
            {
                return this.dataSource;
            }
            set
            {
                // A non-null source is checked against IList and IListSource before the no-change
                // test, so even an object already assigned is checked again.
                if (value != null)
                {
                    Type[] expectedTypes = new Type[]
                    {
                        typeof(IList),
                        typeof(IListSource)
                    };
                    Guard.RequireAssignableToAny(value, expectedTypes, EmbeddedStrings.LookupString(31908));
                }
                if (object.ReferenceEquals(this.dataSource, value))
                {
                    return;
                }
                try
                {
                    // Rebinds using the current member info. When the source is cleared,
                    // DisplayMember is also reset to empty.
                    this.RebindData(value, this.dataBindingMemberInfo, false);
                    if (value == null)
                    {
                        this.DisplayMember = string.Empty;
                    }
                }
                catch
                {
                    // The catch does not rethrow. After a failed rebind DisplayMember is emptied
                    // and the setter returns normally.
                    this.DisplayMember = string.Empty;
                }
            }
        }
    }
}
