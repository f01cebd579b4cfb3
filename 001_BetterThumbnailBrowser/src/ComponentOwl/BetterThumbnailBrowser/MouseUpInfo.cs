/*
 * Holds an immutable record of the last mouse-button release: the hit tests at release and at the
 * matching press, the button, the time, and whether a drag happened or was aborted.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Where and how the mouse button was released last.
	/// </summary>
	internal sealed class MouseUpInfo
	{
		/// <summary>
		/// No button and DateTime.MinValue as time; IsEmpty checks reference identity, so only this
		/// instance reads as empty, never an equal-valued copy.
		/// </summary>
		private static readonly MouseUpInfo empty = new MouseUpInfo(BetterListViewHitTestInfo.Empty, BetterListViewHitTestInfo.Empty, MouseButtons.None, DateTime.MinValue, false, false);

		public MouseUpInfo(BetterListViewHitTestInfo hitTest, BetterListViewHitTestInfo originalHitTest, MouseButtons button, DateTime time, bool wasDragging, bool dragAborted)
		{
			this.HitTest = hitTest;
			this.OriginalHitTest = originalHitTest;
			this.Button = button;
			this.Time = time;
			this.WasDragging = wasDragging;
			this.DragAborted = dragAborted;
		}

		public static MouseUpInfo Empty
		{
			get { return empty; }
		}

		public bool IsEmpty
		{
			get { return object.ReferenceEquals(this, empty); }
		}

		public BetterListViewHitTestInfo HitTest { get; private set; }

		// Hit test at the matching mouse down.
		public BetterListViewHitTestInfo OriginalHitTest { get; private set; }

		public MouseButtons Button { get; private set; }

		public DateTime Time { get; private set; }

		public bool WasDragging { get; private set; }

		public bool DragAborted { get; private set; }
	}
}
