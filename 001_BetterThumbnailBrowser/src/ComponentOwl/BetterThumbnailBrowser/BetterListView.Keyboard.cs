/*
 * Handles keyboard input for the list view: space-bar checking, column sorting, gating of
 * type-ahead search, and navigation. Arrow keys go through ProcessCmdKey. Paging, Home/End,
 * context-menu keys, Enter, F2 and Space go through OnKeyDown. Both handlers copy
 * InteractionState, SelectionAnchor and SelectionResult into locals, change those copies, and then
 * write them back through SetInteractionState, UpdateFocusedItem, UpdateSelection, UpdateHitTest
 * and RefreshView. A space check takes two calls: OnKeyDown records a pending
 * ItemBeforeCheckKeyboard state with its target items, and OnKeyUp commits it through
 * ChangeCheckState and then clears it. Sorting runs from SortByColumn through ApplyColumnSort,
 * which updates the shared sortList, to RefreshSortedItems.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>
{
    #region Private

    /// <summary>
    /// Returns the state a check box gets after one toggle. With threeState it cycles Checked to
    /// Indeterminate to Unchecked and back to Checked. Without it, Checked becomes Unchecked and
    /// any other state, Indeterminate included, becomes Checked.
    /// </summary>
    private static CheckState NextCheckState(CheckState state, bool threeState)
    {
        // For example, an Unchecked box goes to Checked in both modes, while an Indeterminate box
        // goes to Unchecked only in three-state mode.
        if (threeState)
            switch (state)
            {
                case CheckState.Checked:
                    return CheckState.Indeterminate;
                case CheckState.Indeterminate:
                    return CheckState.Unchecked;
                default:
                    return CheckState.Checked;
            }
        else if (state == CheckState.Checked)
            return CheckState.Unchecked;
        else
            return CheckState.Checked;
    }

    /// <summary>
    /// Toggles one sub item's check box, or the item's own check box together with a set of items.
    /// It raises ItemCheck, which may cancel, then applies the new state inside an update block and
    /// raises CheckedItemsChanged. groupItems is used only when the sub item is the item's first
    /// one.
    /// </summary>
    private void ChangeCheckState(BetterListViewSubItem subItem, IEnumerable<BetterListViewItem> groupItems, BetterListViewCheckStateChangeMode mode)
    {
        var item = subItem.Item;
        // A sub item at index 0 stands for the item's own check box. Any other index toggles only
        // that sub item's box.
        bool subItemOnly = !(subItem.Index == 0);
        var items = new BetterListViewItemCollection();
        if (subItemOnly)
            items.Add(item);
        else
        {
            // Only items with a shown and enabled check box are listed in the event arguments.
            foreach (var i in groupItems)
                if (i.CheckBoxAppearance != BetterListViewCheckBoxAppearance.Hide && i.CheckEnabled)
                    items.Add(i);
            // If no item in the group can be checked, nothing changes and neither event is raised.
            if (items.Count == 0)
                return;
        }
        // The items are put in index order so the event arguments list them in a stable order,
        // whatever order groupItems had.
        items.Sort(ItemComparer.IndexComparer);
        // The new state comes from the clicked box's current state. Three-state cycling applies
        // only when the control is in ThreeState mode and that box's appearance is CheckBox. For
        // example, a ThreeState control with a Checked CheckBox-appearance item gives
        // Indeterminate.
        var state = NextCheckState(subItemOnly ? subItem.CheckState : item.CheckState,
            CheckBoxes == BetterListViewCheckBoxes.ThreeState && (subItemOnly ? subItem.CheckBoxAppearance : item.CheckBoxAppearance) == BetterListViewCheckBoxAppearance.CheckBox);
        // Extending parameters for event args: provide old and new check states as sequences
        var checkStatesBefore = new List<CheckState>();
        // With group checking, one old state is stored per listed item, in the same sorted order.
        // Otherwise the list holds the single old state of the clicked box.
        if (!subItemOnly && GroupItemCheck)
            foreach (var i in items)
                checkStatesBefore.Add(i.CheckState);
        else
            checkStatesBefore.Add(subItemOnly ? subItem.CheckState : item.CheckState);
        var args = new BetterListViewItemCheckEventArgs(item, subItem, items, checkStatesBefore.AsReadOnly(), state, mode);
        // ItemCheck is raised before anything changes, so cancelling it leaves every check state
        // as it was and suppresses CheckedItemsChanged.
        OnItemCheck(args);
        if (args.Cancel)
            return;
        try
        {
            // The update block is closed in finally, so an exception from SetCheckState cannot
            // leave updates suspended.
            BeginUpdate();
            if (subItemOnly)
                subItem.SetCheckState(state, mode, false);
            else if (GroupItemCheck)
                foreach (var i in groupItems)
                    i.SetCheckState(state, mode, false);
            else
                item.SetCheckState(state, mode, false);
            // The hit-test result is refreshed because the changed check boxes may alter what lies
            // under the cursor.
            UpdateHitTest(HitTest());
        }
        finally
        {
            EndUpdate(true);
        }
        // CheckedItemsChanged gets the same items, old states and new state as the ItemCheck
        // arguments, and it fires only after the update block has ended.
        OnCheckedItemsChanged(new BetterListViewCheckedItemsChangedEventArgs(item, subItem, items, checkStatesBefore.AsReadOnly(), state, mode));
    }

    /// <summary>
    /// Sorts items by given column. Includes support for toggling <i>SortOrder</i> of columns.
    /// </summary>
    private void SortByColumn(int column, BetterListViewSortOptions options)
    {
        // Throws when there are no columns, or when the index is outside 0 to Columns.Count - 1.
        Guard.RequireBoolTrue(Columns.Count != 0, "Cannot set sort column if there are no columns");
        Guard.RequireInRange(column, 0, Columns.Count - 1, "column");
        // order is false only when the column currently sorts Ascending. Any other current order
        // gives true, so repeated calls flip between the two.
        bool order = Columns[column].SortOrder != BetterListViewSortOrder.Ascending;
        ApplyColumnSort(column, options, order);
    }

    /// <summary>
    /// Sorts items by given column, with explicit specification of the order.
    /// </summary>
    private void ApplyColumnSort(int column, BetterListViewSortOptions options, bool order)
    {
        // The three option flags are tested separately. If both AddColumn and RemoveColumn are
        // set, AddColumn wins, and with neither set the column replaces the sort list.
        bool addColumn = (options & BetterListViewSortOptions.AddColumn) == BetterListViewSortOptions.AddColumn;
        bool removeColumn = (options & BetterListViewSortOptions.RemoveColumn) == BetterListViewSortOptions.RemoveColumn;
        bool columnClicked = (options & BetterListViewSortOptions.ColumnClicked) == BetterListViewSortOptions.ColumnClicked;
        // The before-sort event sees sortList before this change. Cancelling it leaves the list
        // and the item order untouched.
        var args = new BetterListViewBeforeItemSortEventArgs(sortList, columnClicked);
        OnBeforeItemSort(args);
        if (args.Cancel)
            return;
        // Remove column or create single column list or insert/update given column to list
        if (addColumn)
            sortList.Add(column, order);
        else if (removeColumn)
            sortList.Remove(column);
        else
            sortList.Set(column, order);
        // Passing false for groupSetEndUpdate is forwarded to the comparer's SetSortList.
        RefreshSortedItems(columnClicked, false);
    }

    /// <summary>
    /// Sorts items according to the sort list, which has been already set here.
    /// </summary>
    private void RefreshSortedItems(bool afterColumnClick, bool groupSetEndUpdate)
    {
        // Set sort list
        // The comparer must receive the sort list and columns before any sorting.
        this.itemComparer.SetSortList(this.sortList, Columns, groupSetEndUpdate);
        // Sort
        if (SortVirtual)
        {
            // Full refresh
            Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw, ColumnHeaderBounds);
            // With SortVirtual the item collection is not reordered. The view is re-measured and
            // redrawn instead.
            RefreshView();
        }
        else
        {
            // Only sort control
            if (Items.Count != 0)
                Items.Sort(this.itemComparer);
        }
        // Raise sorted event
        OnAfterItemSort(new BetterListViewAfterItemSortEventArgs(afterColumnClick, this.sortList));
    }

    /// <summary>
    /// The NotConsecutive search mode never starts a search from typing. Shift is allowed, because
    /// it types upper-case characters; any other modifier, such as Ctrl or Alt, blocks the search.
    /// </summary>
    private bool CanStartTypeSearch
    {
        // The search mode is checked first. After that, both case-sensitivity branches give the
        // same result: true with no modifier or with Shift alone, false with Ctrl, Alt or any
        // combination.
        get
        {
            var mode = SearchSettings.Mode;
            if (mode == BetterListViewSearchMode.NotConsecutive)
                return false;
            if ((SearchSettings.Options & BetterListViewSearchOptions.CaseSensitive) == BetterListViewSearchOptions.CaseSensitive)
            {
                if (ModifierKeys == Keys.None)
                    return true;
                else if (ModifierKeys == Keys.Shift)
                    return true;
                else
                    return false;
            }
            else
            {
                if (ModifierKeys == Keys.None || ModifierKeys == Keys.Shift)
                    return true;
                else
                    return false;
            }
        }
    }

    #endregion
    #region Inherited methods

    #region Virtual keyboard stuffs

    /// <summary>
    /// Whether entering to an inplace editor on pressing a char is enabled.
    /// </summary>
    /// <param name="charCode">Character.</param>
    /// <returns><c>true</c> if typing may start a search in items; otherwise returns <c>false</c>.</returns>
    protected override bool IsInputChar(char charCode)
    {
        // Characters are treated as input only while no update is in progress and typing may start
        // a search.
        return !IsUpdating && CanStartTypeSearch;
    }

    /// <summary>
    /// Handles <c>KeyPress</c> event.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        // Type-ahead runs only outside an update block and when the control is not read-only.
        if (!IsUpdating)
        {
            if (!ReadOnly)
            {
                if (CanStartTypeSearch)
                {
                    // Search items by the typed character
                    if (ProcessTypeAheadChar(e.KeyChar))
                    {
                        // The key press is marked handled only when ProcessTypeAheadChar accepted
                        // the character. Otherwise it passes on unchanged.
                        e.Handled = true;
                        RefreshView();
                    }
                }
            }
        }

        // The base handler runs in every case, handled or not.
        base.OnKeyPress(e);
    }

    /// <summary>
    /// Handles <c>KeyDown</c> event.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        // callBase stays true except when Escape aborts a column reorder. That case hides the key
        // from KeyDown subscribers.
        bool callBase = true;
        if (!IsUpdating)
        {
            if (!ReadOnly)
            {
                // If an earlier handler already marked the key handled, the method returns here,
                // and base.OnKeyDown is not called either.
                if (e.Handled)
                    return;
                // These are working copies. The key branches below change them, and they are
                // written back together after the branches.
                var state = InteractionState;
                var keyboard = SelectionAnchor;
                var selection = SelectionResult;

                // Abort column header reordering
                if (state.State == BetterListViewState.ColumnReorder && e.KeyCode == Keys.Escape)
                {
                    callBase = false;
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    state.State = BetterListViewState.Normal;
                    ResetCursor();
                }

                // Check key press in middle of keyboard selection
                if (state.State == BetterListViewState.ItemBeforeCheckKeyboard && e.KeyCode != Keys.Space
                    || state.State == BetterListViewState.ItemBeforeCheckMouse)
                    state.State = BetterListViewState.Normal; // Quit selection
                bool ctrl = e.Control;
                bool shift = e.Shift;
                bool alt = e.Alt;

                #region Local shortcuts that can be combined with other system keys
                // The paging keys only compute a new anchor here. Selection and scrolling follow
                // in the shared block after the branches, which is how Shift or Ctrl combinations
                // take effect.
                if (e.KeyCode == Keys.Prior) // PageUp
                {
                    keyboard = FindFocusTarget(keyboard, BetterListViewTargetElement.PageUp);
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Next) // PageDown
                {
                    keyboard = FindFocusTarget(keyboard, BetterListViewTargetElement.PageDown);
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Home)
                {
                    keyboard = FindFocusTarget(keyboard, BetterListViewTargetElement.Home);
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.End)
                {
                    keyboard = FindFocusTarget(keyboard, BetterListViewTargetElement.End);
                    e.Handled = true;
                }
                #endregion
                #region Local menu shortcuts
                else if (e.KeyCode == Keys.Apps || e.KeyData == (Keys.F10 | Keys.Shift) || e.KeyData == (Keys.F10 | Keys.Shift | Keys.Control))
                {
                    // With a selection, the item menu is shown. Without one, the control's own
                    // ContextMenuStrip is used. A selection with no item menu shows nothing.
                    if (SelectedItemKeys.Count != 0)
                    {
                        if (ContextMenuStripItems != null)
                        {
                            e.Handled = true;
                            Point menuCoords;
                            switch (ContextMenuStripPlacement)
                            {
                                case BetterListViewContextMenuPlacement.Default:
                                case BetterListViewContextMenuPlacement.Explorer:
                                    // Try to find item, which is visible in bounds of content
                                    int relativeArea = -1; // 0: none, 1: partially visible, 2: fully visible
                                    BetterListViewAddress relativeAddress = null;
                                    BetterListViewItemBounds relativeBounds = null;
                                    var boundsContent = BoundsContent;
                                    var origin = ItemPositionOffset;
                                    foreach (var item in SelectedItemKeys)
                                    {
                                        // Layout bounds are relative to the content. The offset is
                                        // applied to a clone, so the layout's bounds object is
                                        // left as it is.
                                        BetterListViewItemBounds bounds = (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)item).LayoutBounds.Clone();
                                        bounds.Offset(origin);
                                        // Compare the visibility with others
                                        int area;
                                        if (boundsContent.Contains(bounds.BoundsSelection))
                                            area = 2;
                                        else if (boundsContent.IntersectsWith(bounds.BoundsSelection))
                                            area = 1;
                                        else
                                            area = 0;
                                        // The candidate is the most visible selected item, and a
                                        // tie goes to the smaller address. For example, a fully
                                        // visible item beats a partially visible item with a
                                        // smaller address, and between two fully visible items the
                                        // smaller address wins.
                                        if (area >= relativeArea)
                                            if (area > relativeArea)
                                            {
                                                relativeArea = area;
                                                relativeAddress = item.Address;
                                                relativeBounds = bounds;
                                            }
                                            else
                                            {
                                                var address = item.Address;
                                                if (address < relativeAddress)
                                                {
                                                    relativeAddress = address;
                                                    relativeBounds = bounds;
                                                }
                                            }
                                    }
                                    // Determine default position of the context menu
                                    if (ContextMenuStripPlacement == BetterListViewContextMenuPlacement.Explorer)
                                    {
                                        // As in the ordinary Windows Explorer's list view
                                        Rectangle boundsImageOrCaption;
                                        // relativeBounds is set, because the selection is
                                        // non-empty and the first item always beats the initial
                                        // area of -1.
                                        if (!relativeBounds.SubItemBounds[0].BoundsImageFrame.Size.IsEmpty)
                                        {
                                            // Use image bounds
                                            boundsImageOrCaption = relativeBounds.SubItemBounds[0].BoundsImageFrame;
                                        }
                                        else if (!relativeBounds.SubItemBounds[0].BoundsText.Size.IsEmpty)
                                        {
                                            // Use primary text caption
                                            boundsImageOrCaption = relativeBounds.SubItemBounds[0].BoundsText;
                                        }
                                        else if (!relativeBounds.SubItemBounds[0].BoundsCell.Size.IsEmpty)
                                        {
                                            // Use center of the primary cell bounds, since there is neither an image nor text caption
                                            boundsImageOrCaption = relativeBounds.SubItemBounds[0].BoundsCell;
                                        }
                                        else
                                        {
                                            // Use center of the item bounds, since there is shown neither a sub item corresponding to the primary column
                                            boundsImageOrCaption = relativeBounds.BoundsSelection;
                                        }
                                        // The menu is anchored at the centre of the chosen
                                        // rectangle. For example, Left 10 and Width 41 give X = 10
                                        // + (41 >> 1) = 30.
                                        menuCoords = new Point(boundsImageOrCaption.Left + (boundsImageOrCaption.Width >> 1),
                                            boundsImageOrCaption.Top + (boundsImageOrCaption.Height >> 1));
                                    }
                                    else
                                    {
                                        // Layout dependent menu placement of BetterThumbnailBrowser
                                        menuCoords = new Point(relativeBounds.BoundsSelection.Left,
                                            relativeBounds.BoundsSelection.Bottom);
                                    }
                                    // The point is clamped into the content area. For example,
                                    // with content spanning X 0 to 200, an X of 250 becomes 199
                                    // and an X of -5 becomes 0.
                                    menuCoords = new Point(
                                        Math.Min(Math.Max(menuCoords.X, boundsContent.Left), boundsContent.Right - 1),
                                        Math.Min(Math.Max(menuCoords.Y, boundsContent.Top), boundsContent.Bottom - 1));
                                    // Client coordinates are converted to screen coordinates,
                                    // which ShowContextMenu receives in every branch.
                                    menuCoords = PointToScreen(menuCoords);
                                    break;
                                case BetterListViewContextMenuPlacement.Mouse:
                                    // MousePosition is already in screen coordinates, so it needs
                                    // no conversion.
                                    menuCoords = Control.MousePosition;
                                    break;
                                case BetterListViewContextMenuPlacement.TopLeft:
                                    menuCoords = PointToScreen(BoundsContent.Location);
                                    break;
                                // Any placement value other than the four handled ones throws.
                                default: throw new ApplicationException(String.Format("Invalid context menu placement <{0}>.", ContextMenuStripPlacement));
                            }
                            ShowContextMenu(ContextMenuStripItems, menuCoords, ContextMenuStripPlacement);
                        }
                    }
                    else if (ContextMenuStrip != null)
                    {
                        e.Handled = true;
                        Point menuCoords;
                        switch (ContextMenuStripPlacement)
                        {
                            case BetterListViewContextMenuPlacement.Default:
                            case BetterListViewContextMenuPlacement.Explorer:
                            case BetterListViewContextMenuPlacement.TopLeft:
                                menuCoords = PointToScreen(BoundsContent.Location);
                                break;
                            case BetterListViewContextMenuPlacement.Mouse:
                                menuCoords = Control.MousePosition;
                                break;
                            // Without a selection there is no item to anchor to, so Default and
                            // Explorer also fall back to the content's top-left corner.
                            default: throw new ApplicationException(String.Format("Invalid context menu placement <{0}>.", ContextMenuStripPlacement));
                        }
                        ShowContextMenu(ContextMenuStrip, menuCoords, ContextMenuStripPlacement);
                    }
                }
                else if (e.KeyCode == Keys.Return)
                {
                    // Enter does nothing when no item has focus, and the key then stays unhandled.
                    if (FocusedItem != null)
                    {
                        var args = new BetterListViewItemActivateEventArgs(FocusedItem, BetterListViewItemActivationSource.Keyboard);
                        try
                        {
                            BeginUpdate();
                            // The activation handler runs inside an update block, so any changes
                            // it makes to the list are applied together when EndUpdate runs.
                            OnItemActivate(args);
                        }
                        finally
                        {
                            EndUpdate(true);
                        }
                        // The working copies are re-read because the activation handler may have
                        // changed state, focus or selection. Writing the stale copies back later
                        // would undo those changes.
                        state = InteractionState;
                        keyboard = SelectionAnchor;
                        selection = SelectionResult;
                        e.Handled = true;
                    }
                }
                else if (e.KeyCode == Keys.F2 && (LabelEditActivation & BetterListViewLabelEditActivation.Keyboard) == BetterListViewLabelEditActivation.Keyboard)
                {
                    // Pending state changes, such as a dropped check, are committed before the
                    // label edit is queued. Afterwards state is re-read so the final
                    // SetInteractionState keeps the edit state.
                    SetInteractionState(state);
                    var subItem = FocusedSubItem;
                    if (subItem != null)
                    {
                        QueueLabelEdit(subItem, true);
                        state = InteractionState;
                        e.Handled = true;
                        e.SuppressKeyPress = true;
                    }
                }
                else if (e.KeyCode == Keys.Space && !alt)
                {
                    // Locate single item that is not at first column but may have check box which is at first column
                    BetterListViewItem locItem;
                    BetterListViewSubItem locSubItem;
                    if (!keyboard.IsEmpty)
                    {
                        locItem = keyboard.Element as BetterListViewItem;
                        // locSubItem is set only when the anchor sits on a sub item other than the
                        // first one. Otherwise the item's own check box is the target.
                        locSubItem = locItem != null && keyboard.SubItemIndex != 0 ? locItem.SubItems[keyboard.SubItemIndex] : null;
                    }
                    else
                    {
                        // Target is not determined
                        locItem = null;
                        locSubItem = null;
                    }
                    bool locCheckable;
                    // A sub item needs its own shown and enabled box. For the item's own box, only
                    // the control-wide CheckBoxes setting is tested here, and the per-item checks
                    // follow below.
                    if (locSubItem != null)
                    {
                        // Preferrably use sub item here
                        locCheckable = locSubItem.CheckBoxAppearance != BetterListViewCheckBoxAppearance.Hide
                            && locSubItem.CheckEnabled;
                    }
                    else
                    {
                        // Preferrably use item here
                        locCheckable = CheckBoxes != BetterListViewCheckBoxes.Hide;
                    }
                    // Type-ahead takes priority. A space that continues a search is consumed and
                    // never toggles a check box.
                    if (ProcessTypeAheadChar(' '))
                    {
                        e.Handled = true;
                        e.SuppressKeyPress = true;
                    }
                    else if (locCheckable && e.Modifiers == Keys.None)
                    {
                        // An empty set means no pending check is recorded further down.
                        var beforeCheckItems = new BetterListViewReadOnlyItemSet();
                        if (locSubItem != null)
                        {
                            beforeCheckItems = new BetterListViewReadOnlyItemSet(new[] { locItem });
                        }
                        else
                        {
                            var items = new BetterListViewItemCollection();
                            foreach (var i in SelectedItemKeys)
                                if (i.CheckBoxAppearance != BetterListViewCheckBoxAppearance.Hide && i.CheckEnabled)
                                    items.Add(i);
                            items.Sort(ItemComparer.IndexComparer);
                            // Find related group
                            if (locItem != null)
                            {
                                // With group checking, the whole checkable selection is toggled,
                                // but only when the anchored item is part of it. Otherwise just
                                // the anchored item is toggled, if its box is shown and enabled.
                                if (GroupItemCheck && items.Contains(locItem))
                                {
                                    beforeCheckItems = new BetterListViewReadOnlyItemSet(items);
                                }
                                else if (locItem.CheckBoxAppearance != BetterListViewCheckBoxAppearance.Hide && locItem.CheckEnabled)
                                {
                                    beforeCheckItems = new BetterListViewReadOnlyItemSet(new[] { locItem });
                                }
                            }
                            else if (items.Count != 0)
                            {
                                // With no anchored item, the first checkable selected item in
                                // index order becomes the target.
                                locItem = items[0];
                                if (GroupItemCheck)
                                    beforeCheckItems = new BetterListViewReadOnlyItemSet(items);
                                else
                                    beforeCheckItems = new BetterListViewReadOnlyItemSet(new[] { locItem });
                            }
                        }
                        if (locItem != null && beforeCheckItems.Count != 0)
                        {
                            e.Handled = true;
                            e.SuppressKeyPress = true;
                            // The check is only marked as pending here. OnKeyUp applies it when
                            // Space is released, and any other key pressed in between drops it.
                            state.State = BetterListViewState.ItemBeforeCheckKeyboard;
                            state.CheckData = new ItemCheckData(locSubItem ?? locItem.SubItems[0], beforeCheckItems);
                        }
                    }
                    else if (!keyboard.IsEmpty && keyboard.Element is BetterListViewItem)
                    {
                        e.Handled = true;
                        e.SuppressKeyPress = true;
                        ComputeSelectionChange(keyboard.Element, ctrl, shift, global::SelectionFlags.Keyboard,
                            BetterListViewSelectionChangeMode.Keyboard, ref selection, ref keyboard);
                    }
                }
                #endregion

                // This block runs only when a branch above moved the anchor.
                if (!keyboard.IsEmpty && keyboard != SelectionAnchor)
                {
                    try
                    {
                        BeginUpdate();
                        // Ctrl alone moves focus without changing the selection. No modifier,
                        // Shift, or Ctrl+Shift recompute the selection from the new anchor.
                        if (!ctrl || shift)
                            ComputeSelectionChange(keyboard.Element, ctrl, shift, global::SelectionFlags.Navigate | global::SelectionFlags.Keyboard,
                                BetterListViewSelectionChangeMode.Keyboard, ref selection, ref keyboard);
                        EnsureElementVisible(keyboard, false);
                    }
                    finally
                    {
                        EndUpdate(true);
                    }
                }
                // Every path that reaches here writes the working copies back, even when no branch
                // matched, so a dropped pending check also takes effect.
                SetInteractionState(state);
                UpdateFocusedItem(keyboard, BetterListViewSelectionChangeMode.Keyboard);
                UpdateSelection(selection, BetterListViewSelectionChangeMode.Keyboard);
                UpdateHitTest(HitTest());
                RefreshView();
            }
        }

        // Invoke event to the user
        if (callBase)
            base.OnKeyDown(e);
    }

    /// <summary>
    /// Ends a pending space-bar check. Releasing Space applies it, and releasing any other key just
    /// cancels it.
    /// </summary>
    protected override void OnKeyUp(KeyEventArgs e)
    {
        if (!IsUpdating)
        {
            if (!ReadOnly)
            {
                var state = InteractionState;
                // Check key press in middle of keyboard selection
                if (state.State == BetterListViewState.ItemBeforeCheckKeyboard)
                {
                    // checkData was recorded by OnKeyDown when Space went down.
                    var checkData = state.CheckData;
                    if (e.KeyCode == Keys.Space)
                    {
                        var items = new BetterListViewItemCollection();
                        // The keys are copied into a fresh collection before ChangeCheckState
                        // runs.
                        foreach (var i in checkData.Items.Keys)
                            items.Add(i);
                        try
                        {
                            // Updates stay suspended across the whole check change, around
                            // ChangeCheckState's own begin and end.
                            BeginUpdate();
                            // Note the safe ctor of items here, which avoids that user changes it while checking the item in call below
                            ChangeCheckState(checkData.SubItem, items, BetterListViewCheckStateChangeMode.Keyboard);
                        }
                        finally
                        {
                            // The outer update block ends only after ChangeCheckState has raised
                            // both of its events.
                            EndUpdate(true);
                        }
                        // Maybe verbose, but makes shure
                        Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                    }
                    // The pending state is cleared whichever key was released, so the check cannot
                    // fire twice.
                    state.State = BetterListViewState.Normal;
                    state.CheckData = ItemCheckData.Empty;
                }
                SetInteractionState(state);
                UpdateHitTest(HitTest());
                RefreshView();
            }
        }
        base.OnKeyUp(e);
    }

    /// <summary>
    /// Arrow-key navigation, overriding command-key processing. Returning true consumes the key
    /// before KeyDown would see it.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        // During label editing it returns false without calling base, which leaves the keys to the
        // editor.
        if (InteractionState.State == BetterListViewState.LabelEdit)
            return false;
        else if (IsUpdating || ReadOnly)
            return base.ProcessCmdKey(ref msg, keyData);

        #region Local shortcuts
        // Check key press in middle of keyboard selection
        var state = InteractionState;
        var keyboard = SelectionAnchor;
        var selection = SelectionResult;
        bool showSubItem = false;
        // keyData includes modifiers, so Shift+Space also drops a pending keyboard check.
        if (state.State == BetterListViewState.ItemBeforeCheckKeyboard && keyData != Keys.Space)
            state.State = BetterListViewState.Normal; // Quit selection
        bool scroll = false; // Suggest scroll into view current sub item or group
        bool ctrl = (keyData & Keys.Control) == Keys.Control;
        bool shift = (keyData & Keys.Shift) == Keys.Shift;
        // Only Ctrl and Shift are removed, so arrows combined with Alt match none of the branches
        // below.
        var plainKeyData = keyData & ~(Keys.Control | Keys.Shift);

        // Without items no navigation happens, but the state write-back below still runs and the
        // key goes to the base.
        if (Items.Count != 0)
        {
            if (plainKeyData == Keys.Up)
            {
                keyboard = FindFocusTarget(keyboard, BetterListViewTargetElement.Up);
                // Moving up or down keeps the current column. The sub item is scrolled into view
                // only when it is not the first one.
                showSubItem = keyboard.SubItemIndex > 0;
                scroll = true;
            }
            else if (plainKeyData == Keys.Down)
            {
                keyboard = FindFocusTarget(keyboard, BetterListViewTargetElement.Down);
                showSubItem = keyboard.SubItemIndex > 0;
                scroll = true;
            }
            else if (plainKeyData == Keys.Left)
            {
                // Left on an expanded group header collapses it, if expand buttons are shown and
                // both the layout and the group allow them.
                var group = keyboard.Element as BetterListViewGroup;
                if (group != null && ShowGroupExpandButtons
                    && LayoutGroupsCurrent.AllowsExpandableGroups
                    && group.AllowShowExpandButton && group.IsExpanded)
                {
                    try
                    {
                        BeginUpdate();
                        group.IsExpanded = false;
                    }
                    finally
                    {
                        EndUpdate(true);
                    }
                    scroll = true;
                }

                #region Horizontal scroll if there is not any section to right and at left side
                // On a group header in a vertical group layout, Left scrolls one small step,
                // clamped at the minimum. For example, a position of 5 with SmallChange 10 and
                // Minimum 0 gives 0. The key counts as used even when the position does not
                // change.
                if (!scroll && group != null && LayoutGroupsCurrent.OrientationVertical)
                {
                    int x = ScrollPositionHorizontal;
                    int xRequest = Math.Max(ScrollPositionHorizontal - HScrollBar.SmallChange, HScrollBar.Minimum);
                    if (xRequest != x)
                    {
                        try
                        {
                            BeginUpdate();
                            ScrollPositionHorizontal = xRequest;
                        }
                        finally
                        {
                            EndUpdate(true);
                        }
                    }
                    scroll = true;
                }
                #endregion

                #region ... to last visible sub item at left side or scroll view horizontally
                var item = keyboard.Element as BetterListViewItem;
                if (!scroll && item != null && View == BetterListViewView.Details)
                {
                    // In Details view with sub-item focus enabled, Left moves to the previous
                    // column.
                    if (keyboard.SubItemIndex != 0)
                    {
                        // Allocate column not at right side -> shift left
                        var _item = (BetterListViewItem)keyboard.Element;
                        int _focusSubIndex = keyboard.SubItemIndex - 1;
                        bool focusSubItems;
                        switch (SubItemFocusBehavior)
                        {
                            case BetterListViewSubItemFocusBehavior.None:
                                focusSubItems = false;
                                break;
                            case BetterListViewSubItemFocusBehavior.All:
                                focusSubItems = true;
                                break;
                            case BetterListViewSubItemFocusBehavior.Auto:
                                focusSubItems = _item.HasSubItemFocus;
                                break;
                            default:
                                throw new ApplicationException(String.Format("Unsupported sub item focus behavior <{0}>.", SubItemFocusBehavior));
                        }
                        if (focusSubItems)
                        {
                            // Hidden columns are skipped, but the loop stops at column 0, so it is
                            // chosen even if hidden.
                            while (_focusSubIndex > 0 && !Columns[_focusSubIndex].Visible)
                                _focusSubIndex--;
                            keyboard = new SelectionTarget(_item, _focusSubIndex);
                            showSubItem = true;
                            scroll = true;
                        }
                    }
                    if (!scroll)
                    {
                        // Visible first sub item -> goto group, not set/reset any sub item selection
                        var groupOfItem = GetItemGroup(item, true);
                        if (groupOfItem != null)
                        {
                            keyboard = new SelectionTarget(groupOfItem);
                            showSubItem = false;
                        }
                        else
                        {
                            // Check whether view can be scrolled horizontally
                            int x = ScrollPositionHorizontal;
                            int xRequest = Math.Max(ScrollPositionHorizontal - HScrollBar.SmallChange, HScrollBar.Minimum);
                            if (xRequest != x)
                            {
                                try
                                {
                                    BeginUpdate();
                                    ScrollPositionHorizontal = xRequest;
                                }
                                finally
                                {
                                    EndUpdate(true);
                                }
                            }
                        }
                        // scroll is set even if nothing moved, so the key is consumed and the
                        // generic Left target below is not used.
                        scroll = true;
                    }
                }
                #endregion

                if (!scroll)
                {
                    // Other views, and items not handled above, use the layout's left neighbour.
                    keyboard = FindFocusTarget(keyboard, BetterListViewTargetElement.Left);
                    showSubItem = false;
                    scroll = true;
                }
            }
            else if (plainKeyData == Keys.Right)
            {
                // Right on a collapsed group header expands it, under the same conditions as
                // collapsing.
                var group = keyboard.Element as BetterListViewGroup;
                if (group != null && ShowGroupExpandButtons
                    && LayoutGroupsCurrent.AllowsExpandableGroups
                    && group.AllowShowExpandButton && !group.IsExpanded)
                {
                    try
                    {
                        BeginUpdate();
                        group.IsExpanded = true;
                    }
                    finally
                    {
                        EndUpdate(true);
                    }
                    scroll = true;
                }

                #region Horizontal scroll if there is not any section to right and at left side
                if (!scroll && group != null && LayoutGroupsCurrent.OrientationVertical)
                {
                    int x = ScrollPositionHorizontal;
                    // The upper limit Maximum - LargeChange + 1 is the largest position a scroll
                    // bar can reach. For example, Maximum 500 and LargeChange 100 give 401.
                    int xRequest = Math.Min(ScrollPositionHorizontal + HScrollBar.SmallChange,
                        HScrollBar.Maximum - HScrollBar.LargeChange + 1);
                    if (xRequest != x)
                    {
                        try
                        {
                            BeginUpdate();
                            ScrollPositionHorizontal = xRequest;
                        }
                        finally
                        {
                            EndUpdate(true);
                        }
                    }
                    scroll = true;
                }
                #endregion

                #region ... to next sub item at right side or scroll view horizontally
                var item = keyboard.Element as BetterListViewItem;
                if (!scroll && item != null && View == BetterListViewView.Details)
                {
                    // When ToolTipsActive is set and the item has child items with a collapsed
                    // expand button, the column move is skipped and the view scrolls right
                    // instead.
                    if (!ToolTipsActive || item.ChildItems.Count == 0 || !item.AllowShowExpandButton || item.IsExpanded)
                    {
                        // The column limit comes from the number of sub item bounds in the item's
                        // layout, not from Columns.Count.
                        if (keyboard.SubItemIndex < ((BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)item).LayoutBounds).SubItemBounds.Count - 1)
                        {
                            // Allocate column not at right side -> shift right
                            var _item = (BetterListViewItem)keyboard.Element;
                            int _focusSubIndex = keyboard.SubItemIndex + 1;
                            bool focusSubItems;
                            switch (SubItemFocusBehavior)
                            {
                                case BetterListViewSubItemFocusBehavior.None:
                                    focusSubItems = false;
                                    break;
                                case BetterListViewSubItemFocusBehavior.All:
                                    focusSubItems = true;
                                    break;
                                case BetterListViewSubItemFocusBehavior.Auto:
                                    focusSubItems = _item.HasSubItemFocus;
                                    break;
                                default:
                                    throw new ApplicationException(String.Format("Unsupported sub item focus behavior <{0}>.", SubItemFocusBehavior));
                            }
                            if (focusSubItems)
                            {
                                // Hidden columns are skipped up to the last column, which is
                                // chosen even if hidden.
                                while (_focusSubIndex < Columns.Count - 1 && !Columns[_focusSubIndex].Visible)
                                    _focusSubIndex++;
                                keyboard = new SelectionTarget(_item, _focusSubIndex);
                                showSubItem = true;
                                scroll = true;
                            }
                        }
                    }
                    // Right on the last column, or with sub-item focus off, scrolls one small step
                    // and always consumes the key.
                    if (!scroll)
                    {   // Visible last item -> scroll horizontally only if needed
                        int x = ScrollPositionHorizontal;
                        int xRequest = Math.Min(ScrollPositionHorizontal + HScrollBar.SmallChange,
                            HScrollBar.Maximum - HScrollBar.LargeChange + 1);
                        if (xRequest != x)
                        {
                            try
                            {
                                BeginUpdate();
                                ScrollPositionHorizontal = xRequest;
                            }
                            finally
                            {
                                EndUpdate(true);
                            }
                        }
                        scroll = true;
                    }
                }
                #endregion

                if (!scroll)
                {
                    keyboard = FindFocusTarget(keyboard, BetterListViewTargetElement.Right);
                    showSubItem = false;
                    scroll = true;
                }
            }

            if (!keyboard.IsEmpty && keyboard != SelectionAnchor)
            {
                try
                {
                    BeginUpdate();
                    if (!ctrl || shift)
                    {
                        // A group header target changes the selection only when
                        // GroupHeaderBehavior includes KeyboardSelectAndFocus. Otherwise it just
                        // receives focus.
                        if (!(keyboard.Element is BetterListViewGroup) || (GroupHeaderBehavior & BetterListViewGroupHeaderBehavior.KeyboardSelectAndFocus) == BetterListViewGroupHeaderBehavior.KeyboardSelectAndFocus)
                            ComputeSelectionChange(keyboard.Element, ctrl, shift, global::SelectionFlags.Navigate | global::SelectionFlags.Keyboard,
                                BetterListViewSelectionChangeMode.Keyboard, ref selection, ref keyboard);
                    }
                    // showSubItem makes the sub item, not only its row, scroll into view.
                    EnsureElementVisible(keyboard, showSubItem);
                }
                finally
                {
                    EndUpdate(true);
                }
            }
        }

        #endregion

        // The write-back happens for every key that reaches here, including non-arrow keys, before
        // the base is asked.
        SetInteractionState(state);
        UpdateSelection(selection, BetterListViewSelectionChangeMode.Keyboard);
        UpdateFocusedItem(keyboard, BetterListViewSelectionChangeMode.Keyboard);
        UpdateHitTest(HitTest());
        RefreshView();

        // Returning true marks an arrow key as processed, so no other control or dialog acts on
        // it. Other keys go to the base.
        if (scroll)
            return true;

        return base.ProcessCmdKey(ref msg, keyData);
    }
    #endregion

    #endregion
}
}
