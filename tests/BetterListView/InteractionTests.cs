/*
 * Drives a shown list view with simulated mouse and keyboard input and checks the outcome:
 * selection, focus, check states, group expansion, column width and order, sort order, context
 * menus and raised events. Target points come from the control's bounds queries (item, sub-item,
 * group and column header bounds) or from point helpers for items, headers and texts, so the tests
 * follow the layout instead of fixed pixels. Input goes through methods called on the control:
 * clicks, press/move/release, drags, keys and hover. Modifier keys are held by HeldKey for the
 * length of a using block. Every test runs inside UiThread.Run and shows the control with
 * UiThread.Show before sending input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ComponentOwl.BetterThumbnailBrowser;
using Xunit;
using static ComponentOwl.Tests.BetterListView.Lists;

namespace ComponentOwl.Tests.BetterListView
{
    public class InteractionTests
    {
        /// <summary>
        /// Builds the names "Item 0" to "Item n-1" and passes them to Lists.CreateList. A count of
        /// 0 gives a list with its columns but no items, which the other builders fill.
        /// </summary>
        private static ComponentOwl.BetterThumbnailBrowser.BetterListView CreateList(int count)
        {
            string[] names = new string[count];
            for (int i = 0; i < count; i++)
            {
                names[i] = "Item " + i;
            }

            return Lists.CreateList(names);
        }

        // Both columns Sortable, an item for each row of texts
        private static ComponentOwl.BetterThumbnailBrowser.BetterListView CreateSortableList(params string[][] rows)
        {
            ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(0);
            // Marking both columns Sortable lets a header click sort by that column.
            listView.Columns[0].Style = BetterListViewColumnHeaderStyle.Sortable;
            listView.Columns[1].Style = BetterListViewColumnHeaderStyle.Sortable;
            foreach (string[] texts in rows)
            {
                // Each row's texts become the item's text and its sub-item texts in column order.
                listView.Items.Add(new BetterListViewItem(texts));
            }
            return listView;
        }

        // Two groups: First holds items 0 and 1, Second holds item 2
        private static ComponentOwl.BetterThumbnailBrowser.BetterListView CreateGroupedList(out BetterListViewGroup first)
        {
            ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(0);
            first = new BetterListViewGroup("First");
            BetterListViewGroup second = new BetterListViewGroup("Second");
            listView.Groups.Add(first);
            listView.Groups.Add(second);
            listView.Items.Add(new BetterListViewItem("a", first));
            listView.Items.Add(new BetterListViewItem("b", first));
            listView.Items.Add(new BetterListViewItem("c", second));
            // ShowGroups is turned on only after both groups and all three items are in place.
            listView.ShowGroups = true;
            return listView;
        }

        /// <summary>
        /// Each menu gets one entry, so it has content. The tests tell the menus apart by
        /// reference.
        /// </summary>
        private static ContextMenuStrip Menu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("Command");
            return menu;
        }

        [Fact]
        public void ClickSelectsOneItemAndRaisesSelectedItemsChangedOnce()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(5);
                using (UiThread.Show(listView))
                {
                    // Item 0 starts selected, so the click moves the selection from one item to
                    // another. That change must still raise only one event.
                    listView.SelectedItems.Set(new[] { listView.Items[0] });
                    int raised = 0;
                    listView.SelectedItemsChanged += (sender, e) => raised++;

                    listView.ClickAt(ItemPoint(listView, 2));

                    Assert.Equal(new[] { listView.Items[2] }, listView.SelectedItems);
                    Assert.Same(listView.Items[2], listView.FocusedItem);
                    // Deselecting 0 and selecting 2 come from one click, so the event fires once.
                    Assert.Equal(1, raised);
                }
            });
        }

        [Fact]
        public void ShiftClickSelectsTheRange()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(6);
                using (UiThread.Show(listView))
                {
                    // The first click sets item 1 as the anchor. The Shift-click on 4 selects the
                    // whole range 1 to 4, inclusive.
                    listView.ClickAt(ItemPoint(listView, 1));
                    using (new HeldKey(Keys.Shift))
                    {
                        listView.ClickAt(ItemPoint(listView, 4));
                    }

                    Assert.Equal(new[] { 1, 2, 3, 4 }, Indices(listView.SelectedItems));
                }
            });
        }

        [Fact]
        public void DownArrowMovesFocusAndSelection()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(4);
                using (UiThread.Show(listView))
                {
                    listView.ClickAt(ItemPoint(listView, 1));

                    // Down moves the focus from 1 to 2, and the selection follows it instead of
                    // growing.
                    listView.Key(Keys.Down);

                    Assert.Same(listView.Items[2], listView.FocusedItem);
                    Assert.Equal(new[] { 2 }, Indices(listView.SelectedItems));
                }
            });
        }

        [Fact]
        public void CtrlAWithoutMultiSelectKeepsOneItemSelected()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(4);
                listView.MultiSelect = false;
                using (UiThread.Show(listView))
                {
                    listView.ClickAt(ItemPoint(listView, 1));

                    // With MultiSelect off, Ctrl+A does not widen the selection, and item 1 stays
                    // the only one selected.
                    listView.Key(Keys.Control | Keys.A);

                    Assert.Equal(new[] { 1 }, Indices(listView.SelectedItems));
                }
            });
        }

        [Fact]
        public void CheckBoxClickChecksTheItemAndRaisesItemChecked()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(3);
                listView.CheckBoxes = BetterListViewCheckBoxes.TwoState;
                using (UiThread.Show(listView))
                {
                    List<BetterListViewItem> checkedItems = new List<BetterListViewItem>();
                    listView.ItemChecked += (sender, e) => checkedItems.Add(e.Item);

                    // Clicks the centre of the check box in item 1's first cell.
                    listView.ClickAt(Centre(listView.GetItemBounds(listView.Items[1]).SubItemBounds[0].BoundsCheckBox));

                    Assert.Equal(CheckState.Checked, listView.Items[1].CheckState);
                    // ItemChecked is raised exactly once, for item 1 only.
                    Assert.Equal(new[] { listView.Items[1] }, checkedItems);
                }
            });
        }

        [Fact]
        public void GroupHeaderClickCollapsesTheGroupAndHidesItsItems()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(0);
                BetterListViewGroup first = new BetterListViewGroup("First");
                BetterListViewGroup second = new BetterListViewGroup("Second");
                listView.Groups.Add(first);
                listView.Groups.Add(second);
                listView.Items.Add(new BetterListViewItem("a", first));
                listView.Items.Add(new BetterListViewItem("b", first));
                listView.Items.Add(new BetterListViewItem("c", second));
                listView.ShowGroups = true;
                using (UiThread.Show(listView))
                {
                    // Clicks the centre of the first group's expand button.
                    listView.ClickAt(Centre(listView.GetGroupBounds(first).BoundsExpandButton));

                    Assert.False(first.IsExpanded);
                    // With First collapsed, only c from the second group remains visible.
                    Assert.Equal(new[] { listView.Items[2] }, listView.VisibleItems);
                }
            });
        }

        [Fact]
        public void DraggingAColumnDividerChangesItsWidth()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(3);
                using (UiThread.Show(listView))
                {
                    // BoundsBorder is the divider area of column 0. The drag starts at its centre
                    // and moves 40 pixels right along the same row.
                    Rectangle border = listView.GetColumnHeaderBounds(listView.Columns[0]).BoundsBorder;
                    Point start = Centre(border);
                    Point end = new Point(start.X + 40, start.Y);

                    listView.Press(start);
                    listView.MoveTo(end);
                    listView.Release(end);

                    // The width grows by the 40-pixel drag, so the expected 160 implies a starting
                    // width of 120.
                    Assert.Equal(160, listView.Columns[0].Width);
                }
            });
        }

        [Fact]
        public void HeaderClickSortsByTheColumnAndASecondClickReverses()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(0);
                listView.Columns[1].Style = BetterListViewColumnHeaderStyle.Sortable;
                // Each item's Size text is b, c or a, with the Name text prefixed by x, so only
                // column 1 decides the order.
                foreach (string size in new[] { "b", "c", "a" })
                {
                    listView.Items.Add(new BetterListViewItem(new string[] { "x" + size, size }));
                }

                using (UiThread.Show(listView))
                {
                    // The first header click sorts column 1 ascending. The second reverses it to
                    // descending.
                    listView.ClickAt(HeaderPoint(listView, 1));
                    Assert.Equal(new[] { "a", "b", "c" }, Texts(listView, 1));

                    listView.ClickAt(HeaderPoint(listView, 1));
                    Assert.Equal(new[] { "c", "b", "a" }, Texts(listView, 1));
                }
            });
        }

        [Fact]
        public void ShiftClickOnASecondHeaderSortsByBothAndCtrlClickFlipsIt()
        {
            UiThread.Run(() =>
            {
                // Rows (b,2), (a,2) and (c,1). The Size sort alone leaves b and a tied at 2.
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateSortableList(new[] { "b", "2" }, new[] { "a", "2" }, new[] { "c", "1" });

                using (UiThread.Show(listView))
                {
                    // A plain click sorts by Size ascending. The Shift-click on Name adds it as a
                    // second key, so the tie resolves to a before b: c, a, b.
                    listView.ClickAt(HeaderPoint(listView, 1));
                    using (new HeldKey(Keys.Shift))
                    {
                        listView.ClickAt(HeaderPoint(listView, 0));
                    }
                    Assert.Equal(2, listView.SortList.Count);
                    Assert.Equal(new[] { "c", "a", "b" }, Texts(listView, 0));

                    // Ctrl-click on Name reverses only that key. Size stays primary ascending and
                    // Name goes descending: c, b, a.
                    using (new HeldKey(Keys.Control))
                    {
                        listView.ClickAt(HeaderPoint(listView, 0));
                    }
                    Assert.Equal(new[] { "c", "b", "a" }, Texts(listView, 0));
                }
            });
        }

        [Fact]
        public void HitTestAtASubItemCentreNamesThatSubItem()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(3);
                using (UiThread.Show(listView))
                {
                    BetterListViewSubItem subItem = listView.Items[1].SubItems[1];
                    // Aims at the centre of the cell of item 1's second sub-item.
                    Point point = Centre(listView.GetSubItemBounds(subItem).BoundsCell);

                    BetterListViewHitTestInfo info = listView.HitTest(point);

                    Assert.Same(subItem, info.SubItem);
                    Assert.Same(listView.Items[1], info.ItemDisplay);
                    // Locations is a flag set, so the mask checks the SubItem bit whatever other
                    // location bits are set.
                    Assert.Equal(BetterListViewHitTestLocations.SubItem, info.Locations & BetterListViewHitTestLocations.SubItem);
                }
            });
        }

        [Fact]
        public void CtrlClickOnASelectedItemUnselectsOnlyThatItem()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(4);
                using (UiThread.Show(listView))
                {
                    listView.ClickAt(ItemPoint(listView, 0));
                    // A click on 0 and a Shift-click on 2 select 0 to 2. The Ctrl-click then
                    // toggles item 1 off and leaves the other two.
                    using (new HeldKey(Keys.Shift))
                    {
                        listView.ClickAt(ItemPoint(listView, 2));
                    }

                    using (new HeldKey(Keys.Control))
                    {
                        listView.ClickAt(ItemPoint(listView, 1));
                    }

                    Assert.Equal(new[] { 0, 2 }, Indices(listView.SelectedItems));
                }
            });
        }

        [Fact]
        public void ACtrlDragWithInversionUnselectsTheSelectedItemsItCrosses()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(4);
                // With inversion on, the items a Ctrl-drag crosses flip their state instead of
                // being added.
                listView.DragSelectionInversion = true;
                using (UiThread.Show(listView))
                {
                    // Items 0 and 1 start selected. Crossing 1 to 3 turns 1 off and turns 2 and 3
                    // on. 0 is not crossed and stays, giving 0, 2, 3.
                    listView.SelectedItems.Set(new[] { listView.Items[0], listView.Items[1] });
                    // The last row's outer bounds give a start point 40 pixels below every row.
                    Rectangle last = listView.GetItemBounds(listView.Items[3]).BoundsOuterExtended;

                    // from the empty space below the rows up to item 1: items 1 to 3 are crossed
                    using (new HeldKey(Keys.Control))
                    {
                        listView.Drag(new Point(last.Left + 10, last.Bottom + 40), ItemPoint(listView, 1));
                        listView.Release(ItemPoint(listView, 1));
                    }

                    Assert.Equal(new[] { 0, 2, 3 }, Indices(listView.SelectedItems));
                }
            });
        }

        [Fact]
        public void ClickOnEmptySpaceClearsTheSelection()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(2);
                using (UiThread.Show(listView))
                {
                    listView.ClickAt(ItemPoint(listView, 1));
                    Rectangle last = listView.GetItemBounds(listView.Items[1]).BoundsOuterExtended;

                    // A point 40 pixels below the last row hits no item, so the click empties the
                    // selection.
                    listView.ClickAt(new Point(last.Left + 10, last.Bottom + 40));

                    Assert.Empty(listView.SelectedItems);
                }
            });
        }

        [Fact]
        public void CancelledItemCheckLeavesTheItemUnchecked()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(2);
                listView.CheckBoxes = BetterListViewCheckBoxes.TwoState;
                using (UiThread.Show(listView))
                {
                    int checkedRaised = 0;
                    // Cancelling ItemCheck keeps the box unchanged, so ItemChecked is never
                    // raised.
                    listView.ItemCheck += (sender, e) => e.Cancel = true;
                    listView.ItemChecked += (sender, e) => checkedRaised++;

                    listView.ClickAt(Centre(listView.GetItemBounds(listView.Items[0]).SubItemBounds[0].BoundsCheckBox));

                    Assert.Equal(CheckState.Unchecked, listView.Items[0].CheckState);
                    Assert.Equal(0, checkedRaised);
                }
            });
        }

        [Fact]
        public void ReleaseOverAnotherHeaderDoesNotSort()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateSortableList(new[] { "b", "1" }, new[] { "a", "1" });

                using (UiThread.Show(listView))
                {
                    int clicks = 0;
                    listView.ColumnClick += (sender, e) => clicks++;

                    // Pressing on header 0 and releasing over header 1 is no click on either. No
                    // ColumnClick fires and the order stays b, a.
                    listView.Press(HeaderPoint(listView, 0));
                    listView.Release(HeaderPoint(listView, 1));

                    Assert.Equal(0, clicks);
                    Assert.Equal(new[] { "b", "a" }, Texts(listView, 0));
                }
            });
        }

        [Fact]
        public void RightClickOpensTheMenuOfTheItemGroupOrColumnUnderTheMouse()
        {
            UiThread.Run(() =>
            {
                BetterListViewGroup first;
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateGroupedList(out first);
                ContextMenuStrip itemsMenu = Menu();
                ContextMenuStrip groupsMenu = Menu();
                ContextMenuStrip columnsMenu = Menu();
                listView.ContextMenuStripItems = itemsMenu;
                listView.ContextMenuStripGroups = groupsMenu;
                listView.ContextMenuStripColumns = columnsMenu;
                listView.ContextMenuStrip = Menu();
                using (UiThread.Show(listView))
                {
                    List<ContextMenuStrip> opened = new List<ContextMenuStrip>();
                    // Right-clicks a point, then records every menu left visible and closes it, so
                    // each step starts with no menu open.
                    Action<Point> rightClick = point =>
                    {
                        listView.RightClickAt(point);
                        // The control's own ContextMenuStrip is checked last and reported as
                        // "content".
                        foreach (ContextMenuStrip menu in new[] { itemsMenu, groupsMenu, columnsMenu, listView.ContextMenuStrip })
                        {
                            if (menu.Visible)
                            {
                                opened.Add(menu);
                                menu.Close();
                            }
                        }
                    };

                    // On the text itself: the press selects the item, whose menu then opens
                    rightClick(TextPoint(listView, 0));
                    // The group's header text opens the groups menu, and the column header opens
                    // the columns menu.
                    rightClick(Centre(listView.GetGroupBounds(first).BoundsText));
                    rightClick(HeaderPoint(listView, 0));
                    // Those two right-clicks leave the selection made by the first right-click on
                    // item 0.
                    Assert.NotEmpty(listView.SelectedItems);
                    // an unselected row in a column it has no text for, then empty space: the control's own menu, and the selection goes
                    Rectangle last = listView.GetItemBounds(listView.Items[2]).BoundsOuterExtended;
                    // A point 2 pixels inside the right edge of item 2's row, halfway down.
                    rightClick(new Point(last.Right - 2, last.Top + last.Height / 2));
                    Assert.Empty(listView.SelectedItems);
                    rightClick(TextPoint(listView, 0));
                    // Right-click on item 0 opens the items menu again. Right-click on the empty
                    // space below the rows opens the content menu and clears the selection once
                    // more.
                    rightClick(new Point(last.Left + 10, last.Bottom + 40));

                    // Maps each opened menu to a name so the whole sequence of six right-clicks is
                    // compared in order.
                    Assert.Equal(new[] { "items", "groups", "columns", "content", "items", "content" }, opened.ConvertAll(m => m == itemsMenu ? "items" : m == groupsMenu ? "groups" : m == columnsMenu ? "columns" : "content").ToArray());
                    Assert.Empty(listView.SelectedItems);
                }
            });
        }

        [Fact]
        public void DoubleClickOneClickAndEnterActivateTheItem()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(3);
                using (UiThread.Show(listView))
                {
                    List<BetterListViewItem> activated = new List<BetterListViewItem>();
                    listView.ItemActivate += (sender, e) => activated.Add(e.Item);

                    // In the default mode the single click on item 0 activates nothing and the
                    // double-click activates item 1. After switching to OneClick, the click on
                    // item 2 activates it, and Enter activates the focused item 2 once more.
                    listView.ClickAt(ItemPoint(listView, 0));
                    listView.DoubleClickAt(ItemPoint(listView, 1));
                    listView.Activation = ItemActivation.OneClick;
                    listView.ClickAt(ItemPoint(listView, 2));
                    listView.Key(Keys.Enter);

                    Assert.Equal(new[] { listView.Items[1], listView.Items[2], listView.Items[2] }, activated);
                }
            });
        }

        [Fact]
        public void HoverOverAnItemRaisesItemMouseHover()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(3);
                using (UiThread.Show(listView))
                {
                    List<BetterListViewItem> hovered = new List<BetterListViewItem>();
                    listView.ItemMouseHover += (sender, e) => hovered.Add(e.Item);

                    // Hovering over a column header raises no ItemMouseHover, so only item 1 is
                    // recorded.
                    listView.HoverAt(ItemPoint(listView, 1));
                    listView.HoverAt(HeaderPoint(listView, 0));

                    Assert.Equal(new[] { listView.Items[1] }, hovered);
                }
            });
        }

        [Fact]
        public void DraggingAHeaderReordersTheColumnsAndReorderColumnsMovesThemBack()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(2);
                // Column reordering by dragging headers has to be enabled first.
                listView.ColumnReorderMode = BetterListViewColumnReorderMode.Enabled;
                using (UiThread.Show(listView))
                {
                    List<string> raised = new List<string>();
                    listView.ColumnReorder += (sender, e) => raised.Add("reorder " + e.ColumnHeader.Text + " " + e.IndexFrom + ">" + e.IndexTo);
                    listView.ColumnReordered += (sender, e) => raised.Add("reordered " + e.ColumnHeader.Text);
                    Point start = HeaderPoint(listView, 0);
                    // The drop point is 5 pixels inside column 1's right edge. The event reports
                    // the target as index 2, past the last of the two columns, and Name ends up
                    // second.
                    Point end = new Point(listView.GetColumnHeaderBounds(listView.Columns[1]).BoundsOuter.Right - 5, start.Y);

                    listView.Press(start);
                    listView.MoveTo(end);
                    listView.Release(end);

                    Assert.Equal(new[] { "reorder Name 0>2", "reordered Name" }, raised);
                    Assert.Equal(new[] { "Size", "Name" }, new[] { listView.Columns[0].Text, listView.Columns[1].Text });
                    // After the move, each item's sub-items follow the new column order:
                    // SubItems[0] is now the Size text.
                    Assert.Equal(new[] { "10", "Item 1" }, new[] { listView.Items[1].SubItems[0].Text, listView.Items[1].SubItems[1].Text });

                    // Moving the column at index 1 back to index 0 restores both the headers and
                    // the sub-item order.
                    listView.ReorderColumns(1, 0);

                    Assert.Equal(new[] { "Name", "Size" }, new[] { listView.Columns[0].Text, listView.Columns[1].Text });
                    Assert.Equal(new[] { "Item 1", "10" }, new[] { listView.Items[1].SubItems[0].Text, listView.Items[1].SubItems[1].Text });
                }
            });
        }

        [Fact]
        public void DoubleClickOnADividerAutoSizesTheColumn()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(3);
                using (UiThread.Show(listView))
                {
                    List<BetterListViewColumnHeader> changed = new List<BetterListViewColumnHeader>();
                    listView.ColumnWidthChanged += (sender, e) => changed.Add(e.ColumnHeader);

                    // A double-click on column 0's divider auto-sizes it and raises
                    // ColumnWidthChanged once, for that column only.
                    listView.DoubleClickAt(Centre(listView.GetColumnHeaderBounds(listView.Columns[0]).BoundsBorder));
                    int width = listView.Columns[0].Width;
                    BetterListViewColumnHeader[] changedByMouse = changed.ToArray();
                    // Setting the width back to 120 and then auto-sizing by header and content in
                    // code must give the same width as the double-click.
                    listView.Columns[0].Width = 120;
                    listView.AutoResizeColumn(0, BetterListViewColumnHeaderAutoResizeStyle.HeaderSize | BetterListViewColumnHeaderAutoResizeStyle.ColumnContent);

                    // The auto-size width differs from 120, so the check against the code path is
                    // meaningful.
                    Assert.NotEqual(120, width);
                    Assert.Equal(width, listView.Columns[0].Width);
                    Assert.Equal(new[] { listView.Columns[0] }, changedByMouse);
                }
            });
        }

        [Fact]
        public void LeftAndRightOnAGroupCollapseAndExpandItAsDoesIsExpanded()
        {
            UiThread.Run(() =>
            {
                BetterListViewGroup first;
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateGroupedList(out first);
                using (UiThread.Show(listView))
                {
                    List<string> raised = new List<string>();
                    listView.GroupCollapse += (sender, e) => raised.Add("collapse " + e.Group.Header);
                    listView.GroupExpand += (sender, e) => raised.Add("expand " + e.Group.Header);

                    // Focus starts on item 0 in First. Two Left presses end with First collapsed
                    // but raise GroupCollapse only once. Right expands it again.
                    listView.ClickAt(ItemPoint(listView, 0));
                    listView.Key(Keys.Left);
                    listView.Key(Keys.Left);
                    bool collapsed = !first.IsExpanded;
                    listView.Key(Keys.Right);
                    // Collapsing a group through IsExpanded in code raises GroupCollapse as well.
                    listView.Groups[1].IsExpanded = false;

                    Assert.True(collapsed);
                    Assert.True(first.IsExpanded);
                    Assert.Equal(new[] { "collapse First", "expand First", "collapse Second" }, raised);
                }
            });
        }

        [Fact]
        public void HomeEndPageKeysAndCircularSelectionMoveTheFocus()
        {
            UiThread.Run(() =>
            {
                // Forty items, so paging has room to move in both directions.
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(40);
                using (UiThread.Show(listView))
                {
                    List<int> focused = new List<int>();
                    listView.ClickAt(ItemPoint(listView, 5));

                    foreach (Keys key in new[] { Keys.End, Keys.Home, Keys.PageDown, Keys.PageUp })
                    {
                        // End gives 39 and Home gives 0. PageDown lands within 5 to 38, depending
                        // on how many rows fit. PageUp returns to 0.
                        listView.Key(key);
                        focused.Add(listView.FocusedItem.Index);
                    }

                    // With circular selection, Up from 0 wraps to 39 and Down from 39 wraps back
                    // to 0.
                    listView.CircularSelection = true;
                    listView.Key(Keys.Up);
                    focused.Add(listView.FocusedItem.Index);
                    listView.Key(Keys.Down);
                    focused.Add(listView.FocusedItem.Index);

                    Assert.Equal(39, focused[0]);
                    Assert.Equal(0, focused[1]);
                    Assert.InRange(focused[2], 5, 38);
                    Assert.Equal(new[] { 0, 39, 0 }, focused.GetRange(3, 3));
                    // The selection follows the focus throughout, ending with item 0 alone.
                    Assert.Equal(new[] { 0 }, Indices(listView.SelectedItems));
                }
            });
        }

        [Fact]
        public void KeyboardNavigationRaisesFocusAndSelectionEvents()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(4);
                using (UiThread.Show(listView))
                {
                    listView.ClickAt(ItemPoint(listView, 1));
                    List<string> raised = new List<string>();
                    listView.FocusedItemChanged += (sender, e) => raised.Add("focus " + e.FocusedItemNew);
                    listView.ItemSelectionChanged += (sender, e) => raised.Add("item " + e.Item + " " + e.IsSelected);
                    listView.SelectedIndexChanged += (sender, e) => raised.Add("index " + listView.SelectedIndices.Count);

                    listView.Key(Keys.End);
                    // The entries are sorted before comparing, so the order of the events is not
                    // part of the check.
                    string[] fromEnd = raised.ToArray();

                    Array.Sort(fromEnd);
                    // End from item 1 raises one focus change to item 3, a deselect of 1, a select
                    // of 3, and one SelectedIndexChanged with one index selected. Items appear by
                    // their string form.
                    Assert.Equal(new[] { "focus " + listView.Items[3], "index 1", "item " + listView.Items[1] + " False", "item " + listView.Items[3] + " True" }, fromEnd);
                }
            });
        }

        [Fact]
        public void SpaceCyclesTheFocusedItemsThreeStateCheckBox()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(3);
                listView.CheckBoxes = BetterListViewCheckBoxes.ThreeState;
                using (UiThread.Show(listView))
                {
                    List<CheckState> states = new List<CheckState>();
                    int checkedRaised = 0;
                    listView.ItemChecked += (sender, e) => checkedRaised++;
                    listView.ClickAt(ItemPoint(listView, 1));

                    // Space on the focused item 1 cycles a three-state box from Unchecked to
                    // Checked, Indeterminate and back to Unchecked, raising ItemChecked each time.
                    // Item 0 is not touched.
                    for (int i = 0; i < 3; i++)
                    {
                        listView.Key(Keys.Space);
                        states.Add(listView.Items[1].CheckState);
                    }

                    Assert.Equal(new[] { CheckState.Checked, CheckState.Indeterminate, CheckState.Unchecked }, states.ToArray());
                    Assert.Equal(3, checkedRaised);
                    Assert.Equal(CheckState.Unchecked, listView.Items[0].CheckState);
                }
            });
        }

        [Fact]
        public void SuppressSelectionChangedHoldsBackSelectionEventsUntilResumed()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(3);
                using (UiThread.Show(listView))
                {
                    int raised = 0;
                    listView.SelectedItemsChanged += (sender, e) => raised++;

                    // Suppression is counted: two suppressions need two resumes. After one resume,
                    // the click on item 2 still raises nothing.
                    listView.SuppressSelectionChanged();
                    listView.SuppressSelectionChanged();
                    listView.ClickAt(ItemPoint(listView, 1));
                    listView.ResumeSelectionChanged();
                    listView.ClickAt(ItemPoint(listView, 2));
                    int whileSuppressed = raised;
                    listView.ResumeSelectionChanged();
                    listView.ClickAt(ItemPoint(listView, 0));

                    Assert.Equal(0, whileSuppressed);
                    // One event in all by the end, and only the last click's item 0 is selected.
                    Assert.Equal(1, raised);
                    Assert.Equal(new[] { 0 }, Indices(listView.SelectedItems));
                }
            });
        }

        /// <summary>
        /// Returns the indices in ascending order, so the tests do not depend on the order
        /// SelectedItems enumerates in.
        /// </summary>
        private static int[] Indices(IEnumerable<BetterListViewItem> items)
        {
            List<int> indices = new List<int>();
            foreach (BetterListViewItem item in items)
            {
                indices.Add(item.Index);
            }

            indices.Sort();
            return indices.ToArray();
        }

        /// <summary>
        /// Returns each item's text in the given column, in the control's current item order, which
        /// is what the sort assertions compare.
        /// </summary>
        private static string[] Texts(ComponentOwl.BetterThumbnailBrowser.BetterListView listView, int column)
        {
            List<string> texts = new List<string>();
            foreach (BetterListViewItem item in listView.Items)
            {
                texts.Add(item.SubItems[column].Text);
            }

            return texts.ToArray();
        }
    }
}
