/*
 * Draws and drives a two-part push button: a main part on the left and an arrow part SplitSize
 * pixels wide at the right edge, which opens the assigned ContextMenuStrip. Mouse, key, focus,
 * enable and menu-visibility events all end in UpdateButtonState. It picks one SplitButtonState
 * from the cursor position, the mouse buttons, the keyboard arm flag and the static menu owner,
 * and repaints only when that state changes. OnPaint maps the state to a PushButtonState, draws
 * the background, then image and text, then the separator and arrow. Most appearance setters run
 * RecalculateSize, UpdateButtonState, Invalidate and Update in that order, so an auto-sized button
 * is resized before it repaints.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing.Design;

namespace ComponentOwl.BetterSplitButton
{
    /// <summary>
    /// <see cref="ComponentOwl.BetterSplitButton.BetterSplitButton"/> is an Internet-Explorer-9/Windows-Explorer-Vista-like split button.
    /// Many of its methods and properties mimic the ones in <see cref="System.Windows.Forms.Button"/>, but it supports
    /// different font and color schemes.
    /// 
    /// The characteristic and simpler schemes are obtained by setting
    /// <see cref="ComponentOwl.BetterSplitButton.BetterSplitButton.UseVisualStyleBackColor"/> and enabling visual
    /// styles within the host application, as for the common <see cref="System.Windows.Forms.Button"/>.
    /// </summary>
    [ToolboxBitmap(typeof(BetterSplitButton), "Resources.BetterSplitButton.bmp")]
    public class BetterSplitButton : Control, IButtonControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentOwl.BetterSplitButton.BetterSplitButton"/> class.
        /// </summary>
        public BetterSplitButton()
            : base()
        {
            // The handler is created once and kept, so the ContextMenuStrip setter subscribes and
            // unsubscribes the same delegate.
            menuVisibleChangedHandler = new EventHandler(OnContextMenuStripVisibleChanged);
            // There are two separate appearance objects. flatAppearance is the live one that
            // callers edit, and defaultFlatAppearance stays untouched as the reference
            // ShouldSerializeFlatAppearance compares against.
            flatAppearance = new FlatSplitButtonAppearance(this);
            defaultFlatAppearance = new FlatSplitButtonAppearance(this);

            // With UserPaint and AllPaintingInWmPaint every pixel comes from OnPaint, with no
            // separate background erase step. Double buffering then keeps the layered background,
            // text and glyph draws from showing one by one.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);

            DoubleBuffered = true;
            // Layout depends on the width through the split position and text centering, so any
            // resize has to repaint the whole control.
            ResizeRedraw = true;
        }

        /// <summary>
        /// Event raised when the <see cref="BetterSplitButton.AutoSizeChanged"/> property is changed.
        /// </summary>
        [Browsable(true)]
        [Category("Property Changed")]
        [Description("Occurs when AutoSize property has changed")]
        new public event EventHandler AutoSizeChanged
        {
            // Only forwards to the base event; the new declaration exists to carry the designer
            // attributes above it.
            add { base.AutoSizeChanged += value; }
            remove { base.AutoSizeChanged -= value; }
        }
        /// <summary>
        /// Event raised before the context menu is shown.
        /// </summary>
        [Browsable(true)]
        [Category("Action")]
        [Description("Occurs before the context menu is shown")]
        public event EventHandler BeforeMenuShown;
        /// <summary>
        /// Event raised when the split part of the button is clicked.
        /// </summary>
        [Category("Action")]
        [Browsable(true)]
        [Description("Occurs when the split part is clicked")]
        public event EventHandler SplitButtonClick;
        /// <summary>
        /// Event raised when the split part of the button is double clicked.
        /// </summary>
        [Browsable(true)]
        [Category("Action")]
        [Description("Occurs when the split part is double-clicked")]
        public event EventHandler SplitButtonDoubleClick;

        /// <summary>
        /// Raises the <see cref="BetterSplitButton.BeforeMenuShown"/> event.
        /// </summary>
        /// <param name="eventArgs"></param>
        protected virtual void OnBeforeMenuShown(EventArgs eventArgs)
        {
            // Raised from showContextMenu before the menu is shown, so handlers can change the
            // menu items first.
            if (BeforeMenuShown != null)
            {
                BeforeMenuShown(this, eventArgs);
            }
        }
        /// <summary>
        /// Raises the <see cref="BetterSplitButton.SplitButtonClick"/> event.
        /// </summary>
        /// <param name="eventArgs"></param>
        protected virtual void OnSplitButtonClick(EventArgs eventArgs)
        {
            // Each path that opens the menu raises this event first and then calls
            // showContextMenu: OnClick, OnKeyUp and ProcessMnemonic.
            if (SplitButtonClick != null)
            {
                SplitButtonClick(this, eventArgs);
            }
        }
        /// <summary>
        /// Raises the <see cref="BetterSplitButton.SplitButtonDoubleClick"/> event.
        /// </summary>
        /// <param name="eventArgs"></param>
        protected virtual void OnSplitButtonDoubleClick(EventArgs eventArgs)
        {
            // Raised only from OnDoubleClick, after the ordinary DoubleClick event, and only when
            // DoubleClickEnabled is set.
            if (SplitButtonDoubleClick != null)
            {
                SplitButtonDoubleClick(this, eventArgs);
            }
        }
        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.KeyDown"/> event.
        /// </summary>
        /// <param name="kea"></param>
        protected override void OnKeyDown(KeyEventArgs kea)
        {
            // The Alt state is remembered here because ProcessMnemonic receives only the
            // character. It uses this flag to choose between opening the menu and clicking the
            // main part.
            mnemonicAltPressed = kea.Alt;

            // Space only arms the button on key-down; the click itself happens on key-up in
            // OnKeyUp. While the flag is set, UpdateButtonState shows ButtonPushed, so the face
            // looks pressed for as long as the key is held.
            if (kea.KeyCode == Keys.Space)
            {
                if (Focused == true)
                    keyboardTriggerArmed = true;

                UpdateButtonState();

                // Marking the key handled and suppressing KeyPress keeps Space from producing a
                // character event after this control has used it.
                kea.Handled = true;
                kea.SuppressKeyPress = true;
            }

            base.OnKeyDown(kea);
        }
        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.KeyUp"/> event.
        /// </summary>
        /// <param name="kea"></param>
        protected override void OnKeyUp(KeyEventArgs kea)
        {
            // Refreshed on key-up too, so ProcessMnemonic always sees the modifier state of the
            // latest key event on this control.
            mnemonicAltPressed = kea.Alt;

            // The menu branch is taken in three cases. With a menu assigned, it runs when a key is
            // released while only Control is held, provided that key is Space or the button is
            // armed. It also runs when the Control key itself is released while armed, so
            // Ctrl+Space opens the menu whichever key is let go first. Apart from those, it runs
            // when Space or Enter is released while AlwaysDropDown is on and the keys are not
            // blocked. The single & and | operators evaluate both sides, but every operand is a
            // plain bool comparison.
            if ((ContextMenuStrip != null && (((kea.KeyCode == Keys.Space | keyboardTriggerArmed) & (kea.Modifiers == Keys.Control)) |
                (kea.KeyCode == Keys.ControlKey & keyboardTriggerArmed))) |
                ((kea.KeyCode == Keys.Space || kea.KeyCode == Keys.Return) & AlwaysDropDown == true & BlockEnterAndSpaceBar == false))
            {
                // Disarming here also lets the UpdateButtonState call at the end of this method
                // drop the ButtonPushed look.
                keyboardTriggerArmed = false;

                // Reached only through the AlwaysDropDown clause when no menu is assigned. OnClick
                // then sees AlwaysDropDown, raises SplitButtonClick and returns, because
                // showContextMenu returns at once without a menu. No Click event or DialogResult
                // results.
                if (ContextMenuStrip == null)
                {
                    OnClick(EventArgs.Empty);
                }
                else if (ContextMenuStrip.Visible == false)
                {
                    // The menu is closed, so this trigger opens it below or above the button.
                    OnSplitButtonClick(new EventArgs());
                    showContextMenu();
                }
                else
                {
                    // A second trigger while the menu is open closes it instead, so the keys
                    // toggle the menu. menuOwner is cleared here as well as in the VisibleChanged
                    // handler.
                    ContextMenuStrip.Hide();
                    menuOwner = null;
                }
            }
            else if (keyboardTriggerArmed == true && kea.KeyCode == Keys.Space)
            {
                keyboardTriggerArmed = false;
                OnClick(EventArgs.Empty);
            }

            // Runs for every key-up, so the face leaves the pushed look once the arm flag has been
            // cleared.
            UpdateButtonState();

            base.OnKeyUp(kea);
        }
        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.ProcessCmdKey"/> method.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message message, Keys keyData)
        {
            // When BlockEnterAndSpaceBar is set, Enter and Space are swallowed before any other
            // handling, including the focused-Enter click below. Only the key-down passes here, so
            // OnKeyUp's AlwaysDropDown clause checks the flag itself.
            if (keyData == Keys.Space || keyData == Keys.Return)
                if (BlockEnterAndSpaceBar == true)
                    return true;
            // Enter clicks the main part directly only while focus cues are shown, and returning
            // true stops further processing of the key. Otherwise the key goes to base processing.
            if (keyData == Keys.Return)
                if (ShowFocusCues == true)
                {
                    OnClick(EventArgs.Empty);

                    return true;
                }

            return base.ProcessCmdKey(ref message, keyData);
        }
        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.ProcessMnemonic"/> method.
        /// </summary>
        /// <param name="charCode"></param>
        /// <returns></returns>
        protected override bool ProcessMnemonic(char charCode)
        {
            // Mnemonics count only when UseMnemonic is set and IsMnemonic finds the character
            // after an ampersand in Text.
            if (UseMnemonic == true)
                if (IsMnemonic(charCode, Text) == true)
                {
                    // With Alt held, as recorded by the latest key event on this control, the
                    // mnemonic opens the menu like the arrow part. Without Alt it acts as a
                    // main-part click.
                    if (mnemonicAltPressed == true)
                    {
                        OnSplitButtonClick(new EventArgs());
                        showContextMenu();
                    }
                    else
                    {
                        OnClick(new EventArgs());
                    }

                    // Returning true reports the character as consumed, so base mnemonic
                    // processing is skipped.
                    return true;
                }

            return base.ProcessMnemonic(charCode);
        }

        /// <summary>
        /// This runs only when AutoSize is true. It measures text or image plus padding, border and
        /// split width, then resizes, growing only under GrowOnly.
        /// </summary>
        internal void RecalculateSize()
        {
            if (AutoSize == false)
                return;

            Size text_size = new Size(0, 0);
            Size necessary_size = new Size(0, 0);

            // The Graphics object is needed only for MeasureString. It and the StringFormat are
            // disposed right after measuring.
            Graphics g = CreateGraphics();
            Image image = getImage();

            TextFormatFlags flags = getTextFormatFlags();
            StringFormat stringFormat = getStringFormat();

            if (UseCompatibleTextRendering == true)
            {
                // Both paths measure against an unlimited width, so wrapping happens only at
                // explicit line breaks. Both add 2 pixels of width, the same 2 pixels
                // OnPaintAction_RenderButtonText takes off its text rectangle.
                text_size = g.MeasureString(Text, Font, int.MaxValue, stringFormat).ToSize();
                text_size.Width += 2;
            }
            else
            {
                text_size = TextRenderer.MeasureText(Text, Font, new Size(int.MaxValue, int.MaxValue), flags);
                text_size.Width += 2;
            }

            g.Dispose();
            stringFormat.Dispose();

            // Image and text are overlaid, so the content box is the larger of the two in each
            // dimension. Example: text measuring 62x15 and a 16x16 image give 62x16.
            if (image != null)
            {
                necessary_size.Width = Math.Max(text_size.Width, image.Width);
                necessary_size.Height = Math.Max(text_size.Height, image.Height);
            }
            else
            {
                necessary_size = text_size;
            }

            Size button_size = new Size(necessary_size.Width + Padding.Horizontal, necessary_size.Height + Padding.Vertical);
            button_size = necessary_size;

            // Padding is added once per side, so a Padding of 3 on every side adds 6 to both width
            // and height.
            button_size.Width += Padding.Left + Padding.Right;
            button_size.Height += Padding.Top + Padding.Bottom;

            int border_relative_thickness;
            // Flat reserves BorderSize plus 5 pixels per side, the same inset the text painter
            // uses; the other styles reserve 4. Example: BorderSize 1 gives 6 per side, so 12 more
            // pixels in each dimension, where Standard adds 8.
            if (FlatStyle == FlatStyle.Flat)
            {
                border_relative_thickness = FlatAppearance.BorderSize + 5;
                button_size.Width += (border_relative_thickness << 1);
                button_size.Height += (border_relative_thickness << 1);
            }
            else
            {
                border_relative_thickness = 4;
                button_size.Width += (border_relative_thickness << 1);
                button_size.Height += (border_relative_thickness << 1);
            }

            // Layout is suspended around the two size assignments so layout runs once, at
            // ResumeLayout.
            SuspendLayout();

            // GrowOnly never shrinks below the current size, and the arrow part's width is added
            // on top of the content width. Example: content 70x23, SplitSize 24 and a current size
            // of 130x23 give max(130, 94) = 130 wide and 23 high. GrowAndShrink sets exactly
            // 94x23.
            if (GetAutoSizeMode() == AutoSizeMode.GrowOnly)
            {
                Width = Math.Max(Size.Width, button_size.Width + SplitSize);
                Height = Math.Max(Size.Height, button_size.Height);
            }
            else
            {
                Size = button_size;

                Width += SplitSize;
            }

            ResumeLayout();
        }

        /// <summary>
        /// Builds the TextRenderer flags that mirror getStringFormat, so measuring in
        /// RecalculateSize and drawing in the text painter honour the same right-to-left, mnemonic,
        /// keyboard-cue and ellipsis settings on either rendering path.
        /// </summary>
        private TextFormatFlags getTextFormatFlags()
        {
            // WordBreak lets text wrap inside whatever bounds are passed to MeasureText and
            // DrawText.
            TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl;

            if (RightToLeft == RightToLeft.Yes)            
                flags |= TextFormatFlags.RightToLeft;
            
            if (UseMnemonic == false)
                flags |= TextFormatFlags.NoPrefix;
            
            if (ShowKeyboardCues == false)
                flags |= TextFormatFlags.HidePrefix;

            if (AutoEllipsis == true)
                flags |= TextFormatFlags.EndEllipsis;

            return flags;
        }
        /// <summary>
        /// Returns a new StringFormat on each call. The caller owns it and must dispose it, as both
        /// callers do.
        /// </summary>
        private StringFormat getStringFormat()
        {
            StringFormat stringFormat = new StringFormat();

            if (RightToLeft == RightToLeft.Yes)            
                stringFormat.FormatFlags = StringFormatFlags.DirectionRightToLeft;            

            if (UseMnemonic == false)            
                stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;            

            // Keyboard cues apply only with UseMnemonic, so None stays as the TextRenderer path's
            // NoPrefix does.
            else if (ShowKeyboardCues == true)            
                stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;            
            else            
                stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;            

            if (AutoEllipsis == true)
            {
                stringFormat.Trimming = StringTrimming.EllipsisCharacter;

                // LineLimit makes GDI+ drop a partly visible last line, so the ellipsis trimming
                // ends on the last fully shown line.
                stringFormat.FormatFlags |= StringFormatFlags.LineLimit;
            }

            return stringFormat;
        }

        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.Paint"/> event.
        /// </summary>
        /// <param name="pea"></param>
        protected override void OnPaint(PaintEventArgs pea)
        {
            System.Windows.Forms.VisualStyles.PushButtonState state;

            switch (getPaintState())
            {
                // In the Normal state a focused button draws as Default and a button holding mouse
                // capture draws as Hot, so focus and a press dragged off the control still show.
                case SplitButtonState.Normal:
                    if (Focused == true)
                    {
                        state = System.Windows.Forms.VisualStyles.PushButtonState.Default;
                    }
                    else if (Capture == true)
                    {
                        state = System.Windows.Forms.VisualStyles.PushButtonState.Hot;
                    }
                    else
                    {
                        state = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
                    }
                    break;
                case SplitButtonState.SplitHot:
                case SplitButtonState.ButtonHot:
                    state = System.Windows.Forms.VisualStyles.PushButtonState.Hot;
                    break;
                case SplitButtonState.SplitPushed:
                case SplitButtonState.ButtonPushed:
                    state = System.Windows.Forms.VisualStyles.PushButtonState.Pressed;
                    break;
                case SplitButtonState.Disabled:
                    state = System.Windows.Forms.VisualStyles.PushButtonState.Disabled;
                    break;
                default:
                    // Only a SplitButtonState value not listed above reaches this case, and
                    // painting then throws instead of drawing.
                    throw new ApplicationException(string.Format("Unexpected state {0}.", getPaintState()));
            }

            // Popup shares the flat renderer. System shares the standard renderer, as
            // RecalculateSize sizes it like Standard.
            if (FlatStyle == FlatStyle.Flat || FlatStyle == FlatStyle.Popup)
                OnPaintAction_RenderFlatButton(pea.Graphics, state);
            else if (FlatStyle == FlatStyle.Standard || FlatStyle == FlatStyle.System)
                OnPaintAction_RenderStandardButton(pea.Graphics, state);

            // Text and glyph are drawn after the background so they sit on top of it.
            OnPaintAction_RenderButtonText(pea.Graphics);
            OnPaintAction_RenderGlyph(pea.Graphics);
        }

        /// <summary>
        /// Resolves the image in priority order: the Image property first, then the ImageList entry
        /// at the index, then the entry under the key. An index at or past the list's count falls
        /// through to the key lookup. If nothing matches it returns null, and both image drawing
        /// and image sizing are skipped.
        /// </summary>
        private Image getImage()
        {
            if (image != null)
                return image;

            if (imageList != null)
            {
                if (imageIndex != -1)
                {
                    if (imageIndex < imageList.Images.Count)
                        return imageList.Images[imageIndex];
                }

                if (string.IsNullOrEmpty(imageKey) == false)
                {
                    if (imageList.Images.ContainsKey(imageKey) == true)
                        return imageList.Images[imageKey];
                }
            }

            return null;
        }
        /// <summary>
        /// This draws the complete flat or popup background. It fills the
        /// interior, draws the border as four filled strips, and adds a dotted-style focus
        /// rectangle.
        /// </summary>
        private void OnPaintAction_RenderFlatButton(Graphics graphics, System.Windows.Forms.VisualStyles.PushButtonState state)
        {
            // Every case of the switch below creates the brush, which is disposed at the end.
            SolidBrush fillColorBrush = null;

            switch (state)
            {
                case System.Windows.Forms.VisualStyles.PushButtonState.Normal:
                    fillColorBrush = new SolidBrush(BackColor);
                    break;
                case System.Windows.Forms.VisualStyles.PushButtonState.Hot:
                    if (Color.Empty == FlatAppearance.MouseOverBackColor)
                    {
                        Color color = BackColor;
                        // Without an explicit hover color, dark colors are brightened by 20% and
                        // light ones darkened to 90%. Example: brightness 0.3 and R=100 give
                        // R=120. A saturated color can be dark with a channel over 212, so each
                        // channel is capped at 255 for FromArgb.
                        float colorAmplifier = color.GetBrightness() < 0.5 ? 1.2f : 0.9f;

                        fillColorBrush = new SolidBrush(Color.FromArgb(Math.Min(255, (int)(colorAmplifier * color.R)), Math.Min(255, (int)(colorAmplifier * color.G)), Math.Min(255, (int)(colorAmplifier * color.B))));
                    }
                    else
                    {
                        fillColorBrush = new SolidBrush(FlatAppearance.MouseOverBackColor);
                    }
                    break;
                case System.Windows.Forms.VisualStyles.PushButtonState.Pressed:
                    // Without an explicit pressed color, the start color is a very light tint of
                    // BackColor, or ControlLightLight for the default Control color. The same 1.2
                    // or 0.9 brightness rule as hover then applies, so a light tint ends darkened
                    // to 90%.
                    if (Color.Empty == FlatAppearance.MouseDownBackColor)
                    {
                        Color color;
                        if (BackColor == SystemColors.Control)
                            color = SystemColors.ControlLightLight;
                        else
                            color = ControlPaint.LightLight(BackColor);

                        float colorAmplifier = color.GetBrightness() < 0.5 ? 1.2f : 0.9f;

                        fillColorBrush = new SolidBrush(Color.FromArgb(Math.Min(255, (int)(colorAmplifier * color.R)), Math.Min(255, (int)(colorAmplifier * color.G)), Math.Min(255, (int)(colorAmplifier * color.B))));
                    }
                    else
                    {
                        fillColorBrush = new SolidBrush(FlatAppearance.MouseDownBackColor);
                    }
                    break;
                case System.Windows.Forms.VisualStyles.PushButtonState.Disabled:
                    fillColorBrush = new SolidBrush(BackColor);
                    break;
                case System.Windows.Forms.VisualStyles.PushButtonState.Default:
                    fillColorBrush = new SolidBrush(BackColor);
                    break;
            }

            // Focus adds one pixel to the border, which also shrinks the fill and moves the focus
            // rectangle one pixel inward.
            int border_thickness = FlatAppearance.BorderSize;

            if (Focused == true)
                ++border_thickness;

            Rectangle fillRectangle = ClientRectangle;
            fillRectangle.Inflate(-border_thickness, -border_thickness);

            graphics.FillRectangle(fillColorBrush, fillRectangle);

            Rectangle borderRectangle = ClientRectangle;

            SolidBrush borderColorBrush;
            if (Color.Empty == FlatAppearance.BorderColor)
                borderColorBrush = new SolidBrush(ForeColor);
            else
                borderColorBrush = new SolidBrush(FlatAppearance.BorderColor);

            // The border is drawn as four strips. Left and right span the full height; top and
            // bottom fill the gap between them, so no corner is painted twice. Example: a 130x23
            // client with thickness 2 gives left (0,0,2,23), right (128,0,2,23), top (2,0,126,2)
            // and bottom (2,21,126,2), and the fill is (2,2,126,19).
            graphics.FillRectangle(borderColorBrush, borderRectangle.X, borderRectangle.Y, border_thickness, borderRectangle.Height);
            graphics.FillRectangle(borderColorBrush, borderRectangle.X + borderRectangle.Width - border_thickness, borderRectangle.Y, border_thickness, borderRectangle.Height);
            graphics.FillRectangle(borderColorBrush, borderRectangle.X + border_thickness, borderRectangle.Y, borderRectangle.Width - 2 * border_thickness, border_thickness);
            graphics.FillRectangle(borderColorBrush, borderRectangle.X + border_thickness, borderRectangle.Y + borderRectangle.Height - border_thickness, borderRectangle.Width - 2 * border_thickness, border_thickness);

            if (Focused == true && ShowFocusCues == true)
            {
                // The focus rectangle sits 3 pixels inside the border. Width and height lose one
                // pixel because DrawRectangle with a 1-pixel pen covers width+1 by height+1
                // pixels. Example: thickness 2 gives an inset of 5, so (5,5,120,13) is drawn as
                // (5,5,119,12).
                int relative_thickness = border_thickness + 3;

                Rectangle focusRectangle = ClientRectangle;
                focusRectangle.Inflate(-relative_thickness, -relative_thickness);
                focusRectangle.Width -= 1;
                focusRectangle.Height -= 1;

                Pen focusPen = new Pen(SystemColors.ControlDark);
                graphics.DrawRectangle(focusPen, focusRectangle);
                focusPen.Dispose();
            }

            fillColorBrush.Dispose();
            borderColorBrush.Dispose();
        }
        private void OnPaintAction_RenderStandardButton(Graphics graphics, System.Windows.Forms.VisualStyles.PushButtonState state)
        {
            Rectangle buttonRectangle = ClientRectangle;

            // Without visual styles, a focused button face is drawn one pixel smaller and is then
            // outlined in ForeColor at the client edge below.
            if (Application.RenderWithVisualStyles == false && Focused == true)
                buttonRectangle.Inflate(-1, -1);

            // RenderMatchingApplicationState makes ButtonRenderer draw themed only when the
            // application renders with visual styles, and classic otherwise. It is a static
            // setting, so it applies to every ButtonRenderer use in the process.
            ButtonRenderer.RenderMatchingApplicationState = true;
            // The caption is passed empty because text, image and arrow are painted separately
            // after the face.
            ButtonRenderer.DrawButton(graphics, buttonRectangle, string.Empty, Font, Focused && ShowFocusCues, state);

            if (Application.RenderWithVisualStyles == false && Focused == true)
            {
                buttonRectangle = ClientRectangle;
                buttonRectangle.Width -= 1;
                buttonRectangle.Height -= 1;
                using (Pen pen = new Pen(ForeColor))
                    graphics.DrawRectangle(pen, buttonRectangle);
            }

            // A custom BackColor is filled over the themed face 4 pixels inside the edge, so the
            // themed border stays visible. Setting BackColor turns UseVisualStyleBackColor off, so
            // this runs for any color assigned after construction.
            if (UseVisualStyleBackColor == false)
            {
                Rectangle fillRectangle = ClientRectangle;
                fillRectangle.Inflate(-4, -4);
                using (SolidBrush backBrush = new SolidBrush(BackColor))
                    graphics.FillRectangle(backBrush, fillRectangle);
            }
        }
        private void OnPaintAction_RenderButtonText(Graphics graphics)
        {
            // No room is left for text when the arrow part is as wide as the control.
            if (SplitSize >= ClientSize.Width)
                return;

            // The text area is the main part minus the border on the left, top and bottom, but not
            // on the right, where it meets the arrow part. Example: 130x23, SplitSize 24 and
            // Standard give a main part of (0,0,106,23), inset to (4,4,98,15) and widened back to
            // (4,4,102,15).
            Rectangle rectangle = BaseButtonBounds;
            int border_thickness = 0;
            switch (FlatStyle)
            {
                case FlatStyle.Flat:
                    border_thickness = FlatAppearance.BorderSize;
                    break;
                default:
                    border_thickness = 4;
                    break;
            }

            rectangle.Inflate(-border_thickness, -border_thickness);
            rectangle.Width += border_thickness;

            // Flat gets 5 more pixels of inset per side, matching the 5 pixels RecalculateSize
            // reserves.
            if (FlatStyle == FlatStyle.Flat)
                rectangle.Inflate(-5, -5);

            // The clip is taken before the extra Flat inset, so text and image may spill into that
            // margin but never onto the border or the arrow part.
            Rectangle clip = BaseButtonBounds;
            clip.Inflate(-border_thickness, -border_thickness);
            clip.Width += border_thickness;
            graphics.SetClip(clip);

            SolidBrush brush = new SolidBrush(ForeColor);

            // Padding shrinks the box, and 2 more pixels come off the width, matching the 2
            // RecalculateSize added to the measured text.
            Rectangle textRectangle = rectangle;
            textRectangle.X = textRectangle.X + Padding.Left;
            textRectangle.Y = textRectangle.Y + Padding.Top;
            textRectangle.Width = textRectangle.Width - (Padding.Left + Padding.Right + 2);
            textRectangle.Height = textRectangle.Height - (Padding.Top + Padding.Bottom);

            TextFormatFlags flags = getTextFormatFlags();
            StringFormat stringFormat = getStringFormat();

            Rectangle textBounds;
            if (UseCompatibleTextRendering == true)
            {
                // This path measures with the box width, so wrapping matches what DrawString will
                // do, and it adds the same 2 pixels as RecalculateSize.
                Size textBoundsSize = graphics.MeasureString(Text, Font, textRectangle.Width, stringFormat).ToSize();
                ++textBoundsSize.Width;
                ++textBoundsSize.Width;
                textBounds = new Rectangle(new Point(0, 0), textBoundsSize);
            }
            else
            {
                // TextRenderer measures against both the width and the height of the box. The
                // result's origin is then placed by the alignment switches below.
                Size textBoundsSize = TextRenderer.MeasureText(Text, Font, new Size(textRectangle.Width, textRectangle.Height), flags);
                textBounds = new Rectangle(new Point(0, 0), textBoundsSize);
            }

            // Image and text are drawn overlaid whatever the TextImageRelation, the same way
            // RecalculateSize measures them.
            {
                Image image = getImage();
                if (image != null)
                {
                    Rectangle imageRectangle = new Rectangle(new Point(0, 0), image.Size);
                    switch (ImageAlign)
                    {
                        case ContentAlignment.TopLeft:
                        case ContentAlignment.MiddleLeft:
                        case ContentAlignment.BottomLeft:
                            imageRectangle.X = textRectangle.Left;
                            break;
                        case ContentAlignment.TopCenter:
                        case ContentAlignment.MiddleCenter:
                        case ContentAlignment.BottomCenter:
                            // Centred images sit one pixel right of the true centre. Example: a
                            // box at X 4 and 100 wide with a 16-pixel image gives (50 - 8) + 4 + 1
                            // = 47.
                            imageRectangle.X = (int)(textRectangle.Width / 2f - imageRectangle.Width / 2f) + textRectangle.X + 1;
                            break;
                        case ContentAlignment.TopRight:
                        case ContentAlignment.MiddleRight:
                        case ContentAlignment.BottomRight:
                            imageRectangle.X = textRectangle.Right - imageRectangle.Width;
                            break;
                    }
                    switch (ImageAlign)
                    {
                        case ContentAlignment.TopLeft:
                        case ContentAlignment.TopCenter:
                        case ContentAlignment.TopRight:
                            imageRectangle.Y = textRectangle.Top;
                            break;
                        case ContentAlignment.MiddleLeft:
                        case ContentAlignment.MiddleCenter:
                        case ContentAlignment.MiddleRight:
                            // The vertical centre is truncated toward zero by the int cast.
                            // Example: box height 15 and image height 16 give (int)(-0.5) = 0, so
                            // Y equals the box top.
                            imageRectangle.Y = (int)(textRectangle.Height / 2f - imageRectangle.Height / 2f) + textRectangle.Y;
                            break;
                        case ContentAlignment.BottomLeft:
                        case ContentAlignment.BottomCenter:
                        case ContentAlignment.BottomRight:
                            imageRectangle.Y = textRectangle.Bottom - imageRectangle.Height;
                            break;
                    }

                    if (Enabled == true)
                    {
                        graphics.DrawImageUnscaled(image, imageRectangle);
                    }
                    else
                    {
                        // A disabled image is drawn greyed by ControlPaint against BackColor, at
                        // the same position.
                        ControlPaint.DrawImageDisabled(graphics, image, imageRectangle.X, imageRectangle.Y, BackColor);
                    }
                }

                switch (TextAlign)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.BottomLeft:
                        textBounds.X = textRectangle.Left;
                        break;
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.BottomCenter:
                        // Example: a box at X 4 and 100 wide with text 40 wide gives X = 30 + 4 =
                        // 34. Text wider than the box gets a negative offset and is cut by the
                        // clip on both sides.
                        textBounds.X = (int)(textRectangle.Width / 2f - textBounds.Width / 2f) + textRectangle.X;
                        break;
                    case ContentAlignment.TopRight:
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.BottomRight:
                        textBounds.X = textRectangle.Right - textBounds.Width;
                        break;
                }
                switch (TextAlign)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.TopRight:
                        textBounds.Y = textRectangle.Top;
                        break;
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.MiddleRight:
                        textBounds.Y = (int)(textRectangle.Height / 2f - textBounds.Height / 2f) + textRectangle.Y;
                        break;
                    case ContentAlignment.BottomLeft:
                    case ContentAlignment.BottomCenter:
                    case ContentAlignment.BottomRight:
                        textBounds.Y = textRectangle.Bottom - textBounds.Height;
                        break;
                }

                // The compatible path draws with ForeColor even when disabled.
                if (UseCompatibleTextRendering == true)
                {
                    graphics.DrawString(Text, Font, brush, textBounds, stringFormat);
                }
                else if (Enabled == true)
                {
                    TextRenderer.DrawText(graphics, Text, Font, textBounds, ForeColor, flags);
                }
                else if (Application.RenderWithVisualStyles == true)
                {
                    // With visual styles, a disabled caption is flat ControlDark. Without them it
                    // is embossed: a ControlLightLight copy one pixel down and right, then
                    // ControlDark at the true position on top.
                    TextRenderer.DrawText(graphics, Text, Font, textBounds, SystemColors.ControlDark, flags);
                }
                else
                {
                    textBounds.Offset(1, 1);
                    TextRenderer.DrawText(graphics, Text, Font, textBounds, SystemColors.ControlLightLight, flags);
                    textBounds.Offset(-1, -1);
                    TextRenderer.DrawText(graphics, Text, Font, textBounds, SystemColors.ControlDark, flags);
                }
            }

            brush.Dispose();
            stringFormat.Dispose();
            // Restoring the full clip matters because the glyph painter runs next on the same
            // Graphics.
            graphics.ResetClip();
        }
        private void OnPaintAction_RenderGlyph(Graphics graphics)
        {
            // The separator is drawn only when the arrow part acts as its own target and is
            // narrower than the control. With AlwaysDropDown the whole face behaves as one part
            // and no divider appears.
            if (AlwaysDropDown == false && SplitSize < ClientSize.Width)
            {
                bool is_vertical_line_dark;
                // A hot or pushed arrow part gets solid system pens. Otherwise half-transparent
                // copies with alpha 128 make the divider fainter.
                if (getPaintState() == SplitButtonState.SplitHot || getPaintState() == SplitButtonState.SplitPushed)
                    is_vertical_line_dark = true;
                else
                    is_vertical_line_dark = false;

                Pen dark_vert_line = is_vertical_line_dark ? SystemPens.ButtonShadow : new Pen(Color.FromArgb(128, SystemColors.ButtonShadow));
                Pen light_vert_line = is_vertical_line_dark ? SystemPens.ButtonFace : new Pen(Color.FromArgb(128, SystemColors.ButtonFace));

                // The vertical insets keep the divider clear of the border and the focus frame.
                // Example: a focused Flat button with cues and BorderSize 1 gives top 5 + 0 + 2 =
                // 7 and bottom 6 + 0 + 2 = 8, so on a 23-high button the line runs from 7 down to
                // 15.
                int pad_top = Focused && ShowFocusCues == true ? 5 : 4;
                int pad_bot = Focused && ShowFocusCues == true ? 6 : 5;

                // The classic focused face is drawn one pixel smaller and outlined, so the divider
                // moves one more pixel inward.
                if (Focused && ShowFocusCues && !Application.RenderWithVisualStyles && (FlatStyle == FlatStyle.Standard || FlatStyle == FlatStyle.System))
                {
                    ++pad_top;
                    ++pad_bot;
                }
                if (FlatStyle == FlatStyle.Flat)
                {
                    pad_top += FlatAppearance.BorderSize - 1;
                    pad_bot += FlatAppearance.BorderSize - 1;
                    if (Focused && ShowFocusCues)
                    {
                        pad_top += 2;
                        pad_bot += 2;
                    }
                }

                // Two adjacent 1-pixel lines, dark then light, at the left edge of the arrow part
                // form an etched divider.
                graphics.DrawLine(dark_vert_line, new Point(SplitButtonBounds.Left, SplitButtonBounds.Top + pad_top), new Point(SplitButtonBounds.Left, SplitButtonBounds.Bottom - pad_bot));
                graphics.DrawLine(light_vert_line, new Point(SplitButtonBounds.Left + 1, SplitButtonBounds.Top + pad_top), new Point(SplitButtonBounds.Left + 1, SplitButtonBounds.Bottom - pad_bot));

                // Only the pens created above are disposed. SystemPens instances are shared and
                // must not be disposed.
                if (is_vertical_line_dark == false)
                {
                    dark_vert_line.Dispose();
                    light_vert_line.Dispose();
                }
            }

            if (SplitButtonBounds.Width > 0 && SplitButtonBounds.Height > 0)
            {
                Rectangle arrowBounds;
                arrowBounds = SplitButtonBounds;
                // For Flat, the clip width changes by BorderSize minus 2. It grows by 1 with
                // BorderSize 1, stays the same with 2, and shrinks beyond that, keeping the arrow
                // off a thick right border.
                arrowBounds.Width = arrowBounds.Width - (FlatStyle == FlatStyle.Flat ? FlatAppearance.BorderSize - 2 : 0);
                graphics.SetClip(arrowBounds);

                if (SplitImageList != null && SplitImageList.Images.Empty == false)
                {
                    Image arrow = SplitImageList.Images[0];
                    // The image list supplies one image per paint state, picked by the state's
                    // numeric value. When the list has fewer images, the first image serves for
                    // states past the end.
                    if (Convert.ToInt32(getPaintState()) < SplitImageList.Images.Count)
                    {
                        arrow = SplitImageList.Images[Convert.ToInt32(getPaintState())];
                    }

                    // Images are centred using the list's ImageSize, halved with a right shift.
                    // Example: bounds 24x23 and 16x16 images give offsets 4 and 3.
                    graphics.DrawImage(arrow, arrowBounds.X + ((arrowBounds.Width - SplitImageList.ImageSize.Width) >> 1), arrowBounds.Y + ((arrowBounds.Height - SplitImageList.ImageSize.Height) >> 1));
                }
                else
                {
                    float glyph_center_x = arrowBounds.X + arrowBounds.Width / 2f - 1;
                    float glyph_center_y = arrowBounds.Y + arrowBounds.Height / 2f;

                    graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;
                    // Turning smoothing off draws the triangle without anti-aliasing, so its edges
                    // stay crisp.
                    graphics.SmoothingMode = SmoothingMode.None;

                    // This draws a downward triangle 6 × SplitGlyphScaling wide and 3 ×
                    // SplitGlyphScaling high, centered 1 pixel left of middle. At the default 1.5
                    // it is 9×4.5.
                    SolidBrush glyphBrush = new SolidBrush(Enabled ? ForeColor : SystemColors.ControlDark);
                    graphics.FillPolygon(glyphBrush, new PointF[]
                    {
                        new PointF(glyph_center_x - 3f * SplitGlyphScaling, glyph_center_y - 1.5f * SplitGlyphScaling), 
                        new PointF(glyph_center_x + 3f * SplitGlyphScaling, glyph_center_y - 1.5f * SplitGlyphScaling), 
                        new PointF(glyph_center_x, glyph_center_y + 1.5f * SplitGlyphScaling)
                    });
                    glyphBrush.Dispose();
                }

                graphics.ResetClip();
            }
        }


        /// <summary>
        /// Gets or sets the background color for the control.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("For buttons whose FlatStyle is FlatStyle.Flat, determines the appearance of the border and the colors used to indicate its state")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // Setting any new color switches UseVisualStyleBackColor off, so the standard
                // renderer fills with it. Assigning the current color returns early and leaves the
                // flag alone.
                if (base.BackColor == value)
                    return;
                
                base.BackColor = value;
                UseVisualStyleBackColor = false;
            }
        }
        /// <summary>
        /// Gets the border or fill color associated with the <see cref="System.Windows.Forms.FlatStyle.Flat"/> control state when the mouse is located on the control.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("For buttons whose FlatStyle is FlatStyle.Flat, determines the appearance of the border and the colors used to indicate its state.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public FlatSplitButtonAppearance FlatAppearance
        {
            get
            {
                return flatAppearance == null ? new FlatSplitButtonAppearance(this) : flatAppearance;
            }
        }
        /// <summary>
        /// Gets or sets visual representation of the control.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Gets or sets the visual style of the button.")]
        [DefaultValue(FlatStyle.Standard)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public FlatStyle FlatStyle
        {
            get
            {
                return flatStyle;
            }
            set
            {
                if (flatStyle == value)
                    return;

                // Flat and the other styles reserve different border widths, so the size is
                // recalculated before the repaint.
                flatStyle = value;
                RecalculateSize();
                UpdateButtonState();
                Invalidate();
                Update();
            }
        }
        /// <summary>
        /// Gets or sets the image that is displayed on a button control.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Gets or sets the image that is displayed on a button control.")]
        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Image Image
        {
            get
            {
                return image;
            }
            set
            {
                // This is a reference comparison. Assigning the same Image object does nothing,
                // while a different object with equal pixels still resizes and repaints.
                if (object.ReferenceEquals(image, value)) return;

                image = value;
                RecalculateSize();
                UpdateButtonState();
                Invalidate();
                Update();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating the alignment of the image that is displayed on the control.
        /// </summary>
        [Category("Appearance")]
        [Browsable(true)]
        [Description("The alignment of the image that will be displayed on the control.")]
        [DefaultValue(ContentAlignment.MiddleCenter)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ContentAlignment ImageAlign
        {
            get
            {
                return imageAlign;
            } 
            set
            {
                if (imageAlign == value)
                    return;

                imageAlign = value;
                UpdateButtonState();
                Invalidate();
                Update();
            }
        }
        /// <summary>
        /// Gets or sets the index value of the displayed image in the associated ImageList.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("The index of the image in the ImageList to display on the control.")]
        [DefaultValue(BUTTON_IMAGE_INDEX)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int ImageIndex
        {
            get
            {
                // The getter reports at most Count - 1 for the current list, but getImage reads
                // the field itself, so a stored index past the end draws nothing. Example: a
                // stored 5 with 3 images reads back as 2.
                if (ImageList != null)                
                    if (imageIndex >= ImageList.Images.Count)                    
                        return ImageList.Images.Count - 1;                    

                return imageIndex;
            }
            set
            {
                // The value must be -1, meaning no index, or non-negative; this is checked before
                // anything is stored.
                Guard.RequireBoolTrue(value == -1 || value >= 0, EmbeddedStrings.LookupString(38162));

                if (imageIndex == value)
                    return;

                imageIndex = value;

                // Index and key exclude each other: each setter clears the other, so getImage
                // never has both a valid index and a key to choose from.
                imageKey = String.Empty;
                RecalculateSize();
                UpdateButtonState();
                Invalidate();
                Update();
            }
        }
        /// <summary>
        /// Gets or sets the key accessor for the image in the ImageList that is displayed on a button control.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Gets or sets the image list index key of the image displayed on the button control.")]
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ImageKey
        {
            get
            {
                return imageKey;
            }
            set
            {
                // Null is normalised to empty, and a change in letter case alone counts as no
                // change.
                if (value == null)
                    value = string.Empty;

                if (imageKey.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                imageKey = value;
                imageIndex = -1;
                RecalculateSize();
                UpdateButtonState();
                Invalidate();
                Update();
            }
        }
        /// <summary>
        /// Gets or sets the ImageList that contains the Image displayed on a button control.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Gets or sets the ImageList that contains the Image displayed on a button control.")]
        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ImageList ImageList
        {
            get
            {
                return imageList;
            }
            set
            {
                if (object.ReferenceEquals(imageList, value)) return;

                imageList = value;
                RecalculateSize();
                UpdateButtonState();
                Invalidate();
                Update();
            }
        }
        /// <summary>
        /// Gets or sets split part's glyph scaling factor.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Split are glyph scaling factor.")]
        [DefaultValue(BUTTON_SPLIT_SCALING_FACTOR)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float SplitGlyphScaling
        {
            get
            {
                return splitGlyphScaling;
            }
            set
            {
                if (splitGlyphScaling != value)
                {
                    // Glyph scaling does not affect size, so there is no RecalculateSize. The
                    // scale shows only when SplitImageList is null or empty and the triangle is
                    // drawn.
                    splitGlyphScaling = value;
                    UpdateButtonState();
                    Invalidate();
                    Update();
                }
            }
        }
        /// <summary>
        /// Gets or sets the ImageList of the split part.
        /// </summary>
        [Description("ImageList for the split button part.")]
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(null)]
        public ImageList SplitImageList
        {
            get
            {
                return splitImageList;
            }
            set
            {
                if (splitImageList != value)
                {
                    splitImageList = value;
                    UpdateButtonState();
                    Invalidate();
                    Update();
                }
            }
        }
        /// <summary>
        /// Gets or sets the split part width.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Split part width in pixels.")]
        [DefaultValue(BUTTON_SPLIT_SIZE)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int SplitSize
        {
            get
            {
                return splitSize;
            }
            set
            {
                // The value is clamped to the range 0 to the current Width. Example: with Width
                // 130, 200 becomes 130 and -5 becomes 0. At the full width, the text and the
                // divider are both skipped when painting.
                value = Math.Min(Math.Max(value, 0), this.Width);

                if (splitSize != value)
                {
                    splitSize = value;
                    RecalculateSize();
                    UpdateButtonState();
                    Invalidate();
                    Update();
                }
            }
        }
        /// <summary>
        /// Gets or sets the text associated with this control.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Gets or sets the text caption displayed in the button.")]
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                // Null is treated as empty, and an ordinal comparison avoids a resize for
                // identical text.
                if (base.Text.Equals(value, StringComparison.Ordinal))
                    return;

                base.Text = value;
                RecalculateSize();
                UpdateButtonState();
                Invalidate();
                Update();
            }
        }
        /// <summary>
        /// Gets or sets the alignment of the text on the button control.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Gets or sets the alignment of the text on the button control.")]
        [DefaultValue(ContentAlignment.MiddleCenter)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ContentAlignment TextAlign
        {
            get
            {
                return textAlign;
            }
            set
            {
                if (textAlign == value)
                    return;

                textAlign = value;
                UpdateButtonState();
                Invalidate();
                Update();
            }
        }
        /// <summary>
        /// Gets or sets value indicating the text and image relation.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Specifies the relatice location of the image to the text on the button.")]
        [DefaultValue(TextImageRelation.Overlay)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public TextImageRelation TextImageRelation
        {
            get
            {
                return textImageRelation;
            }
            set
            {
                if (textImageRelation == value) return;

                textImageRelation = value;
                RecalculateSize();
                UpdateButtonState();
                Invalidate();
                Update();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether ampersand (&amp;) included in the text of the control is interpreted as a mnemonic character or it is displayed as is.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Gets or sets a value indicating whether an ampersand (&amp;) included in the text of the control.")]
        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool UseMnemonic
        {
            get
            {
                return useMnemonic;
            }
            set
            {
                // UseMnemonic decides whether an ampersand is drawn or hidden, which changes the
                // measured width, so the size is recalculated.
                if (useMnemonic == value) return;
                useMnemonic = value;
                RecalculateSize();
                UpdateButtonState();
                Invalidate();
                Update();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the backcolor is drawn using visual styles. Available starting from Windows XP.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Determines whether the backgrount is drawn using visual styles, if visual styles are supported.")]
        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool UseVisualStyleBackColor
        {
            get
            {
                return useVisualStyleBackColor;
            }
            set
            {
                if (useVisualStyleBackColor == value)
                    return;

                // Only repaints; the size does not depend on this flag.
                useVisualStyleBackColor = value;
                Invalidate();
                Update();
            }
        }
        /// <summary>
        /// Resets BackColor to its default value.
        /// </summary>
        private void ResetBackColor()
        {
            // Goes through the property, so resetting also turns UseVisualStyleBackColor off
            // unless BackColor already has the default value. The designer finds this method and
            // ShouldSerializeBackColor by their naming pattern.
            this.BackColor = System.Windows.Forms.Control.DefaultBackColor;
        }
        /// <summary>
        /// Resets FlatAppearance to its default value.
        /// </summary>
        private void ResetFlatAppearance()
        {
            // Replaces the live appearance with a fresh instance instead of editing the old one.
            flatAppearance = new FlatSplitButtonAppearance(this);
        }
        /// <summary>
        /// Determines whether the BackColor property should persist its value.
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeBackColor()
        {
            return BackColor != System.Windows.Forms.Control.DefaultBackColor;
        }
        /// <summary>
        /// Determines whether the FlatAppearance property should persist its value.
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeFlatAppearance()
        {
            // The designer persists FlatAppearance only when it differs from the untouched default
            // instance, as judged by FlatSplitButtonAppearance.Equals.
            return flatAppearance.Equals(defaultFlatAppearance) == false;
        }


        /// <summary>
        /// Indicates whether the button always shows its context menu even when the button itself is pushed
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [Description("Indicates whether the BetterSplitButton always shows the drop-down menu even if the non-split part is clicked.")]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AlwaysDropDown
        {
            get
            {
                return enableAlwaysDropDown;
            }
            set
            {
                if (enableAlwaysDropDown != value)
                {
                    // Repaints because the divider is hidden while AlwaysDropDown is on.
                    enableAlwaysDropDown = value;
                    UpdateButtonState();
                    Invalidate();
                    Update();
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the text on the control is truncated if the text is too long to fit in the display area.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [Description("This property controls the activation handling of bleedover for the text that extends beyond the width of the button.")]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AutoEllipsis
        {
            get
            {
                return autoEllipsis;
            }
            set
            {
                if (autoEllipsis != value)
                {
                    // Only repaints; no resize follows, and enabling AutoSize switches this flag
                    // off.
                    autoEllipsis = value;
                    Invalidate();
                    Update();
                }
            }
        }
        /// <summary>
        /// Gets or sets whether the button will react on space bar and return key presses.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [Description("Indicates whether the button reacts to Enter and Space keys.")]
        [DefaultValue(false)]
        public bool BlockEnterAndSpaceBar
        {
            get
            {
                return blockEnterAndSpaceBar;
            }
            set
            {
                // There is no repaint; ProcessCmdKey and OnKeyUp read the flag on each key event.
                blockEnterAndSpaceBar = value;
            }
        }

        /// <summary>
        /// Gets or sets the context menu strip associated with this control.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [Description("ContextMenuStrip associated with this control.")]
        [DefaultValue(null)]
        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                return localContextMenuStrip;
            }
            set
            {
                // The old menu is unhooked first, so a menu that is no longer assigned stops
                // updating this button, and reassigning the same menu does not subscribe twice.
                ContextMenuStrip local_context_menu_strip = this.localContextMenuStrip;
                if (local_context_menu_strip != null)
                {
                    local_context_menu_strip.VisibleChanged -= menuVisibleChangedHandler;
                }

                this.localContextMenuStrip = value;

                if (this.localContextMenuStrip != null)
                {
                    this.localContextMenuStrip.VisibleChanged += menuVisibleChangedHandler;
                }
            }
        }

        /// <summary>
        /// Gets or sets the dialog result for the button. This property is an ancestor of <see cref="System.Windows.Forms.IButtonControl"/>.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [Description("The dialog-box result produced in a modal form by clicking the button.")]
        [DefaultValue(DialogResult.None)]
        public DialogResult DialogResult
        {
            get
            {
                return dialogResult;
            }
            set
            {
                // Copied to the parent form's DialogResult on each main-part click in OnClick.
                dialogResult = value;
            }
        }
        /// <summary>
        /// Gets or sets a value determining whether the double click event has to be processed.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [Description("Indicates whether the double click event is raised on the BetterSplitButton.")]
        [DefaultValue(false)]
        public bool DoubleClickEnabled
        {
            get
            {
                return doubleClickEnabled;
            }
            set
            {
                // Read only in OnDoubleClick. When false, both DoubleClick and
                // SplitButtonDoubleClick are suppressed.
                doubleClickEnabled = value;
            }
        }
        /// <summary>
        /// Gets or sets the IME mode of a BetterSplitButton control.
        /// </summary>
        [Browsable(false)]
        [Category("Behavior")]
        [Description("Determine the IME (Input Method Editor) status of the object when selected.")]
        [DefaultValue(ImeMode.NoControl)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new ImeMode ImeMode {
            get
            {
                return base.ImeMode;
            }
            set
            {
                // Forwards to the base value; the new declaration only hides the property from the
                // designer and from IntelliSense.
                base.ImeMode = value;
            }
        }
        /// <summary>
        /// Gets or sets whether text rendering should be compatible with previous releases of Windows Forms.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [Description("Specifies whether text rendering shoud be compatible with previous releases of Windows Forms.")]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool UseCompatibleTextRendering
        {
            get
            {
                return useCompatibleTextRendering;
            }
            set
            {
                if (useCompatibleTextRendering != value)
                {
                    // Switching the text engine changes the measured text size, so the auto size
                    // is recalculated.
                    useCompatibleTextRendering = value;
                    RecalculateSize();
                    Invalidate();
                    Update();
                }
            }
        }
        /// <summary>
        /// Gets control's default size (130x23).
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                // At 130 pixels wide, the main part gets 106 pixels beside the default 24-pixel
                // arrow part.
                return new Size(130, 23);
            }
        }

        private Rectangle BaseButtonBounds
        {
            get
            {
                // The main part is whatever SplitButtonBounds leaves on the left. Example: 130
                // wide with SplitSize 24 gives (0,0,106,h).
                return new Rectangle(ClientRectangle.X, ClientRectangle.Y, ClientSize.Width - SplitButtonBounds.Width, ClientSize.Height);
            }
        }
        private Rectangle SplitButtonBounds
        {
            get
            {
                // Flat pulls the arrow part left by BorderSize. Example: width 130, SplitSize 24
                // and BorderSize 1 give x = 105 and bounds (105,0,25,h); the other styles give
                // (106,0,24,h).
                int split_button_x = ClientSize.Width - Math.Max(SplitSize, 0);

                if (FlatStyle == FlatStyle.Flat)
                    split_button_x -= FlatAppearance.BorderSize;

                return new Rectangle(ClientRectangle.X + Math.Max(split_button_x, 0), ClientRectangle.Y, ClientSize.Width - split_button_x, ClientSize.Height);
            }
        }

        private bool BaseButtonCapture
        {
            get
            {
                // Both hit tests use the current cursor position rather than an event's
                // coordinates, so they also work from key and click handlers.
                return BaseButtonBounds.Contains(PointToClient(Control.MousePosition));
            }
        }
        private bool SplitButtonCapture
        {
            get
            {
                return SplitButtonBounds.Contains(PointToClient(Control.MousePosition));
            }
        }

        private SplitButtonState getPaintState()
        {
            return paintState;
        }
        private void setPaintState(SplitButtonState state)
        {
            // Repaints only on a real change, and synchronously because of Update.
            if (paintState == state)
                return;

            paintState = state;
            Invalidate();
            Update();
        }

        /// <summary>
        /// Gets or sets property which indicates whether the control is resized based on its contents.
        /// </summary>
        [Category("Layout")]
        [Description("Indicates whether the control is automatically resized to fit its contents.")]
        [DefaultValue(false)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override bool AutoSize
        {
            get
            {
                return (base.AutoSize);
            }
            set
            {
                if (base.AutoSize != value)
                {
                    base.AutoSize = value;

                    // Enabling AutoSize turns AutoEllipsis off, because auto-sizing measures the
                    // whole text.
                    if (value == true)
                        AutoEllipsis = false;

                    RecalculateSize();
                    UpdateButtonState();
                    Invalidate();
                    Update();
                }
            }
        }
        /// <summary>
        /// Gets or sets value indicating how the control grows or shrinks when <see cref="ComponentOwl.BetterSplitButton.BetterSplitButton.AutoSize"/> is enabled.
        /// </summary>
        [Category("Layout")]
        [Description("Allows the control to optionally shrink when AutoSize is true.")]
        [DefaultValue(AutoSizeMode.GrowOnly)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public AutoSizeMode AutoSizeMode
        {
            get
            {
                // Stored through Control's protected GetAutoSizeMode and SetAutoSizeMode, which
                // RecalculateSize also reads.
                return GetAutoSizeMode();
            }
            set
            {
                if (GetAutoSizeMode() != value)
                {
                    SetAutoSizeMode(value);
                    RecalculateSize();
                    UpdateButtonState();
                    Invalidate();
                    Update();
                }
            }
        }

        /// <summary>
        /// Forces the <see cref="ComponentOwl.BetterSplitButton.BetterSplitButton"/> to invalidate itself and update.
        /// </summary>
        public override void Refresh()
        {
            // The state is recomputed before the repaint, so it reflects the current cursor, focus
            // and menu.
            UpdateButtonState();
            base.Refresh();
        }

        /// <summary>
        /// This field is static, so a single value is shared by every instance. It records which
        /// button last opened a menu, so only that button paints SplitPushed while the menu is
        /// visible. It is cleared when the menu hides.
        /// </summary>
        private static BetterSplitButton menuOwner;
        internal void UpdateButtonState()
        {
            // The states are checked in priority order: disabled, then an open menu owned by this
            // button, then the main part or the keyboard arm, then the arrow part. Example: the
            // left button held over the main part gives ButtonPushed, and held over the arrow
            // gives SplitPushed. An open menu from this button outranks the cursor, so the arrow
            // stays pushed while the pointer is elsewhere.
            if (Enabled == false)
                setPaintState(SplitButtonState.Disabled);
            else if (ContextMenuStrip != null && ContextMenuStrip.Visible == true && menuOwner == this)
                setPaintState(SplitButtonState.SplitPushed);
            else if (BaseButtonCapture || keyboardTriggerArmed)
                setPaintState(Control.MouseButtons == System.Windows.Forms.MouseButtons.Left || keyboardTriggerArmed ? SplitButtonState.ButtonPushed : SplitButtonState.ButtonHot);
            else if (SplitButtonCapture)
                setPaintState(Control.MouseButtons == System.Windows.Forms.MouseButtons.Left ? SplitButtonState.SplitPushed : SplitButtonState.SplitHot);
            else
                setPaintState(SplitButtonState.Normal);
        }

        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.EnabledChanged"/> event.
        /// </summary>
        /// <param name="ea"></param>
        protected override void OnEnabledChanged(EventArgs ea)
        {
            // Disabled outranks every other state, so the face changes at once in either
            // direction.
            UpdateButtonState();

            base.OnEnabledChanged(ea);
        }
        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.FontChanged"/> event.
        /// </summary>
        /// <param name="ea"></param>
        protected override void OnFontChanged(EventArgs ea)
        {
            // RecalculateSize reads Font and Padding, so an auto-sized button follows a change of
            // either.
            RecalculateSize();

            base.OnFontChanged(ea);
        }
        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.PaddingChanged"/> event.
        /// </summary>
        /// <param name="ea"></param>
        protected override void OnPaddingChanged(EventArgs ea)
        {
            RecalculateSize();

            base.OnPaddingChanged(ea);
        }
        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.MouseMove"/> event.
        /// </summary>
        /// <param name="mea"></param>
        protected override void OnMouseMove(MouseEventArgs mea)
        {
            // The mouse handlers recompute the state only while the button is enabled, so a
            // disabled button keeps the Disabled face set from OnEnabledChanged.
            if (Enabled == true)
                UpdateButtonState();

            base.OnMouseMove(mea);
        }
        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.MouseLeave"/> event.
        /// </summary>
        /// <param name="ea"></param>
        protected override void OnMouseLeave(EventArgs ea)
        {
            if (Enabled == true)
                UpdateButtonState();

            base.OnMouseLeave(ea);
        }
        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.MouseDown"/> event.
        /// </summary>
        /// <param name="mea"></param>
        protected override void OnMouseDown(MouseEventArgs mea)
        {
            if (Enabled == true)
            {
                UpdateButtonState();

                // Taking focus on the press lets Space, Enter and the focus cues work after a
                // mouse click.
                Focus();
            }

            base.OnMouseDown(mea);
        }
        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.MouseUp"/> event.
        /// </summary>
        /// <param name="mea"></param>
        protected override void OnMouseUp(MouseEventArgs mea)
        {
            if (Enabled == true)
                UpdateButtonState();

            base.OnMouseUp(mea);
        }
        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.MouseCaptureChanged"/> event.
        /// </summary>
        /// <param name="ea"></param>
        protected override void OnMouseCaptureChanged(EventArgs ea)
        {
            // Capture changes do not go through UpdateButtonState, but OnPaint reads Capture in
            // the Normal state to choose Hot, so the button repaints.
            Invalidate();
            Update();

            base.OnMouseCaptureChanged(ea);
        }
        /// <summary>
        /// Raises the <see cref="ComponentOwl.BetterSplitButton.BetterSplitButton.Click"/> event.
        /// </summary>
        /// <param name="ea"></param>
        protected override void OnClick(EventArgs ea)
        {
            // Clicks that land on the arrow part, or any click when AlwaysDropDown is set, open
            // the menu instead. They return before the form's DialogResult is set and before the
            // Click event is raised. Only a mouse click lands on a part: a key or PerformClick
            // clicks the main part wherever the cursor rests.
            if ((ea is MouseEventArgs && SplitButtonCapture) || AlwaysDropDown == true)
            {
                OnSplitButtonClick(ea);

                showContextMenu();

                return;
            }

            // While the menu is showing, a main-part click does nothing.
            if (ContextMenuStrip != null && ContextMenuStrip.Visible == true)
                return;

            Form parent = FindForm();
            if (parent != null)
            {
                // The form's DialogResult is set before the Click handlers run. On a modal form, a
                // value other than None closes it, as Form.DialogResult does.
                parent.DialogResult = DialogResult;
            }

            base.OnClick(ea);
        }
        /// <summary>
        /// Raises the <see cref="ComponentOwl.BetterSplitButton.BetterSplitButton.DoubleClick"/> event.
        /// </summary>
        /// <param name="ea"></param>
        protected override void OnDoubleClick(EventArgs ea)
        {
            if (DoubleClickEnabled == false)
                return;

            // DoubleClick is raised for either part; a double click on the arrow part, or any
            // double click under AlwaysDropDown, also raises SplitButtonDoubleClick.
            base.OnDoubleClick(ea);

            if (SplitButtonCapture || AlwaysDropDown == true)
            {
                OnSplitButtonDoubleClick(ea);
            }
        }
        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.LostFocus"/> event.
        /// </summary>
        /// <param name="ea"></param>
        protected override void OnLostFocus(EventArgs ea)
        {
            base.OnLostFocus(ea);

            // Refresh runs after the base call, so the repaint sees the updated Focused value and
            // the focus cues appear or vanish.
            Refresh();
        }
        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.GotFocus"/> event.
        /// </summary>
        /// <param name="ea"></param>
        protected override void OnGotFocus(EventArgs ea)
        {
            base.OnGotFocus(ea);

            Refresh();
        }

        void OnContextMenuStripVisibleChanged(object sender, EventArgs e)
        {
            // A hidden menu releases ownership, which lets UpdateButtonState leave SplitPushed.
            if (ContextMenuStrip.Visible == false)
                menuOwner = null;

            UpdateButtonState();
            Invalidate();
            Update();
        }

        private void showContextMenu()
        {
            if (ContextMenuStrip == null)
                return;

            OnBeforeMenuShown(EventArgs.Empty);

            // The available height is the primary monitor's maximized window height less one
            // caption height. The menu position is checked only against that limit.
            Size screenSize = SystemInformation.PrimaryMonitorMaximizedWindowSize;
            screenSize.Height -= SystemInformation.CaptionHeight;

            // The menu is shown below the button first, and its Height is read after this Show.
            ContextMenuStrip.Show(this, new Point(0, Height));

            Point locationOnScreen = PointToScreen(new Point(0, Height));
            // Example: with a limit of 1028, the button's bottom at screen Y 950 and a menu 120
            // high, 1070 > 1028, so the menu is shown again at (0,-120) with its bottom on the
            // button's top edge.
            if (locationOnScreen.Y + ContextMenuStrip.Height > screenSize.Height)
                ContextMenuStrip.Show(this, new Point(0, -ContextMenuStrip.Height));

            // Ownership marks this button as the one whose arrow paints pushed while the menu
            // stays open.
            menuOwner = this;
        }


        /// <summary>
        /// Notifies the button whether it is the default button.
        /// </summary>
        /// <param name="value"></param>
        public virtual void NotifyDefault(bool value)
        {
            // The value is not stored; the method only repaints.
            Refresh();
        }
        /// <summary>
        /// Generates a click event for the button.
        /// </summary>
        public void PerformClick()
        {
            OnClick(EventArgs.Empty);
        }

        private const string APPEARANCE_CATEGORY_NAME = "Appearance";
        /// <summary>
        /// Initial values for the fields below. Several also appear in DefaultValue attributes,
        /// which the designer compares against when deciding what to serialize.
        /// </summary>
        private const FlatStyle BUTTON_FLATSTYLE = FlatStyle.Standard;
        private const ContentAlignment BUTTON_IMAGE_ALIGN = ContentAlignment.MiddleCenter;
        private const int BUTTON_IMAGE_INDEX = -1;
        private const float BUTTON_SPLIT_SCALING_FACTOR = 1.5f;
        private const int BUTTON_SPLIT_SIZE = 24;
        private const ContentAlignment BUTTON_TEXT_ALIGN = ContentAlignment.MiddleCenter;
        private const TextImageRelation BUTTON_TEXT_IMAGE_RELATION = TextImageRelation.Overlay;
        private const bool BUTTON_USE_MNEMONIC = true;
        private const bool BUTTON_USE_VISUAL_SYLE_BACKCOLOR = true;

        private const string BEHAVIOR_CATEGORY_NAME = "Behavior";
        private const bool BUTTON_ALWAYS_DROP_DOWN = false;
        private const bool BUTTON_AUTO_ELLIPSIS = false;
        private const bool BUTTON_BLOCK_ENTER_AND_SPACEBAR = false;
        private const DialogResult BUTTON_DIALOG_RESULT = DialogResult.None;
        private const bool BUTTON_DOUBLE_CLICK_ENABLED = false;
        private const ImeMode BUTTON_IME_MODE = ImeMode.NoControl;
        private const bool BUTTON_USE_COMPATIBLE_TEXT_RENDERING = false;

        private const string LAYOUT_CATEGORY_NAME = "Layout";
        private const bool BUTTON_AUTO_SIZE = false;
        private const AutoSizeMode BUTTON_AUTO_SIZE_MODE = AutoSizeMode.GrowOnly;

        private readonly EventHandler menuVisibleChangedHandler;

        private Image image;
        private ImageList imageList;
        private ImageList splitImageList;
        private TextImageRelation textImageRelation;
        private FlatSplitButtonAppearance flatAppearance;
        private readonly FlatSplitButtonAppearance defaultFlatAppearance;
        private bool enableAlwaysDropDown;
        private bool autoEllipsis;
        private bool blockEnterAndSpaceBar;
        private ContextMenuStrip localContextMenuStrip;
        private DialogResult dialogResult;
        private bool doubleClickEnabled;
        private bool useCompatibleTextRendering;
        /// <summary>
        /// The Alt state from the latest key event on this control, read by ProcessMnemonic.
        /// </summary>
        private bool mnemonicAltPressed;
        /// <summary>
        /// Set by a Space key-down while the button is focused and cleared on key-up. While set,
        /// UpdateButtonState shows ButtonPushed.
        /// </summary>
        private bool keyboardTriggerArmed;
        /// <summary>
        /// The last state chosen by UpdateButtonState. OnPaint and the glyph painter read it
        /// through getPaintState.
        /// </summary>
        private SplitButtonState paintState;

        private FlatStyle flatStyle = BUTTON_FLATSTYLE;
        private ContentAlignment imageAlign = BUTTON_IMAGE_ALIGN;
        private int imageIndex = BUTTON_IMAGE_INDEX;
        private string imageKey = string.Empty;
        private float splitGlyphScaling = BUTTON_SPLIT_SCALING_FACTOR;
        /// <summary>
        /// The initial 24 is not clamped; the clamp to the width applies only through the SplitSize
        /// setter.
        /// </summary>
        private int splitSize = BUTTON_SPLIT_SIZE;
        private ContentAlignment textAlign = BUTTON_TEXT_ALIGN;
        private bool useMnemonic = BUTTON_USE_MNEMONIC;
        private bool useVisualStyleBackColor = BUTTON_USE_VISUAL_SYLE_BACKCOLOR;
    }
}
