/*
 * Hosts at most one control in a tool window, with a fixed margin on every side. SetControl swaps
 * in the control, sizes the window to fit it plus the margin and uses that size as the minimum;
 * passing null hides the window. Relocate places the window against another form's right edge.
 * Each resize re-fits the control inside the margin.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ComponentOwl.Samples;

namespace ComponentOwl.SamplesExplorer {
	internal sealed class FloatingWindow<TControl> : Form where TControl : Control {
		private int offsetContent;
		
		/// <summary>
		/// Returns null when empty; the cast assumes the first child is the one SetControl added.
		/// </summary>
		public TControl Control { get { return (this.Controls.Count == 0) ? null : (TControl)(this.Controls[0]); } }
		
		public FloatingWindow(string text, bool allowResize, int offsetContent) {
			this.offsetContent = offsetContent;
			this.FormBorderStyle = (allowResize) ? FormBorderStyle.Sizable : FormBorderStyle.FixedToolWindow;
			this.ShowInTaskbar = false;
			this.Text = text;
		}
		
		public void SetControl(TControl contentControl) {
			try {
				this.SuspendLayout();
				// Remove control if one exists:
				this.Controls.Clear();
				if(contentControl == null) {
					this.Hide();
					return;
				}
				contentControl.Dock = DockStyle.None;
				contentControl.Parent = this;
				// Setting size with minsize:
				this.MinimumSize = Size.Empty;
				this.ClientSize = new Size(contentControl.Width + (this.offsetContent * 2), contentControl.Height + (this.offsetContent * 2));
				this.MinimumSize = this.Size;
				// Force relocation:
				this.LayoutContentControl();
			}
			finally {
				this.ResumeLayout();
			}
		}
		
		public void Relocate(Form sourceForm, bool resize) {
			Guard.RequireNotNull(sourceForm, "sourceForm");
			if(resize) {
				// Keeps this window's width but takes the source form's height.
				this.Bounds = new Rectangle(sourceForm.Left + sourceForm.Width, sourceForm.Top, this.Width, sourceForm.Height);
				return;
			}
			this.Location = new Point(sourceForm.Left + sourceForm.Width, sourceForm.Top);
		}
		
		/// <summary>
		/// A window the user closes is hidden, not disposed, so that its button can show it again.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e) {
			base.OnFormClosing(e);
			if(e.CloseReason == CloseReason.UserClosing) {
				e.Cancel = true;
				this.Hide();
			}
		}
		
		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			this.LayoutContentControl();
		}
		
		private void LayoutContentControl() {
			if(this.Controls.Count == 0) return;
			Control controlChild = this.Controls[0];
			Size sizeForm = this.ClientSize;
			// With margin 8 and a 300x200 client area, the child gets bounds (8, 8, 284, 184).
			controlChild.Bounds = new Rectangle(this.offsetContent, this.offsetContent, sizeForm.Width - (this.offsetContent * 2), sizeForm.Height - (this.offsetContent * 2));
		}
		
	}
}
