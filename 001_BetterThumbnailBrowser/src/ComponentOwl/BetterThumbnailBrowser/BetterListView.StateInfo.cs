/*
 * Works out how column headers, items (with one check box state per sub-item) and groups should
 * look right now, and can write a long text report of the control's internal state into a
 * StringBuilder. The three Get…StateInfo methods combine the shared InteractionState, the hit-test
 * locations passed in, the HotTracking flags and the ReadOnly and DesignMode settings, and items
 * and groups also use SelectionAnchor. Their results therefore depend on the interaction phase
 * current at the moment of the call. HitTest() converts the screen cursor position to client
 * coordinates and hands it to the overload that takes a point.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;
using System.Xml.Serialization;
namespace ComponentOwl.BetterThumbnailBrowser
{
    public partial class BetterListView : BetterListViewBase, System.Collections.Generic.IEnumerable<BetterListViewItem>
    {

        /// <summary>
        /// Appends a diagnostic dump of the control in a fixed section order. It starts with the
        /// hosting form and input devices, then counters and visible ranges, every item, the column
        /// and item collections, each InteractionState sub-record, the selection result and finally
        /// the current hit test. Every optional section is written only when its record is not
        /// empty. All labels and format strings come from EmbeddedStrings lookups by number.
        /// </summary>
        private void AppendDebugReport(ref StringBuilder debugInformation)
        {
            // Each section opens with three lines, where the first and third use the same lookup
            // and surround the heading lookup between them. Later sections follow the same
            // pattern.
            debugInformation.AppendLine(EmbeddedStrings.LookupString(22092));
            debugInformation.AppendLine(EmbeddedStrings.LookupString(22131));
            debugInformation.AppendLine(EmbeddedStrings.LookupString(22092));
            // FindForm returns null when the control is not placed on a form. In that case lookup
            // 32100 is written in place of the bounds, the same text used below for empty ranges.
            Form form = FindForm();
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(22138), form != null ? form.Bounds.ToString() : EmbeddedStrings.LookupString(32100)));
            // Mouse position, buttons and modifier keys come from static Control properties. They
            // describe the input state at the moment the report is built, not the state at the
            // last recorded event.
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(22121), Control.MousePosition));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(22022), Control.MouseButtons));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(22022), Control.MouseButtons));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(22068), Control.ModifierKeys));
            debugInformation.AppendLine(EmbeddedStrings.LookupString(22050));
            debugInformation.AppendLine(EmbeddedStrings.LookupString(28199));
            debugInformation.AppendLine(EmbeddedStrings.LookupString(22050));
            // IsUpdating and the two suspend counters are written as the raw values held in the
            // control, so a maintainer can see whether a suspend call still lacks its matching
            // resume.
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(22483), IsUpdating));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(22467), selectionChangedSuspendCount));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(22497), sortSuspendCount));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(22427), VScrollBarVisible));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(22452), HScrollBarVisible));
            // A visible range is printed as its First and Last filled into lookup 22340, or as the
            // 32100 text when IsEmpty is true, so bounds are never read from an empty range. For
            // example, an item range with First 3 and Last 10 is formatted with 3 and 10.
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(22445), (visibleColumnRange.IsEmpty ? EmbeddedStrings.LookupString(32100) : string.Format(EmbeddedStrings.LookupString(22340), visibleColumnRange.First, visibleColumnRange.Last))));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(22348), (visibleGroupRange.IsEmpty ? EmbeddedStrings.LookupString(32100) : string.Format(EmbeddedStrings.LookupString(22340), visibleGroupRange.First, visibleGroupRange.Last))));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(22372), (visibleItemRange.IsEmpty ? EmbeddedStrings.LookupString(32100) : string.Format(EmbeddedStrings.LookupString(22340), visibleItemRange.First, visibleItemRange.Last))));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(22278), (visibleSelectableRange.IsEmpty ? EmbeddedStrings.LookupString(32100) : string.Format(EmbeddedStrings.LookupString(22340), visibleSelectableRange.First, visibleSelectableRange.Last))));
            debugInformation.AppendLine(EmbeddedStrings.LookupString(22310));
            // Walks the internal itemList field directly, one ToString line per item. This is
            // separate from the Items collection dump two lines below, which uses the detailed
            // ToString(true) form.
            foreach (BetterListViewItem item in itemList)
            {
                debugInformation.AppendLine(item.ToString());
            }
            // Environment.NewLine is passed as the first format argument so the multi-line
            // collection text starts on its own line. Several hit-test dumps below use the same
            // pattern.
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21722), Environment.NewLine, Columns.ToString(true)));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21707), Environment.NewLine, Items.ToString(true)));
            debugInformation.AppendLine(EmbeddedStrings.LookupString(21758));
            debugInformation.AppendLine(EmbeddedStrings.LookupString(21732));
            debugInformation.AppendLine(EmbeddedStrings.LookupString(21758));
            // State and MovedTo are always written. Each sub-record below is written only when its
            // IsEmpty is false, and each starts with a blank line.
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21738), InteractionState.State));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21663), InteractionState.MovedTo));
            // The last single click is reported with its button and element only. The double-click
            // section below also records hit-test locations, the item and the time.
            if (!InteractionState.ClickedLastAt.IsEmpty)
            {
                debugInformation.AppendLine();
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21687));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21678));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21687));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21573), InteractionState.ClickedLastAt.Button));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21621), InteractionState.ClickedLastAt.Element));
            }
            if (!InteractionState.DoubleClickedLastAt.IsEmpty)
            {
                debugInformation.AppendLine();
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21625));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21523));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21625));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21573), InteractionState.DoubleClickedLastAt.Button));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21621), InteractionState.DoubleClickedLastAt.Element));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21517), InteractionState.DoubleClickedLastAt.HitTestLocations));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21540), InteractionState.DoubleClickedLastAt.Item));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21968), InteractionState.DoubleClickedLastAt.Time));
            }
            // Hover data records the button, whether the pointer actually counts as hovering, the
            // location and the time.
            if (!InteractionState.HoverAt.IsEmpty)
            {
                debugInformation.AppendLine();
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21954));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(22011));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21954));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21573), InteractionState.HoverAt.Button));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21908), InteractionState.HoverAt.IsHover));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21621), InteractionState.HoverAt.Location));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21942), InteractionState.HoverAt.Time));
            }
            // Check data is reported as the sub-item involved plus its full hit test.
            if (!InteractionState.CheckData.IsEmpty)
            {
                debugInformation.AppendLine();
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21687));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21924));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21687));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21851), InteractionState.CheckData.SubItem));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21707), Environment.NewLine, InteractionState.CheckData.HitTest.ToString(true)));
            }
            // Drag data records the initiating button, the hit test where the drag started and the
            // set of drag buttons.
            if (!InteractionState.MouseDragAt.IsEmpty)
            {
                debugInformation.AppendLine();
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21838));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21884));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21838));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21866), InteractionState.MouseDragAt.Button));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21784), Environment.NewLine, InteractionState.MouseDragAt.HitTest.ToString(true)));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21813), InteractionState.MouseDragAt.DragButtons));
            }
            // Mouse-up data records both the final HitTest and the OriginalHitTest, so the place
            // of release and the place of press can be compared. It also writes whether a drag was
            // running or aborted.
            if (!InteractionState.MouseUpAt.IsEmpty)
            {
                debugInformation.AppendLine();
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21954));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21807));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21954));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21573), InteractionState.MouseUpAt.Button));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21208), InteractionState.MouseUpAt.DragAborted));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21236), Environment.NewLine, InteractionState.MouseUpAt.HitTest.ToString(true)));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21230), Environment.NewLine, InteractionState.MouseUpAt.OriginalHitTest.ToString(true)));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21145), InteractionState.MouseUpAt.Time));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21172), InteractionState.MouseUpAt.WasDragging));
            }
            // Auto-scroll is reported as its active flag and its direction.
            if (!InteractionState.AutoScroll.IsEmpty)
            {
                debugInformation.AppendLine();
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21153));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21086));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21153));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21851), InteractionState.AutoScroll.Active));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21067), InteractionState.AutoScroll.Direction));
            }
            // The selection result lists its addresses, then one line per focused item with that
            // item's address, then the SuspendFocusEvents flag.
            if (!SelectionResult.IsEmpty)
            {
                debugInformation.AppendLine();
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21118));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21088));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21118));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21236), Environment.NewLine, SelectionResult.Addresses.ToString(true)));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21010));
                // Each dictionary entry maps a focused item to its address, and both are formatted
                // with lookup 20995.
                foreach (KeyValuePair<BetterListViewItem, BetterListViewAddress> focusedAddress in SelectionResult.FocusedAddresses)
                {
                    BetterListViewItem focusedItem = focusedAddress.Key;
                    BetterListViewAddress value = focusedAddress.Value;
                    debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(20995), focusedItem, value));
                }
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21001), SelectionResult.SuspendFocusEvents));
            }
            // Returning here when HitTestInfo is empty also skips the column header, item and
            // group state sub-sections below, because they belong to HitTestInfo.
            if (HitTestInfo.IsEmpty)
                return;
            debugInformation.AppendLine();
            debugInformation.AppendLine(EmbeddedStrings.LookupString(21024));
            debugInformation.AppendLine(EmbeddedStrings.LookupString(21460));
            debugInformation.AppendLine(EmbeddedStrings.LookupString(21024));
            // Each hit-test part is written even when it is null or unset, so the report shows
            // exactly which parts the last hit test filled in.
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21464), HitTestInfo.Locations));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21449), HitTestInfo.ColumnHeader));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21479), HitTestInfo.ColumnHeaderPart));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21393), HitTestInfo.ItemDisplay));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21376), HitTestInfo.ItemPartDisplay));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21435), HitTestInfo.ItemSelection));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21416), HitTestInfo.ItemPartSelection));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21851), HitTestInfo.SubItem));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21313), HitTestInfo.SubItemPart));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21360), HitTestInfo.Group));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21349), HitTestInfo.GroupPart));
            // The column header state shows the resolved state together with the header's sort
            // order, matching what GetColumnHeaderStateInfo returns.
            if (!HitTestInfo.ColumnHeaderStateInfo.IsEmpty)
            {
                debugInformation.AppendLine();
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21625));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21270));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21625));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21248), HitTestInfo.ColumnHeaderStateInfo.ColumnHeaderState));
                debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(21305), HitTestInfo.ColumnHeaderStateInfo.SortOrder));
            }
            // The item state is written by its own ToString, without a format lookup, so it
            // appears as a bare flag list.
            if (!HitTestInfo.ItemStateInfo.IsEmpty)
            {
                debugInformation.AppendLine();
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21290));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(20700));
                debugInformation.AppendLine(EmbeddedStrings.LookupString(21290));
                debugInformation.AppendLine(HitTestInfo.ItemStateInfo.ItemState.ToString());
            }
            // The group state is the last section, so returning early here leaves nothing else
            // unwritten.
            if (HitTestInfo.GroupStateInfo.IsEmpty)
                return;
            debugInformation.AppendLine();
            debugInformation.AppendLine(EmbeddedStrings.LookupString(20686));
            debugInformation.AppendLine(EmbeddedStrings.LookupString(20735));
            debugInformation.AppendLine(EmbeddedStrings.LookupString(20686));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(20704), HitTestInfo.GroupStateInfo.GroupState));
            debugInformation.AppendLine(string.Format(EmbeddedStrings.LookupString(20624), HitTestInfo.GroupStateInfo.ExpandButtonState));
        }

        /// <summary>
        /// Works out a header's display state from its style, whether it is sorted, hot tracking
        /// and the interaction phase, and returns that state with the header's own SortOrder.
        /// </summary>
        private BetterListViewColumnHeaderStateInfo GetColumnHeaderStateInfo(BetterListViewColumnHeader columnHeader, BetterListViewHitTestLocations hitTestLocations)
        {
            // The style is resolved through GetColumnHeaderStyle(this), so the header's effective
            // style can depend on this control rather than only on the header's own setting.
            BetterListViewColumnHeaderStyle columnHeaderStyle = columnHeader.GetColumnHeaderStyle(this);
            bool isColumnHeaderStyleActivated;
            bool isSorted;
            // With style None the header counts as neither activated nor sorted. It can then never
            // become Hot or Pressed below, and its state stays Normal.
            if (columnHeaderStyle != BetterListViewColumnHeaderStyle.None)
            {
                // Only Clickable, Sortable and Unsortable count as activated, and any other style
                // leaves the flag false.
                isColumnHeaderStyleActivated = columnHeaderStyle == BetterListViewColumnHeaderStyle.Clickable || columnHeaderStyle == BetterListViewColumnHeaderStyle.Sortable || columnHeaderStyle == BetterListViewColumnHeaderStyle.Unsortable;
                // A header counts as sorted only if its index is in SortList and its SortOrder is
                // something other than None. Either condition alone is not enough.
                isSorted = this.SortList.Contains(columnHeader.Index) && columnHeader.SortOrder != BetterListViewSortOrder.None;
            }
            else
            {
                isColumnHeaderStyleActivated = false;
                isSorted = false;
            }
            bool colHeaderHotTracking = (this.HotTracking & BetterListViewHotTracking.ColumnHeaderHot) == BetterListViewHotTracking.ColumnHeaderHot;
            // This is the baseline state, and the branches below replace it outright. For example,
            // a sorted, Sortable header under the pointer in the Normal state with ColumnHeaderHot
            // tracking becomes Hot, not SortedActivated, although the returned SortOrder still
            // carries its direction.
            BetterListViewColumnHeaderState columnHeaderState = (isSorted ? BetterListViewColumnHeaderState.SortedActivated : BetterListViewColumnHeaderState.Normal);
            // Hover and press effects apply only when the hit test includes the ColumnHeader
            // location. They never apply in design mode or when the control is ReadOnly, and in
            // those cases only the sorted baseline remains.
            if ((hitTestLocations & BetterListViewHitTestLocations.ColumnHeader) == BetterListViewHitTestLocations.ColumnHeader && !this.DesignMode && !this.ReadOnly)
            {
                switch (this.InteractionState.State)
                {
                    // Hovering during a column resize still lights up a header, but only when its
                    // style is activated and ColumnHeaderHot tracking is on.
                    case BetterListViewState.Normal:
                    case BetterListViewState.ColumnResize:
                        if (isColumnHeaderStyleActivated && colHeaderHotTracking)
                        {
                            columnHeaderState = BetterListViewColumnHeaderState.Hot;
                        }
                        break;
                    // Only the header recorded as the last clicked element shows Pressed while a
                    // reorder is pending. Every other header keeps its baseline state, even when
                    // it is under the pointer.
                    case BetterListViewState.ColumnBeforeReorder:
                        if (object.ReferenceEquals(columnHeader, this.InteractionState.ClickedLastAt.Element) && isColumnHeaderStyleActivated)
                        {
                            columnHeaderState = BetterListViewColumnHeaderState.Pressed;
                        }
                        break;
                    // Unlike the reorder case, this branch also requires hot tracking, and it
                    // yields Hot rather than Pressed.
                    case BetterListViewState.ColumnBeforeResize:
                        // The header whose border was pressed is the one being resized.
                        if (object.ReferenceEquals(columnHeader, this.InteractionState.ColumnResize.ColumnHeader) && isColumnHeaderStyleActivated && colHeaderHotTracking)
                        {
                            columnHeaderState = BetterListViewColumnHeaderState.Hot;
                        }
                        break;
                }
            }
            // SortOrder is passed through as stored on the header, even when isSorted is false
            // because the style is None or the column is not in SortList.
            return new BetterListViewColumnHeaderStateInfo(columnHeaderState, columnHeader.SortOrder);
        }

        /// <summary>
        /// Builds an item's state as combined flags (Focused, Hot, DropHighlight, Selected) plus an
        /// array holding one CheckBoxState for each sub-item, in sub-item order.
        /// </summary>
        private BetterListViewItemStateInfo GetItemStateInfo(BetterListViewItem item, BetterListViewSubItem subItem, BetterListViewHitTestLocations hitTestLocations)
        {
            BetterListViewItemState betterListViewItemState = BetterListViewItemState.Normal;
            // When the control is ReadOnly, Focused, Hot and DropHighlight are all skipped, but
            // Selected is still applied below.
            if (!this.ReadOnly)
            {
                // Focus is taken from the selection anchor: the item is Focused only when the
                // anchor element is this very item and the control itself has focus.
                BetterListViewItem anchorItem = (!this.SelectionAnchor.IsEmpty ? this.SelectionAnchor.Element as BetterListViewItem : null);
                if (object.ReferenceEquals(anchorItem, item) && this.Focused)
                {
                    betterListViewItemState |= BetterListViewItemState.Focused;
                }
                // Hot and drop-highlight states require the hit test to include the ItemSelection
                // location and the item to be enabled.
                if ((hitTestLocations & BetterListViewHitTestLocations.ItemSelection) == BetterListViewHitTestLocations.ItemSelection && item.IsEnabled)
                {
                    switch (this.InteractionState.State)
                    {
                        case BetterListViewState.ItemBeforeCheckKeyboard:
                        case BetterListViewState.ItemBeforeCheckMouse:
                        case BetterListViewState.ItemBeforeSelection:
                        case BetterListViewState.ItemSelection:
                        // In these idle and pre-action states, the item becomes Hot only when
                        // ItemHot tracking is turned on.
                        case BetterListViewState.Normal:
                            if ((this.HotTracking & BetterListViewHotTracking.ItemHot) == BetterListViewHotTracking.ItemHot)
                            {
                                betterListViewItemState |= BetterListViewItemState.Hot;
                            }
                            break;
                        // During an item drag, the item is drop-highlighted only when
                        // GetDropDisplayFor reports Highlight for it. Hot is never added while a
                        // drag is running.
                        case BetterListViewState.ItemDrag:
                            if (this.GetDropDisplayFor(item) == BetterListViewDragDropDisplay.Highlight)
                            {
                                betterListViewItemState |= BetterListViewItemState.DropHighlight;
                            }
                            break;
                    }
                }
            }
            // Selection is read from item.SelectableItem, which may be a different object than
            // item. When it is null, the item is never flagged Selected.
            BetterListViewItem selectableItem = item.SelectableItem;
            if (selectableItem != null && selectableItem.Selected)
            {
                betterListViewItemState |= BetterListViewItemState.Selected;
            }
            // The expand button state is passed on as Collapsed, and nothing in this method
            // changes it.
            BetterListViewItemExpandButtonState betterListViewItemExpandButtonState = BetterListViewItemExpandButtonState.Collapsed;
            // The array has the same length as SubItems, and position i belongs to sub-item i. An
            // item with no sub-items yields an empty array.
            CheckBoxState[] checkBoxStates = new CheckBoxState[item.SubItems.Count];
            int index = 0;
            while (index < item.SubItems.Count)
            {
                CheckBoxState checkBoxState = CheckBoxState.UncheckedNormal;
                BetterListViewSubItem currentSubItem = item.SubItems[index];
                // At index 0 the item's own CheckState and CheckEnabled are used. Later indexes
                // use each sub-item's own values.
                CheckState checkState = ((index == 0) ? item.CheckState : currentSubItem.CheckState);
                if (((index == 0) ? item.CheckEnabled : item.SubItems[index].CheckEnabled))
                {
                    bool hot;
                    bool pressed;
                    // Only one sub-item can be hot or pressed: the one passed in, or, when subItem
                    // is null, the one recorded in CheckData. All other sub-items fall back to the
                    // not-hot, not-pressed state.
                    if (object.ReferenceEquals(subItem ?? this.InteractionState.CheckData.SubItem, currentSubItem))
                    {
                        // In design mode or when ReadOnly, even the matching sub-item shows no
                        // interaction, only its normal or disabled look.
                        if (this.DesignMode || this.ReadOnly)
                        {
                            hot = false;
                            pressed = false;
                        }
                        else
                        {
                            switch (this.InteractionState.State)
                            {
                                // A keyboard-started check shows the box as pressed and hot
                                // whenever CheckData's sub-item belongs to this item, wherever the
                                // pointer is.
                                case BetterListViewState.ItemBeforeCheckKeyboard:
                                    pressed = hot = object.ReferenceEquals(this.InteractionState.CheckData.SubItem.Item, item);
                                    break;
                                // A mouse-started check also needs the pointer to be over the
                                // check box. Moving the pointer off the box while holding the
                                // button releases the pressed look.
                                case BetterListViewState.ItemBeforeCheckMouse:
                                    pressed = hot = (object.ReferenceEquals(this.InteractionState.CheckData.SubItem.Item, item) && (hitTestLocations & BetterListViewHitTestLocations.SubItemCheckBox) == BetterListViewHitTestLocations.SubItemCheckBox);
                                    break;
                                // In the Normal state the check box can only be hot, and only
                                // while the pointer is over it.
                                case BetterListViewState.Normal:
                                    hot = ((hitTestLocations & BetterListViewHitTestLocations.SubItemCheckBox) == BetterListViewHitTestLocations.SubItemCheckBox);
                                    pressed = false;
                                    break;
                                default:
                                    hot = false;
                                    pressed = false;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        hot = false;
                        pressed = false;
                    }
                    // Pressed takes priority over hot, and hot over normal. For example, an item
                    // with three sub-items in ItemBeforeCheckMouse, pointing at sub-item 1's
                    // checked box, gets CheckedPressed at index 1 and normal or disabled variants
                    // elsewhere.
                    if (pressed)
                    {
                        switch (checkState)
                        {
                            case CheckState.Checked:
                                checkBoxState = CheckBoxState.CheckedPressed;
                                break;
                            case CheckState.Unchecked:
                                checkBoxState = CheckBoxState.UncheckedPressed;
                                break;
                            case CheckState.Indeterminate:
                                checkBoxState = CheckBoxState.MixedPressed;
                                break;
                        }
                    }
                    else
                    {
                        if (hot)
                        {
                            switch (checkState)
                            {
                                case CheckState.Checked:
                                    checkBoxState = CheckBoxState.CheckedHot;
                                    break;
                                case CheckState.Unchecked:
                                    checkBoxState = CheckBoxState.UncheckedHot;
                                    break;
                                case CheckState.Indeterminate:
                                    checkBoxState = CheckBoxState.MixedHot;
                                    break;
                            }
                        }
                        else
                        {
                            switch (checkState)
                            {
                                case CheckState.Checked:
                                    checkBoxState = CheckBoxState.CheckedNormal;
                                    break;
                                case CheckState.Unchecked:
                                    checkBoxState = CheckBoxState.UncheckedNormal;
                                    break;
                                case CheckState.Indeterminate:
                                    checkBoxState = CheckBoxState.MixedNormal;
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // When checking is disabled for this item or sub-item, a disabled variant is
                    // chosen from the check state alone, whatever the interaction.
                    switch (checkState)
                    {
                        case CheckState.Checked:
                            checkBoxState = CheckBoxState.CheckedDisabled;
                            break;
                        case CheckState.Unchecked:
                            checkBoxState = CheckBoxState.UncheckedDisabled;
                            break;
                        case CheckState.Indeterminate:
                            checkBoxState = CheckBoxState.MixedDisabled;
                            break;
                    }
                }
                checkBoxStates[index] = checkBoxState;
                index++;
            }
            return new BetterListViewItemStateInfo(betterListViewItemState, betterListViewItemExpandButtonState, checkBoxStates);
        }

        /// <summary>
        /// Builds a group's flag state (Focused, Hot) and its expand button state from the
        /// selection anchor, hit-test locations, interaction state, header behavior and
        /// hot-tracking settings.
        /// </summary>
        private BetterListViewGroupStateInfo GetGroupStateInfo(BetterListViewGroup group, BetterListViewHitTestLocations hitTestLocations)
        {
            BetterListViewGroupState betterListViewGroupState = BetterListViewGroupState.Normal;
            if (!this.ReadOnly)
            {
                // As with items, focus comes from the selection anchor: the group is Focused only
                // when the anchor is this group and the control itself has focus.
                BetterListViewGroup anchorGroup = (!this.SelectionAnchor.IsEmpty ? this.SelectionAnchor.Element as BetterListViewGroup : null);
                if (object.ReferenceEquals(anchorGroup, group) && this.Focused)
                {
                    betterListViewGroupState |= BetterListViewGroupState.Focused;
                }
                // Hot requires the hit test to include the Group location and one of the three
                // listed states.
                if ((hitTestLocations & BetterListViewHitTestLocations.Group) == BetterListViewHitTestLocations.Group)
                {
                    switch (this.InteractionState.State)
                    {
                        case BetterListViewState.GroupBeforeExpand:
                        case BetterListViewState.GroupBeforeSelection:
                        case BetterListViewState.Normal:
                            // Both the MouseHighlight header behavior and GroupHot tracking must
                            // be set. Either flag alone leaves the group Normal.
                            if ((this.GroupHeaderBehavior & BetterListViewGroupHeaderBehavior.MouseHighlight) == BetterListViewGroupHeaderBehavior.MouseHighlight && (this.HotTracking & BetterListViewHotTracking.GroupHot) == BetterListViewHotTracking.GroupHot)
                            {
                                betterListViewGroupState |= BetterListViewGroupState.Hot;
                            }
                            break;
                    }
                }
            }
            BetterListViewGroupExpandButtonState betterListViewGroupExpandButtonState;
            // Unlike the flags above, the expand button look ignores ReadOnly and DesignMode. It
            // reacts in the GroupBeforeExpand, ItemDrag and Normal states whenever the pointer is
            // over the button.
            if ((this.InteractionState.State == BetterListViewState.GroupBeforeExpand || this.InteractionState.State == BetterListViewState.ItemDrag || this.InteractionState.State == BetterListViewState.Normal) && (hitTestLocations & BetterListViewHitTestLocations.GroupExpandButton) == BetterListViewHitTestLocations.GroupExpandButton)
            {
                // The test is for equality, so only the left button held alone counts as pressed.
                // Left and right held together give the Hot variant.
                if (Control.MouseButtons == MouseButtons.Left)
                {
                    betterListViewGroupExpandButtonState = ((!group.IsExpanded) ? BetterListViewGroupExpandButtonState.CollapsedPressed : BetterListViewGroupExpandButtonState.ExpandedPressed);
                }
                else
                {
                    betterListViewGroupExpandButtonState = ((!group.IsExpanded) ? BetterListViewGroupExpandButtonState.CollapsedHot : BetterListViewGroupExpandButtonState.ExpandedHot);
                }
            }
            else
            {
                betterListViewGroupExpandButtonState = ((!group.IsExpanded) ? BetterListViewGroupExpandButtonState.Collapsed : BetterListViewGroupExpandButtonState.Expanded);
            }
            return new BetterListViewGroupStateInfo(betterListViewGroupState, betterListViewGroupExpandButtonState);
        }

        /// <summary>
        /// Hit-tests at the current cursor position, so the result reflects where the mouse is now
        /// rather than any stored event location.
        /// </summary>
        public BetterListViewHitTestInfo HitTest()
        {
            // A disposed control yields the Empty hit test instead of converting coordinates
            // through a control that no longer exists.
            if (this.IsDisposed)
                return BetterListViewHitTestInfo.Empty;
            // Control.MousePosition is in screen coordinates, and PointToClient converts it into
            // this control's client space before it reaches the overload that takes a point.
            return this.HitTest(this.PointToClient(Control.MousePosition));
        }
    }
}
