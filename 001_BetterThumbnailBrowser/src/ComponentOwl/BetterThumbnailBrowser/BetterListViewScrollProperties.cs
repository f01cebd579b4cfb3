/*
 * Holds a read-only copy of one scroll bar's visibility, range, step sizes and position, taken
 * when the object is built, so later scrolling of the bar leaves it unchanged.
 */
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Snapshot of a scroll bar's range and position.
	/// </summary>
	public class BetterListViewScrollProperties
	{
		private readonly bool visible;
		private readonly int minimum;
		private readonly int maximum;
		private readonly int smallChange;
		private readonly int largeChange;
		private readonly int value;

		/// <summary>
		/// Visibility is passed in by the caller rather than read from the bar, so it can describe
		/// a bar the control shows or hides itself.
		/// </summary>
		internal BetterListViewScrollProperties(ScrollBar scrollBar, bool visible)
		{
			this.visible = visible;
			this.minimum = scrollBar.Minimum;
			this.maximum = scrollBar.Maximum;
			this.smallChange = scrollBar.SmallChange;
			this.largeChange = scrollBar.LargeChange;
			this.value = scrollBar.Value;
		}

		public bool Visible
		{
			get { return this.visible; }
		}

		public int Minimum
		{
			get { return this.minimum; }
		}

		public int Maximum
		{
			get { return this.maximum; }
		}

		public int SmallChange
		{
			get { return this.smallChange; }
		}

		public int LargeChange
		{
			get { return this.largeChange; }
		}

		public int Value
		{
			get { return this.value; }
		}
	}
}
