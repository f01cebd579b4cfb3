namespace ComponentOwl.BetterThumbnailBrowser
{
	using System.Collections.Generic;

	using ComponentOwl.BetterThumbnailBrowser.Collections;

	/// <summary>
	/// Selected groups and items plus the focused element. A value type: callers change a copy and
	/// hand it back, and == tells whether anything was replaced.
	/// </summary>
	internal struct SelectionState
	{
		private static readonly SelectionState empty = new SelectionState(new BetterListViewGroup[0], new BetterListViewItem[0], null);

		private BetterListViewReadOnlyGroupSet selectedGroups;
		private Dictionary<BetterListViewItem, int> selectionOrder;
		private Dictionary<BetterListViewItem, BetterListViewItemState> itemStates;
		private BetterListViewReadOnlyItemSet selectedItems;
		private BetterListViewElementBase focusedElement;
		private object elementCache;

		public SelectionState(IEnumerable<BetterListViewGroup> groups, IEnumerable<BetterListViewItem> items, BetterListViewElementBase focusedElement)
			: this()
		{
			this.focusedElement = focusedElement;
			this.SetItemSelection(groups, items);
		}

		public static SelectionState Empty
		{
			get { return empty; }
		}

		public bool IsEmpty
		{
			get { return this.selectionOrder == null || (this.selectionOrder.Count == 0 && this.selectedGroups.Count == 0 && this.focusedElement == null); }
		}

		public BetterListViewReadOnlyGroupSet SelectedGroups
		{
			get { return this.selectedGroups; }
		}

		public BetterListViewReadOnlyItemSet SelectedItems
		{
			get { return this.selectedItems; }
		}

		// Selected items with their position in the selection order.
		public Dictionary<BetterListViewItem, int> SelectionOrder
		{
			get { return this.selectionOrder; }
		}

		public Dictionary<BetterListViewItem, BetterListViewItemState> ItemStates
		{
			get { return this.itemStates; }
		}

		// Focused element (item or group); null when nothing has focus.
		public BetterListViewElementBase FocusedElement
		{
			get { return this.focusedElement; }
			set { this.focusedElement = value; }
		}

		// Cached data derived from the selection; the control clears it when elements change.
		public object ElementCache
		{
			get { return this.elementCache; }
			set { this.elementCache = value; }
		}

		// Addresses of the selected items as they were when the selection was made, in selection order.
		public BetterListViewAddressCollection Addresses
		{
			get
			{
				BetterListViewAddressCollection addresses = new BetterListViewAddressCollection();
				if (this.selectedItems == null)
					return addresses;

				foreach (KeyValuePair<BetterListViewItem, BetterListViewAddress> pair in this.selectedItems)
					addresses.Add(pair.Value);

				return addresses;
			}
		}

		public IEnumerable<KeyValuePair<BetterListViewItem, BetterListViewAddress>> FocusedAddresses
		{
			get
			{
				BetterListViewItem item = this.focusedElement as BetterListViewItem;
				if (item != null)
					yield return new KeyValuePair<BetterListViewItem, BetterListViewAddress>(item, item.Address);
			}
		}

		// Only shown in the debug text: focus changes always raise FocusedItemChanged (only the
		// selection events can be suppressed, by the control's own counter).
		public bool SuspendFocusEvents
		{
			get { return false; }
		}

		// Replaces the selected groups and items; the focused element stays. New collections are made,
		// so copies taken before still compare unequal.
		public void SetItemSelection(IEnumerable<BetterListViewGroup> groups, IEnumerable<BetterListViewItem> items)
		{
			this.selectedGroups = new BetterListViewReadOnlyGroupSet(groups);
			this.selectionOrder = new Dictionary<BetterListViewItem, int>();
			this.itemStates = new Dictionary<BetterListViewItem, BetterListViewItemState>();
			foreach (BetterListViewItem item in items)
			{
				if (this.selectionOrder.ContainsKey(item))
					continue;

				this.selectionOrder.Add(item, this.selectionOrder.Count);
				this.itemStates.Add(item, BetterListViewItemState.Selected);
			}

			this.selectedItems = new BetterListViewReadOnlyItemSet(this.selectionOrder.Keys);
			this.elementCache = null;
		}

		public static bool operator ==(SelectionState left, SelectionState right)
		{
			return object.ReferenceEquals(left.selectionOrder, right.selectionOrder) &&
				object.ReferenceEquals(left.selectedGroups, right.selectedGroups) &&
				object.ReferenceEquals(left.focusedElement, right.focusedElement);
		}

		public static bool operator !=(SelectionState left, SelectionState right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return obj is SelectionState && this == (SelectionState)obj;
		}

		public override int GetHashCode()
		{
			return this.selectionOrder == null ? 0 : this.selectionOrder.GetHashCode();
		}
	}
}
