/*
 * Records one mouse click on the control as a value that does not change: the button, the element
 * and item that were hit, the hit-test locations and the time.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// The last (double) click: button, element and where it hit.
	/// </summary>
	internal sealed class ClickInfo
	{
		private static readonly ClickInfo empty = new ClickInfo(MouseButtons.None, null, BetterListViewHitTestLocations.None, null, DateTime.MinValue);

		public ClickInfo(MouseButtons button, BetterListViewElementBase element, BetterListViewHitTestLocations hitTestLocations, BetterListViewItem item, DateTime time)
		{
			this.Button = button;
			this.Element = element;
			this.HitTestLocations = hitTestLocations;
			this.Item = item;
			this.Time = time;
		}

		public static ClickInfo Empty
		{
			get { return empty; }
		}

		public bool IsEmpty
		{
			// Compares by reference, so only the shared Empty instance counts as empty. A new
			// ClickInfo built with the same None, null and MinValue values does not.
			get { return object.ReferenceEquals(this, empty); }
		}

		public MouseButtons Button { get; private set; }

		public BetterListViewElementBase Element { get; private set; }

		public BetterListViewHitTestLocations HitTestLocations { get; private set; }

		public BetterListViewItem Item { get; private set; }

		public DateTime Time { get; private set; }
	}
}
