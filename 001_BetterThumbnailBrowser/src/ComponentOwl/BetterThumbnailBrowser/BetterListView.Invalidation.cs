/*
 * Applies new selection, focus-anchor and hit-test values to the list view, raising change events
 * and accessibility notifications and asking for a redraw only of the screen areas those changes
 * touch. Each of the three Update methods compares the incoming value with the stored one and
 * returns at once when they are equal, so repeating an identical update raises nothing.
 * ProcessInvalidation drives the pending work in a fixed order: rebuild collections, clear a stale
 * focus, recalculate layout, measure content, apply positions, update scroll bars, rebuild layout,
 * then redraw. Each stage runs only when the invalidation level or flags call for it. Deferred
 * callbacks are kept per type in postponedCalls and run only once the window handle exists and the
 * requested timing allows. Column auto-resize runs during layout and ensure-visible runs after the
 * scroll bars are updated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
    public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>
    {
        /// <summary>
        /// Stores the new selection and, when the set of selected items really changed and
        /// selection events are not suspended, raises one ItemSelectionChanged per changed item. It
        /// then raises SelectedItemsChanged and SelectedIndexChanged, repaints the area covering
        /// the changed items and notifies accessibility clients. Data-source sync runs whenever the
        /// value differs, even if the item set is the same.
        /// </summary>
        internal void UpdateSelection(SelectionState value, BetterListViewSelectionChangeMode selectionChangeMode)
        {
            var oldValue = this.SelectionResult;
            if (value == oldValue)
                return;
            // The selectedIndices and selectedItems collections are told to drop their caches
            // before the new value is stored, so they do not return results built from the
            // previous selection.
            var oldSelectedIndices = this.selectedIndices;
            oldSelectedIndices.ClearCache();
            var oldSelectedItems = this.selectedItems;
            oldSelectedItems.ClearCache();
            this.selectionResult = value;
            // EqualsContent compares the selected items, not the object identity. A new
            // SelectionState with the same items passes the early return above but skips every
            // event here; only the data-source sync at the end still runs.
            if (!value.SelectedItems.EqualsContent(oldValue.SelectedItems) && !this.IsSelectionChangedSuspended)
            {
                var removed = new List<KeyValuePair<BetterListViewItem, BetterListViewAddress>>();
                foreach (var i in oldValue.SelectedItems)
                {
                    var item = i.Key;
                    // Only items that still belong to this list view count as changed. Items
                    // detached from the control are ignored in both the removed and the added
                    // lists.
                    if (ReferenceEquals(item.ListView, this) && !value.SelectedItems.ContainsKey(item))
                        removed.Add(i);
                }
                var added = new List<KeyValuePair<BetterListViewItem, BetterListViewAddress>>();
                foreach (var i in value.SelectedItems)
                {
                    var item = i.Key;
                    if (ReferenceEquals(item.ListView, this) && !oldValue.SelectedItems.ContainsKey(item))
                        added.Add(i);
                }
                // Example: old selection {A, B} and new selection {B, C} give removed = [A] and
                // added = [C], so changedCount is 2. B appears in neither list.
                int changedCount = removed.Count + added.Count;
                BetterListViewItem[] selChanged = null;
                if (changedCount != 0)
                {
                    selChanged = new BetterListViewItem[changedCount];
                    var changedSelections = new KeyValuePair<BetterListViewAddress, bool>[changedCount];
                    int selChangedCount;
                    selChangedCount = 0;
                    // Removed items fill the arrays first, each paired with false, then added
                    // items paired with true. The parallel arrays keep each item aligned with its
                    // address and new selected flag.
                    foreach (KeyValuePair<BetterListViewItem, BetterListViewAddress> i in removed)
                    {
                        selChanged[selChangedCount] = i.Key;
                        changedSelections[selChangedCount] = new KeyValuePair<BetterListViewAddress, bool>(i.Value, false);
                        selChangedCount++;
                    }
                    foreach (KeyValuePair<BetterListViewItem, BetterListViewAddress> i in added)
                    {
                        selChanged[selChangedCount] = i.Key;
                        changedSelections[selChangedCount] = new KeyValuePair<BetterListViewAddress, bool>(i.Value, true);
                        selChangedCount++;
                    }
                    // Array.Sort uses selChanged as the keys and reorders changedSelections in
                    // step. The events therefore fire in comparer order, not removed-before-added
                    // order.
                    Array.Sort(selChanged, changedSelections, BetterListViewItemComparer.Instance);
                    int index;
                    for (index = 0; index < selChangedCount; index++)
                    {
                        BetterListViewItem item = selChanged[index];
                        BetterListViewAddress address = changedSelections[index].Key;
                        bool isSelected = changedSelections[index].Value;
                        // The address's own Index is passed as the index argument of the event.
                        this.OnItemSelectionChanged(new BetterListViewItemSelectionChangedEventArgs(isSelected, item, address, address.Index));
                    }
                }

                // Both the full old and the full new selections are sorted with the same comparer,
                // so handlers get them in the same order as the per-item events. They include
                // every selected item, even ones no longer in this list view.
                var oldSelItems = new BetterListViewItemCollection(oldValue.SelectedItems.Keys);
                var newSelItems = new BetterListViewItemCollection(value.SelectedItems.Keys);
                oldSelItems.Sort(BetterListViewItemComparer.Instance);
                newSelItems.Sort(BetterListViewItemComparer.Instance);
                this.OnSelectedItemsChanged(new BetterListViewSelectedItemsChangedEventArgs(selectionChangeMode, newSelItems, oldSelItems));
                this.OnSelectedIndexChanged(this, EventArgs.Empty);

                // selChanged is non-null only when at least one item changed. The first item
                // therefore always replaces the int.MaxValue and int.MinValue starting values, so
                // no extreme value reaches the Rectangle arithmetic.
                if (selChanged != null)
                {
                    var offset = this.ItemPositionOffset;
                    int minTop = int.MaxValue;
                    int maxBottom = int.MinValue;
                    int minLeft = int.MaxValue;
                    int maxRight = int.MinValue;
                    foreach (var item in selChanged)
                    {
                        var bounds = ((IBetterListViewLayoutElementDisplayable)item).LayoutBounds.BoundsOuterExtended;
                        minTop = Math.Min(minTop, bounds.Top);
                        maxBottom = Math.Max(maxBottom, bounds.Bottom);
                        minLeft = Math.Min(minLeft, bounds.Left);
                        maxRight = Math.Max(maxRight, bounds.Right);
                    }
                    // The box is shifted by ItemPositionOffset into control coordinates and made
                    // one pixel wider and taller than Right minus Left. Example: Left 10 and Right
                    // 50 give a width of 41.
                    var totalBounds = new Rectangle(minLeft + offset.X, minTop + offset.Y, maxRight - minLeft + 1, maxBottom - minTop + 1);
                    // Clipping to BoundsContent keeps the repaint inside the content area. If the
                    // changed items are fully scrolled out, the intersection is empty.
                    totalBounds = Rectangle.Intersect(totalBounds, this.BoundsContent);
                    // With SingleBoundary layouts the area grows by one pixel above and one below.
                    // For example, top 20 and height 30 become top 19 and height 32.
                    if (this.LayoutItemsCurrent.SingleBoundary)
                        totalBounds = new Rectangle(totalBounds.Left, totalBounds.Top - 1, totalBounds.Width, totalBounds.Height + 2);
                    this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, totalBounds);
                }

                // A single resulting selected item is reported as Selection, even if several items
                // changed. Otherwise exactly one addition is reported as SelectionAdd and exactly
                // one removal as SelectionRemove. Any other mix is reported as SelectionWithin
                // with child id 0.
                if (newSelItems.Count == 1)
                {
                    var item = newSelItems[0];
                    // Items no longer attached to a list view have no accessible child to report,
                    // so no notification is sent for them.
                    if (item.ListView != null)
                        this.AccessibilityNotifyClients(AccessibleEvents.Selection, AccessibleChildIds.GetChildId(item));
                }
                else if (added.Count == 1 && removed.Count == 0)
                {
                    var item = added[0].Key;
                    if (item.ListView != null)
                        this.AccessibilityNotifyClients(AccessibleEvents.SelectionAdd, AccessibleChildIds.GetChildId(item));
                }
                else if (added.Count == 0 && removed.Count == 1)
                {
                    var item = removed[0].Key;
                    if (item.ListView != null)
                        this.AccessibilityNotifyClients(AccessibleEvents.SelectionRemove, AccessibleChildIds.GetChildId(item));
                }
                else
                {
                    this.AccessibilityNotifyClients(AccessibleEvents.SelectionWithin, 0);
                }
            }
            // Data-binding-driven changes are not synced back to the data position, so a selection
            // that came from the binding is not pushed into it again.
            if (this.dataSource != null && selectionChangeMode != BetterListViewSelectionChangeMode.DataBinding)
                this.SyncDataPositionToSelection();
        }

        /// <summary>
        /// Replaces the focus anchor, which may be a group or an item. It then requests repaints of
        /// the old and new focused element, raises FocusedItemChanged and sends an accessibility
        /// Focus event for a newly focused item.
        /// </summary>
        internal void UpdateFocusedItem(SelectionTarget value, BetterListViewSelectionChangeMode selectionChangeMode)
        {
            var oldValue = this.SelectionAnchor;
            if (value == oldValue)
                return;
            switch (selectionChangeMode)
            {
                // Only keyboard-driven focus changes turn the focus rectangle on. Every other mode
                // leaves FocusRectangleShown as it was.
                case BetterListViewSelectionChangeMode.Keyboard:
                    {
                        this.FocusRectangleShown = true;
                        break;
                    }
            }
            // The as-casts leave exactly the non-matching variable null. The sub-item index
            // becomes -1 when the element is not an item, for example when a group is focused.
            var oldFocusedGroup = this.selectionAnchor.Element as BetterListViewGroup;
            var newFocusedGroup = value.Element as BetterListViewGroup;
            var oldFocusedItem = this.selectionAnchor.Element as BetterListViewItem;
            var newFocusedItem = value.Element as BetterListViewItem;
            var oldFocusedSubItemIndex = oldFocusedItem != null ? this.selectionAnchor.SubItemIndex : -1;
            var newFocusedSubItemIndex = newFocusedItem != null ? value.SubItemIndex : -1;
            // The arguments are built from selectionAnchor before it is overwritten on the next
            // line.
            var args = new BetterListViewFocusedItemChangedEventArgs(oldFocusedGroup, oldFocusedItem, oldFocusedSubItemIndex, newFocusedGroup, newFocusedItem, newFocusedSubItemIndex);
            this.selectionAnchor = value;
            var singleBoundary = this.LayoutItemsCurrent.SingleBoundary;
            // Old elements are repainted only if they still belong to this list view. The new
            // elements are always repainted.
            if (oldFocusedGroup != null && ReferenceEquals(oldFocusedGroup.ListView, this))
            {
                var b = ((IBetterListViewLayoutElementDisplayable)oldFocusedGroup).LayoutBounds.BoundsOuterExtended;
                b.Offset(this.ItemPositionOffset);
                this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, b);
            }
            if (newFocusedGroup != null)
            {
                var b = ((IBetterListViewLayoutElementDisplayable)newFocusedGroup).LayoutBounds.BoundsOuterExtended;
                b.Offset(this.ItemPositionOffset);
                this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, b);
            }
            if (oldFocusedItem != null && ReferenceEquals(oldFocusedItem.ListView, this))
            {
                var b = ((IBetterListViewLayoutElementDisplayable)oldFocusedItem).LayoutBounds.BoundsOuterExtended;
                b.Offset(this.ItemPositionOffset);
                // As in UpdateSelection, items in SingleBoundary layouts get one extra pixel above
                // and below. Groups never do.
                if (singleBoundary)
                    b = new Rectangle(b.Left, b.Top - 1, b.Width, b.Height + 2);
                this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, b);
            }
            if (newFocusedItem != null)
            {
                var b = ((IBetterListViewLayoutElementDisplayable)newFocusedItem).LayoutBounds.BoundsOuterExtended;
                b.Offset(this.ItemPositionOffset);
                if (singleBoundary)
                    b = new Rectangle(b.Left, b.Top - 1, b.Width, b.Height + 2);
                this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, b);
            }
            // The event is raised after the anchor is stored and the repaints are requested, so
            // handlers reading SelectionAnchor see the new value.
            this.OnFocusedItemChanged(args);
            if (newFocusedItem != null && newFocusedItem.ListView != null)
            {
                var accId = AccessibleChildIds.GetChildId(newFocusedItem);
                // In DetailsColumns view the focused sub-item index is sent as an extra argument.
                // Other views report only the item.
                if (this.ViewInternal == BetterListViewViewInternal.DetailsColumns)
                    this.AccessibilityNotifyClients(AccessibleEvents.Focus, accId, newFocusedSubItemIndex);
                else
                    this.AccessibilityNotifyClients(AccessibleEvents.Focus, accId);
            }
        }

        /// <summary>
        /// Records which column header, item and group the pointer is over. With
        /// OptimizedInvalidation it repaints only the elements whose visible state changed; without
        /// it, the whole control is redrawn. The repaint requests are issued before hitTestInfo is
        /// replaced, and the event carries both values.
        /// </summary>
        internal void UpdateHitTest(BetterListViewHitTestInfo value)
        {
            var oldValue = this.HitTestInfo;
            if (value == oldValue)
                return;
            // Column header bounds are shifted by ContentOrigin, while item and group bounds are
            // shifted by ItemPositionOffset.
            var headerOffset = this.ContentOrigin;
            var itemOffset = this.ItemPositionOffset;
            if (this.OptimizedInvalidation)
            {
                var oldColumnHeader = oldValue.ColumnHeader;
                var newColumnHeader = value.ColumnHeader;
                BetterListViewColumnHeaderStateInfo oldColumnHeaderStateInfo;
                BetterListViewColumnHeaderStateInfo newColumnHeaderStateInfo;
                if (oldColumnHeader != null)
                {
                    var states = oldValue.ColumnHeaderStateInfo;
                    BetterListViewColumnHeaderState state;
                    // Hot is folded into Normal, and other states and the sort order are kept.
                    // Example: old Hot and new Normal both become Normal, so they compare equal,
                    // and no repaint happens unless ColumnHeaderHot tracking is on.
                    state = states.ColumnHeaderState == BetterListViewColumnHeaderState.Normal || states.ColumnHeaderState == BetterListViewColumnHeaderState.Hot ? BetterListViewColumnHeaderState.Normal : states.ColumnHeaderState;
                    oldColumnHeaderStateInfo = new BetterListViewColumnHeaderStateInfo(state, states.SortOrder);
                }
                else
                {
                    oldColumnHeaderStateInfo = BetterListViewColumnHeaderStateInfo.Empty;
                }
                if (newColumnHeader != null)
                {
                    var states = value.ColumnHeaderStateInfo;
                    BetterListViewColumnHeaderState state;
                    state = states.ColumnHeaderState == BetterListViewColumnHeaderState.Normal || states.ColumnHeaderState == BetterListViewColumnHeaderState.Hot ? BetterListViewColumnHeaderState.Normal : states.ColumnHeaderState;
                    newColumnHeaderStateInfo = new BetterListViewColumnHeaderStateInfo(state, states.SortOrder);
                }
                else
                {
                    newColumnHeaderStateInfo = BetterListViewColumnHeaderStateInfo.Empty;
                }
                // A repaint happens when header hot tracking is enabled, or when the normalized
                // states differ, for example when a pressed state appears.
                if ((this.HotTracking & BetterListViewHotTracking.ColumnHeaderHot) == BetterListViewHotTracking.ColumnHeaderHot || !(oldColumnHeaderStateInfo == newColumnHeaderStateInfo))
                {
                    Rectangle oldColumnHeaderBounds;
                    Rectangle newColumnHeaderBounds;
                    if (oldColumnHeader != null)
                    {
                        oldColumnHeaderBounds = ((IBetterListViewLayoutElementDisplayable)oldColumnHeader).LayoutBounds.BoundsOuter;
                        oldColumnHeaderBounds.Offset(headerOffset);
                    }
                    else
                    {
                        oldColumnHeaderBounds = Rectangle.Empty;
                    }
                    if (newColumnHeader != null)
                    {
                        newColumnHeaderBounds = ((IBetterListViewLayoutElementDisplayable)newColumnHeader).LayoutBounds.BoundsOuter;
                        newColumnHeaderBounds.Offset(headerOffset);

                    }
                    else
                    {
                        newColumnHeaderBounds = Rectangle.Empty;
                    }
                    // When the pointer moved to a different header, both the old and the new
                    // header are repainted. When it stays on the same header, one repaint is
                    // enough.
                    if (!ReferenceEquals(oldColumnHeader, newColumnHeader))
                    {
                        if (oldColumnHeader != null)
                            this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, oldColumnHeaderBounds);
                        if (newColumnHeader != null)
                            this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, newColumnHeaderBounds);
                    }
                    else
                    {
                        if (oldColumnHeader != null)
                            this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, oldColumnHeaderBounds);
                    }
                }

                // ItemSelection takes precedence over ItemDisplay as the item whose state is
                // compared and repainted.
                var oldItem = oldValue.ItemSelection ?? oldValue.ItemDisplay;
                var newItem = value.ItemSelection ?? value.ItemDisplay;
                BetterListViewItemStateInfo oldItemStateInfo;
                BetterListViewItemStateInfo newItemStateInfo;
                if (oldItem != null)
                {
                    var states = oldValue.ItemStateInfo;
                    // The item state is forced to Normal, so only the expand-button and check-box
                    // states decide whether the item changed, unless ItemHot tracking is on.
                    oldItemStateInfo = new BetterListViewItemStateInfo(BetterListViewItemState.Normal, states.ExpandButtonState, states.CheckBoxStates);

                }
                else
                {
                    oldItemStateInfo = BetterListViewItemStateInfo.Empty;
                }
                if (newItem != null)
                {
                    var states = value.ItemStateInfo;
                    newItemStateInfo = new BetterListViewItemStateInfo(BetterListViewItemState.Normal, states.ExpandButtonState, states.CheckBoxStates);
                }
                else
                {
                    newItemStateInfo = BetterListViewItemStateInfo.Empty;
                }
                if ((this.HotTracking & BetterListViewHotTracking.ItemHot) == BetterListViewHotTracking.ItemHot || !(oldItemStateInfo == newItemStateInfo))
                {
                    Rectangle oldItemBounds;
                    Rectangle newItemBounds;
                    if (oldItem != null)
                    {
                        // Item bounds come from GetBoundsCurrent rather than from the raw layout
                        // bounds used for headers.
                        oldItemBounds = this.GetBoundsCurrent(oldItem);
                        oldItemBounds.Offset(itemOffset);
                    }
                    else
                    {
                        oldItemBounds = Rectangle.Empty;
                    }
                    if (newItem != null)
                    {
                        newItemBounds = this.GetBoundsCurrent(newItem);
                        newItemBounds.Offset(itemOffset);
                    }
                    else
                    {
                        newItemBounds = Rectangle.Empty;
                    }
                    if (!ReferenceEquals(oldItem, newItem))
                    {
                        if (oldItem != null)
                            this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, oldItemBounds);
                        if (newItem != null)
                            this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, newItemBounds);
                    }
                    else
                    {
                        if (oldItem != null)
                            this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, oldItemBounds);
                    }
                }

                // Groups follow the same pattern, with only the expand-button state compared after
                // the group state is forced to Normal.
                var oldGroup = oldValue.Group;
                var newGroup = value.Group;
                BetterListViewGroupStateInfo oldGroupStateInfo;
                BetterListViewGroupStateInfo newGroupStateInfo;
                if (oldGroup != null)
                {
                    var states = oldValue.GroupStateInfo;
                    oldGroupStateInfo = new BetterListViewGroupStateInfo(BetterListViewGroupState.Normal, states.ExpandButtonState);
                }
                else
                {
                    oldGroupStateInfo = BetterListViewGroupStateInfo.Empty;
                }
                if (newGroup != null)
                {
                    var states = value.GroupStateInfo;
                    newGroupStateInfo = new BetterListViewGroupStateInfo(BetterListViewGroupState.Normal, states.ExpandButtonState);
                }
                else
                {
                    newGroupStateInfo = BetterListViewGroupStateInfo.Empty;
                }
                if ((this.HotTracking & BetterListViewHotTracking.GroupHot) == BetterListViewHotTracking.GroupHot || !(oldGroupStateInfo == newGroupStateInfo))
                {
                    Rectangle oldGroupBounds;
                    Rectangle newGroupBounds;
                    if (oldGroup != null)
                    {
                        // Group layout bounds are cast to BetterListViewGroupBounds to reach
                        // BoundsSelection. Any other layout-bounds type would throw
                        // InvalidCastException here.
                        oldGroupBounds = ((BetterListViewGroupBounds)((IBetterListViewLayoutElementDisplayable)oldGroup).LayoutBounds).BoundsSelection;
                        oldGroupBounds.Offset(itemOffset);
                    }
                    else
                    {
                        oldGroupBounds = Rectangle.Empty;
                    }
                    if (newGroup != null)
                    {
                        newGroupBounds = ((BetterListViewGroupBounds)((IBetterListViewLayoutElementDisplayable)newGroup).LayoutBounds).BoundsSelection;
                        newGroupBounds.Offset(itemOffset);
                    }
                    else
                    {
                        newGroupBounds = Rectangle.Empty;
                    }
                    if (!ReferenceEquals(oldGroup, newGroup))
                    {
                        if (oldGroup != null)
                            this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, oldGroupBounds);
                        if (newGroup != null)
                            this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, newGroupBounds);
                    }
                    else
                    {
                        if (oldGroup != null)
                            this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, oldGroupBounds);
                    }
                }
            }
            else
            {
                // Without optimized invalidation, any hit-test change redraws the whole control.
                this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
            }
            this.hitTestInfo = value;
            this.OnHitTestChanged(new BetterListViewHitTestChangedEventArgs(oldValue, value));
        }

        protected override void OnHandleCreated(EventArgs eventArgs)
        {
            base.OnHandleCreated(eventArgs);
            // Postponed calls are skipped while no handle exists, so any that were queued earlier
            // are run now with the Any timing.
            this.ProcessPostponedCalls(PostponedCallTiming.Any);
        }

        /// <summary>
        /// Performs the pending layout, scrolling and drawing work described by the current invalidation info.
        /// </summary>
        private void ProcessInvalidation()
        {
            // The level comparisons below use >=, so a higher level also runs every stage gated by
            // a lower one. Setup alone additionally rebuilds the collections first.
            var value = this.InvalidationInfo;
            if (value.Level == BetterListViewInvalidationLevel.Setup)
                this.RebuildCollections();
            // Check focus change.
            var anchorElement = this.SelectionAnchor.Element as IBetterListViewStateElement;
            // A focus anchor whose Selection flag is false is cleared before layout, so
            // FocusedItemChanged fires with the UserCode mode.
            if (anchorElement != null && !anchorElement.Selection)
                this.UpdateFocusedItem(SelectionTarget.Empty, BetterListViewSelectionChangeMode.UserCode);
            // Calculate layout.
            while (true)
            {
                if (this.InvalidationInfo.Level >= BetterListViewInvalidationLevel.MeasureElements)
                    this.RecalculateLayout(this.HScrollBarVisible, this.VScrollBarVisible);
                try
                {
                    this.BeginUpdate();
                    if (this.TryInvokePostponedCall(BetterListViewPostponedCallType.AutoResizeColumns, PostponedCallTiming.Layout))
                        continue;
                }
                finally
                {
                    this.EndUpdate(true);
                }
                break;
            }
            // Content is measured only after the layout loop has settled the column widths.
            if (this.InvalidationInfo.Level >= BetterListViewInvalidationLevel.MeasureContent)
                this.MeasureContent();
            // Position change check.
            if ((this.InvalidationInfo.Flags & BetterListViewInvalidationFlags.Position) == BetterListViewInvalidationFlags.Position &&
                this.ApplyLayout())
            {
                // The Position flag is cleared only when ApplyLayout returns true; otherwise it
                // stays set for a later pass.
                this.InvalidationInfo = new BetterListViewInvalidationInfo(this.InvalidationInfo.Level, this.InvalidationInfo.Flags & ~(BetterListViewInvalidationFlags.Position), this.InvalidationInfo.Region);
            }
            // Check scrollbars.
            if (this.InvalidationInfo.Level >= BetterListViewInvalidationLevel.Scroll)
                this.UpdateScrollBars();
            // Ensure-visible runs after the scroll bars are updated, with Scroll timing, so
            // scrolling uses the current scroll ranges.
            this.TryInvokePostponedCall(BetterListViewPostponedCallType.EnsureVisible, PostponedCallTiming.Scroll);
            if (this.InvalidationInfo.Level >= BetterListViewInvalidationLevel.Adjust)
                this.RebuildLayout();
            // Drawing is skipped while the control is hidden. The Draw flag then stays set, so the
            // redraw happens on a later pass once the control is visible.
            if ((this.InvalidationInfo.Flags & BetterListViewInvalidationFlags.Draw) == BetterListViewInvalidationFlags.Draw &&
            this.Visible)
            {
                this.DrawingRedraw();
                this.InvalidationInfo = new BetterListViewInvalidationInfo(this.InvalidationInfo.Level, this.InvalidationInfo.Flags & ~(BetterListViewInvalidationFlags.Draw), this.InvalidationInfo.Region);
            }
        }

        /// <summary>
        /// Stores a callback to be invoked later; column auto-resize requests are merged into the pending one.
        /// </summary>
        private void PostponeCall(BetterListViewPostponedCallType type, Delegate newCallback, object[] newCallbackParams, PostponedCallTiming minLevel)
        {
            // Any type other than AutoResizeColumns replaces a pending call of the same type. A
            // second AutoResizeColumns request is merged into the pending one; the pending call
            // keeps its own delegate and timing, and the new callback and minLevel are dropped.
            var oldCallbackExists = this.postponedCalls.ContainsKey(type);
            if (!oldCallbackExists || type != BetterListViewPostponedCallType.AutoResizeColumns)
            {
                this.postponedCalls[type] = new PostponedCall(newCallback, newCallbackParams, minLevel);
            }
            else
            {
                // Merge the columns into the pending call.
                var oldColumns = (Dictionary<BetterListViewColumnHeader, BetterListViewColumnHeaderAutoResizeStyle>)this.postponedCalls[type].CallCustomParameters[0];
                // The first parameter of both calls must be the column-to-style dictionary, or the
                // casts throw InvalidCastException.
                var newColumns = (Dictionary<BetterListViewColumnHeader, BetterListViewColumnHeaderAutoResizeStyle>)newCallbackParams[0];
                foreach (var newColumn in newColumns)
                {
                    var header = newColumn.Key;
                    var style = newColumn.Value;
                    // Remove followed by Add lets the newer style win without a duplicate-key
                    // exception. Example: pending {A: x} merged with {A: y, B: z} becomes {A: y,
                    // B: z}.
                    oldColumns.Remove(header);
                    oldColumns.Add(header, style);
                }
            }
        }

        /// <summary>
        /// Invokes every postponed call whose timing allows it.
        /// </summary>
        private void ProcessPostponedCalls(PostponedCallTiming timing)
        {
            // Nothing runs while updating or before the handle exists. OnHandleCreated calls this
            // again once a handle is available.
            if (this.IsUpdating || !this.IsHandleCreated)
                return;
            // Enum.GetValues returns the types in ascending value order, which fixes the order in
            // which pending calls of different types run.
            foreach (var type in (BetterListViewPostponedCallType[])Enum.GetValues(typeof(BetterListViewPostponedCallType)))
            {
                this.TryInvokePostponedCall(type, timing);
            }
        }

        /// <summary>
        /// Calls the postponed callback with its parameters if its timing is not later than the specified one.
        /// </summary>
        private bool TryInvokePostponedCall(BetterListViewPostponedCallType type, PostponedCallTiming timing)
        {
            // Control.Invoke needs a window handle, so the call stays queued until one exists.
            if (!this.IsHandleCreated)
                return false;
            PostponedCall info;
            if (!this.postponedCalls.TryGetValue(type, out info))
                return false;
            // A call queued for a later stage than the current timing is left pending.
            if (info.MinLevel > timing)
                return false;
            // The entry is removed before invoking, so a callback that postpones a call of its own
            // type stores a new entry rather than having it deleted.
            this.postponedCalls.Remove(type);
            // Control.Invoke runs the callback synchronously on the control's thread.
            this.Invoke(info.Call, info.CallCustomParameters);
            return true;
        }

        #region SelectionChanges
        /// <summary>
        /// Requests a repaint of the area affected by an interaction state. Column states use the
        /// header bounds, check states use the item, and drag and drag-selection states use the
        /// union of their elements whose Selection flag is set. Normal repaints nothing, and any
        /// other state repaints ClientRectangleInner.
        /// </summary>
        private void InvalidateStateRegion(InteractionState state)
        {
            Rectangle bounds = Rectangle.Empty;
            switch (state.State)
            {
                case BetterListViewState.ColumnSelection:
                    {
                        bounds = ((IBetterListViewLayoutElementDisplayable)state.ColumnTracking.ColumnHeader).LayoutBounds.BoundsOuter;
                        break;
                    }
                case BetterListViewState.ColumnBeforeResize:
                    {
                        bounds = ((IBetterListViewLayoutElementDisplayable)state.ColumnResize.ColumnHeader).LayoutBounds.BoundsOuter;
                        break;
                    }
                case BetterListViewState.ColumnReorder:
                    {
                        bounds = this.ColumnHeaderBounds;
                        break;
                    }
                case BetterListViewState.ItemBeforeCheckKeyboard:
                case BetterListViewState.ItemBeforeCheckMouse:
                    {
                        bounds = this.GetBoundsCurrent(state.CheckData.SubItem.Item);
                        break;
                    }
                case BetterListViewState.ItemBeforeDrag:
                case BetterListViewState.ItemDrag:
                    {
                        // The first selected element sets the bounds and each further one is
                        // unioned in, so an empty starting rectangle never inflates the result.
                        // Elements whose Selection flag is false are ignored.
                        foreach (var i in state.DragDropData.Items)
                        {
                            if (((IBetterListViewStateElement)i).Selection)
                            {
                                var itemBounds = this.GetBoundsCurrent(i);
                                bounds = bounds.IsEmpty ? itemBounds : Rectangle.Union(bounds, itemBounds);
                            }
                        }
                        break;
                    }
                case BetterListViewState.ItemBeforeSelection:
                case BetterListViewState.ItemSelection:
                    {
                        // For a drag selection, groups use their extended outer bounds and items
                        // use GetBoundsCurrent, and both are merged into the same rectangle.
                        foreach (var i in state.DragSelection.Groups)
                        {
                            if (((IBetterListViewStateElement)i).Selection)
                            {
                                var elementBounds = ((IBetterListViewLayoutElementDisplayable)i).LayoutBounds.BoundsOuterExtended;
                                bounds = bounds.IsEmpty ? elementBounds : Rectangle.Union(bounds, elementBounds);
                            }
                        }
                        foreach (var i in state.DragSelection.Items.Keys)
                        {
                            if (((IBetterListViewStateElement)i).Selection)
                            {
                                var itemBounds = this.GetBoundsCurrent(i);
                                bounds = bounds.IsEmpty ? itemBounds : Rectangle.Union(bounds, itemBounds);
                            }
                        }
                        break;
                    }
                case BetterListViewState.Normal:
                    break;
                default:
                    bounds = this.ClientRectangleInner;
                    break;
            }
            // An empty result, from the Normal state or from nothing selected, requests no
            // repaint. All other bounds, including header and client rectangles, are shifted by
            // ItemPositionOffset.
            if (!bounds.IsEmpty)
            {
                bounds.Offset(this.ItemPositionOffset);
                this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw, bounds);
            }
        }
        #endregion
    }
}
