/*
 * Exposes the list view's behavior settings and its read-only view-state queries. Most setters
 * return early when the value is unchanged, store the new value, then call Invalidate with a level
 * and flags before RefreshView. How much work is asked for depends on the change: Draw alone for
 * looks-only settings, MeasureElements when element sizes change, and Setup when the set of shown
 * elements changes. The Reset and ShouldSerialize method pairs follow the Windows Forms designer
 * naming convention, so the designer writes a property only when it differs from the default its
 * Reset method restores. The Bottom properties turn the last index of the visible column, group
 * and item ranges into elements or indices, with null or -1 when nothing is visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser {
	public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem> {
        /// <summary>
        /// Get-only, so callers change groups through the collection; the Content serialization
        /// setting makes the designer write the collection's members rather than assign a new
        /// collection.
        /// </summary>
        [Category("Behavior")]
		[Description("Collection of BetterListView groups")]
		[Localizable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[MergableProperty(false)]
		public BetterListViewGroupCollection Groups {
			get {
				return groupCollection;
			}
		}
        /// <summary>
        /// Get-only like Groups; the designer serializes the items held in itemCollection rather
        /// than replacing the collection.
        /// </summary>
        [Category("Behavior")]
		[Description("Collection of BetterListView items")]
		[Localizable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[MergableProperty(false)]
		public BetterListViewItemCollection Items {
			get {
				return itemCollection;
			}
		}

		[Category("Behavior")]
		[Description("Gets or sets appearance and behavor of column headers")]
		[DefaultValue(BetterListViewHeaderStyle.Clickable)]
		public BetterListViewHeaderStyle HeaderStyle {
			get { return headerStyle; }
			set {
				if ((headerStyle==value))
					return;
				BetterListViewHeaderStyle oldValue=headerStyle;
				headerStyle=value;
				// Going to or from None uses the heavier Setup level. A switch between two
				// non-None styles only re-measures elements. For example, Clickable to None runs
				// Setup, while a switch between two other styles does not.
				if ((oldValue==BetterListViewHeaderStyle.None || value==BetterListViewHeaderStyle.None))
					Invalidate(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				else
					Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}
        [DefaultValue(true)]
		[Description("Hide selection when the control loses focus")]
		[Category("Behavior")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HideSelection {
			get { return (HideSelectionMode==BetterListViewHideSelectionMode.Hide); }
			// A boolean view over HideSelectionMode: true means Hide, and any other mode reads as
			// false. Setting false while the mode is already some non-Hide mode returns early, so
			// that mode is kept rather than replaced by AlwaysHighlight.
			set {
				if ((HideSelection==value))
					return;
		        hideSelectionMode=((!value) ? (BetterListViewHideSelectionMode.AlwaysHighlight): (BetterListViewHideSelectionMode.Hide));
                // Only the selection's appearance changes, so a redraw without re-layout is
                // enough.
                Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                RefreshView();
			}
		}
		[Description("The item selection display mode when control loses focus")]
		[Category("Behavior")]
		public BetterListViewHideSelectionMode HideSelectionMode {
			get { return hideSelectionMode; }
			set {
				if ((hideSelectionMode==value))
					return;
				hideSelectionMode=value;
                Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}
		[DefaultValue(null)]
		[Category("Behavior")]
		[Description("Images to be displayed on items (common for all views)")]
		public ImageList ImageList {
			// The first non-null per-view entry becomes the candidate. Any later entry that is not
			// that same reference, null included, makes the result null. An empty dictionary also
			// yields null, so a non-null result means the per-view lists agree.
			get {
				ImageList commonList=null;
				foreach (ImageList viewList in imageListsByView.Values) {
					if (commonList==null)
						commonList=viewList;
					else if (!object.ReferenceEquals(commonList, viewList))
						return null;
				}
				return commonList;
			}
			// Assigns the same list, or null, for every value of the BetterListViewView
			// enumeration, one view at a time through SetImageListItems.
			set {
				foreach (BetterListViewView view in System.Enum.GetValues(typeof(BetterListViewView)))
					SetImageListItems(view, value);
			}
		}
		[Category("Behavior")]
		[DefaultValue(null)]
		[Description("Images to be displayed on column headers")]
		public ImageList ImageListColumns {
			get {
				return imageListColumns;
			}
			set {
				if ((object.ReferenceEquals(imageListColumns, value)))
					return;
				imageListColumns=value;
				// Without shown column headers the new list is only stored, because nothing on
				// screen uses it yet.
				if (ColumnHeadersShown)
				{
                    Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
					RefreshView();
				}
			}
		}
		[Description("Images to be displayed on groups")]
		[DefaultValue(null)]
		[Category("Behavior")]
		public ImageList ImageListGroups {
			get {
				return imageListGroups;
			}
			set {
				if ((object.ReferenceEquals(imageListGroups, value)))
					return;
				imageListGroups=value;
				// Groups that are not visible draw no images, so a redraw is requested only when
				// HasVisibleGroups is true.
				if (HasVisibleGroups)
				{
                    Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
					RefreshView();
				}
			}
		}
		[Description("Item Drag and Drop display mode when dragging data from another control")]
		[Category("Behavior")]
		public BetterListViewDragDropDisplay ItemDropDisplayExternal {
			get { return dragDropDisplay; }
			set {
				if ((value==dragDropDisplay))
					return;
				// Default is never stored; it becomes Highlight. The equality check runs before
				// this mapping. So setting Default while the value is already Highlight still
				// reassigns Highlight, clears the insertion mark and redraws.
				dragDropDisplay=((value!=BetterListViewDragDropDisplay.Default) ? value : (BetterListViewDragDropDisplay.Highlight));
				// Clearing the insertion mark ensures no indicator drawn under the previous
				// display mode stays on screen.
				insertionMark=BetterListViewInsertionMark.Empty;
				Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}
		[Description("Item Drag and Drop display mode when dragging data within control")]
		[Category("Behavior")]
		public BetterListViewDragDropDisplay ItemDropDisplayInternal {
			get { return insertionDisplay; }
			set {
				if ((value==insertionDisplay))
					return;
				// Default is stored as InsertionMark, the same value that
				// ResetItemDropDisplayInternal restores.
				insertionDisplay=((value!=BetterListViewDragDropDisplay.Default) ? value : (BetterListViewDragDropDisplay.InsertionMark));
				insertionMark=BetterListViewInsertionMark.Empty;
				Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}
		[Description("Item reordering mode")]
		[Category("Behavior")]
		public BetterListViewItemReorderMode ItemReorderMode {
			get { return itemReorderMode; }
			set {
				if ((itemReorderMode==value))
					return;
				itemReorderMode=value;
				// The reorder mode also controls whether the control accepts drops at all, so
				// AllowDrop is recomputed here.
				RefreshAllowDrop();
			}
		}
		[Category("Behavior")]
		[Description("Item reordering options")]
		[Editor(typeof(BetterListViewTypeEditor), typeof(UITypeEditor))]
		public BetterListViewItemReorderOptions ItemReorderOptions {
			get { return itemReorderOptions; }
			set {
				// Changing the options is refused with an exception while an item drag is in
				// progress. There is no equality shortcut and no redraw, so a valid assignment
				// only stores the value.
				InteractionState state=InteractionState;
				if ((state.State==BetterListViewState.ItemDrag))
					throw new InvalidOperationException(EmbeddedStrings.LookupString(27092));
				itemReorderOptions=value;
			}
		}
		[Category("Behavior")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Enable in-place item label editing")]
		[DefaultValue(false)]
		public bool LabelEdit {
			// Reads true if either the current state or the default state differs from
			// LabelEditStatus.None.
			get { return (labelEditCurrentState!=LabelEditStatus.None || (!((labelEditDefaultState==LabelEditStatus.None)))); }
			set {
				// Any label edit in progress is cancelled first, even when the new value equals
				// the current one.
				CancelLabelEdit(true);
                LabelEditStatus newState=((value) ? (LabelEditStatus.Enabled) : (LabelEditStatus.None));
				if ((labelEditCurrentState==newState))
					return;
				labelEditCurrentState=newState;
				// Turning editing off also clears the default state, so the getter, which checks
				// both states, reads false afterwards. Turning it on leaves the default state as
				// it was.
				if ((!value))
					labelEditDefaultState=LabelEditStatus.None;
                // Tells accessibility clients that the control's state changed, since label
                // editing changes what the control allows.
                AccessibilityNotifyClients(AccessibleEvents.StateChange, 0);
			}
		}
		[Description("Label editing activation method")]
		[Editor(typeof(BetterListViewTypeEditor), typeof(UITypeEditor))]
		[Category("Behavior")]
		public BetterListViewLabelEditActivation LabelEditActivation {
			get { return labelEditActivation; }
			set {
				// Any open edit is cancelled before the activation changes, even when the value is
				// the same.
				CancelLabelEdit(true);
				labelEditActivation=value;
			}
		}
		[DefaultValue(true)]
		[Description("Gets or sets default label editing action when label editing is ended by the control")]
		[Category("Behavior")]
		public bool LabelEditDefaultAccept {
			get { return labelEditDefaultAccept; }
			set { labelEditDefaultAccept=value; }
		}
		/// <summary>
		/// Internal read-only access to the two label-edit states that the LabelEdit getter
		/// combines.
		/// </summary>
		internal LabelEditStatus LabelEditCurrentState {
			get { return labelEditCurrentState; }
		}
		internal LabelEditStatus LabelEditDefaultState {
			get { return labelEditDefaultState; }
		}
		[Category("Behavior")]
		[Description("Maximum allowed automatic size of the column")]
		[DefaultValue(1024)]
		public int MaximumAutoSizeWidth {
			get { return maximumAutoSizeWidth; }
			set {
				// Negative widths are rejected with an exception; zero is accepted.
				Guard.RequireBoolTrue((value>=0), EmbeddedStrings.LookupString(25503));
				maximumAutoSizeWidth=value;
			}
		}
		[Description("Relative number of items to scroll for a single mouse wheel detent")]
		[Category("Behavior")]
		[DefaultValue(2f)]
		public float MouseWheelScrollExtent {
			get { return mouseWheelScrollExtent; }
			set {
				// The first guard rejects NaN and infinities, and the second rejects zero and
				// negatives. Any positive finite value, including fractions like 0.5, is stored.
				Guard.RequireFiniteFloat(value, EmbeddedStrings.LookupString(31908));
                Guard.RequireBoolTrue((value > 0f), EmbeddedStrings.LookupString(27012));
				mouseWheelScrollExtent=value;
			}
		}
		[Description("Allow multiple items to be selected")]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool MultiSelect {
			get { return multiSelect; }
			set {
				if ((multiSelect==value))
					return;
				multiSelect=value;
				// Turning multi-select on, or turning it off with at most one item selected,
				// changes nothing else.
				if (value || SelectedItemKeys.Count<=1)
					return;
				// With several items selected when multi-select is turned off, only
				// selectedItems[0] stays selected. For example, three selected items become one.
				SelectedItemKeys=new BetterListViewItem[] {selectedItems[0]};
			}
		}
		[DefaultValue(false)]
		[Description("The control does not accept keyboard and mouse input")]
		[Category("Behavior")]
		public bool ReadOnly {
			get { return readOnly; }
			set {
				if ((readOnly==value))
					return;
				// Input acceptance changes how the control is drawn but not its layout, so only
				// Draw is requested.
				readOnly=value;
                Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}
		[Description("Keyboard searching options")]
		[Category("Behavior")]
		public BetterListViewSearchSettings SearchSettings {
			get { return searchSettings; }
			// Stored as given, with no validation and no redraw.
			set { searchSettings=value; }
		}
		[Description("Period between searches after the user stopped typing (in milliseconds)")]
		[DefaultValue(1000)]
		[Category("Behavior")]
		public int SearchTimeoutDelay {
			get { return searchTimeoutDelay; }
			set {
				// Milliseconds; negatives throw, and zero is accepted.
				Guard.RequireBoolTrue((value>=0), EmbeddedStrings.LookupString(25503));
				searchTimeoutDelay=value;
			}
		}

        [Description("Show header of a default group")]
        [DefaultValue(true)]
		[Category("Behavior")]
		public bool ShowDefaultGroupHeader {
			get { return showDefaultGroupHeader; }
			set {
				if ((showDefaultGroupHeader==value))
					return;
				showDefaultGroupHeader=value;
				// When the header is hidden and the selection anchor sits on the default group,
				// focus is cleared, because that header is no longer shown.
				if ((!value))
				{
					SelectionTarget anchor=SelectionAnchor;
					if ((object.ReferenceEquals(anchor.Element, defaultGroup)))
						UpdateFocusedItem(SelectionTarget.Empty, BetterListViewSelectionChangeMode.UserCode);
				}
				((IBetterListViewStateElement)defaultGroup).OnStateChanged(ViewAction.Invalidate);
				foreach (BetterListViewGroup group in Groups)
					((IBetterListViewStateElement)group).OnStateChanged(ViewAction.Invalidate);
				Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
                RefreshView();
			}
		}
        [DefaultValue(false)]
		[Description("Show all groups (including the groups without items)")]
		[Category("Behavior")]
		public bool ShowEmptyGroups {
			get { return showEmptyGroups; }
			set {
				if ((showEmptyGroups==value))
					return;
				showEmptyGroups=value;
                // Whether empty groups appear changes which elements exist in the layout, so the
                // heavier Setup level is used.
                Invalidate(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Show expand buttons on groups")]
		public bool ShowGroupExpandButtons {
			get { return showGroupExpandButtonsFlag; }
			set {
				if ((showGroupExpandButtonsFlag==value))
					return;
				// Expand buttons change group header sizes, so elements are re-measured and
				// positioned again.
				showGroupExpandButtonsFlag=value;
                Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}
		[Description("Show groups containing items")]
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool ShowGroups {
			get { return showGroups; }
			set {
				if ((showGroups==value))
					return;
				showGroups=value;
				// Every item is told its state is invalid, because turning grouping on or off
				// changes where each item is placed. This enumerates the control itself through
				// its IEnumerable of items.
				foreach (BetterListViewItem item in this)
					((IBetterListViewStateElement)item).OnStateChanged(ViewAction.Invalidate);
                Invalidate(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}
		internal bool ToolTipsActive {
			get { return allowGroupCollapse; }
		}
		[DefaultValue(false)]
		[Description("Show ToolTips on items")]
		[Category("Behavior")]
		public bool ShowToolTips {
			// The tooltip flags below only store their value, with no redraw or validation.
			get { return showToolTips; }
			set { showToolTips=value; }
		}
		[DefaultValue(false)]
		[Description("Show ToolTips on column headers")]
		[Category("Behavior")]
		public bool ShowToolTipsColumns {
			get { return showToolTipsColumns; }
			set { showToolTipsColumns=value; }
		}
		[DefaultValue(false)]
		[Description("Show ToolTips on groups")]
		[Category("Behavior")]
		public bool ShowToolTipsGroups {
			get { return showToolTipsGroups; }
			set { showToolTipsGroups=value; }
		}
		[DefaultValue(false)]
		[Description("Show ToolTips on sub-items")]
		[Category("Behavior")]
		public bool ShowToolTipsSubItems {
			get { return showToolTipsSubItems; }
			set { showToolTipsSubItems=value; }
		}
		[DefaultValue(false)]
		[Description("Show sorted state, but do not physically sort items")]
		[Category("Behavior")]
		public bool SortVirtual {
			get { return sortVirtual; }
			set {
				if ((sortVirtual==value))
					return;
				sortVirtual=value;
				// Turning virtual sorting off while sort columns exist calls RefreshSortedItems so
				// items are physically ordered. Turning it on, or having an empty sort list,
				// causes no immediate work.
				if ((sortList.Count!=0 && ((!value))))
					RefreshSortedItems(false, false);
			}
		}
		[Description("Sub-item focus rectangle behavior")]
		[Category("Behavior")]
		public BetterListViewSubItemFocusBehavior SubItemFocusBehavior {
			get { return subItemFocusBehavior; }
			set {
				if ((subItemFocusBehavior==value))
					return;
				subItemFocusBehavior=value;
				// The new value is stored first. The focus may move back to the first column only
				// when the anchor sits on a sub-item column, meaning index above 0.
				SelectionTarget anchor=SelectionAnchor;
				int columnIndex=anchor.SubItemIndex;
				if ((columnIndex<=0))
					return;
				bool focusFirstColumn;
				// None always moves focus to column 0, and All keeps the sub-item focus. Any other
				// enum value throws. For example, with the anchor on column 2, choosing None moves
				// focus to that item's column 0, while All leaves it on column 2.
				switch (SubItemFocusBehavior) {
					case BetterListViewSubItemFocusBehavior.None:
						focusFirstColumn=true;
						break;
					case BetterListViewSubItemFocusBehavior.All:
						focusFirstColumn=false;
						break;
					// In Auto mode the outcome depends on the anchored item's own HasSubItemFocus flag.
					case BetterListViewSubItemFocusBehavior.Auto:
						focusFirstColumn=(!((BetterListViewItem)SelectionAnchor.Element).HasSubItemFocus);
						break;
					default:
						throw new ApplicationException(string.Format(EmbeddedStrings.LookupString(27538), SubItemFocusBehavior));
				}
				// When focus stays where it is, the method returns without RefreshView.
				if (!focusFirstColumn)
					return;
				UpdateFocusedItem(new SelectionTarget((BetterListViewItem)SelectionAnchor.Element, 0), BetterListViewSelectionChangeMode.PropertyChanged);
				RefreshView();
			}
		}
		[Description("ToolTip appearance and behavior options")]
		[Category("Behavior")]
		public BetterListViewToolTipOptions ToolTipOptions {
			get { return toolTipOptions; }
			set { toolTipOptions=value; }
		}

		/// <summary>
		/// Pairs with ShouldSerializeAllowDrop, which serializes AllowDrop only while allowDropSet
		/// is true.
		/// </summary>
		internal void ResetAllowDrop() {
			AllowDrop=false;
		}
		internal bool ShouldSerializeAllowDrop() {
			return allowDropSet;
		}
		/// <summary>
		/// The base AllowDrop is true when drop was requested explicitly or item reordering is
		/// enabled. For example, with allowDropSet false and a mode other than Disabled, drops are
		/// still accepted.
		/// </summary>
		void RefreshAllowDrop() {
			base.AllowDrop=(allowDropSet || ((ItemReorderMode!=BetterListViewItemReorderMode.Disabled)));
		}

		/// <summary>
		/// Each Reset method writes the default value that its matching ShouldSerialize method
		/// compares against. Changing one default without the other would make the designer write
		/// or drop the property wrongly.
		/// </summary>
		void ResetActivation() {
			Activation=ItemActivation.Standard;
		}
		void ResetAllowedDragEffects() {
			AllowedDragEffects=(DragDropEffects.Move|DragDropEffects.Scroll);
		}
		void ResetColumnReorderMode() {
			ColumnReorderMode=BetterListViewColumnReorderMode.Disabled;
		}
		/// <summary>
		/// The collection Reset methods clear their collection; their ShouldSerialize partners
		/// report true only when the collection has at least one member.
		/// </summary>
		void ResetColumns() {
			Columns.Clear();
		}
		void ResetContextMenuStripPlacement() {
			ContextMenuStripPlacement=BetterListViewContextMenuPlacement.Default;
		}
		void ResetGroupHeaderBehavior() {
			GroupHeaderBehavior=BetterListViewGroupHeaderBehavior.All;
		}
		void ResetGroups() {
			Groups.Clear();
		}
		void ResetHideSelectionMode() {
			HideSelectionMode=BetterListViewHideSelectionMode.Hide;
		}
		void ResetItemDropDisplayExternal() {
			ItemDropDisplayExternal=BetterListViewDragDropDisplay.Highlight;
		}
		void ResetItemDropDisplayInternal() {
			ItemDropDisplayInternal=BetterListViewDragDropDisplay.InsertionMark;
		}
		void ResetItemReorderMode() {
			ItemReorderMode=BetterListViewItemReorderMode.Disabled;
		}
		void ResetItemReorderOptions() {
			ItemReorderOptions=BetterListViewItemReorderOptions.None;
		}
		void ResetItems() {
			Items.Clear();
		}
		void ResetLabelEditActivation() {
			LabelEditActivation=BetterListViewLabelEditActivation.Default;
		}
		void ResetSearchSettings() {
			SearchSettings=defaultSearchSettings;
		}
		void ResetSubItemFocusBehavior() {
			SubItemFocusBehavior=BetterListViewSubItemFocusBehavior.Auto;
		}
		void ResetToolTipOptions() {
			ToolTipOptions=BetterListViewToolTipOptions.Default;
		}
		/// <summary>
		/// Each ShouldSerialize returns true only when the property differs from the value its
		/// Reset method restores, so unchanged defaults are not written.
		/// </summary>
		bool ShouldSerializeActivation() {
			return Activation != ItemActivation.Standard;
		}
		bool ShouldSerializeAllowedDragEffects() {
			return (!((AllowedDragEffects==(DragDropEffects.Move|DragDropEffects.Scroll))));
		}
		bool ShouldSerializeColumnReorderMode() {
			return (!((ColumnReorderMode==BetterListViewColumnReorderMode.Disabled)));
		}
		bool ShouldSerializeColumns() {
			return (!((Columns.Count==0)));
		}
		bool ShouldSerializeGroupHeaderBehavior() {
			return (!((GroupHeaderBehavior==BetterListViewGroupHeaderBehavior.All)));
		}
		bool ShouldSerializeGroups() {
			return (!((Groups.Count==0)));
		}
		bool ShouldSerializeHideSelectionMode() {
			return (!((HideSelectionMode==BetterListViewHideSelectionMode.Hide)));
		}
		bool ShouldSerializeItemDropDisplayExternal() {
			return (!((ItemDropDisplayExternal==BetterListViewDragDropDisplay.Highlight)));
		}
		bool ShouldSerializeItemDropDisplayInternal() {
			return (!((ItemDropDisplayInternal==BetterListViewDragDropDisplay.InsertionMark)));
		}
		bool ShouldSerializeItemReorderMode() {
			return (!((ItemReorderMode==BetterListViewItemReorderMode.Disabled)));
		}
		bool ShouldSerializeItemReorderOptions() {
			return (!((ItemReorderOptions==BetterListViewItemReorderOptions.None)));
		}
		bool ShouldSerializeItems() {
			return (!((Items.Count==0)));
		}
		bool ShouldSerializeLabelEditActivation() {
			return (!((LabelEditActivation==BetterListViewLabelEditActivation.Default)));
		}
		/// <summary>
		/// Compares with the same defaultSearchSettings value that ResetSearchSettings assigns.
		/// </summary>
		bool ShouldSerializeSearchSettings() {
			return SearchSettings != defaultSearchSettings;
		}
		bool ShouldSerializeSubItemFocusBehavior() {
			return (!((SubItemFocusBehavior==BetterListViewSubItemFocusBehavior.Auto)));
		}
		bool ShouldSerializeToolTipOptions() {
			return ToolTipOptions != BetterListViewToolTipOptions.Default;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BetterListViewColumnHeader BottomColumn {
			// Returns null while visibleColumnRange.IsEmpty is set. In that case BottomColumnIndex returns -1.
			get { return visibleColumnRange.IsEmpty ? null : columnHeaders[visibleColumnRange.Last]; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int BottomColumnIndex {
			// Yields -1 when BottomColumn is null, which happens when no column range is visible.
			get {
				BetterListViewColumnHeader column=BottomColumn;
				return ((column!=null)) ? column.Index : -1;
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BetterListViewGroup BottomGroup {
			// Besides an empty visible range, the result is also null when the last visible group
			// is the default group. So BottomGroupIndex returns -1 in both cases, even though a
			// group is shown.
			get {
				if (visibleGroupRange.IsEmpty)
					return null;
				BetterListViewGroup group=groupList[visibleGroupRange.Last];
				return object.ReferenceEquals(group, defaultGroup) ? null : group;
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int BottomGroupIndex {
			get {
				BetterListViewGroup group=BottomGroup;
				return ((group!=null)) ? group.Index : -1;
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BetterListViewItem BottomItem {
			// Returns null while visibleItemRange.IsEmpty is set, and BottomItemIndex then returns -1.
			get { return visibleItemRange.IsEmpty ? null : itemList[visibleItemRange.Last]; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int BottomItemIndex {
			// Yields -1 when no item range is visible; otherwise the index is taken from the item
			// itself.
			get {
				BetterListViewItem item=BottomItem;
				return ((item!=null)) ? item.Index : -1;
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool CheckBoxesVisible {
			// True for every CheckBoxes setting except Hide.
			get { return CheckBoxes!=BetterListViewCheckBoxes.Hide; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BetterListViewCheckedIndexCollection CheckedIndices {
			get { return checkedIndices; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BetterListViewCheckedItemCollection CheckedItems {
			get { return checkedItems; }
		}
	}
}
