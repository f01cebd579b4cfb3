/*
 * Turns item and sub-item layout into client-area rectangles, hit-tests points against the
 * laid-out items, and rebuilds the flattened group, item and column lists plus their visible
 * ranges when content or scroll position changes. RebuildCollections flattens groups and items,
 * including expanded child items, into the ordered lists that the layout code indexes by
 * LayoutIndex and SelectionIndex. ApplyLayout measures and positions those lists. RebuildLayout
 * then works out which columns, items and groups fall inside the viewport and moves their view
 * states toward Shown. The scroll-bar handlers choose when that rebuild runs. The bounds and
 * hit-test methods read the results.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser {

	///<summary>Ultimate ListView control replacement</summary>
	public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem> {

		///<summary>Retrieves bounds of the specified item</summary>
		public BetterListViewItemBounds GetItemBounds( BetterListViewItem item ) {
			// Outside the null check, every failure returns null rather than throwing. The
			// do/while(false) only exists so the code can leave the block early.
			Guard.RequireNotNull( item, EmbeddedStrings.LookupString( 31992 ) );
			do {
				// While an update is pending or nothing is visible, the stored layout may be
				// stale, so no bounds are given.
				if ( IsUpdating || !HasVisibleItems )
					return null;
				var listView = item.ListView;
				if ( listView == null )
					return null;
				// An item owned by a different list view is answered by that control, using that
				// control's scroll offsets.
				if ( !object.ReferenceEquals( listView, this ) )
					return listView.GetItemBounds( item );
				switch ( ( item as IBetterListViewStateElement ).State ) {
					// Only Measured or Shown items have valid LayoutBounds. Items that are merely
					// Included or excluded fall through and return null.
					case ViewState.Shown:
					case ViewState.Measured: {
						// The stored bounds are cloned so that the offset below does not shift the
						// layout copy. The result is in client coordinates rather than layout
						// coordinates.
						var bounds = (BetterListViewItemBounds)( item as IBetterListViewLayoutElementDisplayable ).LayoutBounds.Clone();
						bounds.Offset( ItemPositionOffset );
						return bounds;
					}
					default:
						break;
				}
			} while ( false );
			return null;
		}

		///<summary>Retrieves bounds of the specified item</summary>
		public Rectangle GetItemRect( int indexItem ) {
			// Both guards throw on an empty list or an index outside 0..Count-1. Having no bounds
			// yet is not an error and gives Rectangle.Empty.
			Guard.RequireBoolTrue( Items.Count != 0, EmbeddedStrings.LookupString( 27896 ) );
			Guard.RequireInRange( indexItem, 0, Items.Count - 1, EmbeddedStrings.LookupString( 26744 ) );
			var itemBounds = GetItemBounds( Items[indexItem] );
			if ( itemBounds == null )
				return Rectangle.Empty;
			return itemBounds.BoundsOuterExtended;
		}

		///<summary>Retrieves bounds of the specified item</summary>
		public Rectangle GetItemRect( int indexItem, BetterListViewItemBoundsPortion itemBoundsPortion ) {
			Guard.RequireBoolTrue( Items.Count != 0, EmbeddedStrings.LookupString( 27896 ) );
			Guard.RequireInRange( indexItem, 0, Items.Count - 1, EmbeddedStrings.LookupString( 26744 ) );
			var itemBounds = GetItemBounds( Items[indexItem] );
			if ( itemBounds == null )
				return Rectangle.Empty;
			// Icon, Label, ItemOnly and CheckBox come from the first sub-item (column 0) bounds.
			// Entire, Selection and ExpandButton come from the whole-item bounds.
			switch ( itemBoundsPortion ) {
				case BetterListViewItemBoundsPortion.Entire:
					return itemBounds.BoundsOuterExtended;
				case BetterListViewItemBoundsPortion.Icon:
					return itemBounds.SubItemBounds[0].BoundsImage;
				case BetterListViewItemBoundsPortion.Label:
					return itemBounds.SubItemBounds[0].BoundsText;
				case BetterListViewItemBoundsPortion.ItemOnly:
					return itemBounds.SubItemBounds[0].BoundsOuter;
				case BetterListViewItemBoundsPortion.Selection:
					return itemBounds.BoundsSelection;
				case BetterListViewItemBoundsPortion.ExpandButton:
					return itemBounds.BoundsExpandButton;
				case BetterListViewItemBoundsPortion.CheckBox:
					return itemBounds.SubItemBounds[0].BoundsCheckBox;
				default:
					// Any enum value not listed here, including a cast integer, throws.
					throw new ApplicationException( string.Format( EmbeddedStrings.LookupString( 25358 ), itemBoundsPortion ) );
			}
		}

		///<summary>Retrieves bounds of the specified sub-item</summary>
		public BetterListViewSubItemBounds GetSubItemBounds( BetterListViewSubItem subItem ) {
			Guard.RequireNotNull( subItem, EmbeddedStrings.LookupString( 25436 ) );
			do {
				if ( IsUpdating || !HasVisibleItems )
					return null;
				var listView = subItem.ListView;
				if ( listView == null )
					return null;
				if ( !object.ReferenceEquals( listView, this ) )
					return listView.GetSubItemBounds( subItem );
				// A continue inside do/while(false) jumps to the false condition, so it leaves the
				// loop and the method returns null.
				var itemBounds = GetItemBounds( subItem.Item );
				if ( itemBounds == null )
					continue;
				// The layout may hold fewer sub-item bounds than the item has sub-items, for
				// example when there are fewer columns. An index past that count gives null.
				if ( subItem.Index >= itemBounds.SubItemBounds.Count )
					continue;
				return itemBounds.SubItemBounds[subItem.Index];
			} while ( false );
			return null;
		}

		///<summary>Retrieves bounds of the specified item</summary>
		public Rectangle GetSubItemRect( int indexItem, int indexColumn ) {
			// The item and column indices are both checked against the current collections. A
			// sub-item with no bounds gives Rectangle.Empty.
			Guard.RequireBoolTrue( Items.Count != 0, EmbeddedStrings.LookupString( 27896 ) );
			Guard.RequireInRange( indexItem, 0, Items.Count - 1, EmbeddedStrings.LookupString( 26744 ) );
			Guard.RequireBoolTrue( Columns.Count != 0, EmbeddedStrings.LookupString( 28643 ) );
			Guard.RequireInRange( indexColumn, 0, Columns.Count - 1, EmbeddedStrings.LookupString( 26711 ) );
			var subItemBounds = GetSubItemBounds( Items[indexItem].SubItems[indexColumn] );
			if ( subItemBounds == null )
				return Rectangle.Empty;
			return subItemBounds.BoundsOuter;
		}

		/// <summary>
		/// Finds the item under a client point and classifies where inside it the point lies. When
		/// no item is hit, item is null and hitPart is Undefined. selectableOnly searches the
		/// selectable list (displayItems) and otherwise the full itemList. searchAll searches the
		/// whole list instead of only the currently visible range.
		/// </summary>
		private void ResolveHitPart( Point point, bool selectableOnly, bool searchAll, out BetterListViewItem item, out BetterListViewHitPart hitPart ) {
			do {
				if ( !HasVisibleItems )
					break;
				// visibleSelectableRange holds the SelectionIndex range of the visible items and visibleItemRange
				// their range in itemList. An empty range means nothing is on screen, so the
				// search is skipped.
				if ( selectableOnly ? visibleSelectableRange.IsEmpty : visibleItemRange.IsEmpty )
					break;
				var boundsContent = BoundsContent;
				// A point outside the content area, for example over the column header row or a
				// scroll bar, never hits an item.
				if ( !boundsContent.Contains( point ) ) {
					item = null;
					hitPart = BetterListViewHitPart.Undefined;
					return;
				}
				var layoutItems = LayoutItemsCurrent;
				var itemOffset = ItemOffset;
				// ItemOffset is the negation of ItemPositionOffset, so this converts client
				// coordinates to layout coordinates. With scroll (0,100), inner client origin
				// (2,2) and a 20-pixel header row, point (50,50) maps to (48,128).
				var location = new Point( point.X + itemOffset.X, point.Y + itemOffset.Y );
				BetterListViewItem itemFound;
				if ( selectableOnly ) {
					if ( searchAll )
						itemFound = (BetterListViewItem)layoutItems.FindElement( this.displayItems, location );
					else
						itemFound = (BetterListViewItem)layoutItems.FindElementInRange( this.displayItems, location, visibleSelectableRange.First, visibleSelectableRange.Last );
				} else {
					if ( searchAll )
						itemFound = (BetterListViewItem)layoutItems.FindElement( this.itemList, location );
					else
						itemFound = (BetterListViewItem)layoutItems.FindElementInRange( this.itemList, location, visibleItemRange.First, visibleItemRange.Last );
				}
				if ( itemFound == null )
					break;
				item = itemFound;
				// The search ran in layout coordinates, but the classification below uses the
				// item's bounds shifted back to client coordinates, the same space as point.
				var itemBounds = (BetterListViewItemBounds)( itemFound as IBetterListViewLayoutElementDisplayable ).LayoutBounds;
				var offset = ItemPositionOffset;
				var bounds = new Rectangle( itemBounds.BoundsOuterExtended.X + offset.X, itemBounds.BoundsOuterExtended.Y + offset.Y, itemBounds.BoundsOuterExtended.Width, itemBounds.BoundsOuterExtended.Height );
				hitPart = BetterListViewHitPart.Other;
				// Bottom and Right mark the lower or right half. With Top=10 and Bottom=40 the
				// midpoint is 25, so Y=25 and below set Bottom.
				if ( point.Y >= ( bounds.Top + bounds.Bottom ) >> 1 )
					hitPart |= BetterListViewHitPart.Bottom;
				if ( point.X >= ( bounds.Left + bounds.Right ) >> 1 )
					hitPart |= BetterListViewHitPart.Right;
				// VCenter and HCenter mark the middle third, with the lower edge included and the
				// upper excluded. With Top=10 and Height=30 that is Y from 20 up to but not
				// including 30.
				if ( point.Y >= bounds.Top + bounds.Height / 3 && point.Y < bounds.Top + bounds.Height * 2 / 3 )
					hitPart |= BetterListViewHitPart.VCenter;
				if ( point.X >= bounds.Left + bounds.Width / 3 && point.X < bounds.Left + bounds.Width * 2 / 3 )
					hitPart |= BetterListViewHitPart.HCenter;
				return;
			} while ( false );
			item = null;
			hitPart = BetterListViewHitPart.Undefined;
		}

		/// <summary>
		/// Returns true once the visible columns are measured and the groups, or the items alone,
		/// are laid out against the viewport width. Returns false before a viewport size is known.
		/// </summary>
		private bool ApplyLayout() {
			do {
				// With empty viewportLayout nothing is measured and false is returned.
				if ( !viewportLayout.IsEmpty )
					break;
				return false;
			} while ( false );
			if ( this.columnHeaders.Count != 0 )
				this.layoutColumns.MeasureElements( this.columnHeaders, 0, this.columnHeaders.Count - 1 );
			// When groups are shown, the group layout also places the items inside each group.
			// Otherwise the items are laid out directly as one run, and the first group's bounds
			// are reset.
			if ( ShowGroups && this.groupList.Count != 0 ) {
				var layoutGroups = LayoutGroupsCurrent;
				// The first column's bounds are passed when columns exist, and null otherwise.
				layoutGroups.LayoutElements( this.groupList, this.itemList, this.columnHeaders.Count != 0 ? (BetterListViewColumnHeaderBounds)( this.columnHeaders[0] as IBetterListViewLayoutElementDisplayable ).LayoutBounds : null, viewportLayout.Width, LayoutItemsCurrent );
			}
			else if ( this.itemList.Count != 0 ) {
				( this.groupList[0] as IBetterListViewLayoutElementDisplayable ).LayoutBounds.Reset();
				var layoutItems = LayoutItemsCurrent;
				layoutItems.LayoutElements( this.itemList, this.columnHeaders.Count != 0 ? (BetterListViewColumnHeaderBounds)( this.columnHeaders[0] as IBetterListViewLayoutElementDisplayable ).LayoutBounds : null, 0, this.itemList.Count - 1, viewportLayout.Width, Size.Empty );
			}
			return true;
		}

		/// <summary>
		/// The header strip starts at the inner client origin. Its height is capped at the inner
		/// client height, and its width excludes the vertical scroll bar when that bar is showing.
		/// It is empty when there are no columns or ColumnsVisible is false.
		/// </summary>
		internal Rectangle ColumnHeaderBounds {
			get {
				switch ( this.columnHeaders.Count ) {
					case 0:
						return Rectangle.Empty;
				}
				var columnsVisible = ColumnsVisible;
				if ( columnsVisible == false )
					return Rectangle.Empty;
				var clientRectangleInner = ClientRectangleInner;
				var height = Math.Min( clientRectangleInner.Height, ( this.columnHeaders[0] as IBetterListViewLayoutElementDisplayable ).LayoutBounds.BoundsOuter.Height );
				var width = VScrollBarVisible ? clientRectangleInner.Width - VScrollBar.Width : clientRectangleInner.Width;
				return new Rectangle( clientRectangleInner.Left, clientRectangleInner.Top, width, height );
			}
		}
		internal ReadOnlyCollection<BetterListViewColumnHeader> ColumnHeaders { get { return this.columnHeaders; } }
		internal ReadOnlyCollection<BetterListViewGroup> GroupsReadOnly { get { return this.groupList; } }
		internal ReadOnlyCollection<BetterListViewItem> ItemsReadOnly { get { return this.itemList; } }
		/// <summary>
		/// Horizontal scrolling shifts the content origin only when the item layout is vertical.
		/// ContentScrollOffset is the exact negation of this point.
		/// </summary>
		internal Point ContentOrigin { get { var clientRectangleInner = ClientRectangleInner; var offsetX = LayoutItemsCurrent.OrientationVertical ? -HorizontalScrollOffset.X : 0; return new Point( offsetX + clientRectangleInner.Left, clientRectangleInner.Top ); } }
		internal Point HorizontalScrollOffset { get { return new Point( ScrollPositionHorizontal, 0 ); } }
		internal Point ContentScrollOffset { get { var clientRectangleInner = ClientRectangleInner; var offsetX = LayoutItemsCurrent.OrientationVertical ? HorizontalScrollOffset.X : 0; return new Point( offsetX - clientRectangleInner.Left, -clientRectangleInner.Top ); } }
		/// <summary>
		/// headerRowLayout.Height pushes items below the column header row.
		/// </summary>
		internal Point ItemPositionOffset { get { var scrollPositionCurrent = ScrollOrigin; var clientRectangleInner = ClientRectangleInner; return new Point( -scrollPositionCurrent.X + clientRectangleInner.Left, headerRowLayout.Height - scrollPositionCurrent.Y + clientRectangleInner.Top ); } }
		internal Point ScrollOrigin { get { return ScrollPosition; } }
		internal Point ItemOffset { get { var scrollPositionCurrent = ScrollOrigin; var clientRectangleInner = ClientRectangleInner; return new Point( scrollPositionCurrent.X - clientRectangleInner.Left, -headerRowLayout.Height + scrollPositionCurrent.Y - clientRectangleInner.Top ); } }

		/// <summary>
		/// When groups are shown, the item layout is indented by the group layout's left and top
		/// padding. Otherwise there is no indent.
		/// </summary>
		private Size GroupLayoutPadding { get { if ( ShowGroups ) { var layoutGroupsCurrent = LayoutGroupsCurrent; return new Size( layoutGroupsCurrent.LayoutPadding.Left, layoutGroupsCurrent.LayoutPadding.Top ); } else { return Size.Empty; } } }

		/// <summary>
		/// Decides whether the later value change should rebuild the layout. During ThumbTrack the
		/// layout is treated as still valid, so dragging the thumb without smooth scrolling defers
		/// the rebuild. EndScroll then marks the layout invalid and, without smooth scrolling,
		/// rebuilds at once.
		/// </summary>
		protected override void OnScrollBarScroll( object sender, ScrollEventArgs e ) {
			switch ( e.Type ) {
				case ScrollEventType.EndScroll:
					this.isLayoutValid = false;
					if ( SmoothScroll ) {
						break;
					} else {
						this.ApplyScrollState();
						break;
					}
				default:
					isLayoutValid = e.Type == ScrollEventType.ThumbTrack;
					break;
			}
			base.OnScrollBarScroll( sender, e );
		}

		protected override void OnScrollBarValueChanged( object sender, EventArgs e ) {
			// With smooth scrolling every value change rebuilds. Otherwise a change rebuilds only
			// when the last scroll event left the layout invalid, such as a line or page step.
			if ( SmoothScroll || !isLayoutValid )
				this.ApplyScrollState();
			base.OnScrollBarValueChanged( sender, e );
		}

		/// <summary>
		/// Runs after the scroll position changes. The rebuild must come first, so that the visible
		/// ranges and hit testing below use the new position.
		/// </summary>
		private void ApplyScrollState() {
			do {
				this.RebuildLayout();
				switch ( this.InteractionState.State ) {
					case BetterListViewState.LabelEdit:
						// A label edit is cancelled inside an update block, so the control redraws
						// once when EndUpdate runs.
						BeginUpdate();
						try {
							this.CancelLabelEdit( true );
						} finally {
							EndUpdate( true );
						}
						break;
					case BetterListViewState.ItemSelection: {
						var selection = this.SelectionResult;
						// During a drag selection the content has moved under the cursor. The
						// selection rectangle is therefore re-applied with the current mouse
						// position and committed as a drag selection.
						this.SelectByDragRectangle( InteractionState.DragSelection, PointToClient( Control.MousePosition ), ref selection );
						this.UpdateSelection( selection, BetterListViewSelectionChangeMode.MouseDragSelection );
						break;
					}
				}
				Invalidate( BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw );
			} while ( false );
			UpdateHitTest( HitTest() );
			RefreshView();
		}

		/// <summary>
		/// Recomputes the visible column, item and group ranges and advances the view state of each
		/// element that comes into view. The previous range is used as the starting hint for each
		/// search.
		/// </summary>
		private void RebuildLayout() {
			switch ( this.columnHeaders.Count ) {
				case 0:
					visibleColumnRange = VisibleRange.Empty;
					break;
				default:
					// With no previous range, the search starts from column 0.
					if ( visibleColumnRange.IsEmpty ) {
						var columnFirst = 0;
						var columnLast = 0;
						visibleColumnRange = this.layoutColumns.GetVisibleRange( this.columnHeaders, ColumnHeaderBounds, ContentOrigin, columnFirst, columnLast );
					}
					else {
						// The previous range is clamped to the current column count. With an old
						// range 3..7 and 5 columns, the hint becomes 3..4.
						var columnFirst = Math.Min( Math.Max( visibleColumnRange.First, 0 ), this.columnHeaders.Count - 1 );
						var columnLast = Math.Min( Math.Max( visibleColumnRange.Last, 0 ), this.columnHeaders.Count - 1 );
						// Reversed bounds collapse to their midpoint. For example, 6 and 2 give 4
						// for both.
						if ( columnFirst > columnLast ) {
							var columnMiddle = ( columnFirst + columnLast ) / 2;
							columnFirst = columnMiddle;
							columnLast = columnMiddle;
						}
						visibleColumnRange = new VisibleRange( columnFirst, columnLast );
						visibleColumnRange = this.layoutColumns.GetVisibleRange( this.columnHeaders, ColumnHeaderBounds, ContentOrigin, columnFirst, columnLast );
					}
					break;
			}
			// Items are only ranged after a layout result exists. Otherwise all item ranges become
			// empty.
			if ( lastLayoutResult.IsEmpty == false && this.itemList.Count != 0 ) {
				int itemFirst;
				int itemLast;
				if ( visibleItemRange.IsEmpty ) {
					itemFirst = 0;
					itemLast = 0;
				}
				else {
					itemFirst = Math.Min( Math.Max( visibleItemRange.First, 0 ), this.itemList.Count - 1 );
					itemLast = Math.Min( Math.Max( visibleItemRange.Last, 0 ), this.itemList.Count - 1 );
					// Items that were visible before are hidden first. Those still in view are
					// moved back to Shown by the loop below.
					for ( var i = itemFirst; i <= itemLast; i++ )
						( this.itemList[i] as IBetterListViewStateElement ).OnStateChanged( ViewAction.Hide );
					if ( itemFirst > itemLast ) {
						var itemMiddle = ( itemFirst + itemLast ) / 2;
						itemFirst = itemMiddle;
						itemLast = itemMiddle;
					}
				}
				visibleItemRange = new VisibleRange( itemFirst, itemLast );
				var layoutItems = LayoutItemsCurrent;
				// The new range is found in client coordinates, against BoundsContent and shifted
				// by ItemPositionOffset.
				visibleItemRange = layoutItems.GetVisibleRange( this.itemList, BoundsContent, ItemPositionOffset, itemFirst, itemLast );
				if ( !visibleItemRange.IsEmpty ) {
					var graphics = CachedGraphics;
					var imageList = ImageListCurrent;
					// These are sentinels. hasSelectable keeps them out of visibleSelectableRange when no
					// visible item is selectable.
					var selectableFirst = int.MaxValue;
					var selectableLast = int.MinValue;
					var hasSelectable = false;
					for ( var i = visibleItemRange.First; i <= visibleItemRange.Last; i++ ) {
						var item = this.itemList[i];
						var itemAsState = item as IBetterListViewStateElement;
						// Included items are measured on demand, only when they scroll into view.
						// They then go Measured and then Shown within this same pass.
						if ( itemAsState.State == ViewState.Included ) {
							var checkBoxesVisibleForItem = item.CheckBoxAppearance != BetterListViewCheckBoxAppearance.Hide;
							layoutItems.MeasureItem( item, graphics, imageList, this.columnHeaders, FullRowSelect, itemsHaveChildren && ToolTipsActive, ToolTipsActive && item.ShowsExpandButton && item.ChildItems.Count != 0, CheckBoxesVisible && ( CheckBoxesAlign ? true : checkBoxesVisibleForItem ), CheckBoxesVisible ? checkBoxesVisibleForItem : false, GroupLayoutPadding, lastLayoutResult, levelIndents );
							itemAsState.OnStateChanged( ViewAction.Measure );
						}
						if ( itemAsState.State == ViewState.Measured )
							itemAsState.OnStateChanged( ViewAction.Show );
						// visibleSelectableRange spans the smallest to largest SelectionIndex of
						// the visible selectable items. It is used as the range into displayItems
						// during hit testing.
						if ( item.IsSelectableEffective ) {
							var selectionIndex = ( item as IBetterListViewLayoutElementSelectable ).SelectionIndex;
							selectableFirst = Math.Min( selectableFirst, selectionIndex );
							selectableLast = Math.Max( selectableLast, selectionIndex );
							hasSelectable = true;
						}
					}
					visibleSelectableRange = hasSelectable ? new VisibleRange( selectableFirst, selectableLast ) : VisibleRange.Empty;
				}
				else {
					visibleSelectableRange = VisibleRange.Empty;
				}
			}
			else {
				visibleItemRange = VisibleRange.Empty;
				visibleSelectableRange = VisibleRange.Empty;
			}
			// Groups follow the same hint, clamp, hide and show sequence as items. The difference
			// is that a group is shown only if it is already Measured; it is never measured here.
			if ( this.groupList.Count != 0 )
				if ( visibleGroupRange.IsEmpty ) {
					var groupFirst = 0;
					var groupLast = 0;
					visibleGroupRange = new VisibleRange( groupFirst, groupLast );
					visibleGroupRange = LayoutGroupsCurrent.GetVisibleRange( this.groupList, BoundsContent, ItemPositionOffset, groupFirst, groupLast );
					if ( !visibleGroupRange.IsEmpty ) {
						for ( var i = visibleGroupRange.First; i <= visibleGroupRange.Last; i++ ) {
							var group = this.groupList[i] as IBetterListViewStateElement;
							if ( group.State == ViewState.Measured )
								group.OnStateChanged( ViewAction.Show );
						}
					}
				}
				else {
					var groupFirst = Math.Min( Math.Max( visibleGroupRange.First, 0 ), this.groupList.Count - 1 );
					var groupLast = Math.Min( Math.Max( visibleGroupRange.Last, 0 ), this.groupList.Count - 1 );
					for ( var i = groupFirst; i <= groupLast; i++ )
						( this.groupList[i] as IBetterListViewStateElement ).OnStateChanged( ViewAction.Hide );
					if ( groupFirst > groupLast ) {
						var groupMiddle = ( groupFirst + groupLast ) / 2;
						groupFirst = groupMiddle;
						groupLast = groupMiddle;
					}
					visibleGroupRange = new VisibleRange( groupFirst, groupLast );
					visibleGroupRange = LayoutGroupsCurrent.GetVisibleRange( this.groupList, BoundsContent, ItemPositionOffset, groupFirst, groupLast );
					if ( !visibleGroupRange.IsEmpty ) {
						for ( var i = visibleGroupRange.First; i <= visibleGroupRange.Last; i++ ) {
							var group = this.groupList[i] as IBetterListViewStateElement;
							if ( group.State == ViewState.Measured )
								group.OnStateChanged( ViewAction.Show );
						}
					}
				}
			else {
				visibleGroupRange = VisibleRange.Empty;
			}
			// The cached lists are cleared because they depend on the visible ranges that just
			// changed.
			cachedColumns = null;
			cachedGroups = null;
			cachedItems = null;
			// The hit test is redone because the element under the mouse may have changed.
			UpdateHitTest( HitTest() );
		}

		/// <summary>
		/// Rebuilds the flat lists that layout and hit testing index. Every column, item and group
		/// is first Excluded, and only what ends up in the new lists is Included again. The visible
		/// ranges and contentLayout are reset, so a layout and RebuildLayout must follow.
		/// </summary>
		private void RebuildCollections() {
			var columns = new List<BetterListViewColumnHeader>();
			var columnsVisible = ColumnsVisible;
			// Hidden column headers leave columnHeaders empty, which also gives each item zero
			// columns to lay out against.
			if ( columnsVisible ) {
				foreach ( BetterListViewColumnHeader column in Columns ) {
					columns.Add( column );
					( column as IBetterListViewStateElement ).OnStateChanged( ViewAction.Include );
					( column as IBetterListViewLayoutElementDisplayable ).LayoutIndex = column.Index;
				}
			}
			else {
				foreach ( BetterListViewColumnHeader column in Columns )
					( column as IBetterListViewStateElement ).OnStateChanged( ViewAction.Exclude );
			}
			this.columnHeaders = new ReadOnlyCollection<BetterListViewColumnHeader>( columns );
			headerRowLayout = GroupLayout.Empty;
			var groups = new List<BetterListViewGroup>();
			var items = new List<BetterListViewItem>();
			var selectableItems = new List<BetterListViewItem>();
			var itemIndex = 0;
			var selectableIndex = 0;
			var hasChildItems = false;
			visibleItemRange = VisibleRange.Empty;
			visibleSelectableRange = VisibleRange.Empty;
			// Items are excluded by enumerating this control, so that the later Include leaves
			// only the items actually placed in itemList.
			if ( Items.Count != 0 )
				foreach ( var item in this )
					( item as IBetterListViewStateElement ).OnStateChanged( ViewAction.Exclude );
			// The default group too when no user group exists, so it keeps no stale state.
			( defaultGroup as IBetterListViewStateElement ).OnStateChanged( ViewAction.Exclude );
			foreach ( BetterListViewGroup group in Groups )
				( group as IBetterListViewStateElement ).OnStateChanged( ViewAction.Exclude );
			// The default group is registered only when it has visible items. A user group is
			// registered when it has visible items or ShowEmptyGroups is set.
			var showGroups = ShowGroups;
			if ( showGroups ) {
				var groupedItems = new Dictionary<BetterListViewGroup, ReadOnlyCollection<BetterListViewItem>>();
				var groupItems = defaultGroup.GetItemsInView( this );
				var visibleItemCount = 0;
				foreach ( var item in groupItems )
					if ( item.Visible )
						visibleItemCount++;
				if ( visibleItemCount != 0 )
					groupedItems.Add( defaultGroup, groupItems );
				foreach ( BetterListViewGroup group in Groups ) {
					groupItems = group.GetItemsInView( this );
					visibleItemCount = 0;
					foreach ( var item in groupItems )
						if ( item.Visible )
							visibleItemCount++;
					if ( visibleItemCount != 0 || ShowEmptyGroups )
						groupedItems.Add( group, groupItems );
				}
				// LayoutIndex and SelectionIndex of each group are both its position among the
				// registered groups.
				var groupIndex = 0;
				foreach ( var groupedItem in groupedItems ) {
					var group = groupedItem.Key;
					var itemsOfGroup = groupedItem.Value;
					( group as IBetterListViewLayoutElementDisplayable ).LayoutIndex = groupIndex;
					( group as IBetterListViewLayoutElementSelectable ).SelectionIndex = groupIndex;
					( group as IBetterListViewStateElement ).OnStateChanged( ViewAction.Include );
					groups.Add( group );
					// First/LastItemIndex are inclusive indices into itemList, and -1 marks none.
					// For example, starting at index 5 with three laid-out items gives 5..7.
					// Collapsed or empty groups get -1 throughout.
					if ( group.IsExpanded && itemsOfGroup.Count != 0 ) {
						var itemIndexNext = itemIndex;
						var selectableIndexNext = selectableIndex;
						this.LayoutGroupItems( group, itemsOfGroup, View == BetterListViewView.Details, true, ref items, ref selectableItems, ref itemIndexNext, ref selectableIndexNext, ref hasChildItems );
						if ( itemIndex != itemIndexNext ) {
							group.FirstItemIndex = itemIndex;
							group.LastItemIndex = itemIndexNext - 1;
						}
						else {
							group.FirstItemIndex = -1;
							group.LastItemIndex = -1;
						}
						if ( selectableIndex != selectableIndexNext ) {
							group.FirstSelectableIndex = selectableIndex;
							group.LastSelectableIndex = selectableIndexNext - 1;
						}
						else {
							group.FirstSelectableIndex = -1;
							group.LastSelectableIndex = -1;
						}
						itemIndex = itemIndexNext;
						selectableIndex = selectableIndexNext;
					}
					else {
						group.FirstItemIndex = -1;
						group.LastItemIndex = -1;
						group.FirstSelectableIndex = -1;
						group.LastSelectableIndex = -1;
					}
					groupIndex++;
				}
			}
			else if ( Items.Count != 0 ) {
				( defaultGroup as IBetterListViewLayoutElementDisplayable ).LayoutIndex = 0;
				( defaultGroup as IBetterListViewLayoutElementSelectable ).SelectionIndex = 0;
				( defaultGroup as IBetterListViewStateElement ).OnStateChanged( ViewAction.Include );
				groups.Add( defaultGroup );
				// Without groups, every item is placed in the default group, and its ranges cover
				// the whole itemList and the whole selectable list. With no selectable items this
				// gives 0..-1.
				this.LayoutGroupItems( defaultGroup, Items, View == BetterListViewView.Details, true, ref items, ref selectableItems, ref itemIndex, ref selectableIndex, ref hasChildItems );
				defaultGroup.FirstItemIndex = 0;
				defaultGroup.LastItemIndex = items.Count - 1;
				defaultGroup.FirstSelectableIndex = 0;
				defaultGroup.LastSelectableIndex = selectableItems.Count - 1;
			}
			this.groupList = new ReadOnlyCollection<BetterListViewGroup>( groups );
			this.itemList = new ReadOnlyCollection<BetterListViewItem>( items );
			this.displayItems = new ReadOnlyCollection<BetterListViewItem>( selectableItems );
			contentLayout = GroupLayout.Empty;
			// MeasureItem takes itemsHaveChildren, so in Details view items measured with the old
			// value are invalidated.
			if ( itemsHaveChildren != hasChildItems ) {
				itemsHaveChildren = hasChildItems;
				if ( View == BetterListViewView.Details )
					foreach ( var item in this )
						( item as IBetterListViewStateElement ).OnStateChanged( ViewAction.Invalidate );
			}
		}

		/// <summary>
		/// Appends the visible items of one group, depth first, to the display list and the
		/// selectable list. displayIndex and selectableIndex are advanced by reference, and
		/// continue across groups and across recursion levels.
		/// </summary>
		private void LayoutGroupItems( BetterListViewGroup group, IEnumerable<BetterListViewItem> items, bool includeChildItems, bool selectable, ref List<BetterListViewItem> displayList, ref List<BetterListViewItem> selectableList, ref int displayIndex, ref int selectableIndex, ref bool hasChildItems ) {
			var layoutItems = LayoutItemsCurrent;
			var columnCount = this.columnHeaders.Count;
			foreach ( var item in items ) {
				var visible = item.Visible;
				// An invisible item is skipped together with all of its child items.
				if ( visible == false )
					continue;
				var itemAsUiItem = item as IBetterListViewLayoutElementDisplayable;
				var itemAsUiSelItem = item as IBetterListViewLayoutElementSelectable;
				var itemAsState = item as IBetterListViewStateElement;
				var groupForItem = this.GetItemGroup( item, false );
				var explicitGroup = item.Group;
				// The item is placed only if it resolves to this group. An item whose explicit
				// group belongs to another list view is skipped.
				if ( !object.ReferenceEquals( groupForItem, group ) || ( explicitGroup != null && !object.ReferenceEquals( explicitGroup.ListView, this ) ) )
					continue;
				var subItemCount = layoutItems.GetSubItemCount( item, columnCount );
				// The bounds object is reallocated only when the sub-item count changes, so
				// existing bounds are reused otherwise.
				if ( ( (BetterListViewItemBounds)( itemAsUiItem.LayoutBounds ) ).SubItemBounds.Count != subItemCount )
					itemAsUiItem.LayoutBounds = new BetterListViewItemBounds( subItemCount );
				itemAsUiItem.LayoutIndex = displayIndex++;
				itemAsState.OnStateChanged( ViewAction.Include );
				displayList.Add( item );
				// SelectionIndex counts only selectable items. The other items get -1 and are left
				// out of the selectable list.
				if ( selectable && item.Selectable ) {
					itemAsUiSelItem.SelectionIndex = selectableIndex++;
					selectableList.Add( item );
				}
				else {
					itemAsUiSelItem.SelectionIndex = -1;
				}
				// Child items are only considered when includeChildItems is set, which happens in
				// Details view. Any item with children then sets hasChildItems, even if collapsed.
				if ( item.ChildItems.Count != 0 && includeChildItems ) {
					hasChildItems = true;
					// Only expanded parents contribute their children. The children are selectable
					// only if the parent branch is selectable and ChildItemsSelectable is set.
					if ( item.IsExpanded )
						this.LayoutGroupItems( group, item.ChildItems, true, selectable && item.ChildItemsSelectable, ref displayList, ref selectableList, ref displayIndex, ref selectableIndex, ref hasChildItems );
				}
			}
		}

	}
}
