/*
 * An immutable record of one mouse hover: button, hover flag, location and time; setters are
 * private, so a change means a new instance.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// The last mouse hover over the control.
	/// </summary>
	internal sealed class HoverInfo
	{
		private static readonly HoverInfo empty = new HoverInfo(MouseButtons.None, false, Point.Empty, DateTime.MinValue);

		public HoverInfo(MouseButtons button, bool isHover, Point location, DateTime time)
		{
			this.Button = button;
			this.IsHover = isHover;
			this.Location = location;
			this.Time = time;
		}

		public static HoverInfo Empty
		{
			get { return empty; }
		}

		public bool IsEmpty
		{
			// Emptiness is by reference to the shared instance, so a new HoverInfo with equal
			// default values is not empty.
			get { return object.ReferenceEquals(this, empty); }
		}

		public MouseButtons Button { get; private set; }

		public bool IsHover { get; private set; }

		public Point Location { get; private set; }

		public DateTime Time { get; private set; }
	}
}
