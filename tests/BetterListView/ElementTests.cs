/*
 * Tests the list view's element model without user input. Items, sub-items, groups and column
 * headers are built in code and added through the collections, then read back through indices,
 * owners, addresses and group lists. The sorting tests drive Sort, SortList, ItemComparer and
 * SuspendSort, ResumeSort and Unsort, and compare the item order through the Texts helper. Other
 * tests check that bad indices and items that already have an owner throw. The last tests cover
 * designer support: the collection editor working through the non-generic IList, Font
 * serialization, and the flags drop-down editor. Each test runs inside UiThread.Run, and tests
 * that need layout also show the control with UiThread.Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ComponentOwl.BetterThumbnailBrowser;
using Xunit;

namespace ComponentOwl.Tests.BetterListView
{
    public class ElementTests
    {
        // Three columns and the items a..e with a number and a kind in the further columns.
        private static ComponentOwl.BetterThumbnailBrowser.BetterListView CreateListView()
        {
            ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
            listView.Dock = DockStyle.Fill;
            // Details view with three columns, so each item's three texts fill Name, Size and Kind
            // in that order.
            listView.View = BetterListViewView.Details;
            listView.Columns.Add(new BetterListViewColumnHeader("Name", 100));
            listView.Columns.Add(new BetterListViewColumnHeader("Size", 60));
            listView.Columns.Add(new BetterListViewColumnHeader("Kind", 60));
            return listView;
        }

        private static BetterListViewItem Item(string name, string size, string kind)
        {
            // The array gives the texts in column order: index 0 becomes the item's own Text and
            // indices 1 and 2 become the further sub-items, as the SubItems[2] check in the first
            // test shows.
            return new BetterListViewItem(new[] { name, size, kind });
        }

        private static string Texts(IEnumerable<BetterListViewItem> items)
        {
            // Copies any item sequence into a list and joins the Text values with commas in
            // enumeration order. The sequence can be the control's Items, a group's Items, or a
            // group itself, e.g. "a,b,c". An empty sequence gives an empty string.
            return string.Join(",", Array.ConvertAll(new List<BetterListViewItem>(items).ToArray(), item => item.Text));
        }

        [Fact]
        public void ItemsWithSubItemsFillTwoGroupsAndReadBack()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateListView();
                using (UiThread.Show(listView))
                {
                    BetterListViewGroup images = new BetterListViewGroup("Images");
                    BetterListViewGroup texts = new BetterListViewGroup("Texts");
                    listView.Groups.Add(images);
                    listView.Groups.Add(texts);
                    // Each item gets its group through the constructor and is then added to the
                    // control, so membership and order are set in one step.
                    listView.Items.Add(new BetterListViewItem(new[] { "a.png", "3", "image" }, images));
                    listView.Items.Add(new BetterListViewItem(new[] { "b.txt", "1", "text" }, texts));
                    listView.Items.Add(new BetterListViewItem(new[] { "c.png", "2", "image" }, images));
                    listView.Refresh();

                    // The control's Items keep the order of addition across groups, while each
                    // group lists only its own items in the same relative order.
                    Assert.Equal("a.png,b.txt,c.png", Texts(listView.Items));
                    Assert.Equal(2, listView.Groups.Count);
                    Assert.Same(texts, listView.Groups[1]);
                    Assert.Equal("a.png,c.png", Texts(images.Items));
                    Assert.Equal("b.txt", Texts(texts.Items));
                    // c was added third, so it sits at index 2. Its third sub-item knows both its
                    // owning item and its own column index.
                    BetterListViewItem c = listView.Items[2];
                    Assert.Equal(2, c.Index);
                    Assert.Same(images, c.Group);
                    Assert.Same(listView, c.ListView);
                    Assert.Equal("image", c.SubItems[2].Text);
                    Assert.Same(c, c.SubItems[2].Item);
                    Assert.Equal(2, c.SubItems[2].Index);
                    // An item's address is its index under its group's address; the control finds it back.
                    Assert.Equal(0, c.Address.IndexGroup);
                    Assert.Equal(2, c.Address.Index);
                    // texts is the second group added, so its address index is 1, and the address
                    // is marked as a group's.
                    Assert.Equal(1, texts.Address.Index);
                    Assert.True(texts.Address.IsGroup);
                    Assert.Same(c, listView.GetItemFromAddress(c.Address));
                    // Items[1] is b.txt, which belongs to texts, so resolving the item's address
                    // as a group returns that group.
                    Assert.Same(texts, listView.GetGroupFromAddress(listView.Items[1].Address));
                }
            });
        }

        [Fact]
        public void ItemsPutInAGroupBeforeItIsAddedComeIntoTheControl()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateListView();
                using (UiThread.Show(listView))
                {
                    // As the Samples Explorer fills its browser: a group filled first, then added;
                    // ungrouped items straight into Items.
                    listView.BeginUpdate();
                    BetterListViewGroup group = new BetterListViewGroup("Named");
                    group.Items.AddRange(new[] { Item("a", "1", "x"), Item("b", "2", "x") });
                    // Adding the group brings a and b into the control's Items, ahead of c, which
                    // is added later.
                    listView.Groups.Add(group);
                    listView.Items.AddRange(new[] { Item("c", "3", "y") });
                    listView.EndUpdate();

                    Assert.Equal("a,b,c", Texts(listView.Items));
                    Assert.Equal("a,b", Texts(group));
                    // b came in through the group, so it reports it. c was added straight to Items
                    // and has no group.
                    Assert.Same(group, listView.Items[1].Group);
                    Assert.Null(listView.Items[2].Group);

                    // Adding to a group in the control brings the item in as well.
                    group.Items.Add(Item("d", "4", "x"));
                    Assert.Equal("a,b,c,d", Texts(listView.Items));
                    Assert.Equal("a,b,d", Texts(group));
                }
            });
        }

        /// <summary>
        /// The constructor only links the item to the group. The item joins neither list until the
        /// caller adds it.
        /// </summary>
        [Fact]
        public void AnItemMadeWithItsGroupIsAddedByTheCallerOnly()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateListView();
                BetterListViewGroup group = new BetterListViewGroup("G");
                BetterListViewItem item = new BetterListViewItem("a", group);
                listView.Groups.Add(group);
                // Adding the group does not pull in the item made with it, because the item is not
                // yet in the group's Items.
                Assert.Equal(0, listView.Items.Count);

                listView.Items.Add(item);

                // After the one Add, the item appears exactly once in the control and once in the
                // group, with no duplicate in the group.
                Assert.Same(item, Assert.Single(listView.Items));
                Assert.Same(item, Assert.Single(group.Items));
            });
        }

        [Fact]
        public void RemovingAndInsertingKeepIndicesAndGroupsInStep()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateListView();
                using (UiThread.Show(listView))
                {
                    BetterListViewGroup first = new BetterListViewGroup("First");
                    BetterListViewGroup second = new BetterListViewGroup("Second");
                    listView.Groups.AddRange(new[] { first, second });
                    BetterListViewItem a = new BetterListViewItem("a", first);
                    BetterListViewItem b = new BetterListViewItem("b", second);
                    BetterListViewItem c = new BetterListViewItem("c", first);
                    listView.Items.AddRange(new[] { a, b, c });

                    // Removing a detaches it: its index becomes -1, its non-public ViewState reads
                    // Removed, and it has no owning control.
                    listView.Items.Remove(a);
                    Assert.Equal(-1, a.Index);
                    // ViewState is not public, so it is read by reflection and compared by its
                    // enum name.
                    Assert.Equal("Removed", typeof(BetterListViewElementBase).GetProperty("ViewState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(a).ToString());
                    Assert.Null(a.ListView);
                    // The later items shift down by one: b goes from 1 to 0 and c from 2 to 1, and
                    // c's address follows.
                    Assert.Equal(0, b.Index);
                    Assert.Equal(1, c.Index);
                    Assert.Equal(1, c.Address.Index);

                    BetterListViewItem d = new BetterListViewItem("d", second);
                    // Inserting at 1 puts d between b and c and pushes c to index 2. The second
                    // group lists b,d in the control's item order.
                    listView.Items.Insert(1, d);
                    Assert.Equal("b,d,c", Texts(listView.Items));
                    Assert.Equal(2, c.Index);
                    Assert.Equal("b,d", Texts(second));

                    // Moving an item to the other group changes both groups' lists.
                    c.Group = second;
                    Assert.Equal("b,d,c", Texts(second));
                    Assert.DoesNotContain(c, first.Items);
                    // second is group index 1, so c's address now carries that group index.
                    Assert.Equal(1, c.Address.IndexGroup);

                    // A removed group no longer holds items of the control: they fall to the default group.
                    listView.Groups.Remove(first);
                    // With first gone, second moves up to group index 0, and c's address follows.
                    Assert.Same(second, listView.Groups[0]);
                    Assert.Equal(0, second.Index);
                    Assert.Equal(0, c.Address.IndexGroup);
                    listView.Refresh();
                }
            });
        }

        [Fact]
        public void SortingByAColumnAscendingThenDescending()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateListView();
                using (UiThread.Show(listView))
                {
                    // The sizes "3","1","2" sort by column 1 to b(1), c(2), a(3) ascending and to
                    // a, c, b descending.
                    listView.Items.AddRange(new[] { Item("a", "3", "x"), Item("b", "1", "y"), Item("c", "2", "x") });
                    List<string> events = new List<string>();
                    listView.BeforeItemSort += (sender, e) => events.Add("before");
                    listView.AfterItemSort += (sender, e) => events.Add("after");

                    // Sorting by a column sets that column's SortOrder. The later sort by the same
                    // column replaces the order, and column 0 stays None.
                    listView.Sort(1, true);
                    Assert.Equal("b,c,a", Texts(listView.Items));
                    Assert.Equal(BetterListViewSortOrder.Ascending, listView.Columns[1].SortOrder);
                    Assert.Equal(0, listView.Items[0].Index);

                    listView.Sort(1, false);
                    Assert.Equal("a,c,b", Texts(listView.Items));
                    Assert.Equal(BetterListViewSortOrder.Descending, listView.Columns[1].SortOrder);
                    Assert.Equal(BetterListViewSortOrder.None, listView.Columns[0].SortOrder);
                    // Each Sort call raises BeforeItemSort and then AfterItemSort once, so two
                    // calls give four entries.
                    Assert.Equal(new[] { "before", "after", "before", "after" }, events);
                    listView.Refresh();
                }
            });
        }

        [Fact]
        public void SortingByTwoColumns()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateListView();
                // Kinds y,x,x,y and sizes 1,2,1,2. Kind ascending groups b and c (x) before a and
                // d (y). Size descending then orders b(2) before c(1) and d(2) before a(1).
                listView.Items.AddRange(new[] { Item("a", "1", "y"), Item("b", "2", "x"), Item("c", "1", "x"), Item("d", "2", "y") });
                BetterListViewSortList sortList = new BetterListViewSortList();
                sortList.Add(2, true);
                sortList.Add(1, false);

                // Assigning the sort list sorts at once by both keys, with column 2 first. The
                // list keeps both entries.
                listView.SortList = sortList;

                Assert.Equal("b,c,d,a", Texts(listView.Items));
                Assert.Equal(2, listView.SortList.Count);
            });
        }

        // Orders by the length of the text, longest first.
        private class LengthComparer : BetterListViewItemComparer
        {
            public override int Compare(BetterListViewItem x, BetterListViewItem y)
            {
                // The arguments are swapped, so longer texts sort first. Equal lengths compare as
                // 0.
                return y.Text.Length.CompareTo(x.Text.Length);
            }
        }

        [Fact]
        public void SortingWithTheCallersComparer()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateListView();
                listView.Items.AddRange(new[] { Item("bb", "", ""), Item("a", "", ""), Item("cccc", "", "") });

                // Setting the comparer reorders the items right away: cccc (4), bb (2), a (1).
                listView.ItemComparer = new LengthComparer();

                Assert.Equal("cccc,bb,a", Texts(listView.Items));
            });
        }

        [Fact]
        public void AnAddedItemTakesItsPlaceInASortedListUnlessSortingIsSuspended()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateListView();
                listView.Items.AddRange(new[] { Item("b", "", ""), Item("d", "", "") });
                // The ascending sort by column 0 stays in force, so later additions are placed by
                // it.
                listView.Sort(0, true);

                // c lands between b and d instead of at the end.
                listView.Items.Add(Item("c", "", ""));
                Assert.Equal("b,c,d", Texts(listView.Items));

                // While sorting is suspended, an added item goes to the end. ResumeSort then sorts
                // the whole list again, bringing a to the front.
                listView.SuspendSort();
                listView.Items.Add(Item("a", "", ""));
                Assert.Equal("b,c,d,a", Texts(listView.Items));
                listView.ResumeSort();
                Assert.Equal("a,b,c,d", Texts(listView.Items));

                // A changed text of the sort column moves its item.
                listView.Items[0].Text = "e";
                Assert.Equal("b,c,d,e", Texts(listView.Items));

                // Unsort ends the active sort, so the next added item is simply appended.
                listView.Unsort();
                listView.Items.Add(Item("a", "", ""));
                Assert.Equal("b,c,d,e,a", Texts(listView.Items));
            });
        }

        [Fact]
        public void ACancelledSortLeavesOrderAndSortList()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateListView();
                listView.Items.AddRange(new[] { Item("b", "", ""), Item("a", "", "") });
                // Cancelling in BeforeItemSort stops the whole sort. The order stays b,a and no
                // entry reaches SortList.
                listView.BeforeItemSort += (sender, e) => e.Cancel = true;

                listView.Sort(0, true);

                Assert.Equal("b,a", Texts(listView.Items));
                Assert.Equal(0, listView.SortList.Count);
            });
        }

        [Fact]
        public void AnIndexOutOfRangeIsRejected()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateListView();
                listView.Items.Add(Item("a", "", ""));

                // With one item, index 1 is out of range for RemoveAt. Index 2 is out of range for
                // Insert. Column 3 does not exist among columns 0 to 2.
                Assert.Throws<ArgumentOutOfRangeException>(() => listView.Items.RemoveAt(1));
                Assert.Throws<ArgumentOutOfRangeException>(() => listView.Items.Insert(2, Item("b", "", "")));
                Assert.Throws<ArgumentOutOfRangeException>(() => listView.Sort(3, true));
                // The count is unchanged, so none of the rejected calls altered the list.
                Assert.Equal(1, listView.Items.Count);
            });
        }

        [Fact]
        public void AnItemThatAlreadyHasAnOwnerIsRejected()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateListView();
                ComponentOwl.BetterThumbnailBrowser.BetterListView other = CreateListView();
                BetterListViewItem item = Item("a", "", "");
                listView.Items.Add(item);

                // An item already owned by listView is refused by a second control and by the same
                // control again. Its owner stays listView and the other list stays empty.
                Assert.Throws<ArgumentException>(() => other.Items.Add(item));
                Assert.Throws<ArgumentException>(() => listView.Items.Add(item));
                Assert.Same(listView, item.ListView);
                Assert.Equal(0, other.Items.Count);
            });
        }

        [Fact]
        public void ThePropertyGridsCollectionEditorAddsAndRemovesItemsThroughTheNonGenericList()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = CreateListView();
                listView.Items.Add(Item("a", "", ""));
                // The Items property's editor is looked up through TypeDescriptor, as the property
                // grid does.
                object editor = TypeDescriptor.GetProperties(listView)["Items"].GetEditor(typeof(UITypeEditor));
                IList items = listView.Items;
                BetterListViewItem b = Item("b", "", "");

                Assert.Equal("CollectionEditor", editor.GetType().Name);
                // Through the non-generic IList, Add returns the new index: 1, after a.
                Assert.Equal(1, items.Add(b));
                // Removing a through the IList leaves b alone at index 0, still owned by the
                // control.
                items.Remove(items[0]);
                Assert.Equal("b", Texts(listView.Items));
                Assert.Same(listView, b.ListView);
                Assert.Equal(0, b.Index);
                // designer code holds an element's font only when it has one of its own
                foreach (BetterListViewElementBase element in new BetterListViewElementBase[] { b, b.SubItems[0], new BetterListViewGroup("g"), new BetterListViewColumnHeader("c", 50) })
                {
                    // The message argument names the element type if this assertion fails.
                    Assert.False(TypeDescriptor.GetProperties(element)["Font"].ShouldSerializeValue(element), element.GetType().Name);
                }
                // Once the item has a font of its own, the Font property reports that it should be
                // serialized.
                b.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSerif, 12);
                Assert.True(TypeDescriptor.GetProperties(b)["Font"].ShouldSerializeValue(b));
            });
        }

        // Stands in for the property grid: notes the boxes of the editor's drop-down and unchecks one.
        private class DropDownService : IServiceProvider, IWindowsFormsEditorService
        {
            /// <summary>
            /// The entry to uncheck in the drop-down, or null to leave every box as it is.
            /// </summary>
            public object Uncheck;
            /// <summary>
            /// The drop-down's entries from the last call, joined with commas in list order.
            /// </summary>
            public string Listed;

            public object GetService(Type serviceType)
            {
                // Returns itself for any service type, so the editor gets this object as its
                // IWindowsFormsEditorService.
                return this;
            }

            public void DropDownControl(Control control)
            {
                // The cast expects the editor to pass a CheckedListBox. Any other control throws
                // InvalidCastException.
                CheckedListBox list = (CheckedListBox)control;
                this.Listed = string.Join(",", list.Items.Cast<object>());
                if (this.Uncheck != null)
                {
                    // The box is unchecked inside DropDownControl, so the change is already made
                    // when control goes back to the editor.
                    list.SetItemChecked(list.Items.IndexOf(this.Uncheck), false);
                }
            }

            /// <summary>
            /// Nothing to close, since no real drop-down window is opened.
            /// </summary>
            public void CloseDropDown()
            {
            }

            public DialogResult ShowDialog(Form dialog)
            {
                return DialogResult.None;
            }
        }

        [Fact]
        public void TheFlagsEditorListsEachFlagOnceSoOneCanBeUncheckedFromACombinedValue()
        {
            UiThread.Run(() =>
            {
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(CreateListView());
                UITypeEditor editor = (UITypeEditor)properties["HotTracking"].GetEditor(typeof(UITypeEditor));
                // The drop-down will uncheck ItemHot from the combined value passed in.
                DropDownService service = new DropDownService { Uncheck = BetterListViewHotTracking.ItemHot };

                // No type descriptor context is passed. The service stands in for the property
                // grid.
                object value = editor.EditValue(null, service, BetterListViewHotTracking.AllHot);

                // AllHot is offered as its three single flags, each once, and unchecking ItemHot
                // leaves the other two combined.
                Assert.Equal("ColumnHeaderHot,ItemHot,GroupHot", service.Listed);
                Assert.Equal(BetterListViewHotTracking.ColumnHeaderHot | BetterListViewHotTracking.GroupHot, value);
                // A combined value with a flag of no other name keeps its box.
                service.Uncheck = null;
                editor.EditValue(null, service, BetterListViewGroupHeaderBehavior.All);
                // With nothing unchecked, this records the boxes listed for the group header
                // behaviour's All value.
                Assert.Equal("MouseHighlight,MouseFocus,MouseSelect,KeyboardFocus,KeyboardSelectAndFocus,Selectable", service.Listed);
            });
        }
    }
}
