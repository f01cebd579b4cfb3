namespace ComponentOwl.BetterThumbnailBrowser
{
	using System.Drawing;

	/// <summary>
	/// Automatic scrolling while dragging near the edges.
	/// </summary>
	internal sealed class AutoScrollInfo
	{
		private static readonly AutoScrollInfo empty = new AutoScrollInfo(false, Point.Empty);

		public AutoScrollInfo(bool active, Point direction)
		{
			this.Active = active;
			this.Direction = direction;
		}

		public static AutoScrollInfo Empty
		{
			get { return empty; }
		}

		public bool IsEmpty
		{
			get { return object.ReferenceEquals(this, empty); }
		}

		public bool Active { get; private set; }

		// Scroll step sign per axis (-1, 0, 1).
		public Point Direction { get; private set; }
	}
}
