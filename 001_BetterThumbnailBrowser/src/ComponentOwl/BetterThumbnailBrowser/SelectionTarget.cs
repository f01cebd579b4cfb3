namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// The focused element (item with a sub-item index, or group) used as selection anchor.
	/// </summary>
	internal struct SelectionTarget
	{
		private static readonly SelectionTarget empty = new SelectionTarget(null, -1);

		private readonly BetterListViewElementBase element;
		private readonly int subItemIndex;

		public SelectionTarget(BetterListViewElementBase element, int subItemIndex)
		{
			this.element = element;
			this.subItemIndex = subItemIndex;
		}

		// A group has no sub-items, so its index is -1.
		public SelectionTarget(BetterListViewElementBase element)
			: this(element, -1)
		{
		}

		public static SelectionTarget Empty
		{
			get { return empty; }
		}

		public bool IsEmpty
		{
			get { return this.element == null; }
		}

		public BetterListViewElementBase Element
		{
			get { return this.element; }
		}

		public int SubItemIndex
		{
			get { return this.subItemIndex; }
		}

		public BetterListViewItem Item
		{
			get { return this.element as BetterListViewItem; }
		}

		public bool IsGroup
		{
			get { return this.element is BetterListViewGroup; }
		}

		// The focus covers the whole row unless a sub-item other than the first is focused.
		public bool IsFullRow
		{
			get { return this.subItemIndex <= 0; }
		}

		public static bool operator ==(SelectionTarget left, SelectionTarget right)
		{
			return object.ReferenceEquals(left.element, right.element) && left.subItemIndex == right.subItemIndex;
		}

		public static bool operator !=(SelectionTarget left, SelectionTarget right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return obj is SelectionTarget && this == (SelectionTarget)obj;
		}

		public override int GetHashCode()
		{
			return (this.element == null ? 0 : this.element.GetHashCode()) ^ this.subItemIndex;
		}
	}
}
