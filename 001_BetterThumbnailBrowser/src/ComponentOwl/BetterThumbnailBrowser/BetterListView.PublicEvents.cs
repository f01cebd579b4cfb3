/*
 * Supplies the control's public events together with the virtual methods that draw items and raise
 * some of those events. Each event keeps its subscribers in a private delegate field. The field is
 * updated by add and remove accessors that use a lock-free compare-and-swap loop, so a change made
 * by another thread between the read and the write is retried rather than overwritten. The
 * protected On methods are the raising side: each checks its field and invokes the subscribers
 * synchronously with the caller's argument object. The two drawing methods first paint through
 * DragImageFactory, using the control's layout, colours and interaction state, and only then call
 * the subscribed drawing handler, so a handler paints on top of the built-in rendering.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Threading;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// This is all public events, methods and properties of <see cref="BetterListView"/> control
	/// </summary>
	public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>
	{
		#region Protected methods

		/// <summary>
		/// Called when element from <see cref="BetterListView.Items"/> needs to be drawn
		/// </summary>
		/// <param name="eventArgs">Event arguments</param>
		protected virtual void OnDrawItem(BetterListViewDrawItemEventArgs eventArgs)
		{
			// The enabled and focused flags, the item and its state come from the event arguments
			// rather than from the control, so the caller decides how the item looks;
			// GetItemStateAppearance turns these four values into the draw context and draw layer
			// used by both drawing calls below.
			bool drawEnabled = eventArgs.DrawEnabled;
			bool drawFocused = eventArgs.DrawFocused;
			BetterListViewItem item = eventArgs.Item;
			BetterListViewItemStateInfo itemStateInfo = eventArgs.ItemStateInfo;
			ItemDrawContext drawContext;
			ItemDrawLayer drawLayer;
			GetItemStateAppearance(drawEnabled, drawFocused, item, itemStateInfo, out drawContext, out drawLayer);
			// Selection is painted only when the caller requests it and the state maps to a
			// context other than None; DrawItem below still receives that same context either way.
			if(eventArgs.DrawSelection && drawContext != ItemDrawContext.None)
			{
				// An item whose SelectableItem refers to a different object skips selection
				// painting here; only an item that is its own selectable item draws it.
				if(object.ReferenceEquals(eventArgs.Item, eventArgs.Item.SelectableItem))
				{
					DrawFlags drawFlags = DrawFlags.None;
					if(FocusRectangleShown)
					{
						drawFlags |= DrawFlags.FocusRectangle;
					}
					// A single-boundary layout adds the SingleBoundary flag, except for an item
					// whose state has the DropHighlight bit set; the masked comparison excludes
					// the item whenever that bit is on, regardless of any other state bits.
					if(LayoutItemsCurrent.SingleBoundary)
					{
						if((eventArgs.ItemStateInfo.ItemState & BetterListViewItemState.DropHighlight) != BetterListViewItemState.DropHighlight)
						{
							drawFlags |= DrawFlags.SingleBoundary;
						}
					}
					// The last argument is the anchor's SubItemIndex only when the control has
					// focus, the anchor is not full-row and it points to this very item; otherwise
					// it is -1. Example: a focused control with the anchor on this item at
					// sub-item 2 gives 2, and the same anchor on an unfocused control gives -1.
					DragImageFactory.DrawItemSelection(eventArgs.Graphics, eventArgs.ItemBounds, drawContext, BackColor, drawFlags, (Focused && !SelectionAnchor.IsFullRow && object.ReferenceEquals(SelectionAnchor.Item, eventArgs.Item)) ? SelectionAnchor.SubItemIndex : -1);
				}
			}
			// The layout is read once, so the border type, thickness, colour and both text
			// alignments passed below all come from one LayoutItemsCurrent object.
			BetterListViewLayoutItems layoutItems = LayoutItemsCurrent;
			// Column count: in Details view it is Columns.Count when columns are visible and 1
			// otherwise, and in other views it is the item's own sub-item count. Example: Details
			// with 4 visible columns gives 4, hidden columns gives 1, and a non-Details item with
			// 2 sub-items gives 2. Full-row drawing is true except in Details without
			// FullRowSelect. The edited sub-item index is passed only while the state is LabelEdit
			// and the edited sub-item belongs to this item, else -1.
			DragImageFactory.DrawItem(eventArgs, ImageListCurrent, layoutItems.ImageBorderType, layoutItems.ImageBorderThickness, layoutItems.ImageBorderColor, ColorSearchHighlight, ColorSearchHighlightBorder, ColorSearchHighlightText, layoutItems.TextAlignmentHorizontal, layoutItems.TextAlignmentVertical, drawContext, drawLayer, eventArgs.ItemStateInfo.CheckBoxStates, (View == BetterListViewView.Details) ? (ColumnsVisible ? Columns.Count : 1) : eventArgs.Item.SubItems.Count, Enabled, View != BetterListViewView.Details || FullRowSelect, (InteractionState.State == BetterListViewState.LabelEdit && object.ReferenceEquals(eventArgs.Item, InteractionState.LabelEditInfo.SubItem.Item)) ? InteractionState.LabelEditInfo.SubItem.Index : -1, CacheImages);
			// The handler runs after the built-in drawing, so anything it paints lands over the
			// item; with no subscriber only the built-in rendering remains.
			if(drawItemHandler != null)
			{
				drawItemHandler(this, eventArgs);
			}
		}
		/// <summary>
		/// Called when item part from <see cref="BetterListView.Items"/> needs to be drawn
		/// </summary>
		/// <param name="eventArgs">Event arguments</param>
		protected virtual void OnDrawItemBackground(BetterListViewDrawItemBackgroundEventArgs eventArgs)
		{
			// Background painting is skipped on a disabled control, but the handler below is still
			// called in that case.
			if(Enabled)
			{
				// When columns are hidden this passes 0, whereas OnDrawItem passes 1 in that
				// situation for Details view.
				DragImageFactory.DrawItemBackground(eventArgs.Graphics, eventArgs.Item, eventArgs.ItemBounds, ColumnsVisible ? Columns.Count : 0);
			}
			if(drawItemBackgroundHandler != null)
			{
				drawItemBackgroundHandler(this, eventArgs);
			}
		}

		#endregion

		#region Public events

		/// <summary>
		/// Occurs when items has been sorted
		/// </summary>
		[Category("Behavior"), Description("Occurs when items has been sorted")]
		public event BetterListViewAfterItemSortEventHandler AfterItemSort
		{
			// Subscribing reads the delegate, builds a combined delegate and stores it only if the
			// field still holds the value read. Example: two threads both read null and build A
			// and B; one store wins, and the other sees a mismatch, combines with the winner and
			// stores A plus B.
			add
			{
				BetterListViewAfterItemSortEventHandler previous;
				BetterListViewAfterItemSortEventHandler current = afterItemSortHandler;
				do
				{
					previous = current;
					BetterListViewAfterItemSortEventHandler updated = (BetterListViewAfterItemSortEventHandler)Delegate.Combine(previous, value);
					// CompareExchange returns the field's value as it was before the call, so
					// getting previous back means the new delegate was stored.
					current = Interlocked.CompareExchange(ref afterItemSortHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
			// Unsubscribing runs the same loop with Delegate.Remove, which drops the last
			// occurrence of the given invocation list; removing a handler that was never added
			// yields the unchanged delegate, which is stored back and ends the loop at once.
			remove
			{
				BetterListViewAfterItemSortEventHandler previous;
				BetterListViewAfterItemSortEventHandler current = afterItemSortHandler;
				do
				{
					previous = current;
					// Removing the only remaining handler makes Remove return null, so the field
					// goes back to null and the raising method sees no subscribers.
					BetterListViewAfterItemSortEventHandler updated = (BetterListViewAfterItemSortEventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref afterItemSortHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
		}
		/// <summary>
		/// Occurs when the label for an item is edited by the user
		/// </summary>
		[Category("Behavior"), Description("Occurs when the label for an item is edited by the user")]
		public event BetterListViewLabelEditEventHandler AfterLabelEdit
		{
			// Both accessors use the compare-and-swap loop described for AfterItemSort, on
			// afterLabelEditHandler.
			add
			{
				BetterListViewLabelEditEventHandler previous;
				BetterListViewLabelEditEventHandler current = afterLabelEditHandler;
				do
				{
					previous = current;
					BetterListViewLabelEditEventHandler updated = (BetterListViewLabelEditEventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref afterLabelEditHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
			remove
			{
				BetterListViewLabelEditEventHandler previous;
				BetterListViewLabelEditEventHandler current = afterLabelEditHandler;
				do
				{
					previous = current;
					BetterListViewLabelEditEventHandler updated = (BetterListViewLabelEditEventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref afterLabelEditHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
		}
		/// <summary>
		/// Occurs when the label for an item is edited by the user; label edit still can be cancelled
		/// </summary>
		[Category("Behavior"), Description("Occurs when the label for an item is edited by the user; label edit still can be cancelled")]
		public event BetterListViewLabelEditCancelEventHandler AfterLabelEditCancel
		{
			// Both accessors use the compare-and-swap loop described for AfterItemSort, on
			// afterLabelEditCancelHandler. This field is kept apart from the one behind
			// BeforeLabelEdit, although both events share the delegate type.
			add
			{
				BetterListViewLabelEditCancelEventHandler previous;
				BetterListViewLabelEditCancelEventHandler current = afterLabelEditCancelHandler;
				do
				{
					previous = current;
					BetterListViewLabelEditCancelEventHandler updated = (BetterListViewLabelEditCancelEventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref afterLabelEditCancelHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
			remove
			{
				BetterListViewLabelEditCancelEventHandler previous;
				BetterListViewLabelEditCancelEventHandler current = afterLabelEditCancelHandler;
				do
				{
					previous = current;
					BetterListViewLabelEditCancelEventHandler updated = (BetterListViewLabelEditCancelEventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref afterLabelEditCancelHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
		}
		/// <summary>
		/// Occurs before items are being selected by the mouse
		/// </summary>
		[Category("Behavior"), Description("Occurs before items are being selected by the mouse")]
		public event CancelEventHandler BeforeDragSelection
		{
			// Same compare-and-swap accessors as AfterItemSort, here on beforeDragSelectionHandler
			// with the standard CancelEventHandler delegate.
			add
			{
				CancelEventHandler previous;
				CancelEventHandler current = beforeDragSelectionHandler;
				do
				{
					previous = current;
					CancelEventHandler updated = (CancelEventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref beforeDragSelectionHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
			remove
			{
				CancelEventHandler previous;
				CancelEventHandler current = beforeDragSelectionHandler;
				do
				{
					previous = current;
					CancelEventHandler updated = (CancelEventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref beforeDragSelectionHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
		}
		/// <summary>
		/// Occurs before items are sorted
		/// </summary>
		[Category("Behavior"), Description("Occurs before items are sorted")]
		public event BetterListViewBeforeItemSortEventHandler BeforeItemSort
		{
			// Same compare-and-swap accessors as AfterItemSort, here on beforeItemSortHandler.
			add
			{
				BetterListViewBeforeItemSortEventHandler previous;
				BetterListViewBeforeItemSortEventHandler current = beforeItemSortHandler;
				do
				{
					previous = current;
					BetterListViewBeforeItemSortEventHandler updated = (BetterListViewBeforeItemSortEventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref beforeItemSortHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
			remove
			{
				BetterListViewBeforeItemSortEventHandler previous;
				BetterListViewBeforeItemSortEventHandler current = beforeItemSortHandler;
				do
				{
					previous = current;
					BetterListViewBeforeItemSortEventHandler updated = (BetterListViewBeforeItemSortEventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref beforeItemSortHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
		}
		/// <summary>
		/// Occurs when the user starts editing the label of an item
		/// </summary>
		[Category("Behavior"), Description("Occurs when the user starts editing the label of an item")]
		public event BetterListViewLabelEditCancelEventHandler BeforeLabelEdit
		{
			// Same compare-and-swap accessors as AfterItemSort, here on beforeLabelEditHandler.
			add
			{
				BetterListViewLabelEditCancelEventHandler previous;
				BetterListViewLabelEditCancelEventHandler current = beforeLabelEditHandler;
				do
				{
					previous = current;
					BetterListViewLabelEditCancelEventHandler updated = (BetterListViewLabelEditCancelEventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref beforeLabelEditHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
			remove
			{
				BetterListViewLabelEditCancelEventHandler previous;
				BetterListViewLabelEditCancelEventHandler current = beforeLabelEditHandler;
				do
				{
					previous = current;
					BetterListViewLabelEditCancelEventHandler updated = (BetterListViewLabelEditCancelEventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref beforeLabelEditHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
		}
		/// <summary>
		/// Occurs when the CheckedItems collection changes
		/// </summary>
		[Category("Behavior"), Description("Occurs when the CheckedItems collection changes")]
		public event BetterListViewCheckedItemsChangedEventHandler CheckedItemsChanged
		{
			// Same compare-and-swap accessors as AfterItemSort, here on
			// checkedItemsChangedHandler.
			add
			{
				BetterListViewCheckedItemsChangedEventHandler previous;
				BetterListViewCheckedItemsChangedEventHandler current = checkedItemsChangedHandler;
				do
				{
					previous = current;
					BetterListViewCheckedItemsChangedEventHandler updated = (BetterListViewCheckedItemsChangedEventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref checkedItemsChangedHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
			remove
			{
				BetterListViewCheckedItemsChangedEventHandler previous;
				BetterListViewCheckedItemsChangedEventHandler current = checkedItemsChangedHandler;
				do
				{
					previous = current;
					BetterListViewCheckedItemsChangedEventHandler updated = (BetterListViewCheckedItemsChangedEventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref checkedItemsChangedHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
		}
		/// <summary>
		/// Occurs when owner-drawn ToolTip is being drawn
		/// </summary>
		[Category("Behavior"), Description("Occurs when owner-drawn ToolTip is being drawn")]
		public event DrawToolTipEventHandler DrawToolTip
		{
			// Same compare-and-swap accessors as AfterItemSort, here on drawToolTipHandler with
			// the Windows Forms DrawToolTipEventHandler delegate.
			add
			{
				DrawToolTipEventHandler previous;
				DrawToolTipEventHandler current = drawToolTipHandler;
				do
				{
					previous = current;
					DrawToolTipEventHandler updated = (DrawToolTipEventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref drawToolTipHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
			remove
			{
				DrawToolTipEventHandler previous;
				DrawToolTipEventHandler current = drawToolTipHandler;
				do
				{
					previous = current;
					DrawToolTipEventHandler updated = (DrawToolTipEventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref drawToolTipHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
		}
		/// <summary>
		/// Occurs when selection focused element has been changed
		/// </summary>
		[Category("Behavior"), Description("Occurs when selection focused element has been changed")]
		public event BetterListViewFocusedItemChangedEventHandler FocusedItemChanged
		{
			// Same compare-and-swap accessors as AfterItemSort, here on focusedItemChangedHandler.
			add
			{
				BetterListViewFocusedItemChangedEventHandler previous;
				BetterListViewFocusedItemChangedEventHandler current = focusedItemChangedHandler;
				do
				{
					previous = current;
					BetterListViewFocusedItemChangedEventHandler updated = (BetterListViewFocusedItemChangedEventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref focusedItemChangedHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
			remove
			{
				BetterListViewFocusedItemChangedEventHandler previous;
				BetterListViewFocusedItemChangedEventHandler current = focusedItemChangedHandler;
				do
				{
					previous = current;
					BetterListViewFocusedItemChangedEventHandler updated = (BetterListViewFocusedItemChangedEventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref focusedItemChangedHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
		}
		/// <summary>
		/// Occurs when selection state of an item change
		/// </summary>
		[Category("Behavior"), Description("Occurs when selection state of an item change")]
		public event BetterListViewItemSelectionChangedEventHandler ItemSelectionChanged
		{
			// Same compare-and-swap accessors as AfterItemSort, here on
			// itemSelectionChangedHandler.
			add
			{
				BetterListViewItemSelectionChangedEventHandler previous;
				BetterListViewItemSelectionChangedEventHandler current = itemSelectionChangedHandler;
				do
				{
					previous = current;
					BetterListViewItemSelectionChangedEventHandler updated = (BetterListViewItemSelectionChangedEventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref itemSelectionChangedHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
			remove
			{
				BetterListViewItemSelectionChangedEventHandler previous;
				BetterListViewItemSelectionChangedEventHandler current = itemSelectionChangedHandler;
				do
				{
					previous = current;
					BetterListViewItemSelectionChangedEventHandler updated = (BetterListViewItemSelectionChangedEventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref itemSelectionChangedHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
		}
		/// <summary>
		/// Occurs when ToolTip pops up
		/// </summary>
		[Category("Behavior"), Description("Occurs when ToolTip pops up")]
		public event PopupEventHandler PopupToolTip
		{
			// Same compare-and-swap accessors as AfterItemSort, here on popupToolTipHandler with
			// the Windows Forms PopupEventHandler delegate.
			add
			{
				PopupEventHandler previous;
				PopupEventHandler current = popupToolTipHandler;
				do
				{
					previous = current;
					PopupEventHandler updated = (PopupEventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref popupToolTipHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
			remove
			{
				PopupEventHandler previous;
				PopupEventHandler current = popupToolTipHandler;
				do
				{
					previous = current;
					PopupEventHandler updated = (PopupEventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref popupToolTipHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
		}
		/// <summary>
		/// Occurs when selected item index has changed
		/// </summary>
		[Category("Behavior"), Description("Occurs when selected item index has changed")]
		public event EventHandler SelectedIndexChanged
		{
			// Same compare-and-swap accessors as AfterItemSort, here on
			// selectedIndexChangedHandler with the plain EventHandler delegate.
			add
			{
				EventHandler previous;
				EventHandler current = selectedIndexChangedHandler;
				do
				{
					previous = current;
					EventHandler updated = (EventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref selectedIndexChangedHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
			remove
			{
				EventHandler previous;
				EventHandler current = selectedIndexChangedHandler;
				do
				{
					previous = current;
					EventHandler updated = (EventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref selectedIndexChangedHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
		}
		/// <summary>
		/// Occurs when <see cref="SelectedIndices"/> collection changes
		/// </summary>
		[Category("Behavior"), Description("Occurs when Indices collection changes")]
		public event BetterListViewSelectedItemsChangedEventHandler SelectedItemsChanged
		{
			// Same compare-and-swap accessors as AfterItemSort, here on
			// selectedItemsChangedHandler.
			add
			{
				BetterListViewSelectedItemsChangedEventHandler previous;
				BetterListViewSelectedItemsChangedEventHandler current = selectedItemsChangedHandler;
				do
				{
					previous = current;
					BetterListViewSelectedItemsChangedEventHandler updated = (BetterListViewSelectedItemsChangedEventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref selectedItemsChangedHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
			remove
			{
				BetterListViewSelectedItemsChangedEventHandler previous;
				BetterListViewSelectedItemsChangedEventHandler current = selectedItemsChangedHandler;
				do
				{
					previous = current;
					BetterListViewSelectedItemsChangedEventHandler updated = (BetterListViewSelectedItemsChangedEventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref selectedItemsChangedHandler, updated, previous);
				}
				while((object)current != (object)previous);
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Called when the items sorting has been changed
		/// </summary>
		protected virtual void OnAfterItemSort(BetterListViewAfterItemSortEventArgs eventArgs)
		{
			// Subscribers run synchronously on the calling thread in the order they were added;
			// with no subscriber the call does nothing.
			if(afterItemSortHandler != null)
			{
				afterItemSortHandler(this, eventArgs);
			}
		}
		/// <summary>
		/// Called when the user has edited the label of item in the <see cref="Items"/> collection
		/// </summary>
		protected virtual void OnAfterLabelEdit(BetterListViewLabelEditEventArgs eventArgs)
		{
			// Every subscriber receives the same argument object passed in by the caller.
			if(afterLabelEditHandler != null)
			{
				afterLabelEditHandler(this, eventArgs);
			}
		}
		/// <summary>
		/// Called when the user has edited the label of item in the <see cref="Items"/> collection; label edit still can be cancelled
		/// </summary>
		protected virtual void OnAfterLabelEditCancel(BetterListViewLabelEditCancelEventArgs eventArgs)
		{
			// Every subscriber gets the same argument object, so a value one handler sets on it is
			// seen by the handlers after it and by the caller once this returns.
			if(afterLabelEditCancelHandler != null)
			{
				afterLabelEditCancelHandler(this, eventArgs);
			}
		}
		/// <summary>
		/// Called before user use mouse to select multiple items by drag operation in the <see cref="Items"/> collection
		/// </summary>
		protected virtual void OnBeforeDragSelection(CancelEventArgs eventArgs)
		{
			// Handlers share this CancelEventArgs, so setting Cancel in any of them is visible to
			// the caller after this returns; a later handler can also reset it.
			if(beforeDragSelectionHandler != null)
			{
				beforeDragSelectionHandler(this, eventArgs);
			}
		}
		/// <summary>
		/// Called before items are sorted in the <see cref="Items"/> collection
		/// </summary>
		protected virtual void OnBeforeItemSort(BetterListViewBeforeItemSortEventArgs eventArgs)
		{
			// Handlers run before the sort with the caller's argument object, and any changes they
			// make to it are visible to the caller afterwards.
			if(beforeItemSortHandler != null)
			{
				beforeItemSortHandler(this, eventArgs);
			}
		}
		/// <summary>
		/// Called when the user starts editing the label of item in the <see cref="Items"/> collection
		/// </summary>
		protected virtual void OnBeforeLabelEdit(BetterListViewLabelEditCancelEventArgs eventArgs)
		{
			// As in OnAfterLabelEditCancel, the shared argument object carries whatever the
			// handlers set back to the caller.
			if(beforeLabelEditHandler != null)
			{
				beforeLabelEditHandler(this, eventArgs);
			}
		}
		/// <summary>
		/// Called when checked items changes
		/// </summary>
		protected virtual void OnCheckedItemsChanged(BetterListViewCheckedItemsChangedEventArgs eventArgs)
		{
			// With no subscribers nothing happens; otherwise each handler receives the same change
			// arguments in subscription order.
			if(checkedItemsChangedHandler != null)
			{
				checkedItemsChangedHandler(this, eventArgs);
			}
		}

		#endregion
	}
}
