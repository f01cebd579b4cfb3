/*
 * Tests the split button. A click on its main part raises Click and passes its DialogResult to the
 * form. A click on the split part, or any click when AlwaysDropDown is set, opens the context menu
 * instead. Keyboard and mnemonic input choose between the two the same way. Further tests check
 * AutoSize, ImageIndex validation, flat painting and designer serialization. Each UI test builds
 * the button with a two-item menu through CreateButton, shows it inside UiThread.Run, places the
 * real cursor over one part with PointAtSplitPart and then drives the button, so the cursor must
 * be placed before every click. The last tests call the Guard and HashHelper helpers directly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ComponentOwl.Tests.BetterSplitButton
{
    public class BetterSplitButtonTests
    {
        // reaches the mnemonic handling a button gets from the form
        private sealed class KeyedSplitButton : ComponentOwl.BetterSplitButton.BetterSplitButton
        {
            /// <summary>
            /// Sends a KeyDown first, as Menu with the Alt modifier when alt is true and as no key
            /// otherwise, so the button has seen the Alt state before ProcessMnemonic runs; the
            /// result is whether the character matched the button's mnemonic.
            /// </summary>
            public bool Mnemonic(char charCode, bool alt)
            {
                this.OnKeyDown(new KeyEventArgs(alt ? Keys.Menu | Keys.Alt : Keys.None));

                return this.ProcessMnemonic(charCode);
            }

            // a click as the mouse delivers it, with the cursor where it rests
            public void ClickWithMouse()
            {
                // The zero coordinates carry no position, so which part this click hits depends on
                // where PointAtSplitPart left the cursor.
                this.OnClick(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
        }

        /// <summary>
        /// The "&amp;Split" text makes S the mnemonic that KeyboardClicksAndOpensTheMenu uses, and
        /// the menu is handed back so tests can check its Visible state and close it.
        /// </summary>
        private static KeyedSplitButton CreateButton(out ContextMenuStrip menu)
        {
            menu = new ContextMenuStrip();
            menu.Items.Add("One");
            menu.Items.Add("Two");

            KeyedSplitButton button = new KeyedSplitButton();
            button.Text = "&Split";
            button.Bounds = new Rectangle(100, 100, 130, 23);
            button.ContextMenuStrip = menu;

            return button;
        }

        /// <summary>
        /// Places the cursor 4 pixels in from the right edge for the split part, or from the left
        /// edge for the main part, at half height. For the 130×23 button that is client point (126,
        /// 11) or (4, 11), converted to screen coordinates, so the button must already be shown.
        /// </summary>
        private static void PointAtSplitPart(Control button, bool splitPart)
        {
            Cursor.Position = splitPart
                ? button.PointToScreen(new Point(button.Width - 4, button.Height / 2))
                : button.PointToScreen(new Point(4, button.Height / 2));
        }

        /// <summary>
        /// With the cursor on the main part, PerformClick must raise Click once and
        /// SplitButtonClick not at all, leave the menu closed, and set DialogResult.OK on the
        /// hosting form.
        /// </summary>
        [Fact]
        public void MainPartClickRaisesClickAndSetsTheDialogResult()
        {
            UiThread.Run(() =>
            {
                ContextMenuStrip menu;
                KeyedSplitButton button = CreateButton(out menu);
                button.DialogResult = DialogResult.OK;
                int clicks = 0, splitClicks = 0;
                button.Click += (s, e) => clicks++;
                button.SplitButtonClick += (s, e) => splitClicks++;
                using (Form form = UiThread.Show(button))
                {
                    PointAtSplitPart(button, false);
                    button.PerformClick();

                    Assert.Equal(1, clicks);
                    Assert.Equal(0, splitClicks);
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    Assert.False(menu.Visible);
                }
            });
        }

        /// <summary>
        /// A mouse click on the split part must raise BeforeMenuShown and SplitButtonClick once
        /// each, show the menu and not raise Click.
        /// </summary>
        [Fact]
        public void SplitPartClickOpensTheMenu()
        {
            UiThread.Run(() =>
            {
                ContextMenuStrip menu;
                KeyedSplitButton button = CreateButton(out menu);
                int clicks = 0, splitClicks = 0, beforeShown = 0;
                button.Click += (s, e) => clicks++;
                button.SplitButtonClick += (s, e) => splitClicks++;
                button.BeforeMenuShown += (s, e) => beforeShown++;
                using (UiThread.Show(button))
                {
                    PointAtSplitPart(button, true);
                    button.ClickWithMouse();

                    Assert.True(menu.Visible);
                    Assert.Equal(1, splitClicks);
                    Assert.Equal(1, beforeShown);
                    Assert.Equal(0, clicks);
                    // Closing the menu here keeps it from staying open after the form is disposed.
                    menu.Close();
                }
            });
        }

        /// <summary>
        /// AlwaysDropDown sends even a main-part click to the menu, so Click stays at zero.
        /// </summary>
        [Fact]
        public void AlwaysDropDownOpensTheMenuFromTheMainPart()
        {
            UiThread.Run(() =>
            {
                ContextMenuStrip menu;
                KeyedSplitButton button = CreateButton(out menu);
                button.AlwaysDropDown = true;
                int clicks = 0;
                button.Click += (s, e) => clicks++;
                using (UiThread.Show(button))
                {
                    PointAtSplitPart(button, false);
                    button.PerformClick();

                    Assert.True(menu.Visible);
                    Assert.Equal(0, clicks);
                    menu.Close();
                }
            });
        }

        [Fact]
        public void KeyboardClicksAndOpensTheMenu()
        {
            UiThread.Run(() =>
            {
                ContextMenuStrip menu;
                KeyedSplitButton button = CreateButton(out menu);
                int clicks = 0, splitClicks = 0;
                button.Click += (s, e) => clicks++;
                button.SplitButtonClick += (s, e) => splitClicks++;
                using (UiThread.Show(button))
                {
                    PointAtSplitPart(button, false);
                    button.Focus();
                    // Lets the focus change be processed before the key helpers send input.
                    Application.DoEvents();

                    // Space on the focused button clicks it
                    button.Key(Keys.Space);
                    Assert.Equal(1, clicks);
                    Assert.False(menu.Visible);

                    // Ctrl+Space opens the menu
                    button.Key(Keys.Space | Keys.Control);
                    Assert.True(menu.Visible);
                    Assert.Equal(1, splitClicks);
                    menu.Close();
                    // The close is processed before the Alt mnemonic opens the menu a second time.
                    Application.DoEvents();

                    // Alt+mnemonic opens the menu, the mnemonic alone clicks
                    Assert.True(button.Mnemonic('s', true));
                    Assert.True(menu.Visible);
                    // The counts add up across the steps: SplitButtonClick is 1 from Ctrl+Space
                    // plus 1 from Alt+S, and Click is 1 from Space plus 1 from the plain mnemonic.
                    Assert.Equal(2, splitClicks);
                    menu.Close();
                    Assert.True(button.Mnemonic('s', false));
                    Assert.Equal(2, clicks);
                    // 'x' is not the button's mnemonic, so it is refused even with Alt.
                    Assert.False(button.Mnemonic('x', true));
                }
            });
        }

        /// <summary>
        /// With both AlwaysDropDown and BlockEnterAndSpaceBar set, Space and Enter must neither
        /// raise SplitButtonClick nor open the menu.
        /// </summary>
        [Fact]
        public void BlockEnterAndSpaceBarHoldsWithAlwaysDropDown()
        {
            UiThread.Run(() =>
            {
                ContextMenuStrip menu;
                KeyedSplitButton button = CreateButton(out menu);
                button.AlwaysDropDown = true;
                button.BlockEnterAndSpaceBar = true;
                int splitClicks = 0;
                button.SplitButtonClick += (s, e) => splitClicks++;
                using (UiThread.Show(button))
                {
                    button.Focus();
                    Application.DoEvents();

                    button.Key(Keys.Space);
                    button.Key(Keys.Return);
                    Assert.Equal(0, splitClicks);
                    Assert.False(menu.Visible);

                    // the same key opens the menu once the block is off
                    button.BlockEnterAndSpaceBar = false;
                    button.Key(Keys.Space);
                    Assert.Equal(1, splitClicks);
                    Assert.True(menu.Visible);
                    menu.Close();
                }
            });
        }

        /// <summary>
        /// The button starts 60 wide. After the long text and AutoSize are applied, its width must
        /// exceed the measured text width plus SplitSize, leaving room for both the text and the
        /// split part. The actual width is the failure message.
        /// </summary>
        [Fact]
        public void AutoSizeGrowsTheButtonToItsText()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterSplitButton.BetterSplitButton button = new ComponentOwl.BetterSplitButton.BetterSplitButton();
                button.Bounds = new Rectangle(10, 10, 60, 23);
                using (UiThread.Show(button))
                {
                    button.Text = "A much longer caption than the button holds";
                    button.AutoSize = true;
                    Application.DoEvents();

                    int textWidth = TextRenderer.MeasureText(button.Text, button.Font).Width;
                    Assert.True(button.Width > textWidth + button.SplitSize, button.Width.ToString());
                }
            });
        }

        /// <summary>
        /// A larger font on an auto-sized button must grow its height as well as its width.
        /// </summary>
        [Fact]
        public void AutoSizeFollowsTheFont()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterSplitButton.BetterSplitButton button = new ComponentOwl.BetterSplitButton.BetterSplitButton();
                button.Text = "Clip me";
                button.AutoSize = true;
                using (UiThread.Show(button))
                {
                    button.Font = new Font(button.Font.FontFamily, 20f);
                    Application.DoEvents();

                    Size textSize = TextRenderer.MeasureText(button.Text, button.Font);
                    Assert.True(button.Width > textSize.Width + button.SplitSize && button.Height > textSize.Height, button.Size.ToString());
                }
            });
        }

        /// <summary>
        /// -1 is accepted, -2 must throw ArgumentException, and the earlier value must stay in
        /// place after the refusal.
        /// </summary>
        [Fact]
        public void ImageIndexBelowMinusOneIsRefused()
        {
            ComponentOwl.BetterSplitButton.BetterSplitButton button = new ComponentOwl.BetterSplitButton.BetterSplitButton();
            button.ImageIndex = -1;

            Assert.Throws<ArgumentException>(() => button.ImageIndex = -2);
            Assert.Equal(-1, button.ImageIndex);
        }

        /// <summary>
        /// Flat style over a back color whose red is 230, with the cursor on the main part.
        /// UpdateButtonState runs before DrawToBitmap so the hover state is taken from the cursor.
        /// The test expects red 255 at a quarter of the width, 3 pixels down, which is above the
        /// back color's 230.
        /// </summary>
        [Fact]
        public void FlatHoverOverASaturatedBackColorPaints()
        {
            UiThread.Run(() =>
            {
                ContextMenuStrip menu;
                KeyedSplitButton button = CreateButton(out menu);
                button.FlatStyle = FlatStyle.Flat;
                button.BackColor = Color.FromArgb(230, 20, 20);
                using (UiThread.Show(button))
                using (Bitmap bitmap = new Bitmap(button.Width, button.Height))
                {
                    PointAtSplitPart(button, false);
                    button.UpdateButtonState();
                    button.DrawToBitmap(bitmap, new Rectangle(Point.Empty, button.Size));

                    Assert.Equal(255, bitmap.GetPixel(button.Width / 4, 3).R);
                }
            });
        }

        /// <summary>
        /// Only a string that is one whole address passes; plain text, an address with words around
        /// it, empty and null must all give false.
        /// </summary>
        [Theory]
        [InlineData("a@b.com", true)]
        [InlineData("Ann.Lee@Example.COM", true)]
        [InlineData("abc", false)]
        [InlineData("x a@b.com y", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void IsEmailAddressTakesOnlyAWholeAddress(string text, bool expected)
        {
            Assert.Equal(expected, Guard.IsEmailAddress(text));
        }

        [Fact]
        public void DesignerWritesTheValueSettings()
        {
            // the designer writes these values themselves; as Content it would write their (no) members
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(ComponentOwl.BetterSplitButton.BetterSplitButton));
            foreach (string name in new[] { "AutoEllipsis", "UseCompatibleTextRendering", "BackColor" })
            {
                // Each of the three properties must report Visible.
                Assert.Equal(DesignerSerializationVisibility.Visible, properties[name].SerializationVisibility);
            }
        }

        [Fact]
        public void IsFileTakesAFileAndNotADirectory()
        {
            // GetTempFileName creates an empty file, so IsFile must accept it and refuse the
            // folder that holds it; the file is deleted in finally.
            string file = Path.GetTempFileName();
            try
            {
                Assert.True(Guard.IsFile(file));
                Assert.False(Guard.IsFile(Path.GetDirectoryName(file)));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void HashTellsNonAsciiStringsApart()
        {
            // The two words differ only in the accent on their last letter, so equal MD5 hashes
            // would show those characters being lost before hashing.
            Assert.NotEqual(HashHelper.HashToHexString("café", HashAlgorithmType.MD5), HashHelper.HashToHexString("cafè", HashAlgorithmType.MD5));
        }
    }
}
