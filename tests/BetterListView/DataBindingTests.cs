/*
 * Tests data binding on BetterListView and BetterThumbnailBrowser. Each test creates the control
 * inside UiThread.Run and shows it within a UiThread.Show scope. It binds a List, a BindingList or
 * an initialization-aware list through DataSource, then asserts on item texts, columns, selection,
 * currency position or raised events. Fruit supplies two bindable properties, and Reading has a
 * computed Average that can throw, so a test can make item building fail. GetTexts is the common
 * check of what the view shows after binding.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ComponentOwl.BetterThumbnailBrowser;
using Xunit;

namespace ComponentOwl.Tests.BetterListView
{
    public class DataBindingTests
    {
        /// <summary>
        /// Plain class with settable properties and no change notification. A rename is seen by a
        /// view only when the source signals it, and the column tests expect its properties in the
        /// order Id, Name.
        /// </summary>
        public sealed class Fruit
        {
            public Fruit(int id, string name)
            {
                this.Id = id;
                this.Name = name;
            }

            public int Id { get; set; }

            public string Name { get; set; }
        }

        /// <summary>
        /// Collects each item's Text in the control's item order, so one assert compares the whole
        /// bound list at once.
        /// </summary>
        private static string[] GetTexts(ComponentOwl.BetterThumbnailBrowser.BetterListView listView)
        {
            List<string> texts = new List<string>();
            foreach (BetterListViewItem item in listView.Items)
            {
                texts.Add(item.Text);
            }

            return texts.ToArray();
        }

        [Fact]
        public void ABoundListFillsItemsAndSelectedValueFollowsTheSelection()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
                List<Fruit> fruits = new List<Fruit> { new Fruit(7, "Apple"), new Fruit(8, "Pear"), new Fruit(9, "Plum") };
                int sourceChanges = 0;
                // Counts events to prove that a single DataSource assignment raises
                // DataSourceChanged exactly once, even with both members set first.
                listView.DataSourceChanged += (s, e) => sourceChanges++;
                using (UiThread.Show(listView))
                {
                    // Both members are set before DataSource, so the binding already knows Name is
                    // the text and Id the value when the list arrives.
                    listView.DisplayMember = "Name";
                    listView.ValueMember = "Id";
                    listView.DataSource = fruits;

                    Assert.Equal(new[] { "Apple", "Pear", "Plum" }, GetTexts(listView));
                    Assert.Equal(1, sourceChanges);

                    // Selecting the third item (Plum, Id 9) must make SelectedValue the
                    // ValueMember, not the Fruit object itself.
                    listView.SelectedItems.Set(new[] { listView.Items[2] });
                    Assert.Equal(9, listView.SelectedValue);

                    listView.SelectedItems.Set(new[] { listView.Items[1] });
                    Assert.Equal(8, listView.SelectedValue);

                    // a value boxed anew selects the item that holds it
                    listView.SelectedValue = 7;
                    // Only item 0 (Apple, Id 7) must remain selected; the earlier Pear selection
                    // is replaced.
                    Assert.Equal(new[] { listView.Items[0] }, listView.SelectedItems);
                }
            });
        }

        [Fact]
        public void ABindingListKeepsTheItemsInStepWithItsChanges()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
                // A BindingList raises ListChanged for adds, item resets and removals, so the view
                // can follow each change without a new DataSource.
                BindingList<Fruit> fruits = new BindingList<Fruit> { new Fruit(1, "Apple"), new Fruit(2, "Pear") };
                using (UiThread.Show(listView))
                {
                    listView.DisplayMember = "Name";
                    listView.DataSource = fruits;

                    // Trace: Add gives Apple, Pear, Plum. The rename is signalled only by
                    // ResetItem(0), because Fruit raises no change events. RemoveAt(1) then drops
                    // Pear, leaving Quince, Plum.
                    fruits.Add(new Fruit(3, "Plum"));
                    fruits[0].Name = "Quince";
                    fruits.ResetItem(0);
                    fruits.RemoveAt(1);

                    Assert.Equal(new[] { "Quince", "Plum" }, GetTexts(listView));
                    // without a ValueMember the value is the bound object itself
                    listView.SelectedItems.Set(new[] { listView.Items[1] });
                    // After the removal, fruits[1] is Plum. Assert.Same demands that very
                    // instance, not an equal copy.
                    Assert.Same(fruits[1], listView.SelectedValue);
                }
            });
        }

        [Fact]
        public void ABoundThumbnailBrowserMakesThumbnailItemsWithEveryColumn()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterThumbnailBrowser browser = new ComponentOwl.BetterThumbnailBrowser.BetterThumbnailBrowser();
                List<Fruit> fruits = new List<Fruit> { new Fruit(1, "Apple"), new Fruit(2, "Pear") };
                using (UiThread.Show(browser))
                {
                    // Column binding is switched on before the source is set, and no DisplayMember
                    // is given. Columns come from Fruit's properties alone.
                    browser.DataBindColumns = true;
                    browser.DataSource = fruits;

                    Assert.Equal(2, browser.Columns.Count);
                    Assert.Equal(2, browser.Items.Count);
                    // IsType fails if the browser made a plain BetterListViewItem. The sub items
                    // are expected as Id then Name, with the int 2 shown as the text "2".
                    BetterThumbnailBrowserItem item = Assert.IsType<BetterThumbnailBrowserItem>(browser.Items[1]);
                    string[] texts = new string[item.SubItems.Count];
                    for (int i = 0; i < texts.Length; i++)
                    {
                        texts[i] = item.SubItems[i].Text;
                    }
                    Assert.Equal(new[] { "2", "Pear" }, texts);
                }
            });
        }

        [Fact]
        public void DataBindColumnsBuildsAColumnPerPropertyOfABoundSource()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
                List<Fruit> fruits = new List<Fruit> { new Fruit(1, "Apple"), new Fruit(2, "Pear") };
                using (UiThread.Show(listView))
                {
                    listView.DisplayMember = "Name";
                    listView.DataSource = fruits;
                    // With DataBindColumns still off, binding a source creates no columns.
                    Assert.Empty(listView.Columns);

                    // turning it on with a bound source rebuilds columns and items
                    listView.DataBindColumns = true;

                    string[] headers = new string[listView.Columns.Count];
                    for (int i = 0; i < headers.Length; i++)
                    {
                        // Pairs each header text with the property it binds, so both the caption
                        // and the binding are checked in one array.
                        headers[i] = listView.Columns[i].Text + "=" + listView.Columns[i].DisplayMember;
                    }
                    Assert.Equal(new[] { "Id=Id", "Name=Name" }, headers);
                    // Sub item 1 of item 1 is Pear's Name column. This shows the items were
                    // rebuilt with a text per column, not only the DisplayMember text.
                    Assert.Equal("Pear", listView.Items[1].SubItems[1].Text);
                }
            });
        }

        [Fact]
        public void DataBindPositionKeepsSelectionAndCurrencyPositionInStep()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
                List<Fruit> fruits = new List<Fruit> { new Fruit(7, "Apple"), new Fruit(8, "Pear"), new Fruit(9, "Plum") };
                using (UiThread.Show(listView))
                {
                    listView.DisplayMember = "Name";
                    listView.DataSource = fruits;
                    // A BindingContext hands out one CurrencyManager per data source, so moving
                    // this manager's Position is what the control observes.
                    CurrencyManager manager = (CurrencyManager)listView.BindingContext[fruits];

                    // Syncing runs both ways: Position 2 selects index 2, and selecting index 1
                    // below moves Position to 1.
                    manager.Position = 2;
                    Assert.Equal(new[] { 2 }, new List<int>(listView.SelectedIndices).ToArray());

                    listView.SelectedItems.Set(new[] { listView.Items[1] });
                    Assert.Equal(1, manager.Position);

                    // switched off, the position no longer moves the selection
                    listView.DataBindPosition = false;
                    manager.Position = 0;
                    // The selection stays at index 1 even though Position is now 0.
                    Assert.Equal(new[] { 1 }, new List<int>(listView.SelectedIndices).ToArray());
                }
            });
        }

        [Fact]
        public void DataSourceAndDisplayMemberChangesRaiseTheirEvents()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
                List<Fruit> fruits = new List<Fruit> { new Fruit(7, "Apple"), new Fruit(8, "Pear") };
                List<string> raised = new List<string>();
                // Each handler logs the DisplayMember read at the moment it fires, so the order of
                // the events and the member values are checked together.
                listView.DataSourceChanged += (s, e) => raised.Add("source");
                listView.DisplayMemberChanged += (s, e) => raised.Add("member:" + listView.DisplayMember);
                using (UiThread.Show(listView))
                {
                    listView.DataSource = fruits;
                    listView.DataSource = fruits;
                    listView.DisplayMember = "Name";
                    Assert.Equal(new[] { "Apple", "Pear" }, GetTexts(listView));
                    listView.DisplayMember = "Id";
                    // Switching DisplayMember to the int Id changes the bound items' texts to "7"
                    // and "8".
                    Assert.Equal(new[] { "7", "8" }, GetTexts(listView));
                    listView.DataSource = null;

                    // Expected: one "source" entry for the two assignments of the same list, then
                    // one entry per DisplayMember change. Clearing DataSource gives "source"
                    // followed by a member entry whose DisplayMember reads back null or empty.
                    Assert.Equal(new[] { "source", "member:Name", "member:Id", "source", "member:" }, raised.ToArray());
                }
            });
        }

        /// <summary>
        /// Average divides Total by Count, so a Count of 0 makes reading the property throw
        /// DivideByZeroException. This is how a test forces item building to fail.
        /// </summary>
        public sealed class Reading
        {
            public int Total { get; set; }

            public int Count { get; set; }

            public int Average
            {
                get { return this.Total / this.Count; }
            }
        }

        // a list filled between BeginInit and EndInit, as designer code fills its components
        public sealed class FruitsInInit : List<Fruit>, ISupportInitializeNotification
        {
            public event System.EventHandler Initialized;

            /// <summary>
            /// Starts initialized, so the list acts as a plain list until BeginInit is called.
            /// </summary>
            public bool IsInitialized { get; private set; } = true;

            public void BeginInit()
            {
                this.IsInitialized = false;
            }

            public void EndInit()
            {
                this.IsInitialized = true;
                // Initialized is raised only after IsInitialized is true again, so a handler that
                // checks the flag sees the source as ready.
                this.Initialized?.Invoke(this, System.EventArgs.Empty);
            }
        }

        [Fact]
        public void ASourceStillInitializingIsLoadedOnceItsInitializationEnds()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
                FruitsInInit fruits = new FruitsInInit();
                using (UiThread.Show(listView))
                {
                    // DataSource is assigned while IsInitialized is false, and the items arrive
                    // afterwards through List.Add, which sends no change notice. The assertion
                    // therefore shows the view loads the list when Initialized fires.
                    fruits.BeginInit();
                    listView.DisplayMember = "Name";
                    listView.DataSource = fruits;
                    fruits.Add(new Fruit(1, "Apple"));
                    fruits.Add(new Fruit(2, "Pear"));
                    fruits.EndInit();

                    Assert.Equal(new[] { "Apple", "Pear" }, GetTexts(listView));
                }
            });
        }

        [Fact]
        public void AnItemThatFailsToBuildLeavesTheItemsOutOfUpdate()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
                // Average starts as 6 / 2 = 3, so the first binding builds its item without error.
                BindingList<Reading> readings = new BindingList<Reading> { new Reading { Total = 6, Count = 2 } };
                using (UiThread.Show(listView))
                {
                    listView.DisplayMember = "Average";
                    listView.DataSource = readings;

                    // With Count at 0, ResetBindings makes the view read Average again. That read
                    // divides by zero, and the exception is expected to come out of ResetBindings.
                    readings[0].Count = 0;
                    Assert.ThrowsAny<System.Exception>(() => readings.ResetBindings());

                    // The failed rebuild must not leave an update batch open on either the item
                    // collection or the control.
                    Assert.False(listView.Items.IsUpdating);
                    Assert.False(listView.IsUpdating);
                }
            });
        }

        [Fact]
        public void DataSourceRejectsAnObjectThatIsNoList()
        {
            // The view is created in one UiThread.Run call and assigned in another, so the
            // ArgumentException must reach the test through UiThread.Run. A bare object implements
            // no list interface for the view to bind.
            ComponentOwl.BetterThumbnailBrowser.BetterListView listView = null;
            UiThread.Run(() => listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView());

            Assert.ThrowsAny<System.ArgumentException>(() => UiThread.Run(() => listView.DataSource = new object()));
        }
    }
}
