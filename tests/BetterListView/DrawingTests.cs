/*
 * Checks BetterListView painting in two ways: by rendering a shown control into a bitmap with
 * DrawToBitmap and reading its pixels, and by counting Draw events raised while it paints.
 * CreateDetails builds a white Details view with three columns and numbered items. Snapshot
 * renders the whole control, and HasOtherColor scans a rectangle, clipped to the bitmap, for any
 * pixel unlike a given color. Most tests show the control at a fixed size through UiThread.Show,
 * take a snapshot, and compare pixels against the white back color, the highlight color or a
 * chosen color. They sample at positions taken from GetItemBounds, GetSubItemBounds,
 * GetGroupBounds or GetColumnHeaderBounds. Some tests snapshot only to force a paint and then
 * assert on the events it raised.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ComponentOwl.BetterThumbnailBrowser;
using Xunit;

namespace ComponentOwl.Tests.BetterListView
{
    public class DrawingTests
    {
        /// <summary>
        /// Item i gets the texts "Item i", i * 10 and even or odd; for example, item 3 is "Item 3",
        /// "30", "odd". The white back color lets pixel checks treat any non-white pixel as painted
        /// content.
        /// </summary>
        private static ComponentOwl.BetterThumbnailBrowser.BetterListView CreateDetails(int itemCount)
        {
            ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
            listView.Dock = DockStyle.Fill;
            listView.View = BetterListViewView.Details;
            listView.BackColor = Color.White;
            listView.Columns.Add(new BetterListViewColumnHeader("Name", 120));
            listView.Columns.Add(new BetterListViewColumnHeader("Size", 80));
            listView.Columns.Add(new BetterListViewColumnHeader("Kind", 80));
            for (int index = 0; index < itemCount; index++)
            {
                listView.Items.Add(new BetterListViewItem(new[] { "Item " + index, (index * 10).ToString(), index % 2 == 0 ? "even" : "odd" }));
            }
            return listView;
        }

        /// <summary>
        /// Renders the control at its current size. The caller owns and disposes the bitmap, and
        /// tests that only need a paint to happen dispose it at once.
        /// </summary>
        private static Bitmap Snapshot(Control control)
        {
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
            return bitmap;
        }

        // Whether any pixel in the area has another color than the given one
        private static bool HasOtherColor(Bitmap bitmap, Rectangle area, Color color)
        {
            // Clipping keeps GetPixel inside the bitmap when the area runs past an edge. An area
            // wholly outside becomes empty, the loops do not run, and the result is false.
            area.Intersect(new Rectangle(Point.Empty, bitmap.Size));
            for (int y = area.Top; y < area.Bottom; y++)
            {
                for (int x = area.Left; x < area.Right; x++)
                {
                    // Compared as ARGB integers, because Color equality also compares the color's
                    // name. A named Color.White would not equal the same pixel read back from the
                    // bitmap.
                    if (bitmap.GetPixel(x, y).ToArgb() != color.ToArgb())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        [Fact]
        public void DrawItemIsRaisedOnceForEachVisibleItem()
        {
            UiThread.Run(() =>
            {
                // 100 items cannot all fit in a 200-pixel-high control, so only part of the list
                // is visible.
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateDetails(100);
                List<BetterListViewItem> drawn = new List<BetterListViewItem>();
                listView.DrawItem += (sender, e) => drawn.Add(e.Item);
                using (UiThread.Show(listView, 300, 200))
                {
                    // Discards the draws made while the control was being shown, so only the
                    // snapshot's paint is counted.
                    drawn.Clear();
                    using (Snapshot(listView))
                    {
                    }

                    // the visible items are those whose bounds reach into the client area
                    List<BetterListViewItem> visible = new List<BetterListViewItem>();
                    foreach (BetterListViewItem item in listView.Items)
                    {
                        BetterListViewItemBounds bounds = listView.GetItemBounds(item);
                        if (bounds != null && bounds.BoundsOuter.IntersectsWith(listView.ClientRectangle))
                        {
                            visible.Add(item);
                        }
                    }
                    // Between 2 and 99 of the 100 items must be visible, so the test really covers
                    // a partly visible list.
                    Assert.InRange(visible.Count, 2, 99);
                    // Equal on lists also compares order. DrawItem must fire once per visible
                    // item, in item order, and never for an item outside the client area.
                    Assert.Equal(visible, drawn);
                }
            });
        }

        [Fact]
        public void ItemTextsArePaintedInTheirTextBounds()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateDetails(3);
                using (UiThread.Show(listView, 300, 200))
                using (Bitmap bitmap = Snapshot(listView))
                {
                    foreach (BetterListViewItem item in listView.Items)
                    {
                        foreach (BetterListViewSubItem subItem in item.SubItems)
                        {
                            Rectangle text = listView.GetSubItemBounds(subItem).BoundsText;
                            // Every sub item, including the number and even/odd columns, must have
                            // non-empty text bounds and at least one non-white pixel inside them.
                            Assert.False(text.IsEmpty);
                            Assert.True(HasOtherColor(bitmap, text, Color.White), "no text drawn for " + subItem.Text);
                        }
                    }

                    // below the last item there is only the back color
                    Rectangle last = listView.GetItemBounds(listView.Items[2]).BoundsOuter;
                    // A 20-pixel-high strip that starts 4 pixels under the last row and stops 20
                    // pixels short of the client's right edge.
                    Rectangle below = new Rectangle(0, last.Bottom + 4, listView.ClientSize.Width - 20, 20);
                    Assert.False(HasOtherColor(bitmap, below, Color.White));
                }
            });
        }

        [Fact]
        public void DetailsWithGroupsGridLinesAndASortedColumnPaintsEveryPart()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateDetails(0);
                // Grid lines, the sorted-column highlight, check boxes, groups and a half-opaque
                // tiled background are all switched on, so that a single paint includes each of
                // them.
                listView.GridLines = BetterListViewGridLines.Vertical;
                listView.SortedColumnsRowsHighlight = BetterListViewSortedColumnsRowsHighlight.ShowAlways;
                listView.CheckBoxes = BetterListViewCheckBoxes.TwoState;
                listView.ShowGroups = true;
                listView.BackgroundImage = new Bitmap(16, 16);
                listView.BackgroundImageLayout = ImageLayout.Tile;
                listView.BackgroundImageOpacity = 128;
                BetterListViewGroup first = new BetterListViewGroup("First");
                BetterListViewGroup second = new BetterListViewGroup("Second");
                listView.Groups.Add(first);
                listView.Groups.Add(second);
                Bitmap image = new Bitmap(16, 16);
                for (int index = 0; index < 6; index++)
                {
                    // Even items go to First and odd items to Second, so each group holds three
                    // items. Items 0 and 3 are checked (index % 3 == 0).
                    BetterListViewItem item = new BetterListViewItem(new[] { "Item " + index, index.ToString(), "kind" }, index % 2 == 0 ? first : second);
                    item.Image = image;
                    item.CheckState = index % 3 == 0 ? CheckState.Checked : CheckState.Unchecked;
                    listView.Items.Add(item);
                }
                listView.Items[1].SubItems[1].BackColor = Color.Yellow;
                listView.SelectedItems.Set(new[] { listView.Items[2] });
                listView.Items[3].SearchHighlight = new BetterListViewSearchHighlight(0, 0, 3);

                int groupsDrawn = 0;
                int headersDrawn = 0;
                listView.DrawGroup += (sender, e) => groupsDrawn++;
                listView.DrawColumnHeader += (sender, e) => headersDrawn++;
                using (UiThread.Show(listView, 400, 300))
                {
                    // Sorting can repaint the control, so both counters are reset afterwards to
                    // count only the snapshot's paint.
                    listView.Sort(1, false);
                    groupsDrawn = 0;
                    headersDrawn = 0;
                    using (Snapshot(listView))
                    {
                    }
                    // One paint must give one DrawGroup per group (2) and one DrawColumnHeader per
                    // column (3).
                    Assert.Equal(2, groupsDrawn);
                    Assert.Equal(3, headersDrawn);

                    // No assertion follows the disabled paint, so this part passes as long as
                    // painting the disabled control throws nothing.
                    listView.Enabled = false;
                    using (Snapshot(listView))
                    {
                    }
                }
            });
        }

        [Fact]
        public void ASelectedItemIsPaintedInTheHighlightColor()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateDetails(3);
                listView.HideSelectionMode = BetterListViewHideSelectionMode.KeepSelection;
                listView.FullRowSelect = true;
                using (UiThread.Show(listView, 300, 200))
                {
                    listView.SelectedItems.Set(new[] { listView.Items[1] });
                    using (Bitmap bitmap = Snapshot(listView))
                    {
                        Rectangle selection = listView.GetItemBounds(listView.Items[1]).BoundsSelection;
                        // Sampled 3 pixels inside the right edge of the selection at mid-height,
                        // away from the item text at the left of the row.
                        Point inside = new Point(selection.Right - 3, selection.Top + selection.Height / 2);
                        Assert.Equal(SystemColors.Highlight.ToArgb(), bitmap.GetPixel(inside.X, inside.Y).ToArgb());

                        Rectangle other = listView.GetItemBounds(listView.Items[0]).BoundsSelection;
                        // The same spot on the unselected item 0 must show the white back color.
                        Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(other.Right - 3, other.Top + other.Height / 2).ToArgb());
                    }
                }
            });
        }

        [Fact]
        public void OnlyTheFocusedRowHasAFocusRectangle()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateDetails(4);
                // away from the rows, where an earlier test may have left the pointer to make one hot
                Cursor.Position = Point.Empty;
                using (UiThread.Show(listView, 300, 200))
                {
                    listView.Focus();
                    listView.Key(Keys.Down);
                    listView.Key(Keys.Down);
                    Assert.Same(listView.Items[1], listView.FocusedItem);

                    listView.Refresh();
                    using (Bitmap bitmap = Snapshot(listView))
                    {
                        // the dotted rectangle runs along the top of the selection bounds (left of the first column's edge)
                        foreach (BetterListViewItem item in listView.Items)
                        {
                            Rectangle selection = listView.GetItemBounds(item).BoundsSelection;
                            Rectangle top = new Rectangle(selection.Left, selection.Top, 100, 1);
                            // Each row's top line, 100 pixels long, is compared with the row's own
                            // fill: the highlight color if selected, white otherwise. Only the
                            // focused row may have other pixels there, namely the dotted focus
                            // rectangle.
                            Assert.Equal(item == listView.FocusedItem, HasOtherColor(bitmap, top, item.Selected ? SystemColors.Highlight : Color.White));
                        }
                    }
                }
            });
        }

        [Fact]
        public void TheSortedColumnIsHighlightedDownTheContent()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateDetails(3);
                listView.SortedColumnsRowsHighlight = BetterListViewSortedColumnsRowsHighlight.ShowAlways;
                listView.ColorSortedColumn = Color.Red;
                using (UiThread.Show(listView, 300, 200))
                {
                    // Makes column 1 (Size) the sorted column, so its area is expected in
                    // ColorSortedColumn.
                    listView.Sort(1, true);
                    using (Bitmap bitmap = Snapshot(listView))
                    {
                        // under the items, where only the background is drawn
                        int y = listView.ClientSize.Height - 10;
                        Rectangle sorted = listView.GetColumnHeaderBounds(listView.Columns[1]).BoundsOuter;
                        Rectangle unsorted = listView.GetColumnHeaderBounds(listView.Columns[0]).BoundsOuter;
                        // Sampled at the horizontal middle of each column's header, at a height
                        // below the three items: red under the sorted column, white under column
                        // 0.
                        Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(sorted.Left + sorted.Width / 2, y).ToArgb());
                        Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(unsorted.Left + unsorted.Width / 2, y).ToArgb());
                    }
                }
            });
        }

        [Fact]
        public void DetailsViewWithoutColumnsDrawsTheItemText()
        {
            UiThread.Run(() =>
            {
                // set up as the Samples Explorer's list: no columns, items sized to the client, a named group
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
                listView.Dock = DockStyle.Fill;
                listView.BackColor = Color.White;
                listView.View = BetterListViewView.Details;
                listView.AutoSizeItemsInDetailsView = true;
                listView.ShowGroups = true;
                listView.ShowDefaultGroupHeader = false;
                listView.HideSelectionMode = BetterListViewHideSelectionMode.KeepSelection;
                listView.LayoutItemsDetails.AutoSizeImages = false;
                listView.LayoutItemsDetails.SubItemImageSizes = new[] { new BetterListViewImageSize(16) };
                BetterListViewGroup group = new BetterListViewGroup("Samples");
                listView.Groups.Add(group);
                // One item is added through the named group and one straight to Items, so the text
                // check covers both a grouped item and one added without a group.
                group.Items.Add(new BetterListViewItem("Pictures"));
                listView.Items.Add(new BetterListViewItem("Loose"));
                using (UiThread.Show(listView, 250, 200))
                using (Bitmap bitmap = Snapshot(listView))
                {
                    foreach (BetterListViewItem item in listView.Items)
                    {
                        Rectangle text = listView.GetSubItemBounds(item.SubItems[0]).BoundsText;
                        Assert.False(text.IsEmpty);
                        Assert.True(HasOtherColor(bitmap, text, Color.White), "no text drawn for " + item.Text);
                    }
                    // The group's header text area must also exist and contain painted pixels.
                    Rectangle header = listView.GetGroupBounds(group).BoundsText;
                    Assert.False(header.IsEmpty);
                    Assert.True(HasOtherColor(bitmap, header, Color.White), "no text drawn for the group header");
                }
            });
        }

        [Fact]
        public void AnEmptyListShowsItsEmptyText()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
                listView.Dock = DockStyle.Fill;
                listView.BackColor = Color.White;
                listView.EmptyText = new BetterListViewEmptyText("Nothing here", null, Color.Black);
                using (UiThread.Show(listView, 300, 200))
                using (Bitmap bitmap = Snapshot(listView))
                {
                    // centered: something in the middle band, nothing in the top corner
                    Assert.True(HasOtherColor(bitmap, new Rectangle(50, 80, 200, 40), Color.White));
                    // The 40-pixel square at the top left must stay white, which rules out text
                    // drawn at the origin instead of centered.
                    Assert.False(HasOtherColor(bitmap, new Rectangle(0, 0, 40, 40), Color.White));
                }
            });
        }

        [Fact]
        public void TheBackgroundImageIsDrawnAtItsAlignmentWithItsOpacity()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
                listView.Dock = DockStyle.Fill;
                listView.BackColor = Color.White;
                listView.View = BetterListViewView.LargeIcon;
                listView.Items.Add(new BetterListViewItem("one"));
                Bitmap image = new Bitmap(20, 20);
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(Color.Red);
                }
                listView.BackgroundImage = image;
                // The 20 x 20 red image is drawn once, placed by BackgroundImageAlignment in the
                // bottom right corner, at opacity 128 of 255.
                listView.BackgroundImageLayout = ImageLayout.None;
                listView.BackgroundImageAlignment = ContentAlignment.BottomRight;
                listView.BackgroundImageOpacity = 128;
                using (UiThread.Show(listView, 300, 200))
                using (Bitmap bitmap = Snapshot(listView))
                {
                    // red at half opacity over white, in the bottom right corner only
                    Color corner = bitmap.GetPixel(listView.ClientSize.Width - 10, listView.ClientSize.Height - 10);
                    // Red at 128/255 over white keeps R at 255. G and B become about 255 * (1 -
                    // 128/255) = 127, hence the 120 to 135 range.
                    Assert.Equal(255, corner.R);
                    Assert.InRange(corner.G, 120, 135);
                    // 30 pixels in from the right edge lies outside the 20-pixel-wide image, so
                    // that pixel must be pure white.
                    Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(listView.ClientSize.Width - 30, listView.ClientSize.Height - 10).ToArgb());
                }
            });
        }

        [Fact]
        public void AResizedImageIsDrawnAgainWhenTheImageChanges()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
                listView.Dock = DockStyle.Fill;
                listView.View = BetterListViewView.LargeIcon;
                // Images are fixed at 32 pixels rather than sized automatically, so a 100 x 100
                // image must be shrunk to fit.
                listView.LayoutItemsLargeIcon.AutoSizeImages = false;
                listView.LayoutItemsLargeIcon.ImageSize = new BetterListViewImageSize(32);
                BetterListViewItem item = new BetterListViewItem("one");
                listView.Items.Add(item);
                using (UiThread.Show(listView, 300, 200))
                {
                    // larger than the image bounds, so it is drawn from its resized copy
                    foreach (Color color in new[] { Color.Red, Color.Blue })
                    {
                        Bitmap image = new Bitmap(100, 100);
                        using (Graphics graphics = Graphics.FromImage(image))
                        {
                            graphics.Clear(color);
                        }
                        // Replacing the image with one of another color must change what is drawn.
                        // The centre pixel is expected to show red on the first pass and blue on
                        // the second.
                        item.Image = image;
                        // Processes queued window messages, so the layout reflects the new image
                        // before its bounds are read.
                        Application.DoEvents();
                        Rectangle bounds = listView.GetItemBounds(item).SubItemBounds[0].BoundsImage;
                        Assert.True(bounds.Width < 100, bounds.ToString());
                        using (Bitmap bitmap = Snapshot(listView))
                        {
                            // A solid fill keeps its color when scaled, so the centre pixel of the
                            // image bounds must equal the fill color exactly.
                            Assert.Equal(color.ToArgb(), bitmap.GetPixel(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2).ToArgb());
                        }
                    }
                }
            });
        }

        [Fact]
        public void DrawDragSelectionIsRaisedWhileTheMouseDragsASelection()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
                listView.Dock = DockStyle.Fill;
                listView.View = BetterListViewView.Details;
                listView.MultiSelect = true;
                for (int index = 0; index < 3; index++)
                {
                    listView.Items.Add(new BetterListViewItem("Item " + index));
                }
                List<Rectangle> drawn = new List<Rectangle>();
                listView.DrawDragSelection += (sender, e) => drawn.Add(e.SelectionRectangle);
                using (UiThread.Show(listView, 300, 200))
                {
                    // from the empty space below the items up over them
                    listView.Drag(new Point(150, 150), new Point(100, 10));
                    using (Snapshot(listView))
                    {
                    }

                    Assert.NotEmpty(drawn);
                    // The last rectangle reported spans (100,10) to (150,150) with both ends
                    // included. Its width is 150 - 100 + 1 = 51 and its height 150 - 10 + 1 = 141,
                    // even though the drag ran from bottom right to top left.
                    Assert.Equal(new Rectangle(100, 10, 51, 141), drawn[drawn.Count - 1]);
                }
            });
        }
    }
}
