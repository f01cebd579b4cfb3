using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using CheckBoxState = System.Windows.Forms.VisualStyles.CheckBoxState;
using VerticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment;
using ComponentOwl.BetterThumbnailBrowser;

/// <summary>
/// Default drawing of the list view parts (background, headers, groups, items, drag feedback).
/// </summary>
internal static class DragImageFactory
{
	/// <summary>
	/// True when running on Mono (painting and measuring differ there).
	/// </summary>
	public static bool IsMono()
	{
		return Type.GetType("Mono.Runtime") != null;
	}

	/// <summary>
	/// Draws the background image and the sorted column highlight; the back color is already painted.
	/// </summary>
	public static void aa(BetterListViewDrawBackgroundEventArgs eventArgs, Image backgroundImage, ContentAlignment imageAlignment, ImageLayout imageLayout, byte imageOpacity, Color backColor, Color sortedColumnColor, bool enabled)
	{
		if (backgroundImage == null && !eventArgs.DrawSortedColumn)
		{
			return;
		}
		throw new NotImplementedException();
	}

	/// <summary>
	/// Draws a column header's background and border for its state.
	/// </summary>
	public static void DrawColumnHeaderSub(Graphics graphics, Rectangle bounds, ColumnHeaderDrawState drawState)
	{
		if (bounds.Width <= 0 || bounds.Height <= 0)
		{
			return;
		}
		graphics.FillRectangle(SystemBrushes.Control, bounds);
		graphics.DrawLine(SystemPens.ControlDark, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
		graphics.DrawLine(SystemPens.ControlDark, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom - 1);
	}

	/// <summary>
	/// Draws a column header's image, text and sort glyph.
	/// </summary>
	public static void d(BetterListViewDrawColumnHeaderEventArgs eventArgs, ImageList imageList, BetterListViewSortOrder sortOrder, bool enabled, int maximumTextLines)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Image of a column header shown while it is dragged.
	/// </summary>
	public static Bitmap CreateColumnDragImage(ImageList imageList, BetterListViewColumnHeader columnHeader, BetterListViewColumnHeaderBounds columnHeaderBounds, BetterListViewSortOrder sortOrder, int maximumTextLines, int columnCount)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Draws grid lines between the visible columns and rows (Details view).
	/// </summary>
	public static void DrawGridLines(Graphics graphics, BetterListViewGridLines gridLines, ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders, VisibleRange columnRange, ReadOnlyCollection<BetterListViewItem> items, VisibleRange itemRange, Rectangle boundsContent, Point offset, Color color)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Draws an item's images, texts and check boxes.
	/// </summary>
	public static void DrawItem(BetterListViewDrawItemEventArgs eventArgs, ImageList imageList, ImageBorderType imageBorderType, int imageBorderThickness, Color imageBorderColor, Color searchHighlightColor, Color searchHighlightBorderColor, Color searchHighlightTextColor, TextAlignmentHorizontal textAlignmentHorizontal, VerticalAlignment textAlignmentVertical, ItemDrawContext drawContext, ItemDrawLayer drawLayer, CheckBoxState[] checkBoxStates, int subItemCount, bool enabled, bool fullRowSelect, int editedSubItemIndex, bool cacheImages)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Draws an item's background (its own back color).
	/// </summary>
	public static void DrawItemBackground(Graphics graphics, BetterListViewItem item, BetterListViewItemBounds itemBounds, int columnCount)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Draws the selection/hot highlight of an item and its focus rectangle.
	/// </summary>
	public static void DrawItemSelection(Graphics graphics, BetterListViewItemBounds itemBounds, ItemDrawContext drawContext, Color backColor, DrawFlags drawFlags, int focusedSubItemIndex)
	{
		Rectangle bounds = itemBounds.BoundsSelection;
		if (bounds.Width <= 0 || bounds.Height <= 0)
		{
			return;
		}
		Color fill = Color.Empty;
		switch (drawContext)
		{
			case ItemDrawContext.Selected:
			case ItemDrawContext.SelectedFocused:
			case ItemDrawContext.HotSelected:
			case ItemDrawContext.HotSelectedFocused:
				fill = SystemColors.Highlight;
				break;
			case ItemDrawContext.SelectedInactive:
			case ItemDrawContext.HotSelectedInactive:
			case ItemDrawContext.DisabledSelected:
				fill = SystemColors.ControlDark;
				break;
			case ItemDrawContext.Hot:
			case ItemDrawContext.HotFocused:
				fill = Color.FromArgb(64, SystemColors.Highlight);
				break;
		}
		if (!fill.IsEmpty)
		{
			using (SolidBrush brush = new SolidBrush(fill))
			{
				graphics.FillRectangle(brush, bounds);
			}
		}
		if ((drawFlags & DrawFlags.FocusRectangle) == DrawFlags.FocusRectangle)
		{
			ControlPaint.DrawFocusRectangle(graphics, bounds, SystemColors.ControlText, fill.IsEmpty ? backColor : fill);
		}
	}

	/// <summary>
	/// Draws a group's background.
	/// </summary>
	public static void s(Graphics graphics, BetterListViewGroup group, BetterListViewGroupBounds groupBounds)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Draws a group header: image, text, separator line and expand button.
	/// </summary>
	public static void t(BetterListViewDrawGroupEventArgs eventArgs, ImageList imageList, TextAlignmentHorizontal textAlignment, TextAlignmentHorizontal imageAlignment, GroupTextStyle textStyle, GroupExpandButtonVisual expandButton, Color backColor, bool enabled)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Draws the drag selection rectangle: translucent fill and a solid border.
	/// </summary>
	public static void z(Graphics graphics, Rectangle selectionRectangle)
	{
		if (selectionRectangle.Width <= 0 || selectionRectangle.Height <= 0)
		{
			return;
		}
		using (SolidBrush brush = new SolidBrush(Color.FromArgb(64, SystemColors.Highlight)))
		using (Pen pen = new Pen(SystemColors.Highlight))
		{
			graphics.FillRectangle(brush, selectionRectangle);
			graphics.DrawRectangle(pen, selectionRectangle.Left, selectionRectangle.Top, selectionRectangle.Width - 1, selectionRectangle.Height - 1);
		}
	}
}
