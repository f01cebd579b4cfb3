using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
    public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>
    {
        // E V E N T   H A N D L I N G   M E T H O D S

        /// <summary>
        /// Raises the DrawToolTip event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnDrawToolTip(DrawToolTipEventArgs eventArgs)
        {
            // Execute the delegate for this event
            if (this.drawToolTipHandler != null)
                this.drawToolTipHandler(this, eventArgs);
        }

        /// <summary>
        /// Raises the FocusedItemChanged event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnFocusedItemChanged(BetterListViewFocusedItemChangedEventArgs eventArgs)
        {
            // Execute the delegate for this event
            if (this.focusedItemChangedHandler != null)
                this.focusedItemChangedHandler(this, eventArgs);
        }

        /// <summary>
        /// Raises the ItemSelectionChanged event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnItemSelectionChanged(BetterListViewItemSelectionChangedEventArgs eventArgs)
        {
            // Execute the delegate for this event
            if (this.itemSelectionChangedHandler != null)
                this.itemSelectionChangedHandler(this, eventArgs);
        }

        /// <summary>
        /// Raises the PopupToolTip event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnPopupToolTip(PopupEventArgs eventArgs)
        {
            // Execute the delegate for this event
            if (this.popupToolTipHandler != null)
                this.popupToolTipHandler(this, eventArgs);
        }

        /// <summary>
        /// Raises the SelectedIndexChanged event.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            // Execute the delegate for this event
            if (this.selectedIndexChangedHandler != null)
                this.selectedIndexChangedHandler(sender, eventArgs);
        }

        /// <summary>
        /// Raises the SelectedItemsChanged event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnSelectedItemsChanged(BetterListViewSelectedItemsChangedEventArgs eventArgs)
        {
            // Execute the delegate for this event
            if (this.selectedItemsChangedHandler != null)
                this.selectedItemsChangedHandler(this, eventArgs);
        }

        /// <summary>
        /// Occurs when <see cref="DataSource"/> property changes.
        /// </summary>
        [Description("Occurs when DataSource property changes")]
        [Category("Data")]
        public event EventHandler DataSourceChanged
        {
            // The custom accessors keep subscribers in a private field, which OnDataSourceChanged
            // reads.
            add { this.dataSourceChangedHandler += value; }
            remove { this.dataSourceChangedHandler -= value; }
        }

        /// <summary>
        /// Occurs when <see cref="DisplayMember"/> property changed.
        /// </summary>
        [Description("Occurs when DisplayMember property changed")]
        [Category("Data")]
        public event EventHandler DisplayMemberChanged
        {
            // Subscribers go into the field that OnDisplayMemberChanged reads.
            add { this.displayMemberChangedHandler += value; }
            remove { this.displayMemberChangedHandler -= value; }
        }

        /// <summary>
        /// Raises the DataSourceChanged event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnDataSourceChanged(EventArgs eventArgs)
        {
            // Execute the delegate for this event
            var dataSourceChanged = this.dataSourceChangedHandler;
            // The handler is read once into a local. If another thread removes the last subscriber
            // between the null check and the call, the call still has a non-null delegate.
            if (dataSourceChanged != null)
                dataSourceChanged(this, eventArgs);
        }

        /// <summary>
        /// Raises the DisplayMemberChanged event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnDisplayMemberChanged(EventArgs eventArgs)
        {
            // Execute the delegate for this event
            var displayMemberChanged = this.displayMemberChangedHandler;
            if (displayMemberChanged != null)
                displayMemberChanged(this, eventArgs);
        }

        /// <summary>
        /// Occurs before Drag and Drop operation is initiated.
        /// </summary>
        [Description("Occurs before Drag and Drop operation is initiated")]
        [Category("Drag Drop")]
        public event BetterListViewBeforeDragEventHandler BeforeDrag
        {
            // Subscribers are stored in the field that OnBeforeDrag invokes.
            add { this.beforeDragHandler += value; }
            remove { this.beforeDragHandler -= value; }
        }

        /// <summary>
        /// Occurs when Drag and Drop effect is being set.
        /// </summary>
        [Description("Occurs when Drag and Drop effect is being set")]
        [Category("Drag Drop")]
        public event BetterListViewDragDropEffectSettingEventHandler DragDropEffectSetting
        {
            // Subscribers are stored in the field that OnDragDropEffectSetting invokes after the
            // default effect is set.
            add { this.dragDropEffectSettingHandler += value; }
            remove { this.dragDropEffectSettingHandler -= value; }
        }

        /// <summary>
        /// Occurs when an exception is thrown during Drag and Drop operation.
        /// </summary>
        [Description("Occurs when an exception is thrown during Drag and Drop operation")]
        [Category("Drag Drop")]
        public event BetterListViewDragDropExceptionEventHandler DragDropException
        {
            add { this.dragDropExceptionHandler += value; }
            remove { this.dragDropExceptionHandler -= value; }
        }

        /// <summary>
        /// Occurs when an item is being dragged.
        /// </summary>
        [Description("Occurs when an item is being dragged")]
        [Category("Drag Drop")]
        public event BetterListViewItemDragEventHandler ItemDrag
        {
            add { this.itemDragHandler += value; }
            remove { this.itemDragHandler -= value; }
        }

        /// <summary>
        /// Occurs when an item is dropped on the control.
        /// </summary>
        [Description("Occurs when an item is dropped on the control")]
        [Category("Drag Drop")]
        public event BetterListViewItemDropEventHandler ItemDrop
        {
            add { this.itemDropHandler += value; }
            remove { this.itemDropHandler -= value; }
        }

        /// <summary>
        /// Raises the BeforeDrag event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnBeforeDrag(BetterListViewBeforeDragEventArgs eventArgs)
        {
            // Same single read of the handler field as the data events, so the null check and the
            // call use the same delegate.
            var beforeDrag = this.beforeDragHandler;
            if (beforeDrag != null)
                beforeDrag(this, eventArgs);
        }

        /// <summary>
        /// Raises the DragDropEffectSetting event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnDragDropEffectSetting(BetterListViewDragDropEffectSettingEventArgs eventArgs)
        {
            // The default effect is set before the handlers run, so a DragDropEffectSetting
            // handler sees it and may replace it. Move is chosen only for an item reorder whose
            // allowed effects include Move; any other drag starts as None.
            if (eventArgs.IsItemReorder && (eventArgs.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
                eventArgs.Effect = DragDropEffects.Move;
            else
                eventArgs.Effect = DragDropEffects.None;

            // Handlers run last, so whatever Effect they leave is the effect that is used.
            var dragDropEffectSetting = this.dragDropEffectSettingHandler;
            if (dragDropEffectSetting != null)
                dragDropEffectSetting(this, eventArgs);
        }

        /// <summary>
        /// Raises the DragDropException event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnDragDropException(BetterListViewDragDropExceptionEventArgs eventArgs)
        {
            var dragDropException = this.dragDropExceptionHandler;
            if (dragDropException != null)
                dragDropException(this, eventArgs);
        }

        /// <summary>
        /// Raises the ItemDrag event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnItemDrag(BetterListViewItemDragEventArgs eventArgs)
        {
            var itemDrag = this.itemDragHandler;
            if (itemDrag != null)
                itemDrag(this, eventArgs);
        }

        /// <summary>
        /// Raises the ItemDrop event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnItemDrop(BetterListViewItemDropEventArgs eventArgs)
        {
            var itemDrop = this.itemDropHandler;
            if (itemDrop != null)
                itemDrop(this, eventArgs);
        }

        /// <summary>
        /// Occurs when mouse hovers over an item.
        /// </summary>
        [Description("Occurs when mouse hovers over an item")]
        [Category("Mouse")]
        public event BetterListViewItemMouseHoverEventHandler ItemMouseHover
        {
            add { this.itemMouseHoverHandler += value; }
            remove { this.itemMouseHoverHandler -= value; }
        }

        /// <summary>
        /// Raises the ItemMouseHover event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnItemMouseHover(BetterListViewItemMouseHoverEventArgs eventArgs)
        {
            // The handler is read once into a local, as in the drag events, so the checked
            // delegate is the one that is called.
            BetterListViewItemMouseHoverEventHandler itemMouseHover = this.itemMouseHoverHandler;
            if (itemMouseHover != null)
                itemMouseHover(this, eventArgs);
        }

        // E V E N T S

        /// <summary>
        /// Occurs when column header width has been changed.
        /// </summary>
        [Description("Occurs when column header width has been changed")]
        [Category("Property Changed")]
        public event BetterListViewColumnWidthChangedEventHandler ColumnWidthChanged
        {
            // Subscribers are stored in the field that OnColumnWidthChanged invokes.
            add { this.columnWidthChangedHandler += value; }
            remove { this.columnWidthChangedHandler -= value; }
        }

        /// <summary>
        /// Occurs when column header width is being changed.
        /// </summary>
        [Description("Occurs when column header width is being changed")]
        [Category("Property Changed")]
        public event BetterListViewColumnWidthChangingEventHandler ColumnWidthChanging
        {
            // Subscribers are stored in the field that OnColumnWidthChanging invokes.
            add { this.columnWidthChangingHandler += value; }
            remove { this.columnWidthChangingHandler -= value; }
        }

        /// <summary>
        /// Occurs when <see cref="View"/> property value has been changed.
        /// </summary>
        [Description("Occurs when View property value has been changed")]
        [Category("Property Changed")]
        public event BetterListViewViewChangedEventHandler ViewChanged
        {
            // Subscribers are stored in the field that OnViewChanged invokes.
            add { this.viewChangedHandler += value; }
            remove { this.viewChangedHandler -= value; }
        }

        /// <summary>
        /// Raises the ColumnWidthChanged event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnColumnWidthChanged(BetterListViewColumnWidthChangedEventArgs eventArgs)
        {
            // Execute the delegate for this event
            if (this.columnWidthChangedHandler != null)
                this.columnWidthChangedHandler(this, eventArgs);
        }

        /// <summary>
        /// Raises the ColumnWidthChanging event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnColumnWidthChanging(BetterListViewColumnWidthChangingEventArgs eventArgs)
        {
            // Execute the delegate for this event
            if (this.columnWidthChangingHandler != null)
                this.columnWidthChangingHandler(this, eventArgs);
        }

        /// <summary>
        /// Raises the ViewChanged event.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnViewChanged(BetterListViewViewChangedEventArgs eventArgs)
        {
            // Execute the delegate for this event
            if (this.viewChangedHandler != null)
                this.viewChangedHandler(this, eventArgs);
        }

        /// <summary>
        /// Creates the default group, which holds items without a group.
        /// </summary>
        private void CreateDefaultGroup()
        {
            // The default group is created with this control as its owner, so it belongs to this
            // list view from the start.
            this.defaultGroup = new BetterListViewGroup(
                (string)null,
                EmbeddedStrings.LookupString(27150), TextAlignmentHorizontal.Left, this);

            // Setting AllowShowExpandButton is done inside an update block, so any layout or
            // redraw it causes is deferred.
            try
            {
                this.BeginUpdate();
                this.defaultGroup.AllowShowExpandButton = false;
            }
            finally
            {
                // EndUpdate runs in finally, so the update state is closed even if the property
                // setter throws.
                this.EndUpdate(true);
            }
        }

        /// <summary>
        /// Retrieves a <see cref="BetterListViewGroup"/> where
        /// a specified <see cref="BetterListViewItem"/> belongs.
        /// </summary>
        /// <param name="item">An item.</param>
        /// <param name="visibleOnly">If true, null is returned when groups are
        /// not shown, or when the item belongs to the default group and the
        /// default group header is not shown.</param>
        /// <returns>
        /// A <see cref="BetterListViewGroup"/> to which <paramref name="item"/>
        /// belongs; the default group when groups are not shown and
        /// <paramref name="visibleOnly"/> is false; or null.
        /// </returns>
        private BetterListViewGroup GetItemGroup(BetterListViewItem item, bool visibleOnly)
        {
            // When groups are shown, an item's own group applies. A null group maps to the default
            // group.
            if (this.ShowGroups)
            {
                var group = item.Group == null ? this.defaultGroup : item.Group;
                // The default group counts as not visible only when its header is hidden. Other
                // groups are returned even with visibleOnly set.
                if (visibleOnly && object.ReferenceEquals(group, this.defaultGroup) && !this.ShowDefaultGroupHeader)
                    return null;
                return group;
            }
            // With groups hidden, every item is treated as part of the default group, whatever its
            // Group is. The visible lookup then has no group and returns null.
            return visibleOnly ? null : this.defaultGroup;
        }

        /// <summary>
        /// Retrieves a sequence of groups where the specified items belong.
        /// </summary>
        /// <param name="items">Items.</param>
        /// <returns>
        /// A sequence of groups where <paramref name="items"/>
        /// belong.
        /// </returns>
        private IEnumerable<BetterListViewGroup> CollectGroups(IEnumerable<BetterListViewItem> items)
        {
            // The set is ordered by ItemIndexComparer, so groups come back in index order, not in
            // the order the items list them. Empty input gives an empty set.
            var result = new Collections.SortedSet<BetterListViewGroup>(ItemIndexComparer<BetterListViewGroup>.Instance);
            foreach (var item in items)
            {
                // An item without a group counts as a member of the default group. This matches
                // GetItemGroup.
                var group = item.Group == null ? this.defaultGroup : item.Group;
                // Each group is added once, however many of the items belong to it.
                if (result.Contains(group))
                    continue;
                else
                    result.Add(group);
            }
            return result;
        }

        /// <summary>
        /// Determines whether the specified group header is visible.
        /// </summary>
        /// <param name="group">A group.</param>
        /// <returns>
        /// True if the header of the specified <paramref name="group"/> is
        /// visible, otherwise false.
        /// </returns>
        private bool ShouldShowGroupHeader(BetterListViewGroup group)
        {
            // A header is shown only when all three checks pass: groups are shown, header behavior
            // includes Selectable, and the group is not the default group with its header hidden.
            if (!this.ShowGroups)
                return false;
            // The Selectable flag is tested with a mask, so other flags may be combined with it.
            if ((this.GroupHeaderBehavior & BetterListViewGroupHeaderBehavior.Selectable) != BetterListViewGroupHeaderBehavior.Selectable)
                return false;
            // The default group is compared by reference, so only the instance made by
            // CreateDefaultGroup is matched.
            if (object.ReferenceEquals(group, this.defaultGroup) && !this.ShowDefaultGroupHeader)
                return false;
            return true;
        }

        /// <summary>
        /// Removes all items, groups and columns from the control.
        /// </summary>
        public void Clear()
        {
            this.Clear(false);
        }

        /// <summary>
        /// Removes all items and optionally groups and columns from the
        /// control.
        /// </summary>
        /// <param name="itemsOnly">True to remove only the items from the
        /// control, false to remove items, groups and columns.
        /// </param>
        public void Clear(bool itemsOnly)
        {
            // All removals happen in one update block, so the view is refreshed once at the end,
            // not after each collection is cleared.
            try
            {
                this.BeginUpdate();

                // Columns and groups are kept when itemsOnly is true. Clear() passes false, so it
                // removes all three.
                if (!itemsOnly)
                {
                    this.Columns.Clear();
                    this.Groups.Clear();
                }

                this.Items.Clear();
            }
            finally
            {
                // EndUpdate runs in finally, so a throwing Clear on any collection still leaves
                // the control out of update mode.
                this.EndUpdate();
            }
        }

        /// <summary>
        /// Sorts the items.
        /// </summary>
        public void Sort()
        {
            // Re-sorts the items using the current sort settings, without choosing a column.
            this.RefreshSortedItems(false, true);
        }

        /// <summary>
        /// Sorts the items using specified column and its current sort order.
        /// </summary>
        /// <param name="columnIndex">A column index.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="columnIndex"/> is out of valid range.
        /// </exception>
        public void Sort(int columnIndex)
        {
            // The empty-columns check comes first. Otherwise the range check below would test
            // against 0 to -1.
            Guard.RequireBoolTrue(!(this.Columns.Count == 0), EmbeddedStrings.LookupString(27190));
            // Valid indices are 0 to Count - 1. For example, with 3 columns only 0, 1 and 2 are
            // accepted.
            Guard.RequireInRange(columnIndex, 0, this.Columns.Count - 1, EmbeddedStrings.LookupString(27806));
            // Any current sort order other than Descending sorts ascending, so a column that is
            // not yet sorted sorts ascending.
            bool ascending = this.Columns[columnIndex].SortOrder != BetterListViewSortOrder.Descending;
            // The sort is applied first and the view is refreshed after it, so the display shows
            // the new order.
            this.ApplyColumnSort(columnIndex, BetterListViewSortOptions.None, ascending);
            this.RefreshView();
        }

        /// <summary>
        /// Sorts the items in the control using specified column and sorting
        /// order.
        /// </summary>
        /// <param name="columnIndex">A column index.</param>
        /// <param name="ascendingOrder">If true, items are sorted in
        /// ascending sort order, or descending sort order if false.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="columnIndex"/> is out of valid range.
        /// </exception>
        public void Sort(int columnIndex, bool ascendingOrder)
        {
            // Same checks as Sort(int), in the same order. Here the caller gives the direction
            // instead of reading it from the column.
            Guard.RequireBoolTrue(!(this.Columns.Count == 0), EmbeddedStrings.LookupString(27190));
            Guard.RequireInRange(columnIndex, 0, this.Columns.Count - 1, EmbeddedStrings.LookupString(27806));
            this.ApplyColumnSort(columnIndex, BetterListViewSortOptions.None, ascendingOrder);
            this.RefreshView();
        }

        public void Unsort()
        {
            // The shared sort list is cleared in place, so code that reads sortList sees no sort
            // criteria afterwards.
            this.sortList.Clear();
            // Drawing is invalidated before RefreshView so the refreshed view is redrawn without
            // the old sort.
            this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
            this.RefreshView();
        }

        protected internal void DoDefaultAction(BetterListViewItem item)
        {
            // The item must be non-null and must belong to this control. An item owned by another
            // list view is rejected before ItemActivate is raised.
            Guard.RequireNotNull(item, EmbeddedStrings.LookupString(31992));
            Guard.RequireBoolTrue(object.ReferenceEquals(item.ListView, this), EmbeddedStrings.LookupString(27182));
            // Accessibility is reported as the activation source, so ItemActivate handlers can
            // tell this path apart from other activations.
            this.OnItemActivate(new BetterListViewItemActivateEventArgs(item, BetterListViewItemActivationSource.Accessibility));
        }
    }
}
