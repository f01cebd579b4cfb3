namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Inclusive range of element indices currently in view.
	/// </summary>
	internal sealed class VisibleRange
	{
		// Last below First, so a loop from First to Last runs no time.
		private static readonly VisibleRange empty = new VisibleRange(0, -1);

		private readonly int first;
		private readonly int last;

		public VisibleRange(int first, int last)
		{
			this.first = first;
			this.last = last;
		}

		public static VisibleRange Empty
		{
			get { return empty; }
		}

		public int First
		{
			get { return this.first; }
		}

		public int Last
		{
			get { return this.last; }
		}

		/// <summary>
		/// Number of elements in the range (the page step for keyboard navigation).
		/// </summary>
		public int Count
		{
			get { return this.IsEmpty ? 0 : this.last - this.first + 1; }
		}

		public bool IsEmpty
		{
			get { return this.first < 0 || this.last < this.first; }
		}
	}
}
