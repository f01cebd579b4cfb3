namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// A check box pressed with the mouse or Space: its sub-item, the items whose check state
	/// follows and the hit test of a mouse press (empty for Space).
	/// </summary>
	internal sealed class ItemCheckData
	{
		private static readonly ItemCheckData empty = new ItemCheckData(null, new BetterListViewReadOnlyItemSet());

		public ItemCheckData(BetterListViewSubItem subItem, BetterListViewReadOnlyItemSet items, BetterListViewHitTestInfo hitTest = null)
		{
			this.SubItem = subItem;
			this.Items = items;
			this.HitTest = hitTest ?? BetterListViewHitTestInfo.Empty;
		}

		public static ItemCheckData Empty
		{
			get { return empty; }
		}

		public bool IsEmpty
		{
			get { return object.ReferenceEquals(this, empty); }
		}

		public BetterListViewSubItem SubItem { get; private set; }

		public BetterListViewReadOnlyItemSet Items { get; private set; }

		public BetterListViewHitTestInfo HitTest { get; private set; }
	}
}
