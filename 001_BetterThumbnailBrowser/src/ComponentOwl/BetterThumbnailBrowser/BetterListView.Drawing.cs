/*
 * Raises the list view's events and supplies the default drawing behind its paint events. Each
 * raiser calls the private delegate field that the matching event's add and remove accessors
 * maintain, and does nothing for an event with no subscribers. The draw raisers first paint the
 * default look through DragImageFactory (or ImageHelper for the insertion mark), then call
 * subscribers, so custom handlers draw on top of it. Collapsing or expanding a group also tells
 * accessibility clients of the state change. PlaceEmbeddedControl decides whether an in-place
 * editor is offered for an item or sub-item and aligns it to the cell's text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Collections.Generic;
namespace ComponentOwl.BetterThumbnailBrowser
{
	public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>
	{
		// Raises the GroupCollapse event.
		protected virtual void OnGroupCollapse(BetterListViewGroupCollapseEventArgs eventArgs)
		{
			// The handler field stays null until a subscriber is attached, so this check keeps the
			// call from throwing when nobody listens.
			if (groupCollapseHandler != null)
			{
				groupCollapseHandler(this, eventArgs);
			}
			// Sent after the handlers run and whether or not any are attached, with child ID 0, so
			// accessibility clients can read the group's new collapsed state.
			AccessibilityNotifyClients(AccessibleEvents.StateChange, 0);
		}
		// Raises the GroupExpand event.
		protected virtual void OnGroupExpand(BetterListViewGroupExpandEventArgs eventArgs)
		{
			if (groupExpandHandler != null)
			{
				groupExpandHandler(this, eventArgs);
			}
			// Same accessibility notice as for collapsing, so clients also learn of the expanded
			// state.
			AccessibilityNotifyClients(AccessibleEvents.StateChange, 0);
		}
		protected virtual void OnHitTestChanged(BetterListViewHitTestChangedEventArgs eventArgs)
		{
			if (hitTestChangedHandler != null)
			{
				hitTestChangedHandler(this, eventArgs);
			}
		}
		protected virtual void OnItemActivate(BetterListViewItemActivateEventArgs eventArgs)
		{
			if (itemActivateHandler != null)
			{
				itemActivateHandler(this, eventArgs);
			}
		}
		protected virtual void OnItemCheck(BetterListViewItemCheckEventArgs eventArgs)
		{
			if (itemCheckHandler != null)
			{
				itemCheckHandler(this, eventArgs);
			}
		}
		protected virtual void OnItemChecked(BetterListViewItemCheckedEventArgs eventArgs)
		{
			if (itemCheckedHandler != null)
			{
				itemCheckedHandler(this, eventArgs);
			}
		}
		protected virtual void OnItemReorder(BetterListViewItemReorderEventArgs eventArgs)
		{
			if (itemReorderHandler != null)
			{
				itemReorderHandler(this, eventArgs);
			}
		}
		protected virtual void OnItemReordered(BetterListViewItemReorderEventArgs eventArgs)
		{
			if (itemReorderedHandler != null)
			{
				itemReorderedHandler(this, eventArgs);
			}
		}
		protected virtual void OnItemSearch(BetterListViewItemSearchEventArgs eventArgs)
		{
			if (itemSearchHandler != null)
			{
				itemSearchHandler(this, eventArgs);
			}
		}

		// (Type) Occurs when the background is drawn.
		[Description("Occurs when background is drawn")]
		[Category("Appearance")]
		public event BetterListViewDrawBackgroundEventHandler DrawBackground
		{
			// The accessors combine and remove delegates on the private field, which the raiser
			// below invokes as one multicast call.
			add { drawBackgroundHandler += value; }
			remove { drawBackgroundHandler -= value; }
		}
		protected virtual void OnDrawBackground(BetterListViewDrawBackgroundEventArgs eventArgs)
		{
			// Sorted-column shading is kept only in the DetailsColumns view; for example, a
			// request with DrawSortedColumn true in any other view is turned to false before
			// drawing.
			Boolean drawSortedColumn = eventArgs.DrawSortedColumn & ViewInternal == BetterListViewViewInternal.DetailsColumns;
			eventArgs.DrawSortedColumn = drawSortedColumn;
			// The default background is drawn before subscribers run, so a handler can paint over
			// it but cannot stop it.
			global::DragImageFactory.DrawBackground(eventArgs, BackgroundImage, BackgroundImageAlignment, BackgroundImageLayout, BackgroundImageOpacity, BackColor, ColorSortedColumn, Enabled);
			if (drawBackgroundHandler != null)
			{
				drawBackgroundHandler(this, eventArgs);
			}
		}
		// (Type) Occurs when a column header is drawn.
		[Category("Appearance")]
		[Description("Occurs when column header is drawn")]
		public event BetterListViewDrawColumnHeaderEventHandler DrawColumnHeader
		{
			add { drawColumnHeaderHandler += value; }
			remove { drawColumnHeaderHandler -= value; }
		}
		protected virtual void OnDrawColumnHeader(BetterListViewDrawColumnHeaderEventArgs eventArgs)
		{
			BetterListViewColumnHeaderStyle style = eventArgs.ColumnHeader.GetColumnHeaderStyle(this);
			// A Suppressed header style skips only the default drawing; the handler below is still
			// raised for that header.
			if (style != BetterListViewColumnHeaderStyle.Suppressed)
			{
				// When the control is disabled the sort order passed is None, so no sort indicator
				// is drawn for a disabled list.
				global::DragImageFactory.DrawColumnHeader(eventArgs, ImageListColumns, Enabled ? eventArgs.ColumnHeaderStateInfo.SortOrder : BetterListViewSortOrder.None, Enabled, LayoutColumns.MaximumTextLines);
			}
			if (drawColumnHeaderHandler != null)
			{
				drawColumnHeaderHandler(this, eventArgs);
			}
		}
		// (Type) Occurs when a column header background is drawn.
		[Category("Appearance")]
		[Description("Occurs when column header background is drawn")]
		public event BetterListViewDrawColumnHeaderBackgroundEventHandler DrawColumnHeaderBackground
		{
			add { drawColumnHeaderBackgroundHandler += value; }
			remove { drawColumnHeaderBackgroundHandler -= value; }
		}
		protected virtual void OnDrawColumnHeaderBackground(BetterListViewDrawColumnHeaderBackgroundEventArgs eventArgs)
		{
			Int32 columnIndex = eventArgs.ColumnHeader.Index;
			BetterListViewColumnHeaderStateInfo stateInfo = eventArgs.ColumnHeaderStateInfo;
			ColumnHeaderDrawState drawState;
			// Resolves the header's index and state into the draw state used to paint its outer
			// bounds.
			this.GetColumnHeaderPart(columnIndex, stateInfo, out drawState);
			global::DragImageFactory.DrawColumnHeaderSub(eventArgs.Graphics, eventArgs.ColumnHeaderBounds.BoundsOuter, drawState);
			if (drawColumnHeaderBackgroundHandler != null)
			{
				drawColumnHeaderBackgroundHandler(this, eventArgs);
			}
		}
		// (Type) Occurs when a drag selection is drawn.
		[Description("Occurs when drag selection is drawn")]
		[Category("Appearance")]
		public event BetterListViewDrawDragSelectionEventHandler DrawDragSelection
		{
			add { drawDragSelectionHandler += value; }
			remove { drawDragSelectionHandler -= value; }
		}
		protected virtual void OnDrawDragSelection(BetterListViewDrawDragSelectionEventArgs eventArgs)
		{
			Graphics graphics = eventArgs.Graphics;
			// The rectangle comes from the live mouse position converted to client coordinates,
			// not from the event arguments, so it follows the pointer at paint time.
			Rectangle selectionRectangle = this.GetSelectionRectangle(PointToClient(MousePosition));
			global::DragImageFactory.DrawDragSelection(graphics, selectionRectangle);
			if (drawDragSelectionHandler != null)
			{
				drawDragSelectionHandler(this, eventArgs);
			}
		}
		// (Type) Occurs when a group is drawn.
		[Description("Occurs when group is drawn")]
		[Category("Appearance")]
		public event BetterListViewDrawGroupEventHandler DrawGroup
		{
			add { drawGroupHandler += value; }
			remove { drawGroupHandler -= value; }
		}
		protected virtual void OnDrawGroup(BetterListViewDrawGroupEventArgs eventArgs)
		{
			BetterListViewGroup group = eventArgs.Group;
			BetterListViewGroupStateInfo stateInfo = eventArgs.GroupStateInfo;
			GroupTextStyle textStyle;
			GroupExpandButtonVisual expandButton;
			this.GetGroupStateAppearance(group, stateInfo, out textStyle, out expandButton);
			BetterListViewLayoutGroups layout = LayoutGroupsCurrent;
			global::DragImageFactory.DrawGroup(eventArgs, ImageListGroups, layout.DefaultTextAlignmentHorizontal, layout.DefaultImageAlignmentHorizontal, textStyle, expandButton, BackColor, Enabled);
			if (drawGroupHandler != null)
			{
				drawGroupHandler(this, eventArgs);
			}
		}
		// (Type) Occurs when a group background is drawn.
		[Description("Occurs when group background is drawn")]
		[Category("Appearance")]
		public event BetterListViewDrawGroupBackgroundEventHandler DrawGroupBackground
		{
			add { drawGroupBackgroundHandler += value; }
			remove { drawGroupBackgroundHandler -= value; }
		}
		protected virtual void OnDrawGroupBackground(BetterListViewDrawGroupBackgroundEventArgs eventArgs)
		{
			// Hit-test locations are passed on only when the current hit test refers to this same
			// group object; any other group is treated as not under the pointer.
			BetterListViewGroupStateInfo groupStateInfo = GetGroupStateInfo(eventArgs.Group, Object.ReferenceEquals(HitTestInfo.Group, eventArgs.Group) ? HitTestInfo.Locations : BetterListViewHitTestLocations.None);
			BetterListViewGroup group = eventArgs.Group;
			BetterListViewGroupStateInfo stateInfo = groupStateInfo;
			GroupTextStyle textStyle;
			GroupExpandButtonVisual expandButton;
			this.GetGroupStateAppearance(group, stateInfo, out textStyle, out expandButton);
			global::DragImageFactory.DrawGroupBackground(eventArgs.Graphics, eventArgs.Group, eventArgs.GroupBounds);
			if (drawGroupBackgroundHandler != null)
			{
				drawGroupBackgroundHandler(this, eventArgs);
			}
		}
		// (Type) Occurs when an insertion mark is drawn.
		[Description("Occurs when insertion mark is drawn")]
		[Category("Appearance")]
		public event BetterListViewDrawInsertionMarkEventHandler DrawInsertionMark
		{
			add { drawInsertionMarkHandler += value; }
			remove { drawInsertionMarkHandler -= value; }
		}
		protected virtual void OnDrawInsertionMark(BetterListViewDrawInsertionMarkEventArgs eventArgs)
		{
			Graphics graphics = eventArgs.Graphics;
			Point location = eventArgs.Location;
			Int32 length = eventArgs.Length;
			Boolean isHorizontal = eventArgs.IsHorizontal;
			Color color = eventArgs.Color;
			Boolean isEnabled = eventArgs.IsEnabled;
			// The insertion mark is drawn from the values carried in the event arguments, so a
			// caller sets its position, length, direction, color and enabled look before raising
			// the event.
			ImageHelper.DrawChisel(graphics, location, length, isHorizontal, color, isEnabled);
			if (drawInsertionMarkHandler != null)
			{
				drawInsertionMarkHandler(this, eventArgs);
			}
		}

		// (Type) Occurs when an item is drawn.
		[Description("Occurs when item is drawn")]
		[Category("Appearance")]
		public event BetterListViewDrawItemEventHandler DrawItem
		{
			add { drawItemHandler += value; }
			remove { drawItemHandler -= value; }
		}
		// (Type) Occurs when an item background is drawn.
		[Category("Appearance")]
		[Description("Occurs when item background is drawn")]
		public event BetterListViewDrawItemBackgroundEventHandler DrawItemBackground
		{
			add { drawItemBackgroundHandler += value; }
			remove { drawItemBackgroundHandler -= value; }
		}

		/// <summary>
		/// Offers an editor only when label editing is enabled for the requested cell; the main
		/// item (index 0) follows the current state, while sub-items follow the default state.
		/// Returns null when editing is not allowed.
		/// </summary>
		private EmbeddedEditor PlaceEmbeddedControl(BetterListViewRequestEmbeddedControlEventArgs eventArgs)
		{
			Int32 subItemIndex;
			BetterListViewSubItem requestedSubItem = (eventArgs == null ? null : eventArgs.SubItem);
			// A missing sub-item counts as index 0, so it is checked against the current
			// label-edit state.
			subItemIndex = (requestedSubItem == null ? 0 : requestedSubItem.Index);
			if ((subItemIndex == 0 && LabelEditCurrentState == LabelEditStatus.Enabled) || (subItemIndex != 0 && LabelEditDefaultState == LabelEditStatus.Enabled))
			{
				BetterListViewSubItem subItem = eventArgs.SubItem;
				System.Drawing.ContentAlignment alignment;
				if (subItem != null)
				{
					// A sub-item left at Default alignment takes the items layout's default; for
					// example, Default with a layout default of Right gives Right, which maps to
					// MiddleRight below.
					TextAlignmentHorizontal textAlignment = eventArgs.SubItem.AlignHorizontal == TextAlignmentHorizontal.Default ? LayoutItemsCurrent.DefaultTextAlignmentHorizontal : eventArgs.SubItem.AlignHorizontal;
					if (textAlignment == TextAlignmentHorizontal.Center)
					{
						alignment = ContentAlignment.MiddleCenter;
					}
					else if (textAlignment == TextAlignmentHorizontal.Right)
					{
						alignment = ContentAlignment.MiddleRight;
					}
					else
					{
						// Left, and any value other than Center or Right, becomes MiddleLeft.
						alignment = ContentAlignment.MiddleLeft;
					}
				}
				else
				{
					// With no sub-item there is no alignment to read, so the editor is
					// left-aligned.
					alignment = ContentAlignment.MiddleLeft;
				}
				// The placement is rebuilt from the text and cell bounds already in the arguments,
				// with the alignment worked out above, so the caller reads the updated placement
				// back from the event arguments.
				eventArgs.ControlPlacement = new BetterListViewEmbeddedControlPlacement(eventArgs.ControlPlacement.BoundsText, eventArgs.ControlPlacement.BoundsCell, false, alignment);
				// A new EmbeddedControl is the editor handed back on each successful request.
				return new EmbeddedControl();
			}
			return null;
		}
	}
}
