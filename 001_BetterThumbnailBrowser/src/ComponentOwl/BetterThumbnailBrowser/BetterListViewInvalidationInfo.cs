using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Work pending for the next refresh: how much to recompute, what to do, and the area to redraw.
	/// </summary>
	internal sealed class BetterListViewInvalidationInfo
	{
		private readonly BetterListViewInvalidationLevel level;
		private readonly BetterListViewInvalidationFlags flags;
		private readonly Rectangle region;

		public BetterListViewInvalidationInfo(BetterListViewInvalidationLevel level, BetterListViewInvalidationFlags flags, Rectangle region)
		{
			this.level = level;
			this.flags = flags;
			this.region = region;
		}

		public BetterListViewInvalidationLevel Level
		{
			get { return this.level; }
		}

		public BetterListViewInvalidationFlags Flags
		{
			get { return this.flags; }
		}

		// Rectangle.Empty means the whole control.
		public Rectangle Region
		{
			get { return this.region; }
		}
	}
}
