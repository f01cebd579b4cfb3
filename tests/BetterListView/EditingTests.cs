/*
 * Exercises the list view's label editing, typing search, drag-and-drop reordering and tooltips as
 * xUnit facts. Each fact runs its body inside UiThread.Run and shows the list in a form that is
 * disposed at the end of its using block. Private helpers drive the control the way input would.
 * Editor finds the open label editor among the list's child controls. TypeKeys posts character and
 * key messages to a handle through a non-public platform method found by reflection. TakeDragData
 * captures the control's own drag data by cancelling BeforeDrag, and Names snapshots item texts
 * for comparison. Several facts read the non-public toolTip field to see what a hover produced.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ComponentOwl.BetterThumbnailBrowser;
using ComponentOwl.BetterThumbnailBrowser.Collections;
using Xunit;
using static ComponentOwl.Tests.BetterListView.Lists;

namespace ComponentOwl.Tests.BetterListView
{
    /// <summary>
    /// Every fact builds its own list and the class has no fields, so no state carries from one
    /// test to the next; only the static helpers are shared.
    /// </summary>
    public class EditingTests
    {
        // The open label editor, or null
        private static TextBox Editor(Control listView)
        {
            // Only direct children are searched and the first TextBox wins; with none present the
            // loop falls through to null, which the tests use to assert that the editor has
            // closed.
            foreach (Control control in listView.Controls)
            {
                if (control is TextBox)
                {
                    return (TextBox)control;
                }
            }

            return null;
        }

        // Types into the control through the window message queue, as the keyboard would (SendKeys
        // needs an active window, which Xvfb without a window manager never has)
        private static void TypeKeys(Control target, string text, Keys key)
        {
            // Both types are internal to the Windows Forms assembly, so they are looked up by
            // name; a null from GetType would surface as an exception at GetMethod or
            // Enum.ToObject.
            Type xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
            Type msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
            // The overload is picked by its exact parameter list, a handle, the internal message
            // enum and two pointer-sized arguments, matching the object arrays built below.
            MethodInfo post = xplatUI.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);
            foreach (char chr in text)
            {
                // One message per character, carrying the character code, so the text box inserts
                // text without key translation; for "delta" five messages are queued.
                post.Invoke(null, new object[] { target.Handle, Enum.ToObject(msg, 0x0102), (IntPtr)chr, IntPtr.Zero });
            }

            // The finishing key goes as a press followed by a release carrying the Keys value
            // rather than a character, which is how Enter or Escape reaches the editor's key
            // handling.
            post.Invoke(null, new object[] { target.Handle, Enum.ToObject(msg, 0x0100), (IntPtr)(int)key, IntPtr.Zero });
            post.Invoke(null, new object[] { target.Handle, Enum.ToObject(msg, 0x0101), (IntPtr)(int)key, IntPtr.Zero });
            // PostMessage only queues; DoEvents pumps the queue so the characters and the key are
            // handled before the caller's asserts run.
            Application.DoEvents();
        }

        // Starts an item drag with the mouse and takes the control's own drag data from BeforeDrag
        // (cancelled there, as a real OLE drag loop needs a desktop)
        private static IDataObject TakeDragData(ComponentOwl.BetterThumbnailBrowser.BetterListView listView, int index)
        {
            // Set by the handler; it stays null if BeforeDrag never fires, which the assert below
            // reports.
            IDataObject data = null;
            BetterListViewBeforeDragEventHandler handler = (sender, e) =>
            {
                data = e.Data;
                // Cancelling keeps the control out of its drag loop, while the data object it
                // built has already been captured.
                e.Cancel = true;
            };
            listView.BeforeDrag += handler;
            // on the item's text, where a press selects the item and can start dragging it
            Point start = TextPoint(listView, index);
            // The end point lies straight below the start by the system drag height plus 4 pixels,
            // so the move passes the drag threshold; with a drag height of 4, a start at y 20 ends
            // at y 28.
            Point end = new Point(start.X, start.Y + SystemInformation.DragSize.Height + 4);
            listView.Press(start);
            listView.MoveTo(end, MouseButtons.Left);
            listView.Release(end);
            // Unsubscribing keeps the handler from cancelling any later drag in the same test.
            listView.BeforeDrag -= handler;
            Assert.NotNull(data);

            return data;
        }

        /// <summary>
        /// Walks Items only, so child items such as "a child" in the reorder test do not appear in
        /// the result.
        /// </summary>
        private static string[] Names(ComponentOwl.BetterThumbnailBrowser.BetterListView listView)
        {
            List<string> names = new List<string>();
            foreach (BetterListViewItem item in listView.Items)
            {
                names.Add(item.Text);
            }

            return names.ToArray();
        }

        [Fact]
        public void F2OpensTheEditorAndEnterChangesTheTextAndRaisesAfterLabelEdit()
        {
            // F2 on the focused second item opens the editor, and "delta" plus Enter is typed into
            // it. The test then checks the item text, a single AfterLabelEdit with the new label,
            // the editor gone and focus back on the list.
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("alpha", "beta", "gamma");
                listView.LabelEdit = true;
                using (Form form = UiThread.Show(listView))
                {
                    List<string> labels = new List<string>();
                    listView.AfterLabelEdit += (sender, e) => labels.Add(e.Label);
                    // F2 edits the focused item, so focusing index 1 is what makes "beta" the text
                    // the editor opens with.
                    listView.FocusedItem = listView.Items[1];

                    listView.Key(Keys.F2);
                    TextBox editor = Editor(listView);
                    Assert.NotNull(editor);
                    Assert.Equal("beta", editor.Text);

                    TypeKeys(editor, "delta", Keys.Enter);

                    Assert.Equal("delta", listView.Items[1].Text);
                    // A single entry proves the event fired once, and that it carried the accepted
                    // label rather than the old one.
                    Assert.Equal(new[] { "delta" }, labels);
                    Assert.Null(Editor(listView));
                    // Focus must be back on the list once the editor closes, so keyboard use
                    // continues there.
                    Assert.True(listView.Focused);
                }
            });
        }

        [Fact]
        public void EscapeCancelsTheEditAndRaisesAfterLabelEditCancel()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("alpha", "beta", "gamma");
                listView.LabelEdit = true;
                using (Form form = UiThread.Show(listView))
                {
                    List<bool> cancels = new List<bool>();
                    // Records e.CancelEdit; an Escape is expected to report true.
                    listView.AfterLabelEditCancel += (sender, e) => cancels.Add(e.CancelEdit);
                    listView.FocusedItem = listView.Items[0];

                    listView.Key(Keys.F2);
                    // The typed text only changes the editor; Escape discards it, so "omega" never
                    // reaches the item.
                    TypeKeys(Editor(listView), "omega", Keys.Escape);

                    Assert.Equal("alpha", listView.Items[0].Text);
                    Assert.Equal(new[] { true }, cancels);
                    Assert.Null(Editor(listView));
                }
            });
        }

        [Fact]
        public void AHandlerThatCancelsTheAcceptedEditKeepsTheOldText()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("alpha", "beta", "gamma");
                listView.LabelEdit = true;
                using (Form form = UiThread.Show(listView))
                {
                    // AfterLabelEditCancel is the AfterLabelEdit step that can still cancel
                    listView.AfterLabelEditCancel += (sender, e) => e.CancelEdit = true;
                    // The handler above sets CancelEdit even though Enter accepts the edit, so
                    // "gamma" must survive.
                    listView.FocusedItem = listView.Items[2];

                    listView.Key(Keys.F2);
                    TypeKeys(Editor(listView), "omega", Keys.Enter);

                    Assert.Equal("gamma", listView.Items[2].Text);
                }
            });
        }

        [Fact]
        public void ARepaintWhileEditingKeepsTheEditorOpen()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("alpha", "beta");
                listView.LabelEdit = true;
                using (Form form = UiThread.Show(listView))
                {
                    listView.FocusedItem = listView.Items[0];
                    listView.Key(Keys.F2);

                    // as when a window over the list moves away
                    listView.Refresh();
                    // Refresh repaints at once; DoEvents then handles whatever that posted before
                    // the editor is looked for.
                    Application.DoEvents();

                    Assert.NotNull(Editor(listView));
                }
            });
        }

        [Fact]
        public void ABeforeLabelEditHandlerThatCancelsOpensNoEditorAndTheNextF2Edits()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("alpha", "beta");
                listView.LabelEdit = true;
                using (Form form = UiThread.Show(listView))
                {
                    // Kept in a variable so the same delegate can be removed later; a new lambda
                    // instance would not unsubscribe it.
                    BetterListViewLabelEditCancelEventHandler veto = (sender, e) => e.CancelEdit = true;
                    listView.BeforeLabelEdit += veto;
                    listView.FocusedItem = listView.Items[0];

                    listView.Key(Keys.F2);
                    Assert.Null(Editor(listView));

                    // The second F2 shows that the vetoed attempt left no edit state behind that
                    // would block a new one.
                    listView.BeforeLabelEdit -= veto;
                    listView.Key(Keys.F2);
                    Assert.NotNull(Editor(listView));
                }
            });
        }

        [Fact]
        public void TypingSelectsTheFirstItemStartingWithTheTextAndAPauseStartsAfresh()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("alpha", "bravo", "beta", "bell", "gamma");
                // 200 ms is the pause after which typing starts a new query; the 300 ms sleep
                // below is well past it.
                listView.SearchTimeoutDelay = 200;
                using (Form form = UiThread.Show(listView))
                {
                    listView.FocusedItem = listView.Items[0];

                    // "b" alone would reach "bravo" first; "be" selects the first item starting
                    // with it, "beta" at index 2, ahead of "bell".
                    listView.Type("be");
                    Assert.Equal(new[] { listView.Items[2] }, listView.SelectedItems);

                    Thread.Sleep(300);
                    // After the pause "G" is a fresh query; without the pause "beg" would have
                    // been searched. Shift gives an upper-case G, and "gamma" still matching shows
                    // case is ignored.
                    using (new HeldKey(Keys.Shift))
                    {
                        listView.Type("G");
                    }
                    Assert.Equal(new[] { listView.Items[4] }, listView.SelectedItems);
                }
            });
        }

        [Fact]
        public void FindItemsWithTextFindsByPrefixFromTheStartIndex()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("alpha", "beta", "abel", "bell", "gamma");
                using (Form form = UiThread.Show(listView))
                {
                    // Prefix mode with no options, over the index set holding only 0.
                    BetterListViewSearchSettings prefix = new BetterListViewSearchSettings(BetterListViewSearchMode.Prefix, 0, new ReadOnlySet<int>(new[] { 0 }));

                    // Searching from index 2 finds "bell" at 3 first and then wraps round to
                    // "beta" at 1; "abel" at 2 contains "be" but not at its start, so it is left
                    // out.
                    BetterListViewItemCollection found = listView.FindItemsWithText("be", 2, prefix);

                    Assert.Equal(new[] { listView.Items[3], listView.Items[1] }, found);
                    // The single-item form with no start index returns "beta", and the upper-case
                    // query shows matching ignores case.
                    Assert.Same(listView.Items[1], listView.FindItemWithText("BE", prefix));
                }
            });
        }

        [Fact]
        public void DraggingAnItemBelowAnotherReordersItAndRaisesItemReordered()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("a", "b", "c", "d", "e");
                listView.ItemReorderMode = BetterListViewItemReorderMode.Enabled;
                // The child lets the test check that the AddressMap also carries the descendants
                // of a moved item.
                listView.Items[0].ChildItems.Add(new BetterListViewItem("a child"));
                using (Form form = UiThread.Show(listView))
                {
                    List<BetterListViewItemReorderEventArgs> reordered = new List<BetterListViewItemReorderEventArgs>();
                    listView.ItemReordered += (sender, e) => reordered.Add(e);
                    // Dragging item 0, "a", yields the control's own data object, which the drop
                    // below treats as a reorder.
                    IDataObject data = TakeDragData(listView, 0);

                    // lower edge of "d": dropped after it
                    Rectangle target = listView.GetItemBounds(listView.Items[3]).BoundsOuter;
                    // Two pixels above the bottom of the outer bounds of "d" falls in its lower
                    // part, so the drop lands after "d"; x is 10 pixels in to stay inside the row.
                    listView.DragAndDrop(data, new Point(target.Left + 10, target.Bottom - 2));

                    // Taking "a" out of index 0 shifts "b", "c" and "d" up, so after "d" means
                    // index 3.
                    Assert.Equal(new[] { "b", "c", "d", "a", "e" }, Names(listView));
                    Assert.Single(reordered);
                    // StartAddress is index 3, the place "a" now has.
                    Assert.Equal(3, reordered[0].StartAddress.Index);
                    // the child moves with its parent and stays its first child
                    BetterListViewAddress moved = new BetterListViewAddress(3, null);
                    // AddressMap maps old addresses to new ones: top-level 0 goes to 3, and the
                    // child at 0 under 0 goes to 0 under 3, keeping its parent link.
                    Assert.Equal(moved, reordered[0].AddressMap[new BetterListViewAddress(0, null)]);
                    Assert.Equal(new BetterListViewAddress(0, moved), reordered[0].AddressMap[new BetterListViewAddress(0, new BetterListViewAddress(0, null))]);
                }
            });
        }

        [Fact]
        public void AReorderRejectedByCheckItemReorderMovesNothing()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("a", "b", "c", "d");
                listView.ItemReorderMode = BetterListViewItemReorderMode.Enabled;
                using (Form form = UiThread.Show(listView))
                {
                    int reordered = 0;
                    listView.ItemReordered += (sender, e) => reordered++;
                    // Adding an invalidation reason marks every proposed target invalid, so the
                    // drop after "c" must leave the order unchanged and raise no ItemReordered.
                    listView.CheckItemReorder += (sender, e) => e.InvalidationReasons |= BetterListViewItemReorderInvalidationReasons.AnotherGroup;
                    IDataObject data = TakeDragData(listView, 0);

                    Rectangle target = listView.GetItemBounds(listView.Items[2]).BoundsOuter;
                    listView.DragAndDrop(data, new Point(target.Left + 10, target.Bottom - 2));

                    Assert.Equal(new[] { "a", "b", "c", "d" }, Names(listView));
                    Assert.Equal(0, reordered);
                }
            });
        }

        [Fact]
        public void AnItemReorderHandlerThatThrowsLeavesSelectionChangesOn()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("a", "b", "c");
                listView.ItemReorderMode = BetterListViewItemReorderMode.Enabled;
                using (Form form = UiThread.Show(listView))
                {
                    // Throwing from ItemReorder makes the reorder fail part way; the control
                    // reports it through DragDropException.
                    listView.ItemReorder += (sender, e) => { throw new InvalidOperationException("handler"); };
                    List<Exception> failures = new List<Exception>();
                    listView.DragDropException += (sender, e) =>
                    {
                        failures.Add(e.Exception);
                        // Turning the dialog off keeps the exception out of a dialog that nothing
                        // in the test could close.
                        e.ShowExceptionDialog = false;
                    };
                    IDataObject data = TakeDragData(listView, 0);

                    Rectangle target = listView.GetItemBounds(listView.Items[1]).BoundsOuter;
                    listView.DragAndDrop(data, new Point(target.Left + 10, target.Bottom - 2));

                    Assert.Single(failures);
                    // Selection-change notifications must be resumed on the failure path too, or
                    // the list would stop raising them after one failing handler.
                    Assert.False(listView.IsSelectionChangedSuspended);
                }
            });
        }

        [Fact]
        public void DataFromOutsideIsDroppedOnTheItemWithoutReordering()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("a", "b", "c");
                listView.ItemReorderMode = BetterListViewItemReorderMode.Enabled;
                using (Form form = UiThread.Show(listView))
                {
                    List<BetterListViewItemDropEventArgs> drops = new List<BetterListViewItemDropEventArgs>();
                    listView.ItemDrop += (sender, e) => drops.Add(e);
                    int reordered = 0;
                    listView.ItemReorder += (sender, e) => reordered++;
                    // the receiving application accepts the data it understands
                    listView.DragDropEffectSetting += (sender, e) => e.Effect = DragDropEffects.Copy;

                    // A plain text data object is not the control's own drag data, so it is taken
                    // as an outside drop on item 1 rather than as a reorder.
                    listView.DragAndDrop(new DataObject(DataFormats.Text, "dropped"), ItemPoint(listView, 1));

                    Assert.Single(drops);
                    Assert.Same(listView.Items[1], drops[0].Item);
                    // ItemReorder never ran and the names keep their order, so nothing was
                    // reordered.
                    Assert.Equal(0, reordered);
                    Assert.Equal(new[] { "a", "b", "c" }, Names(listView));
                }
            });
        }

        [Fact]
        public void TheToolTipOverAClippedItemGivesItsFullText()
        {
            UiThread.Run(() =>
            {
                const string longName = "A very long item name that cannot fit in its column";
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("short", longName);
                // 60 pixels is too narrow for the long name, so it is drawn clipped and the
                // tooltip carries the full text.
                listView.Columns[0].Width = 60;
                listView.ShowToolTips = true;
                using (Form form = UiThread.Show(listView))
                {
                    Point point = ItemPoint(listView, 1);
                    // The real cursor and the simulated move are set to the same point, so both
                    // agree on where the pointer is.
                    Cursor.Position = listView.PointToScreen(point);
                    listView.MoveTo(point, MouseButtons.None);

                    // the control's one ToolTip holds the text it shows
                    ToolTip toolTip = (ToolTip)typeof(ComponentOwl.BetterThumbnailBrowser.BetterListView)
                        .GetField("toolTip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(listView);
                    // GetToolTip returns the text the control last assigned to its ToolTip for
                    // itself.
                    Assert.Equal(longName, toolTip.GetToolTip(listView));
                }
            });
        }

        [Fact]
        public void AClickOnTheSelectedItemStartsTheEditAndSingleClickStartsItAtOnce()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("alpha", "beta", "gamma");
                listView.LabelEdit = true;
                using (Form form = UiThread.Show(listView))
                {
                    listView.Focus();
                    // The first click only selects "beta"; it was not selected before, so no
                    // editor opens.
                    listView.ClickAt(TextPoint(listView, 1));
                    Assert.Null(Editor(listView));
                    Assert.Equal(new[] { listView.Items[1] }, listView.SelectedItems);

                    // the second click edits once the double click time has passed
                    listView.ClickAt(TextPoint(listView, 1));
                    // The edit starts after a delay, once a double click is no longer possible, so
                    // the loop polls with DoEvents until the editor appears or the double click
                    // time plus 300 ms runs out.
                    DateTime end = DateTime.Now.AddMilliseconds(SystemInformation.DoubleClickTime + 300);
                    while (Editor(listView) == null && DateTime.Now < end)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }
                    // If the editor never appeared, Editor returns null and reading Text throws,
                    // failing the test.
                    Assert.Equal("beta", Editor(listView).Text);
                    // EndEdit(false) closes the editor without applying its text.
                    listView.EndEdit(false);
                    Assert.Null(Editor(listView));

                    // With SingleClick and Immediate, a click on an item opens the editor at once,
                    // with no prior selection and no double click wait.
                    listView.LabelEditActivation = BetterListViewLabelEditActivation.SingleClick | BetterListViewLabelEditActivation.Immediate;
                    // the closed editor took the focus with it; a click that focuses the list never edits
                    listView.Focus();
                    listView.ClickAt(TextPoint(listView, 2));
                    // No polling is needed here: the editor is expected to be open as soon as
                    // ClickAt returns.
                    Assert.Equal("gamma", Editor(listView).Text);
                }
            });
        }

        [Fact]
        public void BeginEditOpensTheEditorAndEndEditAcceptsOrRejectsTheText()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("alpha", "beta");
                listView.LabelEdit = true;
                using (Form form = UiThread.Show(listView))
                {
                    // BeginEdit takes the sub-item to edit; sub-item 0 holds the item's own text.
                    listView.BeginEdit(listView.Items[1].SubItems[0]);
                    Editor(listView).Text = "delta";
                    // false rejects the text put into the editor, so "beta" stays.
                    listView.EndEdit(false);
                    Assert.Equal("beta", listView.Items[1].Text);

                    listView.FocusedItem = listView.Items[0];
                    // Without an argument BeginEdit edits the focused item, here "alpha".
                    listView.BeginEdit();
                    Editor(listView).Text = "omega";
                    // The parameterless EndEdit accepts, so "omega" is written to item 0 and the
                    // editor closes.
                    listView.EndEdit();
                    Assert.Equal("omega", listView.Items[0].Text);
                    Assert.Null(Editor(listView));
                }
            });
        }

        [Fact]
        public void TheEditorOfARowPartlyBelowTheViewSitsOnTheRowOnceScrolledIn()
        {
            UiThread.Run(() =>
            {
                string[] names = new string[20];
                for (int i = 0; i < names.Length; i++)
                {
                    names[i] = "item" + i;
                }

                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList(names);
                listView.LabelEdit = true;
                // A 180-pixel-high form shows only some of the 20 rows, leaving later ones cut or
                // hidden.
                using (Form form = UiThread.Show(listView, 400, 180))
                {
                    // where the editor sits on a row that needs no scrolling
                    listView.BeginEdit(listView.Items[1].SubItems[0]);
                    // offset is the gap between the editor's top and the text top of a row that
                    // needed no scrolling, the baseline the later row is compared with.
                    int offset = Editor(listView).Top - listView.GetItemBounds(listView.Items[1]).SubItemBounds[0].BoundsText.Top;
                    listView.EndEdit(false);

                    // row 7 is cut by the bottom edge: the list scrolls before the editor is placed
                    listView.BeginEdit(listView.Items[7].SubItems[0]);
                    Rectangle text = listView.GetItemBounds(listView.Items[7]).SubItemBounds[0].BoundsText;
                    // The row's text now ends above 180, so the list scrolled it into view.
                    Assert.True(text.Bottom < 180);
                    // The editor's top must equal the scrolled row's text top plus the same
                    // offset, so it was placed after the scroll.
                    Assert.Equal(text.Top + offset, Editor(listView).Top);
                }
            });
        }

        [Fact]
        public void TypingRaisesItemSearchAndRemoveSearchHighlightClearsTheHighlight()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("alpha", "bravo", "beta", "bell");
                // UpdateSearchHighlight makes a search mark the matched part of the found item's
                // text.
                listView.SearchSettings = new BetterListViewSearchSettings(BetterListViewSearchMode.Prefix, BetterListViewSearchOptions.UpdateSearchHighlight, new ReadOnlySet<int>(new[] { 0 }));
                using (Form form = UiThread.Show(listView))
                {
                    List<BetterListViewItemSearchEventArgs> searches = new List<BetterListViewItemSearchEventArgs>();
                    listView.ItemSearch += (sender, e) => searches.Add(e);
                    listView.FocusedItem = listView.Items[0];

                    listView.Type("be");

                    // The last event carries the whole query "be".
                    BetterListViewItemSearchEventArgs last = searches[searches.Count - 1];
                    Assert.Equal("be", last.QueryString);
                    Assert.Equal(BetterListViewItemSearchSource.Keyboard, last.ItemSearchSource);
                    Assert.Same(listView.Items[2], last.Items[0]);
                    // The highlight covers the two matched characters of "beta".
                    Assert.Equal(2, listView.Items[2].SearchHighlight.Length);

                    listView.RemoveSearchHighlight();

                    foreach (BetterListViewItem item in listView.Items)
                    {
                        // Every item is checked, not only "beta", so a highlight left on any item
                        // fails the test.
                        Assert.True(item.SearchHighlight.IsEmpty);
                    }
                }
            });
        }

        [Fact]
        public void ColumnAndGroupHeadersShowTheirToolTips()
        {
            UiThread.Run(() =>
            {
                const string longHeader = "A column header far too long for its column";
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList();
                listView.Columns[0].Text = longHeader;
                listView.Columns[0].Width = 60;
                listView.ShowGroups = true;
                BetterListViewGroup group = new BetterListViewGroup("Group");
                // The group's tooltip is given for its client area.
                group.ToolTips.Add(new BetterListViewToolTipInfo(BetterListViewToolTipLocation.Client, "About the group", false));
                listView.Groups.Add(group);
                listView.Items.Add(new BetterListViewItem("one", group));
                listView.ShowToolTipsColumns = true;
                listView.ShowToolTipsGroups = true;
                using (Form form = UiThread.Show(listView))
                {
                    ToolTip toolTip = (ToolTip)typeof(ComponentOwl.BetterThumbnailBrowser.BetterListView)
                        .GetField("toolTip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(listView);

                    // the pointer may have been left over this spot, so it first moves over empty content
                    Point point = new Point(listView.ClientSize.Width - 5, listView.ClientSize.Height - 5);
                    Cursor.Position = listView.PointToScreen(point);
                    listView.MoveTo(point, MouseButtons.None);
                    // Centre of the header text of the 60-pixel-wide first column; that header is
                    // clipped, so its tooltip carries the full text.
                    point = Centre(listView.GetColumnHeaderBounds(listView.Columns[0]).BoundsText);
                    Cursor.Position = listView.PointToScreen(point);
                    listView.MoveTo(point, MouseButtons.None);
                    Assert.Equal(longHeader, toolTip.GetToolTip(listView));

                    // a header whose text fits gets none
                    point = Centre(listView.GetColumnHeaderBounds(listView.Columns[1]).BoundsText);
                    Cursor.Position = listView.PointToScreen(point);
                    listView.MoveTo(point, MouseButtons.None);
                    // Column 1's header text fits, so after the second move the tooltip text is
                    // empty rather than still holding the first header's text.
                    listView.MoveTo(point, MouseButtons.None);
                    Assert.Equal(string.Empty, toolTip.GetToolTip(listView));

                    // the first move over another part hides the header's tooltip, the next shows the group's
                    point = Centre(listView.GetGroupBounds(group).BoundsText);
                    Cursor.Position = listView.PointToScreen(point);
                    listView.MoveTo(point, MouseButtons.None);
                    listView.MoveTo(point, MouseButtons.None);
                    Assert.Equal("About the group", toolTip.GetToolTip(listView));
                }
            });
        }

        [Fact]
        public void MaximumToolTipTextLengthCutsALongText()
        {
            UiThread.Run(() =>
            {
                // 80 characters of x, far wider than the 60-pixel column, so a tooltip is shown.
                string longName = new string('x', 80);
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("short", longName);
                listView.Columns[0].Width = 60;
                listView.ShowToolTips = true;
                // A limit of 20 makes the shown text shorter than the name.
                listView.MaximumToolTipTextLength = 20;
                using (Form form = UiThread.Show(listView))
                {
                    Point point = ItemPoint(listView, 1);
                    Cursor.Position = listView.PointToScreen(point);
                    listView.MoveTo(point, MouseButtons.None);

                    ToolTip toolTip = (ToolTip)typeof(ComponentOwl.BetterThumbnailBrowser.BetterListView)
                        .GetField("toolTip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(listView);
                    string text = toolTip.GetToolTip(listView);
                    // Only the first 19 characters are checked, and the length only has to be
                    // below 80, so the test holds whatever the text ends with after the cut.
                    Assert.StartsWith(longName.Substring(0, 19), text);
                    Assert.True(text.Length < longName.Length, text);
                }
            });
        }

        [Fact]
        public void DraggingAnItemRaisesBeforeDragAndItemDragAndTheHandlerChoosesTheEffect()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("a", "b", "c");
                // Drag and drop are both enabled so the list can be source and target in one test.
                listView.AllowDrag = true;
                listView.AllowDrop = true;
                using (Form form = UiThread.Show(listView))
                {
                    List<BetterListViewItemDragEventArgs> drags = new List<BetterListViewItemDragEventArgs>();
                    listView.ItemDrag += (sender, e) => drags.Add(e);
                    listView.DragDropEffectSetting += (sender, e) => e.Effect = DragDropEffects.Copy;
                    IDataObject data = TakeDragData(listView, 1);

                    // DragOverAt returns the effect for a drag over item 2, which the handler set
                    // to Copy.
                    DragDropEffects effect = listView.DragOverAt(data, ItemPoint(listView, 2));

                    // The Scroll flag may be added alongside the chosen effect, so it is masked
                    // off before comparing.
                    Assert.Equal(DragDropEffects.Copy, effect & ~DragDropEffects.Scroll);
                    Assert.NotEmpty(drags);
                    // The first ItemDrag names only the dragged item "b".
                    Assert.Equal(new[] { listView.Items[1] }, drags[0].ItemDragData.Items);
                }
            });
        }

        [Fact]
        public void AReorderDragShowsAndDrawsTheInsertionMarkAtTheDropPosition()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateList("a", "b", "c", "d");
                listView.ItemReorderMode = BetterListViewItemReorderMode.Enabled;
                // InsertionMark display makes a reorder drag show an insertion mark.
                listView.ItemDropDisplayInternal = BetterListViewDragDropDisplay.InsertionMark;
                using (Form form = UiThread.Show(listView))
                {
                    List<BetterListViewDrawInsertionMarkEventArgs> marks = new List<BetterListViewDrawInsertionMarkEventArgs>();
                    listView.DrawInsertionMark += (sender, e) => marks.Add(e);
                    IDataObject data = TakeDragData(listView, 0);

                    // lower edge of "c": the mark goes after it
                    Rectangle target = listView.GetItemBounds(listView.Items[2]).BoundsOuter;
                    listView.DragOverAt(data, new Point(target.Left + 10, target.Bottom - 2));

                    BetterListViewInsertionLocation location = listView.InsertionMark.InsertionLocation;
                    // The mark sits on the address of "c" with After, the same lower-edge rule the
                    // drop test relies on.
                    Assert.Equal(listView.Items[2].Address, location.Address);
                    Assert.Equal(BetterListViewDropPart.After, location.DropPart);
                    Assert.True(listView.InsertionMark.Enabled);
                    using (Bitmap bitmap = new Bitmap(listView.Width, listView.Height))
                    {
                        // Drawing into a bitmap runs a paint, which raises DrawInsertionMark
                        // without anything shown on screen.
                        listView.DrawToBitmap(bitmap, new Rectangle(Point.Empty, listView.Size));
                    }
                    Assert.NotEmpty(marks);
                    // The last drawn mark must match the location the control holds.
                    Assert.Equal(location, marks[marks.Count - 1].InsertionLocation);
                }
            });
        }
    }
}
