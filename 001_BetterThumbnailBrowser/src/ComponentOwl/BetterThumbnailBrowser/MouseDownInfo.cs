namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Where the mouse button went down last.
	/// </summary>
	internal sealed class MouseDownInfo
	{
		private static readonly MouseDownInfo empty = new MouseDownInfo(BetterListViewHitTestInfo.Empty, null);

		public MouseDownInfo(BetterListViewHitTestInfo hitTest, BetterListViewSubItem subItem)
		{
			this.HitTest = hitTest;
			this.SubItem = subItem;
		}

		public static MouseDownInfo Empty
		{
			get { return empty; }
		}

		public bool IsEmpty
		{
			get { return object.ReferenceEquals(this, empty); }
		}

		public BetterListViewHitTestInfo HitTest { get; private set; }

		public BetterListViewSubItem SubItem { get; private set; }
	}
}
