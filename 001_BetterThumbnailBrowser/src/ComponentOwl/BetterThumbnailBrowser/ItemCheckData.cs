namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// A check box pressed with the mouse: its sub-item and the items whose check state follows.
	/// </summary>
	internal sealed class ItemCheckData
	{
		private static readonly ItemCheckData empty = new ItemCheckData(null, new BetterListViewReadOnlyItemSet());

		public ItemCheckData(BetterListViewSubItem subItem, BetterListViewReadOnlyItemSet items)
		{
			this.SubItem = subItem;
			this.Items = items;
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
	}
}
