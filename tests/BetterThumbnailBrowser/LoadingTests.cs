/*
 * Tests the thumbnail browser's loading. This covers listing a folder by SupportedExtensions,
 * loading thumbnails through loading providers, and the LoadingFinished report (Succeeded,
 * Cancelled or Failed) for complete, stopped, restarted and replaced loads. It also covers zoom
 * over the size list, per-view size and spacing, filename formatting and the offline activation
 * dialog. CountingProvider records which items reach LoadItemAsync and which results come back
 * through LoadItemSync. Its Gate lets a test hold the worker inside an item, and Entered tells the
 * test the worker got there. The reports only arrive while the UI thread processes messages, so
 * tests pump with PumpUntil or Pump until the report comes and for a while after, to catch late
 * ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ComponentOwl.BetterThumbnailBrowser;
using Xunit;
using Browser = ComponentOwl.BetterThumbnailBrowser.BetterThumbnailBrowser;

namespace ComponentOwl.Tests.BetterThumbnailBrowser
{
    public class LoadingTests
    {
        // counts what the loading job hands to it; a gate can hold the worker inside an item
        private sealed class CountingProvider : CustomLoadingProvider
        {
            /// <summary>
            /// Loaded and Order are written under a lock on Loaded because LoadItemAsync runs on
            /// the loading worker. Loaded counts calls per item, and Order keeps them in call order
            /// for the visibility and restart tests.
            /// </summary>
            public readonly Dictionary<BetterThumbnailBrowserItem, int> Loaded = new Dictionary<BetterThumbnailBrowserItem, int>();
            public readonly Dictionary<BetterThumbnailBrowserItem, int> Applied = new Dictionary<BetterThumbnailBrowserItem, int>();
            public readonly List<BetterThumbnailBrowserItem> Order = new List<BetterThumbnailBrowserItem>();
            /// <summary>
            /// Set on the first item the worker enters; as a manual-reset event it stays set until
            /// a test calls Reset.
            /// </summary>
            public readonly ManualResetEvent Entered = new ManualResetEvent(false);
            /// <summary>
            /// Null lets items pass straight through. An unsignalled event holds the worker inside
            /// each item for up to 2 s, and the timeout lets a load end even if the gate is never
            /// opened.
            /// </summary>
            public ManualResetEvent Gate;

            public CountingProvider(Browser browser)
                : base(browser)
            {
            }

            /// <summary>
            /// Counts and records the item, signals Entered, then waits at the gate if there is
            /// one. No data is produced, so LoadItemSync receives null.
            /// </summary>
            protected override void LoadItemAsync(BetterThumbnailBrowserItem item, Size targetImageSize, out ILoadingProviderData data)
            {
                lock (this.Loaded)
                {
                    int count;
                    // TryGetValue leaves count at 0 for an item not seen yet, so its first load
                    // stores 1.
                    this.Loaded.TryGetValue(item, out count);
                    this.Loaded[item] = count + 1;
                    this.Order.Add(item);
                }
                this.Entered.Set();
                if (this.Gate != null)
                {
                    this.Gate.WaitOne(2000);
                }
                data = null;
            }

            /// <summary>
            /// Counts the results applied per item. The tests compare these counts with Loaded to
            /// show that each load applies its own result once.
            /// </summary>
            protected override void LoadItemSync(BetterThumbnailBrowserItem item, ILoadingProviderData data)
            {
                int count;
                this.Applied.TryGetValue(item, out count);
                this.Applied[item] = count + 1;
            }
        }

        // the default image provider, counting the results it applies
        private sealed class CountingImageProvider : DefaultImageLoadingProvider
        {
            public int Applied;

            public CountingImageProvider(Browser browser)
                : base(browser)
            {
            }

            /// <summary>
            /// Counts the result, then lets the base class apply it, which is how the items get the
            /// Image that the folder test checks.
            /// </summary>
            protected override void LoadItemSync(BetterThumbnailBrowserItem item, Image image, Size maximumImageSize, ILoadingProviderData data)
            {
                this.Applied++;
                base.LoadItemSync(item, image, maximumImageSize, data);
            }
        }

        /// <summary>
        /// Pumps messages every 5 ms until done holds or 10 s pass. It returns either way, so a
        /// timeout shows as a failing assert afterwards rather than a hang.
        /// </summary>
        private static void PumpUntil(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        private static string CreateFolder()
        {
            // A GUID in the name gives each test its own folder.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tbloading_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The sizes cover three cases: a 2:1 image wider than the thumbnail, one smaller than
            // any thumbnail, and a tall one.
            Size[] sizes = { new Size(300, 150), new Size(20, 20), new Size(40, 60) };
            for (int i = 0; i < sizes.Length; i++)
            {
                using (Bitmap bitmap = new Bitmap(sizes[i].Width, sizes[i].Height))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.Clear(Color.SteelBlue);
                    }
                    bitmap.Save(System.IO.Path.Combine(folder, "image" + i + ".png"), ImageFormat.Png);
                }
            }
            // A file that is no image. It is listed only when "txt" is among the supported
            // extensions.
            File.WriteAllText(System.IO.Path.Combine(folder, "notes.txt"), "not an image");

            return folder;
        }

        [Fact]
        public void PathListsTheFolderImagesAndLoadsThemAsThumbnails()
        {
            string folder = CreateFolder();
            try
            {
                UiThread.Run(() =>
                {
                    Browser browser = new Browser();
                    browser.Dock = DockStyle.Fill;
                    // Only "png" is supported, so notes.txt stays out and three items are listed.
                    browser.SupportedExtensions = "png";
                    CountingImageProvider provider = new CountingImageProvider(browser);
                    browser.LoadingProviders = new LoadingProvider[] { provider };
                    int loaded = 0;
                    List<LoadingFinishReason> finished = new List<LoadingFinishReason>();
                    browser.ItemLoaded += (s, e) => loaded++;
                    browser.LoadingFinished += (s, e) => finished.Add(e.Reason);
                    // The form is shown at 150×150 and grown afterwards, so some items are laid
                    // out only after the window already exists.
                    using (Form form = UiThread.Show(browser, 150, 150))
                    {
                        // grown after its window is made, as the explorer's sample area does
                        form.ClientSize = new Size(600, 400);
                        Application.DoEvents();
                        browser.Path = folder;
                        PumpUntil(() => finished.Count != 0);
                        // a late second report would show up here
                        for (int i = 0; i < 20; i++)
                        {
                            Application.DoEvents();
                            Thread.Sleep(5);
                        }

                        // GetTexts sorts the texts, so the order in which the folder is listed
                        // doesn't matter.
                        Assert.Equal(new[] { "image0.png", "image1.png", "image2.png" }, GetTexts(browser));
                        Assert.Equal(3, loaded);
                        // Exactly one Succeeded report; a second report of any kind would fail
                        // here.
                        Assert.Equal(new[] { LoadingFinishReason.Succeeded }, finished.ToArray());
                        Size thumbnailSize = browser.ThumbnailSize;
                        foreach (BetterListViewItem item in browser.Items)
                        {
                            Image image = ((BetterThumbnailBrowserItem)item).Image;
                            Assert.NotNull(image);
                            // Every loaded image must fit within the thumbnail size in both
                            // dimensions.
                            Assert.True(image.Width <= thumbnailSize.Width && image.Height <= thumbnailSize.Height, image.Size + " exceeds " + thumbnailSize);
                        }
                        // the wide image is scaled down keeping its aspect ratio, a small one keeps its size
                        Assert.Equal(new Size(thumbnailSize.Width, thumbnailSize.Width / 2), FindImage(browser, "image0.png").Size);
                        Assert.Equal(new Size(20, 20), FindImage(browser, "image1.png").Size);

                        // the screen shows a loaded thumbnail with no repaint asked for, also beyond the first size
                        Rectangle thumbnail = browser.GetSubItemBounds(browser.Items[2].SubItems[0]).BoundsImage;
                        // A left edge beyond 150 shows that this item lies outside the form's
                        // first size.
                        Assert.True(thumbnail.Left > 150, thumbnail.ToString());
                        using (Bitmap screen = new Bitmap(1, 1))
                        {
                            using (Graphics graphics = Graphics.FromImage(screen))
                            {
                                // Reads the single screen pixel at the thumbnail's centre, so the
                                // form has to be on screen and uncovered.
                                graphics.CopyFromScreen(browser.PointToScreen(new Point(thumbnail.Left + thumbnail.Width / 2, thumbnail.Top + thumbnail.Height / 2)), Point.Empty, screen.Size);
                            }
                            // SteelBlue is the fill of every test image, so this pixel proves the
                            // thumbnail was drawn.
                            Assert.Equal(Color.SteelBlue.ToArgb(), screen.GetPixel(0, 0).ToArgb());
                        }

                        // a second load applies its own results once each, not the first load's again
                        browser.StartLoading();
                        PumpUntil(() => finished.Count == 2);
                        // 6 is the 3 images applied once in each of the two loads.
                        Assert.Equal(6, provider.Applied);
                    }
                });
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Returns the image of the first item with that text, or null when none matches.
        /// </summary>
        private static Image FindImage(Browser browser, string text)
        {
            foreach (BetterListViewItem item in browser.Items)
            {
                if (item.Text == text)
                {
                    return ((BetterThumbnailBrowserItem)item).Image;
                }
            }

            return null;
        }

        private static string[] GetTexts(Browser browser)
        {
            List<string> texts = new List<string>();
            foreach (BetterListViewItem item in browser.Items)
            {
                texts.Add(item.Text);
            }
            // Ordinal sorting makes the comparison independent of culture and of the browser's
            // listing order.
            texts.Sort(StringComparer.Ordinal);

            return texts.ToArray();
        }

        [Fact]
        public void StopLoadingDuringALoadFinishesAsCancelled()
        {
            UiThread.Run(() =>
            {
                Browser browser = new Browser();
                CountingProvider provider = new CountingProvider(browser);
                // The gate starts closed, so the worker stops in the first item it enters.
                provider.Gate = new ManualResetEvent(false);
                browser.LoadingProviders = new LoadingProvider[] { provider };
                List<LoadingFinishReason> finished = new List<LoadingFinishReason>();
                browser.LoadingFinished += (s, e) => finished.Add(e.Reason);
                using (UiThread.Show(browser))
                {
                    for (int i = 0; i < 5; i++)
                    {
                        browser.Items.Add(new BetterThumbnailBrowserItem("item" + i));
                    }
                    browser.StartLoading();
                    // Waits until the worker is really inside an item, so the stop below lands in
                    // the middle of a load.
                    Assert.True(provider.Entered.WaitOne(5000));

                    // The gate opens before StopLoading, so the held worker can leave its item
                    // while the stop is in progress.
                    provider.Gate.Set();
                    browser.StopLoading();
                    for (int i = 0; i < 20; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(5);
                    }

                    Assert.Equal(new[] { LoadingFinishReason.Cancelled }, finished.ToArray());
                    // Fewer than all 5 items loaded shows that the stop cut the load short.
                    Assert.True(provider.Loaded.Count < 5);

                    // a stop from an ItemLoaded handler doesn't wait out a loader held up by that handler
                    finished.Clear();
                    provider.Gate = null;
                    Stopwatch stop = new Stopwatch();
                    int lateReports = 0;
                    browser.ItemLoaded += (s, e) =>
                    {
                        // Adds the number of finish reports seen so far at each ItemLoaded, so any
                        // item reported after the finish makes this nonzero.
                        lateReports += finished.Count;
                        // True only on the first call, when the stopwatch has never run.
                        // StopLoading is timed from the first ItemLoaded, and later events skip
                        // this branch.
                        if (!stop.IsRunning && stop.ElapsedTicks == 0)
                        {
                            stop.Start();
                            browser.StopLoading();
                            stop.Stop();
                        }
                    };
                    browser.StartLoading();
                    PumpUntil(() => finished.Count != 0);
                    // Pumps on after the finish so that late ItemLoaded or LoadingFinished events
                    // have time to show up.
                    Pump(100);

                    // The stop called from inside the handler must return within 2 s, and the load
                    // must report exactly once.
                    Assert.True(stop.ElapsedMilliseconds < 2000, stop.ElapsedMilliseconds + " ms");
                    Assert.Single(finished);
                    Assert.Equal(0, lateReports);
                }
            });
        }

        [Fact]
        public void ACustomProviderSeesEveryItemOnce()
        {
            UiThread.Run(() =>
            {
                Browser browser = new Browser();
                CountingProvider provider = new CountingProvider(browser);
                browser.LoadingProviders = new LoadingProvider[] { provider };
                int finished = 0;
                browser.LoadingFinished += (s, e) => finished++;
                using (UiThread.Show(browser))
                {
                    List<BetterThumbnailBrowserItem> items = new List<BetterThumbnailBrowserItem>();
                    for (int i = 0; i < 4; i++)
                    {
                        items.Add(new BetterThumbnailBrowserItem("item" + i));
                        browser.Items.Add(items[i]);
                    }
                    // a plain item among them is no thumbnail item and is left out
                    browser.Items.Add(new BetterListViewItem("plain"));
                    browser.StartLoading();
                    PumpUntil(() => finished != 0);
                    // timer flushes left queued after the finish
                    for (int i = 0; i < 60; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }

                    Assert.Equal(1, finished);
                    foreach (BetterThumbnailBrowserItem item in items)
                    {
                        // Each thumbnail item must reach the worker once and have its result
                        // applied once.
                        Assert.Equal(1, provider.Loaded[item]);
                        Assert.Equal(1, provider.Applied[item]);
                        // the item moved past the provider's pass
                        Assert.Equal(1, item.PassIndex);
                    }

                    // a second load applies its own results once each, not the first load's again
                    browser.StartLoading();
                    PumpUntil(() => finished == 2);
                    foreach (BetterThumbnailBrowserItem item in items)
                    {
                        // After the second load each item has been applied twice: once per load.
                        Assert.Equal(2, provider.Applied[item]);
                    }
                }
            });
        }

        [Fact]
        public void TheVisibleItemsLoadFirst()
        {
            UiThread.Run(() =>
            {
                Browser browser = new Browser();
                browser.Dock = DockStyle.Fill;
                CountingProvider provider = new CountingProvider(browser);
                browser.LoadingProviders = new LoadingProvider[] { provider };
                int finished = 0;
                browser.LoadingFinished += (s, e) => finished++;
                using (UiThread.Show(browser))
                {
                    for (int i = 0; i < 40; i++)
                    {
                        browser.Items.Add(new BetterThumbnailBrowserItem("item" + i));
                    }
                    // Scrolling to the last of the 40 items moves item 0 out of view. The visible
                    // set is copied before loading starts.
                    browser.EnsureVisible(39);
                    Application.DoEvents();
                    List<BetterListViewItem> visible = new List<BetterListViewItem>(browser.VisibleItems);
                    Assert.NotEmpty(visible);
                    Assert.DoesNotContain(browser.Items[0], visible);

                    browser.StartLoading();
                    PumpUntil(() => finished != 0);

                    Assert.Equal(40, provider.Order.Count);
                    // The first entries of the worker's order must be exactly the visible items,
                    // in the same order. For example, with 12 visible, Order[0..11] must equal
                    // that list.
                    Assert.Equal(visible, provider.Order.GetRange(0, visible.Count));
                }
            });
        }

        [Fact]
        public void ZoomStopsAtTheEndsOfTheSizeList()
        {
            UiThread.Run(() =>
            {
                Browser browser = new Browser();
                browser.ThumbnailSizesMouseWheel = new[] { new Size(48, 48), new Size(96, 96) };
                List<ThumbnailSizeChangedEventArgs> changes = new List<ThumbnailSizeChangedEventArgs>();
                browser.ThumbnailSizeChanged += (s, e) => changes.Add(e);
                using (UiThread.Show(browser))
                {
                    // 128 snaps to 96, the nearest entry, and steps down from there
                    Assert.True(browser.ZoomOut());
                    Assert.Equal(new Size(48, 48), browser.ThumbnailSize);
                    Assert.False(browser.ZoomOut());
                    Assert.True(browser.ZoomIn());
                    Assert.False(browser.ZoomIn());
                    Assert.Equal(new Size(96, 96), browser.ThumbnailSize);
                    // One change for each successful zoom; the refused ZoomOut and ZoomIn at the
                    // ends raise nothing. changes[1] is the ZoomIn from 48 to 96.
                    Assert.Equal(2, changes.Count);
                    Assert.Equal(BetterListViewView.Thumbnails, changes[1].View);
                    Assert.Equal(new Size(48, 48), changes[1].CurrentSize);
                    Assert.Equal(new Size(96, 96), changes[1].NewSize);
                }
            });
        }

        /// <summary>
        /// Pumps messages for a fixed time, whatever state is reached, for the checks that
        /// something did not happen.
        /// </summary>
        private static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Without Control, a wheel step of 120 leaves the size at 128×128. While the HeldKey is in
        /// scope, +120 goes from 128 to 200, and two steps of -120 go 200 to 128 to 64.
        /// </summary>
        [Fact]
        public void CtrlWheelZoomsOverTheSizeListAndAPlainWheelDoesNot()
        {
            UiThread.Run(() =>
            {
                Browser browser = new Browser();
                browser.ThumbnailSizesMouseWheel = new[] { new Size(64, 64), new Size(128, 128), new Size(200, 200) };
                using (UiThread.Show(browser))
                {
                    browser.Wheel(120);
                    Assert.Equal(new Size(128, 128), browser.ThumbnailSize);

                    using (new HeldKey(Keys.Control))
                    {
                        browser.Wheel(120);
                        Assert.Equal(new Size(200, 200), browser.ThumbnailSize);
                        browser.Wheel(-120);
                        browser.Wheel(-120);
                        Assert.Equal(new Size(64, 64), browser.ThumbnailSize);
                    }
                }
            });
        }

        [Fact]
        public void RestartLoadingStartsWhenAllowedAndRestartsARunningLoad()
        {
            UiThread.Run(() =>
            {
                Browser browser = new Browser();
                CountingProvider provider = new CountingProvider(browser);
                browser.LoadingProviders = new LoadingProvider[] { provider };
                List<LoadingFinishReason> finished = new List<LoadingFinishReason>();
                browser.LoadingFinished += (s, e) => finished.Add(e.Reason);
                using (UiThread.Show(browser))
                {
                    for (int i = 0; i < 3; i++)
                    {
                        browser.Items.Add(new BetterThumbnailBrowserItem("item" + i));
                    }

                    // idle, None starts nothing and CanStartLoading starts a load
                    browser.RestartLoading(LoadingRestartOptions.None);
                    // The 100 ms give any load time to start; an empty Order proves None started
                    // nothing.
                    Pump(100);
                    Assert.Empty(provider.Order);
                    // The gate is closed before this load starts, so the load is still running
                    // when the late item is added.
                    provider.Gate = new ManualResetEvent(false);
                    browser.RestartLoading(LoadingRestartOptions.CanStartLoading);
                    Assert.True(provider.Entered.WaitOne(5000));

                    // a running load restarts with the items added meanwhile and finishes once
                    browser.Items.Add(new BetterThumbnailBrowserItem("late"));
                    // Restarts the running load with its default options. The gate opens only
                    // afterwards, so the restart happens while an item is held.
                    browser.RestartLoading();
                    provider.Gate.Set();
                    PumpUntil(() => finished.Count != 0);
                    Pump(300);
                    Assert.Equal(new[] { LoadingFinishReason.Succeeded }, finished.ToArray());
                    foreach (BetterListViewItem item in browser.Items)
                    {
                        // Every item, the late one included, must have its result applied and have
                        // moved past the provider's pass.
                        Assert.True(provider.Applied.ContainsKey((BetterThumbnailBrowserItem)item), item.Text);
                        Assert.Equal(1, ((BetterThumbnailBrowserItem)item).PassIndex);
                    }

                    // AlwaysRestart stops the running load, reported as cancelled, and loads all again
                    finished.Clear();
                    // Resets the gate, the entry signal and the order, so the next check counts
                    // only the loads that follow.
                    provider.Gate.Reset();
                    provider.Entered.Reset();
                    provider.Order.Clear();
                    browser.RestartLoading(LoadingRestartOptions.CanStartLoading);
                    Assert.True(provider.Entered.WaitOne(5000));
                    // A pool thread opens the gate 100 ms later, so the worker is freed while this
                    // thread is inside the AlwaysRestart call.
                    ThreadPool.QueueUserWorkItem(state => { Thread.Sleep(100); provider.Gate.Set(); });
                    browser.RestartLoading(LoadingRestartOptions.AlwaysRestart);
                    PumpUntil(() => finished.Count == 2);

                    Assert.Equal(new[] { LoadingFinishReason.Cancelled, LoadingFinishReason.Succeeded }, finished.ToArray());
                    // 5 is the one item held in the cancelled load plus all four items loaded
                    // again.
                    Assert.Equal(5, provider.Order.Count);
                }
            });
        }

        [Fact]
        public void ANewPathDuringALoadCancelsItAndLoadsTheNewFolder()
        {
            string first = CreateFolder();
            string second = CreateFolder();
            try
            {
                // The rename gives the second folder a listing that differs from the first, so the
                // final texts show which folder was loaded.
                File.Move(System.IO.Path.Combine(second, "image0.png"), System.IO.Path.Combine(second, "other.png"));
                UiThread.Run(() =>
                {
                    Browser browser = new Browser();
                    browser.SupportedExtensions = "png";
                    CountingProvider provider = new CountingProvider(browser);
                    provider.Gate = new ManualResetEvent(false);
                    browser.LoadingProviders = new LoadingProvider[] { provider };
                    List<LoadingFinishReason> finished = new List<LoadingFinishReason>();
                    browser.LoadingFinished += (s, e) => finished.Add(e.Reason);
                    using (UiThread.Show(browser))
                    {
                        browser.Path = first;
                        Assert.True(provider.Entered.WaitOne(5000));
                        // Opens the gate from a pool thread while this thread is inside the Path
                        // setter for the second folder.
                        ThreadPool.QueueUserWorkItem(state => { Thread.Sleep(100); provider.Gate.Set(); });
                        browser.Path = second;
                        PumpUntil(() => finished.Count == 2);
                        Pump(300);

                        Assert.Equal(new[] { LoadingFinishReason.Cancelled, LoadingFinishReason.Succeeded }, finished.ToArray());
                        // Only the second folder's names remain, and each of its items is applied
                        // once.
                        Assert.Equal(new[] { "image1.png", "image2.png", "other.png" }, GetTexts(browser));
                        foreach (BetterListViewItem item in browser.Items)
                        {
                            Assert.Equal(1, provider.Applied[(BetterThumbnailBrowserItem)item]);
                        }
                    }
                });
            }
            finally
            {
                Directory.Delete(first, true);
                Directory.Delete(second, true);
            }
        }

        [Fact]
        public void FilenameFormatOptionsShapeTheItemTexts()
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tbnames_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Mixed case and an extension let each option's effect show in the text.
            File.WriteAllText(System.IO.Path.Combine(folder, "Mixed Case.Txt"), "x");
            try
            {
                UiThread.Run(() =>
                {
                    // (FilenameFormatOptions)0 sets no flag at all.
                    FilenameFormatOptions[] options =
                    {
                        FilenameFormatOptions.ShowExtension, (FilenameFormatOptions)0,
                        FilenameFormatOptions.ShowExtension | FilenameFormatOptions.UpperCase, FilenameFormatOptions.LowerCase
                    };
                    List<string> texts = new List<string>();
                    foreach (FilenameFormatOptions option in options)
                    {
                        Browser browser = new Browser();
                        browser.SupportedExtensions = "txt";
                        browser.LoadingProviders = new LoadingProvider[] { new CountingProvider(browser) };
                        browser.FilenameFormatOptions = option;
                        using (UiThread.Show(browser))
                        {
                            browser.Path = folder;
                            // The item is checked right after Path is set, with no pumping, so the
                            // listing is in place by then.
                            BetterListViewItem item = Assert.Single(browser.Items);
                            // Path keeps the full file name, whatever form the text takes.
                            Assert.Equal(System.IO.Path.Combine(folder, "Mixed Case.Txt"), ((BetterThumbnailBrowserItem)item).Path);
                            texts.Add(item.Text);
                        }
                    }

                    // ShowExtension keeps the name as it is; no flags drop the extension;
                    // UpperCase with ShowExtension capitalises everything; LowerCase alone
                    // lowercases and drops the extension.
                    Assert.Equal(new[] { "Mixed Case.Txt", "Mixed Case", "MIXED CASE.TXT", "mixed case" }, texts.ToArray());
                });
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ThumbnailSizeAndSpacingPerViewChangeTheLaidOutItems()
        {
            UiThread.Run(() =>
            {
                Browser browser = new Browser();
                browser.Dock = DockStyle.Fill;
                browser.LoadingProviders = new LoadingProvider[] { new CountingProvider(browser) };
                for (int i = 0; i < 3; i++)
                {
                    browser.Items.Add(new BetterThumbnailBrowserItem("item" + i));
                }
                using (UiThread.Show(browser, 800, 400))
                {
                    // step is the horizontal distance between the left edges of the first and
                    // second items.
                    Func<Rectangle> first = () => browser.GetItemBounds(browser.Items[0]).BoundsOuter;
                    Func<int> step = () => browser.GetItemBounds(browser.Items[1]).BoundsOuter.Left - first().Left;
                    Rectangle before = first();
                    int stepBefore = step();

                    browser.SetThumbnailSize(BetterListViewView.Thumbnails, new Size(160, 160));
                    Application.DoEvents();
                    // Going from the default 128 to 160 adds 32 to the item's width and height and
                    // to the step between items.
                    Assert.Equal(new Size(before.Width + 32, before.Height + 32), first().Size);
                    Assert.Equal(stepBefore + 32, step());

                    Size spacing = browser.GetThumbnailSpacing(BetterListViewView.Thumbnails);
                    browser.SetThumbnailSpacing(BetterListViewView.Thumbnails, new Size(spacing.Width + 10, spacing.Height));
                    Application.DoEvents();
                    // 10 more spacing width widens the step by 20, so the added spacing counts
                    // twice per step.
                    Assert.Equal(stepBefore + 32 + 20, step());

                    // another view keeps its own size until it is shown
                    browser.SetThumbnailSize(BetterListViewView.LargeIcon, new Size(40, 40));
                    Assert.Equal(new Size(160, 160), browser.ThumbnailSize);
                    browser.View = BetterListViewView.LargeIcon;
                    Application.DoEvents();
                    Assert.Equal(new Size(40, 40), browser.ThumbnailSize);
                    // The 40×40 LargeIcon size gives shorter items than the original Thumbnails
                    // layout.
                    Assert.True(first().Height < before.Height, first() + " vs " + before);
                }
            });
        }

        [Fact]
        public void AFileThatIsNoImageEndsTheLoadAsFailed()
        {
            string folder = CreateFolder();
            try
            {
                UiThread.Run(() =>
                {
                    Browser browser = new Browser();
                    // Including "txt" lists notes.txt, and the load reaches it after the three
                    // images.
                    browser.SupportedExtensions = "png;txt";
                    List<LoadingFinishedEventArgs> finished = new List<LoadingFinishedEventArgs>();
                    browser.LoadingFinished += (s, e) => finished.Add(e);
                    using (UiThread.Show(browser))
                    {
                        browser.Path = folder;
                        PumpUntil(() => finished.Count != 0);

                        // the text file comes last and can't be read as an image
                        LoadingFinishedEventArgs finish = Assert.Single(finished);
                        Assert.Equal(LoadingFinishReason.Failed, finish.Reason);
                        // The failed report carries the exception and names the text file as the
                        // last item loaded.
                        Assert.NotNull(finish.Exception);
                        Assert.Equal("notes.txt", finish.LastLoadedItem.Text);
                    }
                });
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheOfflineActivationDialogPassesTheKeyOnAndTellsTheAnswer()
        {
            UiThread.Run(() =>
            {
                List<string> seen = new List<string>();
                // A Windows Forms timer ticks on the UI thread while the modal dialog's message
                // loop runs, so it can drive that dialog.
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
                {
                    timer.Interval = 200;
                    timer.Tick += (s, e) =>
                    {
                        // The last form in OpenForms is taken as the one currently shown.
                        Form top = Application.OpenForms[Application.OpenForms.Count - 1];
                        seen.Add(top.GetType().Name);
                        TextBox keyBox = null;
                        foreach (Control control in top.Controls)
                        {
                            // Keeps the first TextBox among the form's direct child controls.
                            keyBox = keyBox ?? control as TextBox;
                        }
                        // Only on the first tick, with a form that has a text box, the test types
                        // a wrong key and presses the accept button; any other form is closed.
                        if (keyBox != null && seen.Count == 1)
                        {
                            keyBox.Text = "not-the-key";
                            ((Button)top.AcceptButton).PerformClick();
                        }
                        else
                        {
                            // the answer, or anything left open when something went wrong
                            top.Close();
                        }
                    };
                    timer.Start();

                    // Blocks until the timer has closed every form this call opens.
                    Browser.ShowOfflineActivationDialog();
                    timer.Stop();
                }

                // the dialog, then the message telling the key wasn't accepted
                Assert.Equal(2, seen.Count);
                // The two recorded forms must be of different types.
                Assert.NotEqual(seen[0], seen[1]);
                Assert.False(ComponentOwl.BetterThumbnailBrowser.BetterListView.Unlock(string.Empty));
                // After the refused key the browser's license is still not valid, and validating
                // it throws LicenseException.
                Assert.False(LicenseManager.IsValid(typeof(Browser)));
                Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(Browser)));
            });
        }
    }
}
