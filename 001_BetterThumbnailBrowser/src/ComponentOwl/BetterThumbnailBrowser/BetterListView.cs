/*
 * A Windows Forms list control that keeps columns, groups and items in owned collections and holds
 * cached layout, visible ranges, selection, data-binding and tooltip state in fields shared across
 * the partial class. The constructor sets every default, then builds the collections, layouts,
 * timers and tooltip inside one BeginUpdate/EndUpdate bracket, so no layout runs on a half-built
 * control. Column reordering moves a header and can move each item's sub-items and the sort state
 * with it. A column click first raises a cancellable event, then picks between appending, toggling
 * or clearing a sort from the header style and the Ctrl and Shift keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ComponentOwl.BetterThumbnailBrowser;

namespace ComponentOwl.BetterThumbnailBrowser
{
	[Description("Ultimate ListView control replacement")]
	[DefaultProperty("Items")]
	[DefaultBindingProperty("SelectedValue")]
	[LicenseProvider(typeof(BetterListViewLicenseProvider))]
	[ToolboxBitmap(typeof(BetterListView), "Resources.BetterListView.bmp")]
	[ToolboxItemFilter("System.Windows.Forms")]
	[ToolboxItem(false)]
	[System.Windows.Forms.Docking(DockingBehavior.Ask)]
	[Designer(typeof(BetterListViewDesigner))]
	[DefaultEvent("SelectedIndexChanged")]
	[LookupBindingProperties("DataSource", "DisplayMember", "ValueMember", "SelectedValue")]
	public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>, IEnumerable
	{
		/// <summary>
		/// Compile-time defaults. The constructor writes some matching values as literals rather
		/// than using these names: backgroundImageOpacity 255 matches ByteMaxValue,
		/// maximumAutoSizeWidth 1024 matches MaxTextLength, and mouseWheelScrollExtent 2 matches
		/// DefaultScaleFactor. Editing one of these constants alone therefore leaves those fields'
		/// starting values unchanged.
		/// </summary>
		private const string DefaultKey = "Default";
		private const int DefaultColumnWidth = 120;
		internal const int NoIndex = -1;
		private const ContentAlignment DefaultTextAlignment = ContentAlignment.BottomRight;
		private const byte ByteMaxValue = 255;
		private const BetterListViewCheckBoxes DefaultCheckBoxes = BetterListViewCheckBoxes.Hide;
		private const bool AllowColumnResize = true;
		private const BetterListViewColumnHeaderDisplayMode DefaultHeaderDisplayMode = BetterListViewColumnHeaderDisplayMode.ShowDetails;
		private const bool AllowLabelEdit = true;
		private const BetterListViewGridLines DefaultGridLines = BetterListViewGridLines.Vertical;
		private const BetterListViewScrollBarDisplayMode DefaultScrollBarDisplayMode = BetterListViewScrollBarDisplayMode.ShowIfNeeded;
		private const BetterListViewSortedColumnsRowsHighlight DefaultSortedRowsHighlight = BetterListViewSortedColumnsRowsHighlight.ShowMultiColumnOnly;
		private const BetterListViewView DefaultView = BetterListViewView.Details;
		private const ItemActivation DefaultItemActivation = ItemActivation.Standard;
		private const bool AllowSorting = true;
		private const bool DefaultAllowDrop = true;
		private const bool AllowItemHover = true;
		private const bool AllowRowSelect = true;
		private const bool AllowFullRowSelect = true;
		private const DragDropEffects DefaultDragDropEffects = DragDropEffects.Move | DragDropEffects.Scroll;
		private const bool AllowSearch = false;
		private const bool AllowMultiSelect = false;
		private const bool DefaultShowGroups = true;
		private const int DefaultPostponeLimit = 1000;
		private const bool AutoArrange = false;
		private const BetterListViewUnselectionBehavior DefaultUnselectionBehavior = BetterListViewUnselectionBehavior.SelectParent;
		private const BetterListViewColumnReorderMode DefaultColumnReorderMode = BetterListViewColumnReorderMode.Disabled;
		private const bool HandleColumnResize = false;
		private const BetterListViewGroupHeaderBehavior DefaultGroupHeaderBehavior = BetterListViewGroupHeaderBehavior.All;
		private const bool ShowColumnHeaders = true;
		private const BetterListViewHeaderStyle DefaultHeaderStyle = BetterListViewHeaderStyle.Clickable;
		private const bool ShowItemCheckBoxes = true;
		private const BetterListViewHideSelectionMode DefaultHideSelection = BetterListViewHideSelectionMode.Hide;
		private const BetterListViewDragDropDisplay DefaultDragDropDisplay = BetterListViewDragDropDisplay.Highlight;
		private const BetterListViewDragDropDisplay DefaultInsertionDisplay = BetterListViewDragDropDisplay.InsertionMark;
		private const BetterListViewItemReorderMode DefaultItemReorderMode = BetterListViewItemReorderMode.Disabled;
		private const BetterListViewItemReorderOptions DefaultItemReorderOptions = BetterListViewItemReorderOptions.None;
		private const bool AllowDoubleBuffer = true;
		private const LabelEditStatus DefaultLabelEditCurrentState = LabelEditStatus.None;
		private const LabelEditStatus DefaultLabelEditDefaultState = LabelEditStatus.None;
		private const int MaxTextLength = 1024;
		private const float DefaultScaleFactor = 2f;
		private const bool AllowEdgeScroll = true;
		private const bool AllowItemDrag = false;
		private const int DefaultCallDelay = 1000;
		private const bool AllowVirtualMode = true;
		private const bool AllowTooltips = false;
		private const bool ShowLines = true;
		private const bool AllowHeaderDrag = false;
		private const bool AllowGroupCollapse = true;
		private const bool AllowPartialSelect = false;
		private const bool ShowEmptyText = false;
		private const bool AllowAutoSort = false;
		private const bool AllowItemSearch = false;
		private const bool AllowColumnHide = false;
		private const BetterListViewSubItemFocusBehavior DefaultSubItemFocusBehavior = BetterListViewSubItemFocusBehavior.Auto;
		private const bool AllowSubItemEdit = false;
		private const bool ShowHeaderSortIcons = true;
		private const bool AllowMouseWheel = false;
		private const BetterListViewHotTracking DefaultHotTracking = BetterListViewHotTracking.AllHot;
		private const int DefaultSearchDelay = 1000;
		private const bool AllowKeyboardNav = true;
		private const bool AllowGroupDrag = true;
		private const bool AllowInsertionMark = true;

		private CurrencyManager dataManager;
		private BindingMemberInfo[] bindingMembers;
		private bool isRebinding;
		private bool isBindingActive;
		private bool initializedHandlerAttached;
		private bool dataUpdateSuppressed;
		private System.Windows.Forms.Timer autoExpandTimer;
		/// <summary>
		/// One image list per view mode. The field is readonly and is created once in the
		/// constructor, so its entries can change but the dictionary itself is never replaced.
		/// </summary>
		private readonly Dictionary<BetterListViewView, ImageList> imageListsByView;
		private bool focusRectangleShown;
		private BetterListViewCheckItemReorderEventHandler checkItemReorderHandler;
		private BetterListViewColumnClickEventHandler columnClickHandler;
		private BetterListViewColumnClickedEventHandler columnClickedHandler;
		private BetterListViewColumnReorderEventHandler columnReorderHandler;
		private BetterListViewColumnReorderedEventHandler columnReorderedHandler;
		private BetterListViewGroupCollapseEventHandler groupCollapseHandler;
		private BetterListViewGroupExpandEventHandler groupExpandHandler;
		private BetterListViewHitTestChangedEventHandler hitTestChangedHandler;
		private BetterListViewItemActivateEventHandler itemActivateHandler;
		private BetterListViewItemCheckEventHandler itemCheckHandler;
		private BetterListViewItemCheckedEventHandler itemCheckedHandler;
		private BetterListViewItemReorderEventHandler itemReorderHandler;
		private BetterListViewItemReorderEventHandler itemReorderedHandler;
		private BetterListViewItemSearchEventHandler itemSearchHandler;
		private BetterListViewDrawBackgroundEventHandler drawBackgroundHandler;
		private BetterListViewDrawColumnHeaderEventHandler drawColumnHeaderHandler;
		private BetterListViewDrawColumnHeaderBackgroundEventHandler drawColumnHeaderBackgroundHandler;
		private BetterListViewDrawDragSelectionEventHandler drawDragSelectionHandler;
		private BetterListViewDrawGroupEventHandler drawGroupHandler;
		private BetterListViewDrawGroupBackgroundEventHandler drawGroupBackgroundHandler;
		private BetterListViewDrawInsertionMarkEventHandler drawInsertionMarkHandler;
		private BetterListViewDrawItemEventHandler drawItemHandler;
		private BetterListViewDrawItemBackgroundEventHandler drawItemBackgroundHandler;
		private BetterListViewAfterItemSortEventHandler afterItemSortHandler;
		private BetterListViewLabelEditEventHandler afterLabelEditHandler;
		private BetterListViewLabelEditCancelEventHandler afterLabelEditCancelHandler;
		private CancelEventHandler beforeDragSelectionHandler;
		private BetterListViewBeforeItemSortEventHandler beforeItemSortHandler;
		private BetterListViewLabelEditCancelEventHandler beforeLabelEditHandler;
		private BetterListViewCheckedItemsChangedEventHandler checkedItemsChangedHandler;
		private DrawToolTipEventHandler drawToolTipHandler;
		private BetterListViewFocusedItemChangedEventHandler focusedItemChangedHandler;
		private BetterListViewItemSelectionChangedEventHandler itemSelectionChangedHandler;
		private PopupEventHandler popupToolTipHandler;
		private EventHandler selectedIndexChangedHandler;
		private BetterListViewSelectedItemsChangedEventHandler selectedItemsChangedHandler;
		private EventHandler dataSourceChangedHandler;
		private EventHandler displayMemberChangedHandler;
		private BetterListViewBeforeDragEventHandler beforeDragHandler;
		private BetterListViewDragDropEffectSettingEventHandler dragDropEffectSettingHandler;
		private BetterListViewDragDropExceptionEventHandler dragDropExceptionHandler;
		private BetterListViewItemDragEventHandler itemDragHandler;
		private BetterListViewItemDropEventHandler itemDropHandler;
		private BetterListViewItemMouseHoverEventHandler itemMouseHoverHandler;
		private BetterListViewColumnWidthChangedEventHandler columnWidthChangedHandler;
		private BetterListViewColumnWidthChangingEventHandler columnWidthChangingHandler;
		private BetterListViewViewChangedEventHandler viewChangedHandler;
		private BetterListViewGroup defaultGroup;
		private System.Windows.Forms.Timer labelEditTimer;
		private EventHandler labelEditLeaveHandler;
		private EventHandler labelEditLostFocusHandler;
		private EventHandler labelEditAcceptHandler;
		private EventHandler labelEditCancelHandler;
		/// <summary>
		/// Layout objects are cached per internal view kind. A SortedDictionary keeps the entries
		/// ordered by view key.
		/// </summary>
		private SortedDictionary<BetterListViewViewInternal, BetterListViewLayoutGroups> layoutGroupsByView;
		private SortedDictionary<BetterListViewViewInternal, BetterListViewLayoutItems> layoutItemsByView;
		/// <summary>
		/// Holds column headers in display order, and each entry's Index gives its position in
		/// Columns. With VisibleIndices set, ReorderColumns maps its arguments through this list.
		/// It starts as an empty read-only wrapper, so Count can be read before any layout has run.
		/// </summary>
		private ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders;
		private ReadOnlyCollection<BetterListViewGroup> groupList;
		private ReadOnlyCollection<BetterListViewItem> itemList;
		private ReadOnlyCollection<BetterListViewItem> displayItems;
		private ListViewDefaults lastLayoutResult;
		/// <summary>
		/// Starts with a single entry of zero rather than being empty, so reading index 0 is valid
		/// before any layout is built.
		/// </summary>
		private ReadOnlyCollection<int> levelIndents;
		private ColumnLayout viewportLayout;
		private GroupLayout headerRowLayout;
		private GroupLayout contentLayout;
		private bool itemsHaveChildren;
		private Size minimumItemSize;
		/// <summary>
		/// All four ranges start as VisibleRange.Empty in the constructor.
		/// </summary>
		private VisibleRange visibleColumnRange;
		private VisibleRange visibleGroupRange;
		private VisibleRange visibleItemRange;
		private VisibleRange visibleSelectableRange;
		private ReadOnlyCollection<BetterListViewColumnHeader> cachedColumns;
		private ReadOnlyCollection<BetterListViewGroup> cachedGroups;
		private ReadOnlyCollection<BetterListViewItem> cachedItems;
		private bool isLayoutValid;
		private BetterListViewHitTestInfo lastHitTest;
		private DateTime lastClickTime;
		private bool dragInProgress;
		/// <summary>
		/// These colors are static and shared by every instance. The constructor copies each one
		/// into a per-instance field such as colorColumnResizeLine, so changing one control's color
		/// leaves the others unchanged.
		/// </summary>
		private static readonly Color DefaultColorColumnResizeLine;
		private static readonly Color DefaultColorGridLines;
		private static readonly Color HighlightColor;
		private static readonly Color DefaultColorSearchHighlightBorder;
		private static readonly Color DefaultColorSearchHighlightText;
		private static readonly Color DefaultColorSortedColumn;
		private ContentAlignment backgroundImageAlignment;
		private byte backgroundImageOpacity;
		private BetterListViewCheckBoxes checkBoxMode;
		private bool checkBoxesAlign;
		private Color colorColumnResizeLine;
		private Color colorGridLines;
		private Color insertionMarkColor;
		private Color searchHighlightColor;
		private Color colorSearchHighlightBorder;
		private Color colorSearchHighlightText;
		private Color colorSortedColumn;
		private BetterListViewColumnHeaderDisplayMode headerDisplayMode;
		private BetterListViewEmptyText emptyTextSettings;
		private Font headerFont;
		private Font fontGroups;
		private Color foreColorColumns;
		private Color foreColorGroups;
		private bool fullRowSelect;
		private BetterListViewGridLines gridLines;
		private BetterListViewScrollBarDisplayMode scrollBarMode;
		/// <summary>
		/// Both scroll-bar sizes are read from SystemInformation once, in the constructor.
		/// </summary>
		private int horizontalScrollHeight;
		private int itemSpacing;
		private BetterListViewSortedColumnsRowsHighlight sortedHighlight;
		private BetterListViewToolTipInfo toolTipInfo;
		private BetterListViewScrollBarDisplayMode scrollBarDisplay;
		private BetterListViewView currentView;
		private int verticalScrollWidth;
		/// <summary>
		/// Static default search settings, which the constructor assigns to each new control's
		/// searchSettings.
		/// </summary>
		private static readonly BetterListViewSearchSettings defaultSearchSettings;
		private ItemActivation itemActivation;
		private bool allowAutoScroll;
		private bool allowAutoToolTips;
		private bool allowAutoToolTipsColumns;
		private bool allowAutoToolTipsGroups;
		private bool allowAutoToolTipsSubItems;
		private bool allowDrag;
		private bool allowDropSet;
		private bool allowSorting;
		private DragDropEffects dragDropEffects;
		private int autoExpandDelay;
		private bool circularSelection;
		private BetterListViewUnselectionBehavior unselectionBehavior;
		private BetterListViewColumnReorderMode columnReorderMode;
		/// <summary>
		/// The three collections are readonly and are created inside the constructor's update
		/// bracket. Each collection's OwnerControl is set to this control, and Contains relies on
		/// that link.
		/// </summary>
		private readonly BetterListViewColumnHeaderCollection columnCollection;
		private ContextMenuStrip contextMenu;
		private BetterListViewContextMenuPlacement contextMenuPlacement;
		private ContextMenuStrip headerContextMenu;
		private ContextMenuStrip contextMenuStripGroups;
		private ContextMenuStrip contextMenuStripItems;
		private bool dragSelectionInversion;
		private BetterListViewGroupHeaderBehavior groupHeaderBehavior;
		private bool groupItemCheck;
		private readonly BetterListViewGroupCollection groupCollection;
		private BetterListViewHeaderStyle headerStyle;
		private BetterListViewHideSelectionMode hideSelectionMode;
		private ImageList imageListColumns;
		private ImageList imageListGroups;
		private BetterListViewDragDropDisplay dragDropDisplay;
		private BetterListViewDragDropDisplay insertionDisplay;
		private BetterListViewItemReorderMode itemReorderMode;
		private BetterListViewItemReorderOptions itemReorderOptions;
		private readonly BetterListViewItemCollection itemCollection;
		private BetterListViewLabelEditActivation labelEditActivation;
		private bool labelEditDefaultAccept;
		private LabelEditStatus labelEditCurrentState;
		private LabelEditStatus labelEditDefaultState;
		private int maximumAutoSizeWidth;
		private float mouseWheelScrollExtent;
		private bool multiSelect;
		private bool readOnly;
		private BetterListViewSearchSettings searchSettings;
		private int searchTimeoutDelay;
		private bool showDefaultGroupHeader;
		private bool showEmptyGroups;
		private bool showGroupExpandButtonsFlag;
		private bool showGroups;
		private bool allowGroupCollapse;
		private bool showToolTips;
		private bool showToolTipsColumns;
		private bool showToolTipsGroups;
		private bool showToolTipsSubItems;
		private bool sortVirtual;
		private BetterListViewSubItemFocusBehavior subItemFocusBehavior;
		private BetterListViewToolTipOptions toolTipOptions;
		private Cursor cursor;
		private BetterListViewInsertionMark insertionMark;
		private BetterListViewItemComparer itemComparer;
		/// <summary>
		/// Lists the sorted columns by index with their ascending flags. Column reordering rebuilds
		/// it, and column clicks read it to choose between toggling and appending.
		/// </summary>
		private BetterListViewSortList sortList;
		private bool dataBindColumns;
		private bool dataBindPosition;
		/// <summary>
		/// When this is non-null, ReorderColumns rebinds the data to regenerate the items instead
		/// of moving sub-items by hand.
		/// </summary>
		private object dataSource;
		private BindingMemberInfo dataBindingMemberInfo;
		private BindingMemberInfo secondaryBindingMember;
		private bool autoSizeDetails;
		private BetterListViewHotTracking hotTracking;
		private int maximumToolTipLength;
		private bool allowMouseWheel;
		private bool allowKeyboardNav;
		private bool allowGroupDrag;
		private string typeAheadText;
		private DateTime lastKeyTime;
		private BetterListViewSelectedIndexCollection selectedIndices;
		private BetterListViewSelectedItemCollection selectedItems;
		private BetterListViewCheckedIndexCollection checkedIndices;
		private BetterListViewCheckedItemCollection checkedItems;
		private InteractionState interactionState;
		private SelectionState selectionResult;
		private SelectionTarget selectionAnchor;
		private BetterListViewHitTestInfo hitTestInfo;
		private int selectionChangedSuspendCount;
		private int sortSuspendCount;
		/// <summary>
		/// Holds at most one pending call per BetterListViewPostponedCallType key. Its capacity is
		/// set from the number of enum names.
		/// </summary>
		private readonly Dictionary<BetterListViewPostponedCallType, PostponedCall> postponedCalls;
		private ToolTip toolTip;

		/// <summary>
		/// Sets the accessibility description and name from the embedded string table by number,
		/// uses an empty default-action description, and reports the control to accessibility
		/// clients as a List.
		/// </summary>
		protected override void AccessibilityInitialize()
		{
			base.AccessibilityInitialize();
			AccessibleDefaultActionDescription = "";
			AccessibleDescription = EmbeddedStrings.LookupString(28212);
			AccessibleName = EmbeddedStrings.LookupString(28199);
			AccessibleRole = AccessibleRole.List;
		}

		/// <summary>
		/// Supplies the control's accessibility object as an AccessibleChildIds wrapper over this
		/// control.
		/// </summary>
		protected override AccessibleObject CreateAccessibilityInstance()
		{
			return new AccessibleChildIds(this);
		}

		/// <summary>
		/// Treats the given id as a child index of the control's accessibility object.
		/// </summary>
		protected override AccessibleObject GetAccessibilityObjectById(int objectId)
		{
			return AccessibilityObject.GetChild(objectId);
		}

		/// <summary>
		/// Uses plain Columns indices, because VisibleIndices is not set, and passes ReorderItems
		/// so sub-items and sort state move with the column.
		/// </summary>
		public void ReorderColumns(int indexSource, int indexTarget)
		{
			ReorderColumns(indexSource, indexTarget, BetterListViewColumnReorderOptions.ReorderItems);
		}

		/// <summary>
		/// indexTarget is an insertion point measured before the source column is removed, from 0
		/// up to the column count, where the count means after the last column. Example with
		/// columns A,B,C,D, source 0 and target 3: A is removed to give B,C,D, then inserted at
		/// 3-1=2 to give B,C,A,D, so A ends up just before D.
		/// </summary>
		public void ReorderColumns(int indexSource, int indexTarget, BetterListViewColumnReorderOptions columnReorderOptions)
		{
			// Each flag is read separately from the options bit mask, so both can be set at once.
			bool visibleIndices = (columnReorderOptions & BetterListViewColumnReorderOptions.VisibleIndices) == BetterListViewColumnReorderOptions.VisibleIndices;
			bool reorderItems = (columnReorderOptions & BetterListViewColumnReorderOptions.ReorderItems) == BetterListViewColumnReorderOptions.ReorderItems;
			// Reordering is refused while columns come from data binding, and also when there are
			// no columns.
			Guard.RequireBoolFalseWithMessage(DataBindColumns, EmbeddedStrings.LookupString(28200), EmbeddedStrings.LookupString(28632));
			Guard.RequireBoolTrue(Columns.Count != 0, EmbeddedStrings.LookupString(28643));
			// Converts display positions to Columns indices through each header's Index. A target
			// equal to the displayed count maps to Columns.Count, which means append at the end.
			if (visibleIndices)
			{
				Guard.RequireBoolTrue(this.columnHeaders.Count != 0, EmbeddedStrings.LookupString(28560));
				Guard.RequireInRange<int>(indexSource, 0, this.columnHeaders.Count - 1, EmbeddedStrings.LookupString(28602));
				Guard.RequireInRange<int>(indexTarget, 0, this.columnHeaders.Count, EmbeddedStrings.LookupString(28590));
				indexSource = this.columnHeaders[indexSource].Index;
				indexTarget = ((indexTarget == this.columnHeaders.Count) ? Columns.Count : this.columnHeaders[indexTarget].Index);
			}
			Guard.RequireBoolTrue(Columns.Count != 0, EmbeddedStrings.LookupString(28643));
			Guard.RequireInRange<int>(indexSource, 0, Columns.Count - 1, EmbeddedStrings.LookupString(28602));
			Guard.RequireInRange<int>(indexTarget, 0, Columns.Count, EmbeddedStrings.LookupString(28590));
			// When the source equals the target, or sits directly before it, removing and
			// reinserting would put the column back in the same place, so the method returns
			// without calling BeginUpdate.
			if (indexSource == indexTarget || indexSource == indexTarget - 1)
			{
				return;
			}
			// Every line item must have at least this many sub-items so that RemoveAt and Insert
			// at both indices stay in range. Example: source 1 and target 4 need 5 sub-items, and
			// short lines are padded with empty ones.
			int subItemCount = Math.Max(indexSource, indexTarget) + 1;
			try
			{
				BeginUpdate();
				// Stores the sorted columns as header objects before the move, because their
				// indices are about to change. After the move each pair is turned back into an
				// index through the header's new Index, so the sort stays on the same columns.
				List<KeyValuePair<BetterListViewColumnHeader, bool>> list = null;
				if (reorderItems)
				{
					list = new List<KeyValuePair<BetterListViewColumnHeader, bool>>();
					foreach (BetterListViewSortInfo current in this.sortList)
					{
						list.Add(new KeyValuePair<BetterListViewColumnHeader, bool>(Columns[current.ColumnIndex], current.OrderAscending));
					}
				}
				// Removing before inserting shifts every later index down by one, which is why a
				// target to the right of the source is reduced by one.
				BetterListViewColumnHeader betterListViewColumnHeader = Columns[indexSource];
				Columns.RemoveAt(indexSource);
				Columns.Insert((indexTarget > indexSource) ? (indexTarget - 1) : indexTarget, betterListViewColumnHeader);
				if (reorderItems)
				{
					if (this.dataSource != null)
					{
						this.RebindData(this.dataSource, this.dataBindingMemberInfo, true);
					}
					else
					{
						// The list is seeded with the top-level item and filled by PopulateLines.
						// The same sub-item move is then applied to every line in that list,
						// keeping cells aligned with their moved header.
						foreach (BetterListViewItem topItem in Items)
						{
							List<BetterListViewItem> lineItems = new List<BetterListViewItem>(new BetterListViewItem[]
							{
								topItem
							});
							topItem.PopulateLines(true, ref lineItems);
							foreach (BetterListViewItem lineItem in lineItems)
							{
								while (lineItem.SubItems.Count < subItemCount)
								{
									lineItem.SubItems.Add(new BetterListViewSubItem());
								}
								BetterListViewSubItem item = lineItem.SubItems[indexSource];
								lineItem.SubItems.RemoveAt(indexSource);
								lineItem.SubItems.Insert((indexTarget > indexSource) ? (indexTarget - 1) : indexTarget, item);
							}
						}
					}
					// Rebuilds the sort list from the new column indices. For example, a sort on A
					// (index 0) becomes a sort on index 2 after the B,C,A,D move.
					List<BetterListViewSortInfo> sortInfos = new List<BetterListViewSortInfo>();
					foreach (KeyValuePair<BetterListViewColumnHeader, bool> entry in list)
					{
						BetterListViewColumnHeader key = entry.Key;
						bool orderAscending = entry.Value;
						sortInfos.Add(new BetterListViewSortInfo(key.Index, orderAscending));
					}
					this.sortList = new BetterListViewSortList(sortInfos);
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Handles a column-header click. The column must belong to this control. Nothing sorts if
		/// a ColumnClick handler cancels. ColumnClicked is raised after any sorting, for every
		/// header style, but only when the click was not cancelled.
		/// </summary>
		protected internal virtual void DoDefaultAction(BetterListViewColumnHeader columnHeader, bool middleButton)
		{
			Guard.RequireNotNull(columnHeader, EmbeddedStrings.LookupString(28498));
			Guard.RequireBoolTrue(object.ReferenceEquals(columnHeader.ListView, this), EmbeddedStrings.LookupString(28485));
			try
			{
				BeginUpdate();
				// Sorting and both events run inside BeginUpdate, and EndUpdate(true) in the
				// finally block closes the bracket even if a handler throws.
				BetterListViewColumnClickEventArgs betterListViewColumnClickEventArgs = new BetterListViewColumnClickEventArgs(columnHeader);
				OnColumnClick(betterListViewColumnClickEventArgs);
				if (!betterListViewColumnClickEventArgs.Cancel)
				{
					BetterListViewColumnHeaderStyle betterListViewColumnHeaderStyle = columnHeader.GetColumnHeaderStyle(this);
					// Only Sortable and Unsortable headers take part in sorting; any other style
					// goes straight to ColumnClicked.
					if (betterListViewColumnHeaderStyle == BetterListViewColumnHeaderStyle.Sortable || betterListViewColumnHeaderStyle == BetterListViewColumnHeaderStyle.Unsortable)
					{
						BetterListViewSortOptions betterListViewSortOptions = BetterListViewSortOptions.ColumnClicked;
						// An Unsortable column that is already sorted descending gives a
						// three-step cycle. For example, a plain click on a descending Unsortable
						// column clears all sorting through Unsort instead of flipping it back to
						// ascending.
						bool removesSort = betterListViewColumnHeaderStyle == BetterListViewColumnHeaderStyle.Unsortable && this.sortList.Contains(columnHeader.Index) && this.sortList.GetSortOrder(columnHeader.Index) == BetterListViewSortOrder.Descending;
						// A middle-button click counts as Ctrl held down.
						bool ctrl = middleButton || (Control.ModifierKeys & Keys.Control) == Keys.Control;
						bool shift = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
						bool sort;
						// With multi-column sorting allowed, Ctrl toggles a column that is already
						// sorted and appends one that is not. Shift toggles only in the clear-sort
						// case above and appends otherwise. Example: Shift-click on an unsorted
						// column adds it as an extra sort key.
						if (this.AllowMultiColumnSorting && (ctrl || shift))
						{
							if (ctrl)
							{
								betterListViewSortOptions |= (this.sortList.Contains(columnHeader.Index) ? BetterListViewSortOptions.ToggleOrder : BetterListViewSortOptions.AppendSortColumn);
							}
							else
							{
								betterListViewSortOptions |= (removesSort ? BetterListViewSortOptions.ToggleOrder : BetterListViewSortOptions.AppendSortColumn);
							}
							sort = true;
						}
						else if (removesSort)
						{
							this.Unsort();
							sort = false;
						}
						else
						{
							sort = true;
						}
						if (sort)
						{
							// A column already in the sort list goes through SortByColumn with the
							// chosen options. A new column goes through ApplyColumnSort using the
							// header's preferred starting direction.
							if (this.sortList.Contains(columnHeader.Index))
							{
								this.SortByColumn(columnHeader.Index, betterListViewSortOptions);
							}
							else
							{
								this.ApplyColumnSort(columnHeader.Index, betterListViewSortOptions, columnHeader.PreferredSortOrderAscending);
							}
						}
					}
					OnColumnClicked(new BetterListViewColumnClickedEventArgs(columnHeader));
				}
			}
			finally
			{
				EndUpdate(true);
			}
		}

		/// <summary>
		/// Only Mouse placement picks a direction from free space below the point, and every other
		/// placement uses the default direction. The check uses SystemInformation.WorkingArea,
		/// which is the primary display's working area.
		/// </summary>
		private void ShowContextMenu(ContextMenuStrip cms, Point location, BetterListViewContextMenuPlacement contextMenuPlacement)
		{
			ToolStripDropDownDirection toolStripDropDownDirection;
			switch (contextMenuPlacement)
			{
				case BetterListViewContextMenuPlacement.Mouse:
				{
					// Example: a menu 200 pixels tall at Y 900 with a working-area bottom of 1040
					// gives 1100 >= 1040, so it opens above the pointer; at Y 800, 1000 is below
					// 1040, so it opens below.
					toolStripDropDownDirection = (location.Y + cms.Height >= SystemInformation.WorkingArea.Bottom) ? ToolStripDropDownDirection.AboveLeft : ToolStripDropDownDirection.BelowLeft;
					break;
				}
				default:
				{
					toolStripDropDownDirection = ToolStripDropDownDirection.Default;
					break;
				}
			}
			cms.Show(location, toolStripDropDownDirection);
		}

		/// <summary>
		/// Fields are assigned before BeginUpdate so that anything running inside the update
		/// bracket sees the defaults. The collections, default group, layouts, label-edit timers,
		/// selection collections and tooltip are then built inside the bracket, and EndUpdate(true)
		/// runs in finally.
		/// </summary>
		public BetterListView()
		{
			this.bindingMembers = new BindingMemberInfo[]
			{
				new BindingMemberInfo(string.Empty)
			};
			this.imageListsByView = new Dictionary<BetterListViewView, ImageList>();
			this.layoutGroupsByView = new SortedDictionary<BetterListViewViewInternal, BetterListViewLayoutGroups>();
			this.layoutItemsByView = new SortedDictionary<BetterListViewViewInternal, BetterListViewLayoutItems>();
			this.columnHeaders = new ReadOnlyCollection<BetterListViewColumnHeader>(new BetterListViewColumnHeader[0]);
			this.groupList = new ReadOnlyCollection<BetterListViewGroup>(new BetterListViewGroup[0]);
			this.itemList = new ReadOnlyCollection<BetterListViewItem>(new BetterListViewItem[0]);
			this.displayItems = new ReadOnlyCollection<BetterListViewItem>(new BetterListViewItem[0]);
			this.lastLayoutResult = ListViewDefaults.Empty;
			this.levelIndents = new ReadOnlyCollection<int>(new int[1]);
			this.visibleColumnRange = VisibleRange.Empty;
			this.visibleGroupRange = VisibleRange.Empty;
			this.visibleItemRange = VisibleRange.Empty;
			this.visibleSelectableRange = VisibleRange.Empty;
			this.lastHitTest = BetterListViewHitTestInfo.Empty;
			this.lastClickTime = DateTime.MinValue;
			this.backgroundImageAlignment = ContentAlignment.BottomRight;
			this.backgroundImageOpacity = 255;
			this.checkBoxesAlign = true;
			this.colorColumnResizeLine = DefaultColorColumnResizeLine;
			this.colorGridLines = DefaultColorGridLines;
			this.insertionMarkColor = BetterListViewInsertionMark.Empty.Color;
			this.searchHighlightColor = HighlightColor;
			this.colorSearchHighlightBorder = DefaultColorSearchHighlightBorder;
			this.colorSearchHighlightText = DefaultColorSearchHighlightText;
			this.colorSortedColumn = DefaultColorSortedColumn;
			this.headerDisplayMode = BetterListViewColumnHeaderDisplayMode.ShowDetails;
			this.emptyTextSettings = BetterListViewEmptyText.Empty;
			this.foreColorColumns = Color.Empty;
			this.foreColorGroups = Color.Empty;
			this.fullRowSelect = true;
			this.labelEditActivation = BetterListViewLabelEditActivation.Default;
			this.gridLines = BetterListViewGridLines.Vertical;
			this.scrollBarMode = BetterListViewScrollBarDisplayMode.ShowIfNeeded;
			// Scroll-bar sizes follow the system metrics at the moment of construction.
			this.horizontalScrollHeight = SystemInformation.HorizontalScrollBarHeight;
			this.itemSpacing = -1;
			this.sortedHighlight = BetterListViewSortedColumnsRowsHighlight.ShowMultiColumnOnly;
			this.toolTipInfo = BetterListViewToolTipInfo.Empty;
			this.scrollBarDisplay = BetterListViewScrollBarDisplayMode.ShowIfNeeded;
			this.currentView = BetterListViewView.Details;
			this.verticalScrollWidth = SystemInformation.VerticalScrollBarWidth;
			this.allowAutoScroll = true;
			this.allowAutoToolTips = true;
			this.allowAutoToolTipsColumns = true;
			this.allowAutoToolTipsGroups = true;
			this.allowAutoToolTipsSubItems = true;
			this.allowSorting = true;
			this.dragDropEffects = DragDropEffects.Move | DragDropEffects.Scroll;
			this.autoExpandDelay = 1000;
			this.unselectionBehavior = BetterListViewUnselectionBehavior.SelectParent;
			this.groupHeaderBehavior = BetterListViewGroupHeaderBehavior.All;
			this.groupItemCheck = true;
			this.headerStyle = BetterListViewHeaderStyle.Clickable;
			this.dragDropDisplay = BetterListViewDragDropDisplay.Highlight;
			this.insertionDisplay = BetterListViewDragDropDisplay.InsertionMark;
			this.labelEditDefaultAccept = true;
			this.maximumAutoSizeWidth = 1024;
			this.mouseWheelScrollExtent = 2f;
			this.multiSelect = true;
			this.searchSettings = defaultSearchSettings;
			this.searchTimeoutDelay = 1000;
			this.showDefaultGroupHeader = true;
			this.showGroupExpandButtonsFlag = true;
			this.allowGroupCollapse = true;
			this.subItemFocusBehavior = BetterListViewSubItemFocusBehavior.Auto;
			this.toolTipOptions = BetterListViewToolTipOptions.Default;
			this.cursor = Cursors.Default;
			this.insertionMark = BetterListViewInsertionMark.Empty;
			this.itemComparer = new BetterListViewItemComparer();
			this.sortList = new BetterListViewSortList();
			this.dataBindPosition = true;
			this.dataBindingMemberInfo = new BindingMemberInfo(string.Empty);
			this.secondaryBindingMember = new BindingMemberInfo(string.Empty);
			this.hotTracking = BetterListViewHotTracking.AllHot;
			this.maximumToolTipLength = 1000;
			this.allowMouseWheel = true;
			this.allowKeyboardNav = true;
			this.allowGroupDrag = true;
			this.typeAheadText = string.Empty;
			this.lastKeyTime = DateTime.MinValue;
			this.interactionState = InteractionState.Empty;
			this.selectionResult = ComponentOwl.BetterThumbnailBrowser.SelectionState.Empty;
			this.selectionAnchor = SelectionTarget.Empty;
			this.hitTestInfo = BetterListViewHitTestInfo.Empty;
			// The capacity equals the number of BetterListViewPostponedCallType names, one slot
			// per call kind.
			this.postponedCalls = new Dictionary<BetterListViewPostponedCallType, PostponedCall>(Enum.GetNames(typeof(BetterListViewPostponedCallType)).Length);
			try
			{
				this.BeginUpdate();
				this.columnCollection = new BetterListViewColumnHeaderCollection(true);
				this.groupCollection = new BetterListViewGroupCollection(true);
				this.itemCollection = new BetterListViewItemCollection(true);
				// Setting OwnerControl links each collection back to this control; Contains
				// compares against this link.
				this.columnCollection.OwnerControl = this;
				this.groupCollection.OwnerControl = this;
				this.itemCollection.OwnerControl = this;
				// The control does not take part in Windows Forms validation when focus leaves it.
				this.CausesValidation = false;
				ControlInitializer.Initialize(this);
				this.InitializeAutoExpandTimer();
				// The default group is created before CreateLayouts, so the initial layout
				// can place items in it.
				this.CreateDefaultGroup();
				this.CreateLayouts();
				this.InitializeLabelEditTimers();
				this.CreateSelectionCollections();
				this.InitializeToolTip();
				// When either scroll bar takes focus, OnScrollBarGotFocus cancels any label edit.
				EventHandler handler = new EventHandler(this.OnScrollBarGotFocus);
				this.HScrollBar.GotFocus += handler;
				this.VScrollBar.GotFocus += handler;
			}
			finally
			{
				this.EndUpdate(true);
			}
		}

		/// <summary>
		/// Returns true only when the element sits in a collection whose OwnerControl is this exact
		/// control instance, compared by reference. A null element, or one not in any collection,
		/// gives false.
		/// </summary>
		public bool Contains(BetterListViewElementBase element)
		{
			if (element != null && element.OwnerCollection != null)
			{
				return object.ReferenceEquals(element.OwnerCollection.OwnerControl, this);
			}
			return false;
		}
	}
}
