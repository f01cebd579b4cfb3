namespace ComponentOwl.BetterThumbnailBrowser
{
	using System;
	using System.ComponentModel;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

	#region BetterListView

	public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>
	{
		#region Methods

		/// <summary>
		/// Writes value to the bound property of one cell and returns its display text, formatted
		/// the same way as when items are created.
		/// </summary>
		internal string SetCellValue(int itemIndex, int subItemIndex, object value)
		{
			// Check conditions
			Guard.RequireBoolTrue(this.Items.Count != 0, EmbeddedStrings.LookupString(27896));
			Guard.RequireInRange(itemIndex, 0, this.Items.Count - 1, EmbeddedStrings.LookupString(27799));
			// With no columns each item has a single cell, so only subitem 0 is accepted.
			if (this.Columns.Count == 0)
			{
				Guard.RequireEqualValues(subItemIndex, 0, EmbeddedStrings.LookupString(27806), EmbeddedStrings.LookupString(32584));
			}
			else
			{
				Guard.RequireInRange(subItemIndex, 0, this.Columns.Count - 1, EmbeddedStrings.LookupString(27806));
			}
			if (this.dataManager == null)
			{
				throw new InvalidOperationException(EmbeddedStrings.LookupString(27778));
			}

			// Set property value
			object item = this.dataManager.List[itemIndex];
			var properties = this.dataManager.GetItemProperties();
			// bindingMembers is indexed by column. A member without a BindingField has no property
			// to write, and that is reported as an error.
			BindingMemberInfo bmi = this.bindingMembers[subItemIndex];
			PropertyDescriptor prop = (!string.IsNullOrEmpty(bmi.BindingField))
				? properties.Find(bmi.BindingField, false) : null;
			if (prop == null)
			{
				throw new InvalidOperationException(string.Format(EmbeddedStrings.LookupString(27737), bmi.BindingField));
			}
			prop.SetValue(item, value);

			// Return string value
			return this.FormatDataValue(item, subItemIndex, prop);
		}

		// Creates item using current source data manager and current display members
		/**
Called by BetterListView to create new item when needed.
		*/
		protected virtual BetterListViewItem DataCreateItem(CurrencyManager currentDataManager,
			BindingMemberInfo[] currentDisplayMembers, int index)
		{
			// Get property values
			object item = currentDataManager.List[index];
			PropertyDescriptorCollection properties = currentDataManager.GetItemProperties();
			// One text per display member, so the item gets as many subitems as there are binding
			// members.
			string[] subItemTexts = new string[currentDisplayMembers.Length];
			for (int i = 0; i < currentDisplayMembers.Length; i++)
			{
				BindingMemberInfo bmi = currentDisplayMembers[i];
				PropertyDescriptor prop = (!string.IsNullOrEmpty(bmi.BindingField))
					? properties.Find(bmi.BindingField, false) : null;
				subItemTexts[i] = this.FormatDataValue(item, i, prop);
			}

			// Create item
			return new BetterListViewItem(subItemTexts);
		}

		/**
Called by BetterListView to save subitem text to data source.
		*/
		protected virtual void DataUpdateSubItemToSource(CurrencyManager currentDataManager,
			BindingMemberInfo[] currentDisplayMembers, BetterListViewSubItem subItem)
		{
			// The suppression flag is set inside the try, so the finally always clears it, even
			// when conversion or SetValue throws. While it is set, HandleListChanged ignores the
			// ListChanged raised by this write, so the edited subitem is not rebuilt under the
			// editor.
			try
			{
				// If updating from SubItem.Text change, ignore reverse updating to SubItem.Text
				this.dataUpdateSuppressed = true;

				// Get info
				string bf = currentDisplayMembers[subItem.Index].BindingField;
				bool useField = !string.IsNullOrEmpty(bf);
				PropertyDescriptor prop = null;
				Type type;
				TypeConverter conv;
				if (useField)
				{
					prop = currentDataManager.GetItemProperties().Find(bf, false);
					type = prop.PropertyType;
					conv = prop.Converter;
				}
				else
				{
					object item = currentDataManager.List[subItem.Item.Index];
					type = item.GetType();
					conv = TypeDescriptor.GetConverter(item);
				}
				if (conv == null)
				{
					throw new InvalidOperationException(string.Format(EmbeddedStrings.LookupString(27752), type.FullName));
				}

				// Update data item
				try
				{
					// With a binding field, the converted text is written to that property.
					// Without one, the whole list element is replaced by the converted text. If
					// the converter cannot read strings, nothing is written and no error is
					// raised.
					if (useField)
					{
						if ((prop.Converter != null) && prop.Converter.CanConvertFrom(typeof(string)))
						{
							prop.SetValue(currentDataManager.List[subItem.Item.Index],
								prop.Converter.ConvertFromString(subItem.Text));
						}
					}
					else
					{
						if (conv.CanConvertFrom(typeof(string)))
						{
							currentDataManager.List[subItem.Item.Index] =
								conv.ConvertFromString(subItem.Text);
						}
					}
				}
				catch (Exception x)
				{
					// Any conversion or write failure is rethrown as InvalidOperationException
					// naming the type and the text, with the original as the inner exception.
					throw new InvalidOperationException(string.Format(EmbeddedStrings.LookupString(28123), type.FullName, subItem.Text), x);
				}
			}
			finally
			{
				this.dataUpdateSuppressed = false;
			}
		}

		/**
Raises the BindingContextChanged event.
		*/
		protected override void OnBindingContextChanged(EventArgs e)
		{
			// Set data source and display member based on DataSource and DisplayMember properties
			this.RebindData(this.dataSource, this.dataBindingMemberInfo, true);

			// Call inherited
			base.OnBindingContextChanged(e);
		}

		/// <summary>
		/// Reentrancy guard. isRebinding is raised while rebinding and cleared in finally, so a
		/// nested call made while the rebind runs, for example from DataSourceChanged or
		/// ListChanged handlers, returns at once instead of rebinding again.
		/// </summary>
		private void RebindData(object newSource, BindingMemberInfo newDisplayMember, bool forceUpdate)
		{
			// Check preconditions
			if (this.isRebinding)
			{
				return;
			}

			// Check whether source changed
			bool sourceChanged = (!object.ReferenceEquals(this.dataSource, newSource));

			// Check whether binding members changed
			bool membersChanged = false;
			BindingMemberInfo[] newMembers = this.BuildBindingMembers(newDisplayMember);
			if (this.bindingMembers.Length != newMembers.Length)
			{
				membersChanged = true;
			}
			else
			{
				for (int i = 0; i < newMembers.Length; i++)
				{
					// A change in any column's binding counts as a member change and forces a
					// reload.
					if (this.bindingMembers[i] != newMembers[i])
					{
						membersChanged = true;
						break;
					}
				}
			}
			if (membersChanged)
			{
				this.bindingMembers = newMembers;
			}

			try
			{
				// Check conditions
				if ((forceUpdate) || (sourceChanged) || (membersChanged))
				{
					this.isRebinding = true;

					// Save previous source
					var previousAsList = ((this.dataManager != null) ? this.dataManager.List : null);
					bool oldWasNull = (this.dataManager == null);

					// Unsubscribe events of class members
					this.UnhookDataSourceEvents();

					// Initialize new current data context
					this.dataSource = newSource;
					this.dataBindingMemberInfo = newDisplayMember;
					this.HookDataSourceEvents();

					// Get data manager for new data source
					if (this.isBindingActive)
					{
						// The manager is taken from BindingContext by the first member's
						// BindingPath. A null or DBNull source, or no BindingContext, leaves the
						// control without a manager.
						var newDataManager = ((newSource != null) && (this.BindingContext != null) && (newSource != DBNull.Value)
							? (CurrencyManager)this.BindingContext[newSource, newMembers[0].BindingPath] : null);
						// Handlers move only when the manager instance changes, so one manager
						// never gets a second subscription.
						if (!object.ReferenceEquals(this.dataManager, newDataManager))
						{
							if (this.dataManager != null)
							{
								this.dataManager.ListChanged -= new ListChangedEventHandler(this.OnDataListChanged);
								this.dataManager.PositionChanged -= new EventHandler(this.OnDataPositionChanged);
							}
							this.dataManager = newDataManager;
							if (this.dataManager != null)
							{
								this.dataManager.ListChanged += new ListChangedEventHandler(this.OnDataListChanged);
								this.dataManager.PositionChanged += new EventHandler(this.OnDataPositionChanged);
							}
						}

						// Load data
						if (this.dataManager != null)
						{
							if (sourceChanged || membersChanged || forceUpdate)
							{
								// A forced update on its own reloads only when the manager now
								// exposes a different list instance or there was no manager
								// before. A change of source or members always reloads.
								if (sourceChanged || membersChanged ||
									(forceUpdate && ((!object.ReferenceEquals(previousAsList, this.dataManager.List)) || oldWasNull)))
								{
									this.HandleListChanged(ListChangedType.PropertyDescriptorChanged, -1);
								}
							}
						}
					}
				}

				// Call inherited methods which notifies the changed read-only properties
				if (sourceChanged)
				{
					this.OnDataSourceChanged(EventArgs.Empty);
				}
				if (membersChanged)
				{
					this.OnDisplayMemberChanged(EventArgs.Empty);
				}
			}
			finally
			{
				this.isRebinding = false;
			}
		}

		private BindingMemberInfo[] BuildBindingMembers(BindingMemberInfo singleDisplayMember)
		{
			// The result always has at least one entry. The first column's binding is used only
			// when it names a member, otherwise singleDisplayMember. Example: three columns with
			// an empty first binding give [singleDisplayMember, col1, col2]; no columns give
			// [singleDisplayMember].
			BindingMemberInfo[] currentDisplayMembers = new BindingMemberInfo[Math.Max(this.Columns.Count, 1)];
			currentDisplayMembers[0] = ((this.Columns.Count != 0) && (!string.IsNullOrEmpty(this.Columns[0].DisplayMemberBinding.BindingMember)))
				? this.Columns[0].DisplayMemberBinding : singleDisplayMember;
			for (int i = 1; i < this.Columns.Count; i++)
			{
				currentDisplayMembers[i] = this.Columns[i].DisplayMemberBinding;
			}
			return currentDisplayMembers;
		}

		private void HookDataSourceEvents()
		{
			// If source component is not initialized, get notified at the end of its initialization
			var componentSource = this.dataSource as IComponent;
			// Disposal of a component source rebinds to null, which drops the manager and its
			// event handlers.
			if (componentSource != null)
			{
				componentSource.Disposed += new EventHandler(this.OnDataSourceDisposed);
			}
			// A source that is still initializing is waited for. Its Initialized event triggers a
			// forced rebind once it completes.
			var initializableSource = this.dataSource as ISupportInitializeNotification;
			if ((initializableSource != null) && (!initializableSource.IsInitialized))
			{
				initializableSource.Initialized += new EventHandler(this.OnDataSourceInitialized);
				this.initializedHandlerAttached = true;
			}
			// Data is loaded only from a source that has finished its initialization.
			this.isBindingActive = ((initializableSource == null) || initializableSource.IsInitialized);
		}

		private void UnhookDataSourceEvents()
		{
			var componentSource = this.dataSource as IComponent;
			if (componentSource != null)
			{
				componentSource.Disposed -= new EventHandler(this.OnDataSourceDisposed);
			}
			var initializableSource = this.dataSource as ISupportInitializeNotification;
			if ((initializableSource != null) && (this.initializedHandlerAttached))
			{
				initializableSource.Initialized -= new EventHandler(this.OnDataSourceInitialized);
				this.isBindingActive = false;
			}
		}

		//Called when item in data source changes
		private void HandleListChanged(ListChangedType listChangedType, int newIndex)
		{
			// Check preconditions
			if (this.dataUpdateSuppressed || this.dataManager == null)
			{
				return;
			}

			// Item(s) are added, changed or removed
			switch (listChangedType)
			{
				// Only newIndex reaches here, so a move cannot be patched in place and all items
				// are rebuilt.
				case ListChangedType.Reset:
				case ListChangedType.ItemMoved:
					this.RebuildItemsFromData();
					break;
				case ListChangedType.ItemAdded:
					try
					{
						Items.BeginUpdate();
						Items.Insert(newIndex, this.DataCreateItem(this.dataManager,
							this.bindingMembers, newIndex));
					}
					finally
					{
						Items.EndUpdate();
					}
					break;
				case ListChangedType.ItemChanged:
					try
					{
						Items.BeginUpdate();
						// Indexes outside the current items are ignored rather than throwing.
						if ((newIndex >= 0) && (newIndex < Items.Count))
						{
							Items[newIndex] = this.DataCreateItem(this.dataManager,
								this.bindingMembers, newIndex);
						}
					}
					finally
					{
						Items.EndUpdate();
					}
					break;
				case ListChangedType.ItemDeleted:
					try
					{
						Items.BeginUpdate();
						if ((newIndex >= 0) && (newIndex < Items.Count))
						{
							Items.RemoveAt(newIndex);
						}
					}
					finally
					{
						Items.EndUpdate();
					}
					break;
				// Any other change type, including PropertyDescriptorChanged sent by RebindData,
				// rebuilds columns (when DataBindColumns is set) and then items. Columns come
				// first so that items are built against the new binding members.
				default:
					try
					{
						this.BeginUpdate();
						if (this.DataBindColumns)
						{
							this.RebuildColumnsFromData();
						}
						this.RebuildItemsFromData();
					}
					finally
					{
						this.EndUpdate();
					}
					break;
			}

			// Update position
			if (this.DataBindPosition)
			{
				this.SelectItemAtDataPosition();
			}
		}

		private void RebuildColumnsFromData()
		{
			if (this.dataUpdateSuppressed || this.dataManager == null)
			{
				return;
			}
			try
			{
				// While set, the rebuild methods and HandleListChanged return early, so replacing
				// columns does not start a nested rebuild.
				this.dataUpdateSuppressed = true;
				this.BeginUpdate();
				this.Columns.BeginUpdate();
				// New columns are collected first and swapped in with Clear and AddRange inside
				// one update.
				BetterListViewColumnHeaderCollection columns = new BetterListViewColumnHeaderCollection();
				foreach (PropertyDescriptor pd in this.dataManager.GetItemProperties())
				{
					var column = new BetterListViewColumnHeader(pd.DisplayName);
					column.DisplayMember = pd.Name;
					column.Name = pd.Name;
					columns.Add(column);
				}
				this.Columns.Clear();
				this.Columns.AddRange(columns);
				// Binding members are rebuilt from the new columns. The previous first member is
				// kept as the fallback for a first column without a member.
				this.bindingMembers = this.BuildBindingMembers(this.bindingMembers[0]);
			}
			finally
			{
				this.Columns.EndUpdate();
				this.EndUpdate();
				this.dataUpdateSuppressed = false;
			}
		}

		private void RebuildItemsFromData()
		{
			if (this.dataUpdateSuppressed || this.dataManager == null)
			{
				return;
			}
			try
			{
				this.BeginUpdate();
				this.Items.BeginUpdate();

				// Update all items
				var count = this.dataManager.Count;
				// Items are created before the old ones are cleared, so the list is replaced in
				// one AddRange.
				BetterListViewItem[] items = new BetterListViewItem[count];
				for (int i = 0; i < this.dataManager.Count; i++)
				{
					items[i] = this.DataCreateItem(this.dataManager, this.bindingMembers, i);
				}
				this.Items.Clear();
				this.Items.AddRange(items);
			}
			finally
			{
				// Ended here so that a throwing DataCreateItem does not leave Items in update mode.
				this.Items.EndUpdate();
				this.EndUpdate();
				this.dataUpdateSuppressed = false;
			}
		}

		private void ApplyElementChangeToData(BetterListViewElementCollectionChangeInfo changeInfo)
		{
			if (this.dataUpdateSuppressed || this.dataManager == null)
			{
				return;
			}

			// Position is equal to selected index
			var changeType = changeInfo.ChangeType;
			// Only Remove and Sort are mirrored to the data source. Add and Set throw, and other
			// change types are ignored.
			switch (changeType)
			{
				// Elements were added
				case BetterListViewElementCollectionChangeType.Add:
					throw new InvalidOperationException(EmbeddedStrings.LookupString(28061));
				case BetterListViewElementCollectionChangeType.Remove:
					List<int> indexes = new List<int>(changeInfo.Elements.Values);
					indexes.Sort();
					// Indexes are sorted and removed from highest to lowest, so each removal
					// leaves the remaining lower indexes valid. Example: removing {1, 3} deletes 3
					// first, then 1.
					for (int i = indexes.Count - 1; i >= 0; i--)
					{
						this.dataManager.RemoveAt(indexes[i]);
					}
					break;
				case BetterListViewElementCollectionChangeType.Sort:
					// Binding is suspended while the list is rewritten slot by slot and resumed
					// once the rewrite is complete.
					this.dataManager.SuspendBinding();
					int editPosition = this.dataManager.Position;
					var newIndexByOldIndex = new Dictionary<int, int>();
					// Elements maps each moved item to its old index, and newIndexByOldIndex maps old index
					// to new index (item.Index after the sort). Rows not in the map keep their
					// slot. Example: old 0 now at 2 and old 2 now at 0 give items[2] = list[0] and
					// items[0] = list[2].
					foreach (var kvp in changeInfo.Elements)
					{
						var item = kvp.Key;
						var oldIndex = kvp.Value;
						newIndexByOldIndex.Add(oldIndex, item.Index);
					}
					var list = this.dataManager.List;
					var items = new object[list.Count];
					for (int i = 0; i < list.Count; i++)
					{
						if (newIndexByOldIndex.ContainsKey(i))
						{
							items[newIndexByOldIndex[i]] = list[i];
						}
						else
						{
							items[i] = list[i];
						}
					}
					for (int i = 0; i < list.Count; i++)
					{
						list[i] = items[i];
					}
					// The current row follows its item. If the row at Position was moved, Position
					// takes that item's new index. Otherwise Position is left as it is. -1 means
					// no current row.
					if (editPosition != -1)
					{
						if (newIndexByOldIndex.ContainsKey(editPosition))
						{
							this.dataManager.Position = newIndexByOldIndex[editPosition];
						}
					}
					this.dataManager.ResumeBinding();
					break;
				case BetterListViewElementCollectionChangeType.Set:
					throw new InvalidOperationException(EmbeddedStrings.LookupString(28073));
			}
			return;
		}

		private void SelectItemAtDataPosition()
		{
			if ((!this.DataBindPosition) || (this.dataUpdateSuppressed))
			{
				return;
			}
			if ((this.dataManager == null) || (this.dataManager.Position == -1))
			{
				return;
			}
			if (this.Items.Count == 0)
			{
				return;
			}
			try
			{
				// Suppression keeps this selection change from flowing back into
				// SyncDataPositionToSelection and writing Position again.
				this.dataUpdateSuppressed = true;

				// Position is equal to selected index
				var selectedItemIndex = Math.Min(Math.Max(this.dataManager.Position, 0), this.Items.Count - 1);
				var selectedItems = new BetterListViewItem[] { this.Items[selectedItemIndex] };
				var newSelection = new SelectionState(this.CollectGroups(selectedItems), selectedItems, selectedItems[0]);
				this.UpdateFocusedItem(new SelectionTarget(selectedItems[0], 0), BetterListViewSelectionChangeMode.DataBinding);
				this.UpdateSelection(newSelection, BetterListViewSelectionChangeMode.DataBinding);

				// Ensure visible
				this.EnsureVisible(selectedItems[0].Index);
			}
			finally
			{
				this.dataUpdateSuppressed = false;
			}
			return;
		}

		private void SyncDataPositionToSelection()
		{
			if (this.dataUpdateSuppressed)
			{
				return;
			}
			if (this.dataManager == null)
			{
				return;
			}
			try
			{
				this.dataUpdateSuppressed = true;
				if (this.DataBindPosition)
				{
					if (this.dataManager != null)
					{
						if (this.selectedIndices.Count != 0)
						{
							// Only the first selected index drives Position. It is assigned only
							// when different, so PositionChanged is not raised for no change.
							if (this.dataManager.Position != this.selectedIndices[0])
							{
								this.dataManager.Position = this.selectedIndices[0];
							}
						}
					}
				}
			}
			finally
			{
				this.dataUpdateSuppressed = false;
			}
		}

		private string FormatDataValue(object item, int propertyIndex, PropertyDescriptor prop)
		{
			// Get string value of current data manager item
			object value = ((prop != null) ? prop.GetValue(item) : null);
			// Fallback order: property converter, then ToString, then, for column 0 with no value,
			// the converter of the whole item (a list of plain values bound without a field). A
			// null in any other column shows as an empty string.
			if ((prop != null) && (prop.Converter != null) && (value != null))
			{
				return prop.Converter.ConvertToString(value);
			}
			else if (value != null)
			{
				return value.ToString();
			}
			else if (propertyIndex == 0)
			{
				return TypeDescriptor.GetConverter(item).ConvertToString(item);
			}
			else
			{
				return string.Empty;
			}
		}

		#endregion

		#region Event delegations

		private void OnDataSourceInitialized(object sender, EventArgs e)
		{
			// Forced rebind with the same source, so the load deferred during initialization
			// happens now.
			this.RebindData(this.dataSource, this.dataBindingMemberInfo, true);
		}

		private void OnDataSourceDisposed(object sender, EventArgs e)
		{
			this.RebindData(null, new BindingMemberInfo(string.Empty), true);
		}

		private void OnDataListChanged(object sender, ListChangedEventArgs e)
		{
			this.HandleListChanged(e.ListChangedType, e.NewIndex);
		}

		private void OnDataPositionChanged(object sender, EventArgs e)
		{
			this.SelectItemAtDataPosition();
		}

		#endregion

		#region Methods

		/**
Gets BetterListView address at specified drop location.

insertLocation: the insertion location.

Return value: BetterListView item address.
		*/
		public BetterListViewAddress GetAddressFromLocation(BetterListViewInsertionLocation insertionLocation)
		{
			// Check parameter
			if (insertionLocation.IsEmpty)
			{
				return null;
			}

			// Dropping on a group targets its first item, or the group itself when it has no
			// items.
			if (insertionLocation.Address.IsGroup)
			{
				// Address points definitely to an existing group
				BetterListViewGroup destinationGroup = this.GetGroupFromAddress(insertionLocation.Address, true);

				BetterListViewAddress address;
				if (destinationGroup != null)
				{
					var items = destinationGroup.GetAllItems(this);
					// If there are no items belonging to destination group,
					//   after-insert address is the group itself.
					// If there is at least one item belonging to destination group,
					//   after-insert address is the address of the first item
					address = (items.Count == 0)
						? destinationGroup.Address : items[0].Address;
				}
				else
				{
					address = null;
				}
				return address;
			}
			else
			{
				switch (insertionLocation.DropPart)
				{
					// Before item
					case BetterListViewDropPart.Before:
						return insertionLocation.Address;

					// After item
					case BetterListViewDropPart.After:
						// Use dragged over item address as begin address from which to find destination item
						BetterListViewItem destinationItem = this.GetItemFromAddress(insertionLocation.Address);
						// If item was not found, no change was made to address and position
						if (destinationItem == null)
						{
							return null;
						}
						// If level was specified, change destination item to be the ancestor of
						//   destination item on specified level
						if (insertionLocation.Level != -1)
						{
							while (insertionLocation.Level < destinationItem.Level)
							{
								// Move to this item's parent item
								destinationItem = destinationItem.Parent;
							}
						}
						// If destination item has a parent item, set after-insert address to
						//   next of destination item
						if (destinationItem.Parent != null)
						{
							// Return next of destination item based on address of its parent
							return new BetterListViewAddress(destinationItem.Index + 1, destinationItem.Parent.Address);
						}
						else
						{
							// Return next of destination item based on address of its group
							var isGroup = (destinationItem.Group != null);
							// Example: a destination at index 2 with no parent gives index 3 under
							// its group's address, or under null when the item has no group.
							return new BetterListViewAddress(destinationItem.Index + 1, isGroup ? destinationItem.Group.Address : null);
						}

					// Inside item
					case BetterListViewDropPart.Inside:
						// Inside inserts as the first child of the target.
						return new BetterListViewAddress(0, insertionLocation.Address);

					// On item
					case BetterListViewDropPart.On:
						return insertionLocation.Address;

					// Invalid drop location
					default:
						throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(28005), insertionLocation.DropPart));
				}
			}
		}

		/**
Gets group that contains item with specified address, or null if group or item is not found.
		
address: the address of group.

Return value: BetterListView group that starts at specified address.
		*/
		public BetterListViewGroup GetGroupFromAddress(BetterListViewAddress address)
		{
			Guard.RequireNotNull(address, EmbeddedStrings.LookupString(27931));
			return GetGroupFromAddress(address, false);
		}

		/**
Gets item at specific address or null if the item is not found.

address: the address of item.

Return value: BetterListView item at specified address.
		*/
		public BetterListViewItem GetItemFromAddress(BetterListViewAddress address)
		{
			// Check parameter
			Guard.RequireNotNull(address, EmbeddedStrings.LookupString(27931));
			if (address.IsGroup)
			{
				return null;
			}

			// Parse address
			int index;
			Stack<int> addressIndexes;
			address.Parse(out index, out addressIndexes);

			// Get root item
			index = addressIndexes.Pop();
			if (index < 0 || index >= this.Items.Count)
			{
				return null;
			}
			BetterListViewItem item = this.Items[index];

			// Get subsequent items
			while (addressIndexes.Count != 0)
			{
				index = addressIndexes.Pop();
				// An out-of-range index at any level returns null rather than throwing.
				if (index < 0)
				{
					return null;
				}
				else if (index >= item.ChildItems.Count)
				{
					return null;
				}
				item = item.ChildItems[index];
			}

			// Return found item
			return item;
		}

		/**
Returns insertion location at specified point in screen coordinates, or an empty insertion location if not applicable.
		*/
		public BetterListViewInsertionLocation GetDropInfo(int x, int y, bool insertionEffect)
		{
			// Get drop location
			Point dropLocation = PointToClient(new Point(x, y));

			// First, check whether there is a group and drop location is in group's item area
			BetterListViewGroup group = this.GetGroupAt(dropLocation);
			// The group area takes precedence over items. An expanded group with items targets the
			// spot before its first item; otherwise the drop goes inside the group.
			if (group != null)
			{
				ReadOnlyCollection<BetterListViewItem> groupItems = group.GetAllItems(this);
				if (group.IsExpanded && groupItems.Count != 0)
				{
					return new BetterListViewInsertionLocation(groupItems[0].Address,
						BetterListViewDropPart.Before, 0);
				}
				else
				{
					return new BetterListViewInsertionLocation(group.Address, BetterListViewDropPart.Inside);
				}
			}

			// Get whether items are vertical
			bool directionVertical = this.LayoutItemsCurrent.DirectionVertical;

			BetterListViewItem item;
			BetterListViewHitPart part;

			// Second, if insertion effect, insert effect where hit item is found, else return empty insertion location
			if (insertionEffect)
			{
				this.ResolveHitPart(dropLocation, true, true, out item, out part);
				if (item == null)
				{
					return BetterListViewInsertionLocation.Empty;
				}

				// In detail view, if hit item is last child item of its parent, and
				//   drop location is horizontally left of its bounds and
				//   vertically in the bottom, hit item should be the nearest parent item
				if (this.View == BetterListViewView.Details)
				{
					// The hit item is the last child, the pointer is left of its bounds, and the
					// pointer is in its bottom part. The loop walks up parents while the pointer
					// is still left of the parent's bounds, lowering the level each step and
					// stopping at level 0. Example: a level-2 child with the pointer left of its
					// parent's left edge yields level 0. The address stays the hit item's; the
					// level makes GetAddressFromLocation climb to the ancestor.
					Point offset = this.ItemPositionOffset;
					var bounds = (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)item).LayoutBounds.Clone();
					bounds.Offset(offset);
					if ((item.Parent != null) &&
						(item.Index == item.OwnerCollection.Count - 1) &&
						(dropLocation.X < bounds.BoundsOuterExtended.Left) &&
						((part & BetterListViewHitPart.Bottom) == BetterListViewHitPart.Bottom))
					{
						BetterListViewDropPart dropPart = BetterListViewDropPart.After;
						int level = item.Level;
						BetterListViewItem ancestor = item;
						while (true)
						{
							level--;
							ancestor = ancestor.Parent;
							var ancestorBounds = (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)ancestor).LayoutBounds.Clone();
							ancestorBounds.Offset(offset);
							if ((dropLocation.X >= ancestorBounds.BoundsOuterExtended.Left) || (level <= 0))
							{
								break;
							}
						}
						return new BetterListViewInsertionLocation(item.Address, dropPart, level);
					}
				}

				// Return normal result
				return new BetterListViewInsertionLocation(item.Address,
					this.GetDropPart(directionVertical, part), item.Level);
			}

			// Third, find and return drop target item
			this.GetItemAt(dropLocation, out item, out part);
			if (item != null)
			{
				return new BetterListViewInsertionLocation(item.Address, BetterListViewDropPart.On, item.Level);
			}

			// Fourth, drop location is in empty client area: return empty insertion location
			return BetterListViewInsertionLocation.Empty;
		}

		#endregion

		#region Overridden methods
		/**
Called when the object is dragged into BetterListView.
		*/
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			// In design mode, return
			if ((this.DesignMode) || (this.ReadOnly))
			{
				return;
			}

			try
			{
				// Set state
				var state = this.InteractionState;
				state.State = BetterListViewState.ItemDrag;

				BetterListViewItemDragData dragData;
				if ((drgevent.Data is DataObject) && (drgevent.Data.GetDataPresent(typeof(BetterListViewItemDragData))))
				{
					dragData = (BetterListViewItemDragData)drgevent.Data.GetData(typeof(BetterListViewItemDragData));
				}
				else
				{
					dragData = null;
				}
				var sameSource = (dragData != null) &&
					(dragData.DragSourceID.Equals(this.DragSourceID, StringComparison.Ordinal));
				DragMode dragMode;
				// Reorder needs reordering enabled and data from this same control (ordinal
				// DragSourceID match). The same source otherwise gives Internal. Anything else,
				// including text or files, is External with an empty item collection.
				if ((this.ItemReorderMode != BetterListViewItemReorderMode.None) && (dragData != null) && sameSource)
				{
					// Sortable
					dragMode = DragMode.InternalItems;
				}
				else
				{
					// Drag-drop within the same control or among different controls
					dragMode = (sameSource ? DragMode.Internal : DragMode.External);
				}
				if (dragData != null)
				{
					state.DragDropData = new DragInfo(dragMode, dragData.Items);
				}
				else
				{
					// Text or file drag-drop
					state.DragDropData = new DragInfo(dragMode, new BetterListViewItemCollection());
				}
				this.SetInteractionState(state);

				// If dragged over item has changed, scroll
				this.UpdateHitTest(this.HitTest());
				this.UpdateDragOver(drgevent);
				this.RefreshView();

				// Raise on item drag enter
				base.OnDragEnter(drgevent);
			}
			catch (Exception x)
			{
				// Exceptions do not leave the drag handler. They go to OnDragDropException, and
				// the dialog is shown only if ShowExceptionDialog is still set afterwards.
				var args = new BetterListViewDragDropExceptionEventArgs(x);
				this.OnDragDropException(args);
				if (args.ShowExceptionDialog)
				{
					ShowDragDropError(x);
				}
			}
		}

		/**
Called when the object is dragged over BetterListView.
		*/
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			// In design mode, return
			if ((this.DesignMode) || (this.ReadOnly))
			{
				return;
			}

			try
			{
				this.UpdateDragOver(drgevent);

				var location = PointToClient(new Point(drgevent.X, drgevent.Y));

				// If data is dragged from a BetterListView control, raise special event
				if ((drgevent.Data is DataObject) && (drgevent.Data.GetDataPresent(typeof(BetterListViewItemDragData))))
				{
					OnItemDrag(new BetterListViewItemDragEventArgs(
						(BetterListViewItemDragData)drgevent.Data.GetData(typeof(BetterListViewItemDragData)), location));
				}

				// Store item dragged over
				BetterListViewElementBase hitElement = this.GetItemAt(location);
				if (hitElement == null)
				{
					hitElement = this.GetGroupAt(location);
				}
				// The target element and the auto-expand timer are updated only when the hovered
				// element changes, so the timer keeps running while the pointer stays over one
				// element.
				if (!object.ReferenceEquals(hitElement, this.InteractionState.DragDropData.TargetElement))
				{
					// Save dragged over element
					var state = this.InteractionState;
					state.DragDropData = new DragInfo(
						state.DragDropData.Mode, state.DragDropData.Items, hitElement);
					this.SetInteractionState(state);
					this.RestartAutoExpandTimer();
				}

				this.UpdateHitTest(this.HitTest());
				this.RefreshView();

				// Raise event OnItemDragOver
				base.OnDragOver(drgevent);
			}
			catch (Exception x)
			{
				var args = new BetterListViewDragDropExceptionEventArgs(x);
				this.OnDragDropException(args);
				if (args.ShowExceptionDialog)
				{
					ShowDragDropError(x);
				}
			}
		}

		#endregion
	}

	#endregion
}
