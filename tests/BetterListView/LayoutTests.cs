/*
 * Layout tests for BetterListView: each test builds a list, hosts it with UiThread.Show at a fixed
 * client size inside UiThread.Run, and checks item, group, column and scroll-bar geometry.
 * CreateList and GetShownBounds are shared by several tests, and every layout query runs while the
 * hosting form is still in its using block. Coordinates are read as client-relative and shifted by
 * scrolling, which the wheel test pins down exactly. Several tests change the control (scroll,
 * collapse, remove items, switch modes) and then read the layout back right away. No test forces a
 * relayout between those steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ComponentOwl.BetterThumbnailBrowser;
using Xunit;

namespace ComponentOwl.Tests.BetterListView
{
    public class LayoutTests
    {
        /// <summary>
        /// Returns a docked, not yet shown list with count items. Only Details gets the two
        /// columns, 150 and 80 pixels wide, which the alignment and scroll-bar tests rely on. Each
        /// item carries two strings, for example item 3 is "Item 3" and "30", so SubItems[1] exists
        /// for the cell test.
        /// </summary>
        private static ComponentOwl.BetterThumbnailBrowser.BetterListView CreateList(BetterListViewView view, int count)
        {
            ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
            listView.Dock = DockStyle.Fill;
            listView.View = view;
            if (view == BetterListViewView.Details)
            {
                listView.Columns.Add(new BetterListViewColumnHeader("Name", 150));
                listView.Columns.Add(new BetterListViewColumnHeader("Size", 80));
            }
            for (int i = 0; i < count; i++)
            {
                listView.Items.Add(new BetterListViewItem(new[] { "Item " + i, (i * 10).ToString() }));
            }
            return listView;
        }

        // Outer bounds of the items that are laid out in view, in item order
        private static List<Rectangle> GetShownBounds(ComponentOwl.BetterThumbnailBrowser.BetterListView listView)
        {
            // Items whose bounds come back null are skipped, as are items whose outer box lies
            // wholly outside the client area. Collapsed-group items return null, as a later test
            // asserts. The result therefore holds only fully or partly visible items.
            List<Rectangle> result = new List<Rectangle>();
            foreach (BetterListViewItem item in listView.Items)
            {
                BetterListViewItemBounds bounds = listView.GetItemBounds(item);
                if (bounds != null && listView.ClientRectangle.IntersectsWith(bounds.BoundsOuter))
                {
                    result.Add(bounds.BoundsOuter);
                }
            }
            return result;
        }

        /// <summary>
        /// The same ordering rules are checked in all five views. Details and List are handled by
        /// their own cases, and SmallIcon, LargeIcon and Tile share the row-wrapping case.
        /// </summary>
        [Theory]
        [InlineData(BetterListViewView.Details)]
        [InlineData(BetterListViewView.SmallIcon)]
        [InlineData(BetterListViewView.LargeIcon)]
        [InlineData(BetterListViewView.List)]
        [InlineData(BetterListViewView.Tile)]
        public void ItemsGetDistinctBoundsInTheOrderOfTheView(BetterListViewView view)
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(view, 40);
                using (UiThread.Show(listView, 500, 300))
                {
                    List<Rectangle> bounds = GetShownBounds(listView);
                    // Forty items in a 500 by 300 client must show at least four, or the ordering
                    // and wrapping checks below would prove little.
                    Assert.True(bounds.Count >= 4, view + ": " + bounds.Count + " items shown");

                    // In Details the rows start below the column header, so no item may rise above
                    // the header's bottom. The other views allow items from the top edge.
                    int top = (view == BetterListViewView.Details) ? listView.GetColumnHeaderRect(0).Bottom : 0;
                    bool wrapped = false;
                    for (int i = 0; i < bounds.Count; i++)
                    {
                        Rectangle current = bounds[i];
                        Assert.True(current.Width > 0 && current.Height > 0, view + ": empty bounds " + current);
                        // Only left, right and top are checked, so the last row or column may
                        // still be cut off at the bottom of the client.
                        Assert.True(current.Left >= 0 && current.Right <= listView.ClientSize.Width && current.Top >= top, view + ": " + current + " outside the content");
                        // Each item is compared with every earlier shown item, not just its
                        // neighbour, so an overlap anywhere fails.
                        for (int j = 0; j < i; j++)
                        {
                            Assert.False(current.IntersectsWith(bounds[j]), view + ": " + current + " overlaps " + bounds[j]);
                        }
                        // The first item has no predecessor to follow.
                        if (i == 0)
                        {
                            continue;
                        }
                        Rectangle previous = bounds[i - 1];
                        bool next;
                        switch (view)
                        {
                            case BetterListViewView.Details:
                                // rows, one under another
                                next = current.Left == previous.Left && current.Top >= previous.Bottom;
                                break;
                            // For example, a previous item at Left 0, Top 200 followed by an item
                            // at a Left of at least previous.Right and Top 0 counts as the next
                            // column.
                            case BetterListViewView.List:
                                // columns, top to bottom, then the next column to the right
                                bool below = current.Left == previous.Left && current.Top >= previous.Bottom;
                                bool nextColumn = current.Left >= previous.Right && current.Top < previous.Top;
                                // Records that at least one column jump happened, which is checked
                                // after the loop.
                                wrapped |= nextColumn;
                                next = below || nextColumn;
                                break;
                            default:
                                // rows, left to right, then the next row down
                                bool right = current.Top == previous.Top && current.Left >= previous.Right;
                                // For example, a previous 100 by 100 item at (400, 0) followed by
                                // an item at (0, 100) counts as a new row. It must start left of
                                // the previous item and at or below its bottom.
                                bool nextRow = current.Top >= previous.Bottom && current.Left < previous.Left;
                                wrapped |= nextRow;
                                next = right || nextRow;
                                break;
                        }
                        Assert.True(next, view + ": item " + i + " at " + current + " does not follow " + previous);
                    }
                    // Details is a single run of rows and never wraps. In every other view, 40
                    // items must wrap at least once in a 500 by 300 client, or the layout ignored
                    // the client size.
                    if (view != BetterListViewView.Details)
                    {
                        Assert.True(wrapped, view + ": the items never wrap");
                    }
                }
            });
        }

        [Fact]
        public void AnExpandedGroupsHeaderSitsAboveItsItems()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
                listView.Dock = DockStyle.Fill;
                listView.View = BetterListViewView.LargeIcon;
                listView.ShowGroups = true;
                BetterListViewGroup first = new BetterListViewGroup("First");
                BetterListViewGroup second = new BetterListViewGroup("Second");
                listView.Groups.Add(first);
                listView.Groups.Add(second);
                List<BetterListViewItem> firstItems = new List<BetterListViewItem>();
                List<BetterListViewItem> secondItems = new List<BetterListViewItem>();
                // Items are added interleaved (A0, B0, A1, B1, ...), so the test also shows that
                // layout gathers each group's items under its own header rather than following the
                // Items order.
                for (int i = 0; i < 3; i++)
                {
                    BetterListViewItem item = new BetterListViewItem("A" + i, first);
                    firstItems.Add(item);
                    listView.Items.Add(item);
                    item = new BetterListViewItem("B" + i, second);
                    secondItems.Add(item);
                    listView.Items.Add(item);
                }
                using (UiThread.Show(listView, 500, 400))
                {
                    Rectangle firstHeader = listView.GetGroupBounds(first).BoundsOuter;
                    Rectangle secondHeader = listView.GetGroupBounds(second).BoundsOuter;
                    Assert.True(firstHeader.Height > 0);
                    foreach (BetterListViewItem item in firstItems)
                    {
                        Rectangle bounds = listView.GetItemBounds(item).BoundsOuter;
                        // Each item of the first group must lie fully between the bottom of its
                        // header and the top of the second header.
                        Assert.True(bounds.Top >= firstHeader.Bottom && bounds.Bottom <= secondHeader.Top, bounds + " not between " + firstHeader + " and " + secondHeader);
                    }
                    foreach (BetterListViewItem item in secondItems)
                    {
                        Assert.True(listView.GetItemBounds(item).BoundsOuter.Top >= secondHeader.Bottom);
                    }
                }
            });
        }

        /// <summary>
        /// Two hundred Details rows cannot fit in a 300 pixel high client, so a vertical bar is
        /// expected.
        /// </summary>
        [Fact]
        public void ALongListShowsTheScrollBarAndEnsureVisibleScrollsToTheLastItem()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(BetterListViewView.Details, 200);
                using (UiThread.Show(listView, 400, 300))
                {
                    Assert.True(listView.VScrollProperties.Visible);
                    Assert.Equal(0, listView.VScrollProperties.Value);
                    BetterListViewItem last = listView.Items[listView.Items.Count - 1];
                    // Before scrolling, the last item is laid out below the visible area, so
                    // bounds are reported even for items out of view.
                    Assert.True(listView.GetItemBounds(last).BoundsOuter.Top > listView.ClientRectangle.Bottom);

                    // Scrolling must change VScrollProperties.Value and move the item's reported
                    // bounds into view.
                    listView.EnsureVisible(last);

                    Assert.True(listView.VScrollProperties.Value > 0);
                    Rectangle bounds = listView.GetItemBounds(last).BoundsOuter;
                    Rectangle client = listView.ClientRectangle;
                    // The item must be fully visible, below the column header and above the
                    // client's bottom edge.
                    Assert.True(bounds.Top >= listView.GetColumnHeaderRect(0).Bottom && bounds.Bottom <= client.Bottom, bounds + " not in " + client);
                }
            });
        }

        [Fact]
        public void SubItemCellsLineUpUnderTheirColumnHeaders()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(BetterListViewView.Details, 5);
                using (UiThread.Show(listView, 400, 300))
                {
                    Rectangle name = listView.GetColumnHeaderBounds(listView.Columns[0]).BoundsOuter;
                    Rectangle size = listView.GetColumnHeaderBounds(listView.Columns[1]).BoundsOuter;
                    // The header keeps the 150 pixel width given in CreateList.
                    Assert.Equal(150, name.Width);
                    // Columns sit edge to edge with no gap, so the second column starts at 150
                    // from the first header's left.
                    Assert.Equal(name.Right, size.Left);
                    foreach (BetterListViewItem item in listView.Items)
                    {
                        Rectangle cell = listView.GetSubItemBounds(item.SubItems[1]).BoundsOuter;
                        Assert.Equal(size.Left, cell.Left);
                        Assert.Equal(size.Width, cell.Width);
                        Assert.True(cell.Top >= name.Bottom);
                        // The text box of the cell may be inset, but it must not start left of its
                        // column.
                        Assert.True(listView.GetSubItemBounds(item.SubItems[1]).BoundsText.Left >= size.Left);
                    }
                }
            });
        }

        /// <summary>
        /// Four items per group in Details, again added interleaved, so Items[0] is A0 in the first
        /// group and Items[1] is B0 in the second.
        /// </summary>
        [Fact]
        public void CollapsingAGroupRemovesItsItemsAndMovesTheNextGroupUp()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
                listView.Dock = DockStyle.Fill;
                listView.View = BetterListViewView.Details;
                listView.ShowGroups = true;
                BetterListViewGroup first = new BetterListViewGroup("First");
                BetterListViewGroup second = new BetterListViewGroup("Second");
                listView.Groups.Add(first);
                listView.Groups.Add(second);
                for (int i = 0; i < 4; i++)
                {
                    listView.Items.Add(new BetterListViewItem("A" + i, first));
                    listView.Items.Add(new BetterListViewItem("B" + i, second));
                }
                using (UiThread.Show(listView, 400, 300))
                {
                    // The second header's position is taken before collapsing, for comparison
                    // afterwards.
                    Rectangle before = listView.GetGroupBounds(second).BoundsOuter;

                    // The bounds queried right after this line must already reflect the collapse.
                    first.IsExpanded = false;

                    Rectangle firstHeader = listView.GetGroupBounds(first).BoundsOuter;
                    Rectangle after = listView.GetGroupBounds(second).BoundsOuter;
                    Assert.True(after.Top < before.Top, after + " did not move up from " + before);
                    Assert.True(after.Top >= firstHeader.Bottom);
                    // Items of a collapsed group get no bounds at all, and null is returned rather
                    // than an empty rectangle.
                    Assert.Null(listView.GetItemBounds(listView.Items[0]));
                    // B0 stays laid out under the second header at its new position.
                    Assert.True(listView.GetItemBounds(listView.Items[1]).BoundsOuter.Top >= after.Bottom);
                }
            });
        }

        [Fact]
        public void TheMouseWheelScrollsTheView()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
                listView.Dock = DockStyle.Fill;
                listView.View = BetterListViewView.Details;
                // One hundred single-text rows in a 200 pixel high client are enough to scroll.
                for (int i = 0; i < 100; i++)
                {
                    listView.Items.Add(new BetterListViewItem("Item " + i));
                }
                using (UiThread.Show(listView, 300, 200))
                {
                    Rectangle before = listView.GetItemBounds(listView.Items[2]).BoundsOuter;

                    // A negative delta of one notch of 120 must scroll down, which the positive
                    // Value below confirms.
                    listView.Wheel(-120);

                    int scrolled = listView.VScrollProperties.Value;
                    Assert.True(scrolled > 0);
                    Rectangle after = listView.GetItemBounds(listView.Items[2]).BoundsOuter;
                    // Item bounds move up by exactly the scroll value, so the vertical scroll
                    // Value is in pixels. For example, a Top of 40 with Value 36 becomes 4.
                    Assert.Equal(before.Top - scrolled, after.Top);
                    // Hit testing 5 pixels in from the left and at the vertical middle must use
                    // the same scrolled coordinates as GetItemBounds.
                    Assert.Equal(listView.Items[2], listView.GetItemAt(new Point(after.Left + 5, after.Top + after.Height / 2)));
                }
            });
        }

        [Fact]
        public void TheScrollBarGoesWhenTheContentFitsAgain()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(BetterListViewView.Details, 100);
                using (UiThread.Show(listView, 400, 300))
                {
                    // This is the index overload of EnsureVisible, used here to scroll to the last
                    // row so the bar is in use before items are removed.
                    listView.EnsureVisible(listView.Items.Count - 1);
                    Assert.True(listView.VScrollProperties.Visible);

                    // Removes from the end down to three rows, which fit in the 300 pixel high
                    // client.
                    while (listView.Items.Count > 3)
                    {
                        listView.Items.RemoveAt(listView.Items.Count - 1);
                    }

                    Assert.False(listView.VScrollProperties.Visible);
                    Rectangle first = listView.GetItemBounds(listView.Items[0]).BoundsOuter;
                    // With the bar gone, the scroll offset must be back to zero, so the first row
                    // sits flush under the header.
                    Assert.Equal(listView.GetColumnHeaderRect(0).Bottom, first.Top);
                }
            });
        }

        [Fact]
        public void TheScrollBarDisplayModesHideShowAlwaysOrShowAsNeeded()
        {
            UiThread.Run(() =>
            {
                // columns 150 + 80 wide in a 200 pixel wide client: the horizontal bar is needed too
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(BetterListViewView.Details, 100);
                using (Form form = UiThread.Show(listView, 200, 200))
                {
                    Assert.True(listView.HScrollProperties.Visible);
                    Assert.True(listView.VScrollProperties.Visible);
                    // scrolled to its end, the last column's right edge meets the vertical bar
                    BetterListViewScrollProperties bar = listView.HScrollProperties;
                    int right = listView.GetColumnHeaderBounds(listView.Columns[1]).BoundsOuter.Right;
                    // Maximum - LargeChange + 1 is the largest Value a scroll bar can reach, and
                    // it must equal the hidden width. For example, with the columns ending at 230
                    // and a bar width of, say, 17 in the 200 wide client, that is 230 - 183 = 47.
                    Assert.Equal(right - (listView.ClientSize.Width - listView.VScrollBarWidth), bar.Maximum - bar.LargeChange + 1);

                    // Hide must hide both bars even though the content still overflows in both
                    // directions.
                    listView.HScrollBarDisplayMode = BetterListViewScrollBarDisplayMode.Hide;
                    listView.VScrollBarDisplayMode = BetterListViewScrollBarDisplayMode.Hide;
                    Assert.False(listView.HScrollProperties.Visible);
                    Assert.False(listView.VScrollProperties.Visible);

                    // Two rows and a total column width of 50 + 80 = 130 fit in 200 by 200.
                    // ShowAlways must still show both bars, and ShowIfNeeded must then hide them.
                    while (listView.Items.Count > 2)
                    {
                        listView.Items.RemoveAt(listView.Items.Count - 1);
                    }
                    listView.Columns[0].Width = 50;
                    listView.HScrollBarDisplayMode = BetterListViewScrollBarDisplayMode.ShowAlways;
                    listView.VScrollBarDisplayMode = BetterListViewScrollBarDisplayMode.ShowAlways;
                    Assert.True(listView.HScrollProperties.Visible);
                    Assert.True(listView.VScrollProperties.Visible);

                    listView.HScrollBarDisplayMode = BetterListViewScrollBarDisplayMode.ShowIfNeeded;
                    listView.VScrollBarDisplayMode = BetterListViewScrollBarDisplayMode.ShowIfNeeded;
                    Assert.False(listView.HScrollProperties.Visible);
                    Assert.False(listView.VScrollProperties.Visible);

                    // a vertical bar needed while the horizontal one is hidden leaves the items room
                    listView.HScrollBarDisplayMode = BetterListViewScrollBarDisplayMode.Hide;
                    listView.View = BetterListViewView.LargeIcon;
                    // Making the client 230 wide and adding 60 items in LargeIcon forces a
                    // vertical bar.
                    form.ClientSize = new Size(230, 200);
                    for (int i = 0; i < 60; i++)
                    {
                        listView.Items.Add(new BetterListViewItem("More " + i));
                    }
                    Assert.True(listView.VScrollProperties.Visible);
                    foreach (Rectangle bounds in GetShownBounds(listView))
                    {
                        // Every shown item must end left of the vertical bar.
                        Assert.True(bounds.Right <= listView.ClientSize.Width - listView.VScrollBarWidth, bounds + " under the scroll bar");
                    }
                }
            });
        }

        [Fact]
        public void TopItemAndBottomItemFollowTheScrolling()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(BetterListViewView.Details, 100);
                using (UiThread.Show(listView, 300, 200))
                {
                    // Unscrolled, the first item is TopItem.
                    Assert.Same(listView.Items[0], listView.TopItem);
                    int bottom = listView.BottomItemIndex;
                    // BottomItemIndex must lie strictly inside the 100 rows, since a 200 pixel
                    // high client shows more than two rows but not all of them.
                    Assert.InRange(bottom, 2, 98);

                    listView.EnsureVisible(listView.Items.Count - 1);

                    Assert.Same(listView.Items[listView.Items.Count - 1], listView.BottomItem);
                    Assert.True(listView.TopItemIndex > 0);
                    // Scrolling to the end keeps the same number of rows in view. The top index
                    // was 0 before, so the gap between top and bottom must equal the earlier
                    // bottom index.
                    Assert.Equal(bottom, listView.BottomItemIndex - listView.TopItemIndex);
                }
            });
        }
    }
}
