/*
 * Holds an immutable snapshot of the last mouse drag: the hit test under the pointer, the button
 * and the buttons doing the drag.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
	using System.Windows.Forms;

	/// <summary>
	/// Where the mouse was last dragged to.
	/// </summary>
	internal sealed class MouseDragInfo
	{
		/// <summary>
		/// IsEmpty compares by reference, so only this shared instance counts as empty, not a new
		/// one with the same values.
		/// </summary>
		private static readonly MouseDragInfo empty = new MouseDragInfo(BetterListViewHitTestInfo.Empty, MouseButtons.None, MouseButtons.None);

		public MouseDragInfo(BetterListViewHitTestInfo hitTest, MouseButtons button, MouseButtons dragButtons)
		{
			this.HitTest = hitTest;
			this.Button = button;
			this.DragButtons = dragButtons;
		}

		public static MouseDragInfo Empty
		{
			get { return empty; }
		}

		public bool IsEmpty
		{
			get { return object.ReferenceEquals(this, empty); }
		}

		public BetterListViewHitTestInfo HitTest { get; private set; }

		public MouseButtons Button { get; private set; }

		public MouseButtons DragButtons { get; private set; }
	}
}
