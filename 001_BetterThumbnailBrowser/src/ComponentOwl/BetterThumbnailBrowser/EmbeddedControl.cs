/*
 * A single-line text box that edits a sub-item's label in place: LoadLabel fills and selects the
 * text, ApplyPlacement sizes and aligns it, and SaveLabel writes a label to the sub-item. Enter
 * and Escape are claimed as input keys so they reach OnKeyDown, which raises AcceptRequested or
 * CancelRequested instead of passing them on.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// The default label editor: a text box that accepts on Enter and cancels on Escape.
	/// </summary>
	internal sealed class EmbeddedControl : TextBox, EmbeddedEditor
	{
		public event EventHandler AcceptRequested;

		public event EventHandler CancelRequested;

		public EmbeddedControl()
		{
			this.BorderStyle = BorderStyle.FixedSingle;
		}

		public string Label
		{
			get { return this.Text; }
		}

		public void ApplyPlacement(BetterListViewSubItem subItem, BetterListViewEmbeddedControlPlacement placement)
		{
			// Width is at least 1 and height at least PreferredHeight, so bounds of 80x10 give an
			// 80-wide box one full text line tall.
			this.Size = new Size(Math.Max(placement.Bounds.Width, 1), Math.Max(placement.Bounds.Height, this.PreferredHeight));

			switch (placement.Alignment)
			{
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					this.TextAlign = HorizontalAlignment.Center;
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					this.TextAlign = HorizontalAlignment.Right;
					break;
				default:
					this.TextAlign = HorizontalAlignment.Left;
					break;
			}
		}

		public void LoadLabel(BetterListViewSubItem subItem, string label)
		{
			this.Text = label;
			// Selecting all lets the first typed key replace the whole label.
			this.SelectAll();
		}

		public void SaveLabel(BetterListViewSubItem subItem, string label)
		{
			subItem.Text = label;
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Enter and Escape must reach OnKeyDown instead of the form's accept/cancel buttons.
			if (keyData == Keys.Enter || keyData == Keys.Escape)
				return true;

			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				// SuppressKeyPress stops the matching KeyPress, so the key is not typed into the
				// box.
				e.Handled = e.SuppressKeyPress = true;
				EventHandler handler = this.AcceptRequested;
				if (handler != null)
					handler(this, EventArgs.Empty);

				return;
			}

			if (e.KeyCode == Keys.Escape)
			{
				e.Handled = e.SuppressKeyPress = true;
				EventHandler handler = this.CancelRequested;
				if (handler != null)
					handler(this, EventArgs.Empty);

				return;
			}

			base.OnKeyDown(e);
		}
	}
}
