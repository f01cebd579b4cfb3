namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Result of measuring the items as a whole, passed on to the per-item measuring.
	/// </summary>
	internal sealed class ListViewDefaults
	{
		private static readonly ListViewDefaults empty = new ListViewDefaults(true);

		private readonly bool failed;

		public ListViewDefaults(bool failed)
		{
			this.failed = failed;
		}

		public static ListViewDefaults Empty
		{
			get { return empty; }
		}

		// True when measuring failed, so item bounds must not be updated.
		public bool Failed
		{
			get { return this.failed; }
		}

		public bool IsEmpty
		{
			get { return object.ReferenceEquals(this, empty); }
		}
	}
}
