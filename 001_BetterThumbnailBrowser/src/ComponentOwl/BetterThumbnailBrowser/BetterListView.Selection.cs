/*
 * Handles selection for the list view. ComputeSelectionChange turns modifier keys and a hit
 * element into selection flags, and ApplySelection resolves those flags against the current
 * SelectionState into a new set of selected items, a focused element and an anchor, which it
 * returns through ref parameters. During a rubber-band drag, GetSelectionRectangle and
 * SelectByDragRectangle combine the items selected when the drag began with what the rectangle
 * covers, and RaiseSelectedItemsChanged reports the net difference against an earlier snapshot.
 * GetItemsInRange turns two endpoints, items or groups, into the items between them in selection
 * order. ScrollToLayoutTarget and GetScrollDelta bring elements into view, while RefreshView and
 * SetInteractionState decide when redraws happen.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Drawing.Printing;
    using System.Drawing.Imaging;
    using System.Drawing.Design;
    using System.Drawing.Text;

    public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>
    {
        #region Properties

        /// <summary>
        /// These are internal read-only views of the interaction, selection, anchor and hit-test
        /// fields, so other code can read the state these methods maintain without replacing it.
        /// </summary>
        internal InteractionState InteractionState { get { return this.interactionState; } }
        internal SelectionState SelectionResult { get { return this.selectionResult; } }
        internal SelectionTarget SelectionAnchor { get { return this.selectionAnchor; } }
        internal BetterListViewHitTestInfo HitTestInfo { get { return this.hitTestInfo; } }

        #endregion Properties 

        #region Methods

        /// <summary>
        /// Builds the rubber-band rectangle in client coordinates between the point where the drag
        /// started and the current mouse point. The current point is clamped into BoundsContent.
        /// The start point is shifted by however far the view has scrolled since the drag began, so
        /// the rectangle stays tied to the same content while scrolling.
        /// </summary>
        private Rectangle GetSelectionRectangle(Point newPosition)
        {
            ColumnHeadersState dragSelection = this.InteractionState.DragSelection;
            Rectangle selectionBounds = this.BoundsContent;
            Point scrollOrigin = this.ScrollOrigin;

            // Clamp to the last inclusive pixel (Right - 1, Bottom - 1). For content bounds 0..200
            // wide, a mouse at X = 250 gives x1 = 199 and a mouse at X = -5 gives x1 = 0.
            int x1 = Math.Min(Math.Max(newPosition.X, selectionBounds.Left), selectionBounds.Right - 1);
            int y1 = Math.Min(Math.Max(newPosition.Y, selectionBounds.Top), selectionBounds.Bottom - 1);
            // The start point is not clamped. Example: a drag started at Y = 20 with vertical
            // scroll origin 0. After scrolling to 30, the start sits at 20 + (0 - 30) = -10, above
            // the visible area.
            int x2 = dragSelection.StartPosition.X + (dragSelection.StartScrollPosition.X - scrollOrigin.X);
            int y2 = dragSelection.StartPosition.Y + (dragSelection.StartScrollPosition.Y - scrollOrigin.Y);
            // Width and height count both end pixels, so a drag that has not moved gives a 1 x 1
            // rectangle. For example, x1 = 50 and x2 = 10 give X = 10 and Width = 41.
            return new Rectangle(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x1 - x2) + 1, Math.Abs(y1 - y2) + 1);
        }

        /// <summary>
        /// Translates a click or key press and its modifier keys into selection flags, then passes
        /// them to ApplySelection. Shift means a range from the focused element to hit, Control
        /// toggles, and plain input resets the selection to hit.
        /// </summary>
        private void ComputeSelectionChange(BetterListViewElementBase hit, bool controlKey, bool shiftKey, global::SelectionFlags flags, BetterListViewSelectionChangeMode reason, ref SelectionState selection, ref SelectionTarget anchor)
        {
            if (shiftKey)
            {
                flags |= global::SelectionFlags.SelectionRange;

                // With Shift+Control, the range is added or removed depending on whether the
                // focused element (the range start) is currently selected, so the whole range
                // takes on the state of its start. In single-select mode with an existing
                // selection, it resets instead.
                if (controlKey)
                {
                    bool isSelected;
                    bool hasSelection;
                    GetSelectionState(selection, selection.FocusedElement, out isSelected, out hasSelection);

                    if (isSelected)
                        flags |= global::SelectionFlags.SelectionAdd;
                    else if (this.MultiSelect == false && hasSelection)
                        flags |= global::SelectionFlags.SelectionReset;
                    else
                        flags |= global::SelectionFlags.SelectionRemove;
                }
                else
                    flags |= global::SelectionFlags.SelectionReset;
            }
            else if (controlKey)
            {
                bool isSelected;
                bool hasSelection;
                // Control alone tests the hit element rather than the focused one. A selected hit
                // is removed and an unselected hit is added. When single-select already has a
                // selection, it resets so that at most one item stays selected.
                GetSelectionState(selection, hit, out isSelected, out hasSelection);

                // These are plain assignments, so any flags the caller passed in, such as
                // AnchorUpdate or SearchReset, are replaced here rather than combined as in the
                // other branches.
                if (isSelected)
                    flags = global::SelectionFlags.SelectionRemove;
                else if (this.MultiSelect == false && hasSelection)
                    flags = global::SelectionFlags.SelectionReset;
                else
                    flags = global::SelectionFlags.SelectionAdd;

                flags |= global::SelectionFlags.FocusUpdate;
            }
            else
                flags |= global::SelectionFlags.SelectionReset | global::SelectionFlags.FocusUpdate;

            // ApplySelection receives the same ref parameters, so its result reaches this method's
            // caller directly.
            this.ApplySelection(hit, flags, reason, ref selection, ref anchor);
        }

        /// <summary>
        /// Computes a complete new selection from the current one, the hit element and the flags,
        /// and writes it back through selection. The anchor is replaced only when AnchorUpdate is
        /// set. The result holds the chosen items, the groups CollectGroups derives from them, and
        /// the focused element.
        /// </summary>
        private void ApplySelection(
            BetterListViewElementBase hit,
            global::SelectionFlags flags,
            BetterListViewSelectionChangeMode reason,
            ref SelectionState selection,
            ref SelectionTarget anchor)
        {
            bool updateAnchor = (flags & global::SelectionFlags.AnchorUpdate) == global::SelectionFlags.AnchorUpdate;
            bool selectionReset = (flags & global::SelectionFlags.SelectionReset) == global::SelectionFlags.SelectionReset;
            bool selectionRange = (flags & global::SelectionFlags.SelectionRange) == global::SelectionFlags.SelectionRange;
            bool selectionAdd = (flags & global::SelectionFlags.SelectionAdd) == global::SelectionFlags.SelectionAdd;
            bool selectionRemove = (flags & global::SelectionFlags.SelectionRemove) == global::SelectionFlags.SelectionRemove;
            bool focusUpdate = (flags & global::SelectionFlags.FocusUpdate) == global::SelectionFlags.FocusUpdate;
            bool searchReset = (flags & global::SelectionFlags.SearchReset) == global::SelectionFlags.SearchReset;

            // Add, Remove and Reset are mutually exclusive, and these guards reject any flag set
            // that combines two of them.
            Guard.RequireBoolFalse(selectionAdd & selectionRemove, EmbeddedStrings.LookupString(26915));
            Guard.RequireBoolFalse(selectionAdd & selectionReset, EmbeddedStrings.LookupString(22262));
            Guard.RequireBoolFalse(selectionRemove & selectionReset, EmbeddedStrings.LookupString(22171));

            // Starts empty, and each branch below fills it with the whole new selection rather
            // than a delta. When none of Range, Reset, Add or Remove is set, it stays empty and
            // the resulting state has no selected items.
            BetterListViewItemSet selectedElements = new BetterListViewItemSet();
            // The range start is the focused element. Without one, it falls back to the anchor. A
            // group anchor gives the first group when groups are shown, or otherwise
            // displayItems[0]; an item anchor gives the anchor's element.
            BetterListViewElementBase focusElement = selection.FocusedElement;
            if (focusElement == null)
            {
                if (anchor.IsGroup)
                {
                    focusElement = this.ShowGroups && this.groupList.Count != 0 ? this.groupList[0] : null;
                    if (focusElement == null)
                        focusElement = this.displayItems[0];
                }
                else
                    focusElement = anchor.Element;
            }

            // A range covers the items between the range start and hit in selection order, as
            // computed by GetItemsInRange.
            if (selectionRange)
            {
                // The guards forbid Add or Remove together with Reset, so in this branch the range
                // becomes the entire new selection.
                if (selectionReset)
                {
                    if (MultiSelect)
                    {
                        ReadOnlyCollection<BetterListViewItem> range = this.GetItemsInRange(focusElement, hit);
                        if (selectionAdd)
                            selectedElements.AddRange(range);
                        else
                        {
                            if (!selectionRemove)
                                selectedElements.AddRange(range);
                        }
                    }
                    else
                    {
                        // In single-select mode a range collapses to hit alone, and only when hit
                        // is an item; a group hit selects nothing here.
                        if (!selectionRemove)
                        {
                            BetterListViewItem item = hit as BetterListViewItem;
                            if (item != null)
                                selectedElements.Add(item);
                        }
                    }
                }
                else
                {
                    // Without Reset, the range is merged into or cut out of the existing
                    // selection. For example, with {A, B} selected and a range of {B, C, D}, Add
                    // gives {A, B, C, D} and Remove gives {A}.
                    if (MultiSelect)
                    {
                        ReadOnlyCollection<BetterListViewItem> range = this.GetItemsInRange(focusElement, hit);
                        if (selectionAdd)
                        {
                            selectedElements.AddRange(selection.SelectionOrder.Keys);
                            selectedElements.AddRange(range);
                        }
                        else if (selectionRemove)
                        {
                            selectedElements.AddRange(selection.SelectionOrder.Keys);
                            selectedElements.RemoveRange(range);
                        }
                        else
                            selectedElements.AddRange(range);
                    }
                    else
                    {
                        if (!selectionRemove)
                        {
                            BetterListViewItem item = hit as BetterListViewItem;
                            if (item != null)
                                selectedElements.Add(item);
                        }
                    }
                }
            }
            else if (selectionReset)
            {
                // On Reset, hit alone becomes the selection. A group hit contributes its items
                // only in multi-select mode, so in single-select a group click leaves nothing
                // selected.
                BetterListViewItem item = hit as BetterListViewItem;
                if (item != null)
                    selectedElements.Add(item);

                // group has been clicked
                if (MultiSelect)
                {
                    BetterListViewGroup group = hit as BetterListViewGroup;
                    if (group != null)
                        selectedElements.AddRange(group.GetItems(this));
                }
            }
            else if (selectionAdd)
            {
                // Add and Remove start from the current selection (the SelectionOrder keys) and
                // change only hit, or every item of a hit group in multi-select mode.
                selectedElements.AddRange(selection.SelectionOrder.Keys);
                BetterListViewItem item = hit as BetterListViewItem;
                if (item != null)
                    selectedElements.Add(item);

                // group has been clicked
                if (MultiSelect)
                {
                    BetterListViewGroup group = hit as BetterListViewGroup;
                    if (group != null)
                        selectedElements.AddRange(group.GetItems(this));
                }
            }
            else if (selectionRemove)
            {
                selectedElements.AddRange(selection.SelectionOrder.Keys);
                BetterListViewItem item = hit as BetterListViewItem;
                if (item != null)
                    selectedElements.Remove(item);

                // group has been clicked
                if (MultiSelect)
                {
                    BetterListViewGroup group = hit as BetterListViewGroup;
                    if (group != null)
                        selectedElements.RemoveRange(group.GetItems(this));
                }
            }

            // Focus moves only onto items; hitting a group leaves the focused element where it
            // was.
            if (focusUpdate && hit is BetterListViewItem)
                focusElement = hit;

            // The anchor is rebuilt only when hit differs from the current anchor element. An item
            // anchor gets 0 as its second argument, and any non-item hit is cast to a group.
            if (updateAnchor && !object.ReferenceEquals(hit, anchor.Element))
            {
                if (hit is BetterListViewItem)
                    anchor = new SelectionTarget((BetterListViewItem)hit, 0);
                else
                    anchor = new SelectionTarget((BetterListViewGroup)hit);

                // Keyboard-driven changes make the focus rectangle visible, both when the anchor
                // moves and, below, when the set of selected items changes.
                if (reason == BetterListViewSelectionChangeMode.Keyboard)
                    this.FocusRectangleShown = true;
            }

            if (searchReset)
                this.ResetTypeAhead();

            // Compares by content, so the same items in a different order count as unchanged.
            if (!(selectedElements.EqualsContent(new ComponentOwl.BetterThumbnailBrowser.Collections.Set<BetterListViewItem>(selection.SelectionOrder.Keys))))
            {
                if (reason == BetterListViewSelectionChangeMode.Keyboard)
                    this.FocusRectangleShown = true;
            }
        
            // The caller's SelectionState is replaced as a whole. The new selection leaves this
            // method only through this ref parameter.
            selection = new SelectionState(this.CollectGroups(selectedElements), selectedElements, focusElement);
        }

        /// <summary>
        /// Scrolls so a target becomes visible. The target is a single element (item, group or
        /// sub-item), a list of items, or a raw rectangle, checked in that order. All scrolling
        /// happens between BeginUpdate and EndUpdate, and off is passed on to EndUpdate.
        /// </summary>
        private void ScrollToLayoutTarget(EnsureVisibleData target, bool off)
        {
            Rectangle bounds = this.BoundsContent;
            // With no visible content area there is nothing to scroll into. This returns before
            // BeginUpdate, so no EndUpdate is owed.
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;

            try
            {
                this.BeginUpdate();

                Rectangle currentSelectionFrame = Rectangle.Empty;
                int scrollCornerX;
                int scrollCornerY;

                if (target.LayoutElement != null)
                {
                    BetterListViewItem item = target.LayoutElement as BetterListViewItem;
                    BetterListViewGroup group = target.LayoutElement as BetterListViewGroup;
                    BetterListViewSubItem subItem = target.LayoutElement as BetterListViewSubItem;

                    // Any other element type is rejected with an ArgumentException that names the
                    // type.
                    if (item == null && group == null && subItem == null)
                        throw new ArgumentException(String.Format(EmbeddedStrings.LookupString(22189), target.LayoutElement.GetType().FullName));

                    // Elements owned by another list view, or by none, are ignored without
                    // scrolling.
                    if ((item != null && !object.ReferenceEquals(item.ListView, this)) ||
                        (group != null && !object.ReferenceEquals(group.ListView, this)) ||
                        (subItem != null && !object.ReferenceEquals(subItem.ListView, this)))
                        return;

                    if (item != null)
                    {
                        Rectangle itemFrame = ((IBetterListViewLayoutElementDisplayable)item).LayoutBounds.BoundsOuterExtended;
                        
                        // For a child item, the frame is widened horizontally to span the root
                        // item's left and right edges while keeping the child's own top and
                        // height. For example, a root at X 0..300 and a child at X 40..200, Y
                        // 120..140 give a frame of X 0..300, Y 120..140.
                        BetterListViewItem root = item;
                        while (root.Parent != null)
                            root = root.Parent;

                        if (object.ReferenceEquals(item, root))
                            currentSelectionFrame = ((IBetterListViewLayoutElementDisplayable)item).LayoutBounds.BoundsOuterExtended;
                        else
                        {
                            Rectangle rootFrame = ((IBetterListViewLayoutElementDisplayable)root).LayoutBounds.BoundsOuterExtended;

                            int left = Math.Min(rootFrame.Left, itemFrame.Left);
                            int right = Math.Max(rootFrame.Right, itemFrame.Right);
                            currentSelectionFrame = new Rectangle(left, itemFrame.Top, right - left, itemFrame.Height);
                        }
                    }
                    else if (group != null)
                        currentSelectionFrame = ((BetterListViewGroupBounds)((IBetterListViewLayoutElementDisplayable)group).LayoutBounds).BoundsSelection;
                    else
                    {
                        BetterListViewItem owner = subItem.Item;
                        // A sub-item with no owning item, or whose index has no laid-out sub-item
                        // bounds, leaves the view unchanged.
                        if (owner == null)
                            return;

                        BetterListViewItemBounds itemBounds = (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)owner).LayoutBounds;
                        if (subItem.Index >= itemBounds.SubItemBounds.Count)
                            return;

                        currentSelectionFrame = itemBounds.SubItemBounds[subItem.Index].BoundsOuter;
                    }
                    // Layout bounds are shifted by ItemPositionOffset to share a coordinate space
                    // with BoundsContent, which the deltas below compare against.
                    currentSelectionFrame.Offset(this.ItemPositionOffset);
                }
                else if (target.LayoutElements != null)
                {
                    // The whole list is ignored if any item belongs to a different list view.
                    foreach (BetterListViewItem item in target.LayoutElements)
                    {
                        if (!Object.ReferenceEquals(item.ListView, this))
                            return;
                    }

                    // These are sentinels. Only displayed entries update them, so if none of the
                    // listed items is displayed, both keep their start values and the method
                    // returns without scrolling.
                    int minimumLayoutIndex = Int32.MaxValue;
                    int maximumLayoutIndex = Int32.MinValue;
                    foreach (BetterListViewItem element in target.LayoutElements)
                    {
                        if (element == null)
                            continue;

                        int layoutIndex = ((IBetterListViewLayoutElementDisplayable)element).LayoutIndex;
                        if (((IBetterListViewStateElement)element).IsDisplayed)
                        {
                            if (layoutIndex < minimumLayoutIndex)
                                minimumLayoutIndex = layoutIndex;
                            if (layoutIndex > maximumLayoutIndex)
                                maximumLayoutIndex = layoutIndex;
                        }
                    }
                    if (minimumLayoutIndex == Int32.MaxValue && maximumLayoutIndex == Int32.MinValue)
                        return;

                    if (minimumLayoutIndex == Int32.MaxValue)
                        minimumLayoutIndex = maximumLayoutIndex;
                    if (maximumLayoutIndex == Int32.MinValue)
                        maximumLayoutIndex = minimumLayoutIndex;

                    Point offset = this.ItemPositionOffset;
                    // Layout indices are used directly as positions in itemList.
                    BetterListViewItemBounds firstBounds = (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)this.itemList[minimumLayoutIndex]).LayoutBounds;
                    Rectangle firstFrame = new Rectangle(firstBounds.BoundsOuterExtended.X + offset.X, firstBounds.BoundsOuterExtended.Y + offset.Y, firstBounds.BoundsOuterExtended.Width, firstBounds.BoundsOuterExtended.Height);

                    // The first item decides the basic scroll. The last item only extends it, and
                    // only as far as it can without pushing the first item past the leading edge.
                    int newScrollHorizontalPosition = GetScrollDelta(firstFrame.Left, firstFrame.Right, bounds.Left, bounds.Right - 1);
                    int newScrollVerticalPosition = GetScrollDelta(firstFrame.Top, firstFrame.Bottom, bounds.Top, bounds.Bottom - 1);

                    if (minimumLayoutIndex == maximumLayoutIndex)
                    {
                        scrollCornerX = newScrollHorizontalPosition;
                        scrollCornerY = newScrollVerticalPosition;
                    }
                    else
                    {
                        BetterListViewItemBounds lastBounds = (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)this.itemList[maximumLayoutIndex]).LayoutBounds;
                        Rectangle lastFrame = new Rectangle(lastBounds.BoundsOuterExtended.Left + offset.X, lastBounds.BoundsOuterExtended.Top + offset.Y, lastBounds.BoundsOuterExtended.Width, lastBounds.BoundsOuterExtended.Height);

                        // When the first item needs no scroll, or a scroll toward the end (delta
                        // <= 0), the more negative of the first and last deltas is taken. That
                        // value is capped at bounds.Left - firstFrame.Left, which brings the first
                        // item to the left edge. Example: view X 0..199, first item at 50..100,
                        // last item at 300..350. The first delta is 0, the last is 199 - 350 =
                        // -151, and the cap is 0 - 50 = -50, so the result is -50.
                        if (newScrollHorizontalPosition <= 0)
                        {
                            int lastDeltaX = GetScrollDelta(lastFrame.Left, lastFrame.Right, bounds.Left, bounds.Right - 1);
                            scrollCornerX = Math.Max(Math.Min(newScrollHorizontalPosition, lastDeltaX), bounds.Left - firstFrame.Left);
                        }
                        else
                            scrollCornerX = newScrollHorizontalPosition;

                        // Same rule vertically: the last item may pull the view down only until
                        // the first item reaches the top edge. A positive delta, meaning the first
                        // item lies above the view, is used as is.
                        if (newScrollVerticalPosition <= 0)
                        {
                            int lastDeltaY = GetScrollDelta(lastFrame.Top, lastFrame.Bottom, bounds.Top, bounds.Bottom - 1);
                            scrollCornerY = Math.Max(Math.Min(newScrollVerticalPosition, lastDeltaY), bounds.Top - firstFrame.Top);
                        }
                        else
                            scrollCornerY = newScrollVerticalPosition;
                    }

                    // A delta is subtracted from the scroll position and the result is clamped to
                    // the scroll bar's Minimum..Maximum. For example, position 100 and delta -50
                    // give 150.
                    if (scrollCornerX != 0)
                        this.ScrollPositionHorizontal = Math.Min(Math.Max(this.ScrollPositionHorizontal - scrollCornerX, this.HScrollBar.Minimum), this.HScrollBar.Maximum);
                    if (scrollCornerY != 0)
                        this.ScrollPositionVertical = Math.Min(Math.Max(this.ScrollPositionVertical - scrollCornerY, this.VScrollBar.Minimum), this.VScrollBar.Maximum);

                    // A redraw is requested either way; scroll-level invalidation is used only
                    // when a scroll position changed.
                    if (scrollCornerX != 0 || scrollCornerY != 0)
                        this.Invalidate(BetterListViewInvalidationLevel.Scroll, BetterListViewInvalidationFlags.Draw);
                    else
                        this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                }
                else
                    currentSelectionFrame = target.LayoutBounds;

                // The list branch leaves currentSelectionFrame empty, so it always ends here.
                // Empty element bounds or an empty raw rectangle likewise cause no scroll.
                if (currentSelectionFrame.IsEmpty)
                    return;

                // The single frame uses the same delta-and-clamp logic as the list branch. Note
                // that a raw LayoutBounds target is used without the ItemPositionOffset shift.
                scrollCornerX = GetScrollDelta(currentSelectionFrame.Left, currentSelectionFrame.Right, bounds.Left, bounds.Right - 1);
                scrollCornerY = GetScrollDelta(currentSelectionFrame.Top, currentSelectionFrame.Bottom, bounds.Top, bounds.Bottom - 1);
                bool scrollX = scrollCornerX != 0;
                bool scrollY = scrollCornerY != 0;

                if (scrollX)
                    this.ScrollPositionHorizontal = Math.Min(Math.Max(this.ScrollPositionHorizontal - scrollCornerX, this.HScrollBar.Minimum), this.HScrollBar.Maximum);
                if (scrollY)
                    this.ScrollPositionVertical = Math.Min(Math.Max(this.ScrollPositionVertical - scrollCornerY, this.VScrollBar.Minimum), this.VScrollBar.Maximum);

                if (scrollX || scrollY)
                    this.Invalidate(BetterListViewInvalidationLevel.Scroll, BetterListViewInvalidationFlags.Draw);
            }
            finally
            {
                // Runs on every path inside the try, including the early returns and the
                // ArgumentException, so each BeginUpdate here is matched.
                this.EndUpdate(off);
            }
        
        }

        /// <summary>
        /// Creates the selected and checked index and item collections, each constructed with this
        /// list view.
        /// </summary>
        private void CreateSelectionCollections()
        {
            this.selectedIndices = new BetterListViewSelectedIndexCollection(this);
            this.selectedItems = new BetterListViewSelectedItemCollection(this);
            this.checkedIndices = new BetterListViewCheckedIndexCollection(this);
            this.checkedItems = new BetterListViewCheckedItemCollection(this);
        }

        /// <summary>
        /// Returns how far content must move along one axis so that [start, end] becomes visible in
        /// [viewStart, viewEnd]. The result is positive when the element lies before the view,
        /// negative when after, and 0 when no move is needed. An element shorter than the view is
        /// brought fully inside at the nearer edge: for a view of 0..199, an element at 180..220
        /// gives -21 and one at -30..-10 gives 30.
        /// </summary>
        private static int GetScrollDelta(int start, int end, int viewStart, int viewEnd)
        {
            int length = end - start;
            int viewLength = viewEnd - viewStart;

            if (length < viewLength)
            {
                if (start < viewStart)
                    return viewStart - start;
                if (end > viewEnd)
                    return viewEnd - end;
                return 0;
            }
            // An element at least as long as the view only needs some overlap. If it has none, its
            // start is aligned with viewStart. For a view of 0..99, an element at 150..400 gives
            // -150, while one at 50..400 gives 0.
            if (end < viewStart)
                return viewStart - start;
            if (start <= viewEnd)
                return 0;
            return viewStart - start;
        }

        /// <summary>
        /// Returns the items between two elements in selection order, inclusive of both ends,
        /// whichever order the elements are passed in. A group endpoint stands for its first or
        /// last item, chosen so the range covers the whole group.
        /// </summary>
        private ReadOnlyCollection<BetterListViewItem> GetItemsInRange(BetterListViewElementBase first, BetterListViewElementBase second)
        {
            BetterListViewItem firstItem = first as BetterListViewItem;
            BetterListViewGroup firstGroup = first as BetterListViewGroup;
            BetterListViewItem secondItem = second as BetterListViewItem;
            BetterListViewGroup secondGroup = second as BetterListViewGroup;

            BetterListViewItem lower, upper;
            if (firstItem != null)
            {
                if (secondItem != null)
                {
                    // Item to item: the one with the larger SelectionIndex becomes upper.
                    if (((IBetterListViewLayoutElementSelectable)secondItem).SelectionIndex > ((IBetterListViewLayoutElementSelectable)firstItem).SelectionIndex)
                    {
                        lower = firstItem;
                        upper = secondItem;
                    }
                    else
                    {
                        lower = secondItem;
                        upper = firstItem;
                    }
                }
                else
                {
                    ReadOnlyCollection<BetterListViewItem> groupItems = secondGroup.GetItems(this);
                    // Item and group: the direction is decided by comparing the group's
                    // SelectionIndex with that of the item's group. A group after the item
                    // contributes its last item as upper; otherwise its first item becomes lower.
                    if (((IBetterListViewLayoutElementSelectable)secondGroup).SelectionIndex > ((IBetterListViewLayoutElementSelectable)this.GetItemGroup(firstItem, false)).SelectionIndex)
                    {
                        lower = firstItem;
                        upper = groupItems[groupItems.Count - 1];
                    }
                    else
                    {
                        lower = groupItems[0];
                        upper = firstItem;
                    }
                }
            }
            else if (secondItem != null)
            {
                ReadOnlyCollection<BetterListViewItem> groupItems = firstGroup.GetItems(this);
                // Mirror case. With >= here, an item inside the group endpoint's own group makes
                // the group's first item lower.
                if (((IBetterListViewLayoutElementSelectable)this.GetItemGroup(secondItem, false)).SelectionIndex >= ((IBetterListViewLayoutElementSelectable)firstGroup).SelectionIndex)
                {
                    lower = groupItems[0];
                    upper = secondItem;
                }
                else
                {
                    lower = secondItem;
                    upper = groupItems[groupItems.Count - 1];
                }
            }
            else
            {
                ReadOnlyCollection<BetterListViewItem> secondItems = secondGroup.GetItems(this);
                ReadOnlyCollection<BetterListViewItem> firstItems = firstGroup.GetItems(this);
                // Two groups: the range runs from the first item of the earlier group to the last
                // item of the later one.
                if (((IBetterListViewLayoutElementSelectable)secondGroup).SelectionIndex >= ((IBetterListViewLayoutElementSelectable)firstGroup).SelectionIndex)
                {
                    lower = firstItems[0];
                    upper = secondItems[secondItems.Count - 1];
                }
                else
                {
                    lower = secondItems[0];
                    upper = firstItems[firstItems.Count - 1];
                }
            }

            int lowerIndex = ((IBetterListViewLayoutElementSelectable)lower).SelectionIndex;
            int upperIndex = ((IBetterListViewLayoutElementSelectable)upper).SelectionIndex;

            List<BetterListViewItem> items = new List<BetterListViewItem>();
            // With groups shown, the loop walks groups from lower's group to upper's group, using
            // group SelectionIndex values as positions in groupList.
            if (this.ShowGroups)
            {
                bool expandableGroups = this.LayoutGroupsCurrent.AllowsExpandableGroups;
                for (int index = ((IBetterListViewLayoutElementSelectable)this.GetItemGroup(lower, false)).SelectionIndex; index <= ((IBetterListViewLayoutElementSelectable)this.GetItemGroup(upper, false)).SelectionIndex; index++)
                {
                    BetterListViewGroup group = this.groupList[index];
                    // In a layout with expandable groups, a collapsed group, or one with no
                    // selectable index (-1), contributes all its items, wherever the endpoints
                    // lie.
                    if (expandableGroups && (!group.IsExpanded || group.FirstSelectableIndex == -1))
                    {
                        items.AddRange(group.GetItems(this));
                        continue;
                    }

                    // Otherwise each group contributes its selectable span, clipped to an endpoint
                    // when that endpoint falls inside it. Example: group A spans 0..4 and group B
                    // spans 5..9, with lowerIndex 3 and upperIndex 6. A gives displayItems 3..4
                    // and B gives 5..6.
                    int start = lowerIndex >= group.FirstSelectableIndex && lowerIndex <= group.LastSelectableIndex ? lowerIndex : group.FirstSelectableIndex;
                    int end = upperIndex >= group.FirstSelectableIndex && upperIndex <= group.LastSelectableIndex ? upperIndex : group.LastSelectableIndex;

                    for (int i = start; i <= end; i++)
                        items.Add(this.displayItems[i]);
                }
            }
            else
            {
                // Without groups, SelectionIndex is a direct index into displayItems.
                for (int index = lowerIndex; index <= upperIndex; index++)
                    items.Add(this.displayItems[index]);
            }
            return items.AsReadOnly();
        }

        /// <summary>
        /// Rebuilds the selection during a rubber-band drag from three inputs: the items selected
        /// when the drag began (dragSelection.Items), the current rectangle, and the drag mode. The
        /// result is written into selection in place, and the first item row found under the
        /// rectangle becomes the focused element.
        /// </summary>
        private void SelectByDragRectangle(ColumnHeadersState dragSelection, Point newPosition, ref SelectionState selection)
        {
            Rectangle currentSelectionFrame = this.GetSelectionRectangle(newPosition);

            // Nothing changes until the rectangle reaches the system drag size in at least one
            // direction.
            if (currentSelectionFrame.Width < SystemInformation.DragSize.Width)
            {
                if (currentSelectionFrame.Height < SystemInformation.DragSize.Height)
                    return;
            }

            Point itemPositionOffset = this.ItemPositionOffset;
            Point mousePositionAdjust = this.ItemOffset;
            BetterListViewItem hitTest = null;

            BetterListViewItemSet selectedElements = new BetterListViewItemSet();

            bool selectionAdd = dragSelection.SelectionAdd;
            bool selectionRemove = dragSelection.SelectionRemove;
            // When DragSelectionInversion is off, a drag flagged SelectionAdd is handled by the
            // selectionRemove branch below, which unions with the start items. When it is on, the
            // selectionAdd branch toggles them instead.
            if (!this.DragSelectionInversion)
            {
                if (selectionAdd == true)
                {
                    selectionAdd = false;
                    selectionRemove = true;
                }
            }

            // The four inclusive corners, shifted by ItemOffset, are hit-tested to find which item
            // rows and groups the rectangle can touch.
            System.Drawing.Point topLeft = new Point(currentSelectionFrame.Left + mousePositionAdjust.X, currentSelectionFrame.Top + mousePositionAdjust.Y);
            System.Drawing.Point topRight = new Point(currentSelectionFrame.Right - 1 + mousePositionAdjust.X, currentSelectionFrame.Top + mousePositionAdjust.Y);
            System.Drawing.Point bottomLeft = new Point(currentSelectionFrame.Left + mousePositionAdjust.X, currentSelectionFrame.Bottom - 1 + mousePositionAdjust.Y);
            System.Drawing.Point bottomRight = new Point(currentSelectionFrame.Right - 1 + mousePositionAdjust.X, currentSelectionFrame.Bottom - 1 + mousePositionAdjust.Y);

            int startRow;
            int endRow;
            // The item scan is limited to the SelectionIndex range found at the corners. When
            // HasPinnedItems is false, no item rows are scanned at all.
            if (this.HasPinnedItems)
            {
                BetterListViewLayoutItems layout = this.LayoutItemsCurrent;
                int[] rows = {
                    ((IBetterListViewLayoutElementSelectable)layout.FindElement(this.displayItems, topLeft)).SelectionIndex,
                    ((IBetterListViewLayoutElementSelectable)layout.FindElement(this.displayItems, topRight)).SelectionIndex,
                    ((IBetterListViewLayoutElementSelectable)layout.FindElement(this.displayItems, bottomLeft)).SelectionIndex,
                    ((IBetterListViewLayoutElementSelectable)layout.FindElement(this.displayItems, bottomRight)).SelectionIndex };
                startRow = Math.Min(Math.Min(rows[0], rows[1]), Math.Min(rows[2], rows[3]));
                endRow = Math.Max(Math.Max(rows[0], rows[1]), Math.Max(rows[2], rows[3]));
            }
            else
                startRow = endRow = 0;

            int startColumn, endColumn;
            if (this.HasVisibleGroups)
            {
                BetterListViewLayoutGroups layout = this.LayoutGroupsCurrent;
                int[] columns = {
                    ((IBetterListViewLayoutElementSelectable)layout.GetGroupAt(this.groupList, topLeft)).SelectionIndex,
                    ((IBetterListViewLayoutElementSelectable)layout.GetGroupAt(this.groupList, topRight)).SelectionIndex,
                    ((IBetterListViewLayoutElementSelectable)layout.GetGroupAt(this.groupList, bottomLeft)).SelectionIndex,
                    ((IBetterListViewLayoutElementSelectable)layout.GetGroupAt(this.groupList, bottomRight)).SelectionIndex };
                startColumn = Math.Min(Math.Min(columns[0], columns[1]), Math.Min(columns[2], columns[3]));
                endColumn = Math.Max(Math.Max(columns[0], columns[1]), Math.Max(columns[2], columns[3]));
            }
            else
                startColumn = endColumn = 0;

            // Toggle mode: within the scanned rows, an item ends up selected when it is under the
            // rectangle or was selected at drag start, but not both. For example, a start set of
            // {A} and a rectangle over A and B give {B}.
            if (selectionAdd)
            {
                if (this.HasPinnedItems)
                {
                    for (int n = startRow; n <= endRow; n++)
                    {
                        BetterListViewItem item = this.displayItems[n];
                        Rectangle r = ((BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)item).LayoutBounds).BoundsSelection;
                        r.Offset(itemPositionOffset);
                        if (currentSelectionFrame.IntersectsWith(r) ^ dragSelection.Items.Contains(item))
                        {
                            if (hitTest == null)
                                hitTest = item;

                            selectedElements.Add(item);
                        }
                    }
                }

                // Start items outside the scanned rows are carried over unchanged, and items in
                // the Removed state are dropped.
                foreach (BetterListViewItem item in dragSelection.Items.Keys)
                {
                    if (item != null && ((IBetterListViewStateElement)item).State == ViewState.Removed)
                        continue;

                    // Start items in the scanned rows were kept or inverted by the loop above.
                    int row = (item != null ? ((IBetterListViewLayoutElementSelectable)item).SelectionIndex : -1);
                    // The ReferenceEquals check confirms the row still holds this item; if that
                    // index now points at a different item, this start item is carried over.
                    if (this.HasPinnedItems && row >= startRow && row <= endRow && object.ReferenceEquals(this.displayItems[row], item))
                        continue;

                    selectedElements.Add(item);
                }

                // Only collapsed groups are tested against the rectangle here. Their items are
                // added rather than toggled, and items of expanded groups are handled through the
                // row scan.
                if (this.HasVisibleGroups)
                {
                    for (int n = startColumn; n <= endColumn; n++)
                    {
                        BetterListViewGroup group = this.groupList[n];
                        if (!group.IsExpanded)
                        {
                            Rectangle r = ((IBetterListViewLayoutElementDisplayable)group).LayoutBounds.BoundsOuter;
                            r.Offset(itemPositionOffset);
                            if (currentSelectionFrame.IntersectsWith(r))
                                selectedElements.AddRange(group.GetItems(this));
                        }
                    }
                }
            }
            else if (selectionRemove)
            {
                // Union mode: items under the rectangle, plus every start item that is not in the
                // Removed state.
                if (this.HasPinnedItems)
                {
                    for (int n = startRow; n <= endRow; n++)
                    {
                        BetterListViewItem item = this.displayItems[n];
                        Rectangle r = ((BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)item).LayoutBounds).BoundsSelection;
                        r.Offset(itemPositionOffset);
                        if (currentSelectionFrame.IntersectsWith(r) || dragSelection.Items.Contains(item))
                        {
                            if (hitTest == null)
                                hitTest = item;

                            selectedElements.Add(item);
                        }
                    }
                }

                foreach (BetterListViewItem item in dragSelection.Items.Keys)
                {
                    if (item != null && ((IBetterListViewStateElement)item).State == ViewState.Removed)
                        continue;

                    selectedElements.Add(item);
                }

                if (this.HasVisibleGroups)
                {
                    for (int n = startColumn; n <= endColumn; n++)
                    {
                        BetterListViewGroup group = this.groupList[n];
                        if (!group.IsExpanded)
                        {
                            Rectangle r = ((IBetterListViewLayoutElementDisplayable)group).LayoutBounds.BoundsOuter;
                            r.Offset(itemPositionOffset);
                            if (currentSelectionFrame.IntersectsWith(r))
                                selectedElements.AddRange(group.GetItems(this));
                        }
                    }
                }
            }
            else
            {
                // Plain mode: only what lies under the rectangle now, so the start selection is
                // not kept.
                if (this.HasPinnedItems)
                {
                    for (int n = startRow; n <= endRow; n++)
                    {
                        BetterListViewItem item = this.displayItems[n];
                        Rectangle r = ((BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)item).LayoutBounds).BoundsSelection;
                        r.Offset(itemPositionOffset);
                        if (currentSelectionFrame.IntersectsWith(r))
                        {
                            if (hitTest == null)
                                hitTest = item;

                            selectedElements.Add(item);
                        }
                    }
                }

                if (this.HasVisibleGroups)
                {
                    for (int n = startColumn; n <= endColumn; n++)
                    {
                        BetterListViewGroup group = this.groupList[n];
                        if (!group.IsExpanded)
                        {
                            Rectangle r = ((IBetterListViewLayoutElementDisplayable)group).LayoutBounds.BoundsOuter;
                            r.Offset(itemPositionOffset);
                            if (currentSelectionFrame.IntersectsWith(r))
                                selectedElements.AddRange(group.GetItems(this));
                        }
                    }
                }
            }

            // Focus moves only when an item row was hit; a drag over collapsed groups alone keeps
            // the previous focus.
            if (hitTest != null)
                selection.FocusedElement = hitTest;

            // Unlike ApplySelection, this updates the passed SelectionState in place through
            // SetItemSelection and requests a redraw immediately.
            selection.SetItemSelection(this.CollectGroups(selectedElements), selectedElements);
            this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);

        }

        /// <summary>
        /// Raises SelectedItemsChanged at most once, comparing a snapshot taken earlier with the
        /// current SelectedItemKeys. Nothing is raised when the contents are equal or
        /// selection-change events are suspended. The reported change mode is always
        /// MouseDragSelectionEnd.
        /// </summary>
        private void RaiseSelectedItemsChanged(BetterListViewReadOnlyItemSet previousValue)
        {
            BetterListViewReadOnlyItemSet currentValue = new BetterListViewReadOnlyItemSet(this.SelectedItemKeys);
            if (previousValue.EqualsContent(currentValue))
                return;

            if (this.IsSelectionChangedSuspended)
                return;

            try
            {
                // Handlers run between BeginUpdate and EndUpdate(true), and the finally block
                // calls EndUpdate even if a handler throws.
                this.BeginUpdate();

                BetterListViewItemCollection oldItems = new BetterListViewItemCollection(previousValue);
                BetterListViewItemCollection newItems = new BetterListViewItemCollection(currentValue);

                // Both lists are sorted with ItemComparer.Default, so handlers receive them in
                // comparer order rather than in set order.
                oldItems.Sort(ItemComparer.Default);
                newItems.Sort(ItemComparer.Default);

                this.OnSelectedItemsChanged(new BetterListViewSelectedItemsChangedEventArgs(BetterListViewSelectionChangeMode.MouseDragSelectionEnd, oldItems, newItems));
            }
            finally
            {
                this.EndUpdate(true);
            }
        }

        /// <summary>
        /// Redraws only when not inside an update block, not disposing or disposed, and holding
        /// cached graphics.
        /// </summary>
        internal override void RefreshView()
        {
            if (this.IsUpdating)
                return;

            if (this.Disposing || this.IsDisposed || this.CachedGraphics == null)
                return;

            // Pending invalidation is processed first so that the base refresh draws the current
            // state. Calls postponed for AfterRefresh run only after drawing.
            this.ProcessInvalidation();

            base.RefreshView();

            this.ProcessPostponedCalls(PostponedCallTiming.AfterRefresh);
        }

        /// <summary>
        /// Stores the new interaction state and invalidates what it affects; an equal state is a
        /// no-op.
        /// </summary>
        internal void SetInteractionState(InteractionState state)
        {
            InteractionState previous = this.InteractionState;
            if (state == previous)
                return;

            this.interactionState = state;

            // Going from ItemSelection to Normal requests a full redraw and skips the per-region
            // invalidation below.
            if (previous.State == BetterListViewState.ItemSelection &&
                state.State == BetterListViewState.Normal)
            {
                this.Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                return;
            }

            // Both the old and the new state regions are invalidated, so whatever the previous
            // state drew is repainted along with what the new state draws.
            this.InvalidateStateRegion(previous);
            this.InvalidateStateRegion(state);
        }

        #endregion Methods
    }
}
