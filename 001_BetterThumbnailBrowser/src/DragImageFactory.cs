using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using CheckBoxState = System.Windows.Forms.VisualStyles.CheckBoxState;
using VerticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment;
using ComponentOwl.BetterThumbnailBrowser;

/// <summary>
/// Default drawing of the list view parts (background, headers, groups, items, drag feedback).
/// Visual styles are not used: everything is drawn in the classic look with ControlPaint,
/// plain GDI+ and the system colors, which is also what Mono offers.
/// </summary>
internal static class DragImageFactory
{
	// Side of the plus/minus box of the item and group expand buttons.
	private const int ExpandBoxSize = 9;

	// Opacity of the dragged column header image, so the insertion mark shows through.
	private const float ColumnDragImageOpacity = 0.7f;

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
	public static void DrawBackground(BetterListViewDrawBackgroundEventArgs eventArgs, Image backgroundImage, ContentAlignment imageAlignment, ImageLayout imageLayout, byte imageOpacity, Color backColor, Color sortedColumnColor, bool enabled)
	{
		if (backgroundImage == null && !eventArgs.DrawSortedColumn)
		{
			return;
		}
		Graphics graphics = eventArgs.Graphics;
		Rectangle bounds = eventArgs.Bounds;
		if (backgroundImage != null && imageOpacity != 0)
		{
			float opacity = imageOpacity / 255f;
			Size imageSize = backgroundImage.Size;
			switch (imageLayout)
			{
				case ImageLayout.Tile:
					for (int y = bounds.Top; y < bounds.Bottom; y += imageSize.Height)
					{
						for (int x = bounds.Left; x < bounds.Right; x += imageSize.Width)
						{
							DrawImage(graphics, backgroundImage, new Rectangle(new Point(x, y), imageSize), opacity, !enabled);
						}
					}
					break;
				case ImageLayout.Center:
					DrawImage(graphics, backgroundImage, AlignRectangle(imageSize, bounds, ContentAlignment.MiddleCenter), opacity, !enabled);
					break;
				case ImageLayout.Stretch:
					DrawImage(graphics, backgroundImage, bounds, opacity, !enabled);
					break;
				case ImageLayout.Zoom:
					DrawImage(graphics, backgroundImage, AlignRectangle(Painter.ToIsotropicSize(imageSize, bounds.Size, true, false), bounds, imageAlignment), opacity, !enabled);
					break;
				default:
					DrawImage(graphics, backgroundImage, AlignRectangle(imageSize, bounds, imageAlignment), opacity, !enabled);
					break;
			}
		}
		if (eventArgs.DrawSortedColumn && eventArgs.SortedColumnHeaderBounds != null && enabled)
		{
			// the column's strip over the whole content height
			Rectangle header = eventArgs.SortedColumnHeaderBounds.BoundsOuter;
			Rectangle column = Rectangle.Intersect(new Rectangle(header.Left, bounds.Top, header.Width, bounds.Height), bounds);
			if (column.Width > 0 && column.Height > 0)
			{
				using (SolidBrush brush = new SolidBrush(sortedColumnColor))
				{
					eventArgs.Graphics.FillRectangle(brush, column);
				}
			}
		}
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
		// the classic header is a push button; hot and sorted headers look normal there
		switch (drawState)
		{
			case ColumnHeaderDrawState.FirstPressed:
			case ColumnHeaderDrawState.MiddlePressed:
			case ColumnHeaderDrawState.LastPressed:
				graphics.FillRectangle(SystemBrushes.Control, bounds);
				ControlPaint.DrawBorder(graphics, bounds, SystemColors.ControlDark, ButtonBorderStyle.Solid);
				break;
			default:
				ControlPaint.DrawButton(graphics, bounds, ButtonState.Normal);
				break;
		}
	}

	/// <summary>
	/// Draws a column header's image, text and sort glyph.
	/// </summary>
	public static void DrawColumnHeader(BetterListViewDrawColumnHeaderEventArgs eventArgs, ImageList imageList, BetterListViewSortOrder sortOrder, bool enabled, int maximumTextLines)
	{
		Graphics graphics = eventArgs.Graphics;
		BetterListViewColumnHeader columnHeader = eventArgs.ColumnHeader;
		BetterListViewColumnHeaderBounds bounds = eventArgs.ColumnHeaderBounds;

		Image image = ImageHelper.GetElementImage(columnHeader, imageList);
		if (image != null && !bounds.BoundsImage.IsEmpty)
		{
			DrawImage(graphics, image, bounds.BoundsImage, 1.0f, !enabled);
		}

		if (columnHeader.Text.Length != 0 && !bounds.BoundsText.IsEmpty)
		{
			BetterListView listView = columnHeader.ListView;
			Color color = enabled ? (listView != null ? listView.ForeColorColumns : SystemColors.ControlText) : SystemColors.GrayText;
			DrawText(graphics, columnHeader.Text, columnHeader.Font, bounds.BoundsText, color, columnHeader.AlignHorizontal, VerticalAlignment.Center, maximumTextLines);
		}

		Rectangle glyph = bounds.BoundsSortGlyph;
		if (sortOrder != BetterListViewSortOrder.None && !glyph.IsEmpty)
		{
			// a triangle filling the glyph: pointing up for ascending, down for descending order
			int centerX = glyph.Left + glyph.Width / 2;
			Point[] points = (sortOrder == BetterListViewSortOrder.Ascending)
				? new Point[] { new Point(glyph.Left, glyph.Bottom), new Point(glyph.Right, glyph.Bottom), new Point(centerX, glyph.Top) }
				: new Point[] { new Point(glyph.Left, glyph.Top), new Point(glyph.Right, glyph.Top), new Point(centerX, glyph.Bottom) };
			graphics.FillPolygon(enabled ? SystemBrushes.ControlDark : SystemBrushes.GrayText, points);
		}
	}

	/// <summary>
	/// Image of a column header shown while it is dragged.
	/// </summary>
	public static Bitmap CreateColumnDragImage(ImageList imageList, BetterListViewColumnHeader columnHeader, BetterListViewColumnHeaderBounds columnHeaderBounds, BetterListViewSortOrder sortOrder, int maximumTextLines, int columnCount)
	{
		Rectangle outer = columnHeaderBounds.BoundsOuter;
		Size size = new Size(Math.Max(1, outer.Width), Math.Max(1, outer.Height));

		// the header is drawn pressed at the origin of its own bitmap
		BetterListViewColumnHeaderBounds bounds = (BetterListViewColumnHeaderBounds)columnHeaderBounds.Clone();
		bounds.Offset(new Point(-outer.Left, -outer.Top));
		ColumnHeaderDrawState drawState = ColumnHeaderDrawState.MiddlePressed;
		if (columnHeader.Index == 0)
		{
			drawState = ColumnHeaderDrawState.FirstPressed;
		}
		else if (columnHeader.Index == columnCount - 1)
		{
			drawState = ColumnHeaderDrawState.LastPressed;
		}

		using (Bitmap header = new Bitmap(size.Width, size.Height))
		{
			using (Graphics graphics = Graphics.FromImage(header))
			{
				DrawColumnHeaderSub(graphics, new Rectangle(Point.Empty, size), drawState);
				DrawColumnHeader(new BetterListViewDrawColumnHeaderEventArgs(graphics, columnHeader, bounds, new BetterListViewColumnHeaderStateInfo(BetterListViewColumnHeaderState.Pressed, sortOrder)), imageList, sortOrder, true, maximumTextLines);
			}
			Bitmap image = new Bitmap(size.Width, size.Height);
			using (Graphics graphics = Graphics.FromImage(image))
			{
				DrawImage(graphics, header, new Rectangle(Point.Empty, size), ColumnDragImageOpacity, false);
			}
			return image;
		}
	}

	/// <summary>
	/// Draws grid lines between the visible columns and rows (Details view).
	/// </summary>
	public static void DrawGridLines(Graphics graphics, BetterListViewGridLines gridLines, ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders, VisibleRange columnRange, ReadOnlyCollection<BetterListViewItem> items, VisibleRange itemRange, Rectangle boundsContent, Point offset, Color color)
	{
		if ((gridLines & BetterListViewGridLines.Vertical) != BetterListViewGridLines.Vertical || columnRange.IsEmpty || itemRange.IsEmpty)
		{
			return;
		}
		using (Pen pen = new Pen(color))
		{
			// one segment per visible row at the right edge of each visible column, so the lines
			// stop at group headers and below the last item
			for (int itemIndex = Math.Max(itemRange.First, 0); itemIndex <= itemRange.Last && itemIndex < items.Count; itemIndex++)
			{
				BetterListViewElementBoundsBase itemBounds = ((IBetterListViewLayoutElementDisplayable)items[itemIndex]).LayoutBounds;
				Rectangle row = itemBounds.BoundsSpacing.IsEmpty ? itemBounds.BoundsOuter : itemBounds.BoundsSpacing;
				int top = Math.Max(row.Top + offset.Y, boundsContent.Top);
				int bottom = Math.Min(row.Bottom + offset.Y, boundsContent.Bottom) - 1;
				if (bottom < top)
				{
					continue;
				}
				for (int columnIndex = Math.Max(columnRange.First, 0); columnIndex <= columnRange.Last && columnIndex < columnHeaders.Count; columnIndex++)
				{
					int x = ((IBetterListViewLayoutElementDisplayable)columnHeaders[columnIndex]).LayoutBounds.BoundsOuter.Right - 1 + offset.X;
					if (x >= boundsContent.Left && x < boundsContent.Right)
					{
						graphics.DrawLine(pen, x, top, x, bottom);
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws an item's images, texts and check boxes.
	/// </summary>
	public static void DrawItem(BetterListViewDrawItemEventArgs eventArgs, ImageList imageList, ImageBorderType imageBorderType, int imageBorderThickness, Color imageBorderColor, Color searchHighlightColor, Color searchHighlightBorderColor, Color searchHighlightTextColor, TextAlignmentHorizontal textAlignmentHorizontal, VerticalAlignment textAlignmentVertical, ItemDrawContext drawContext, ItemDrawLayer drawLayer, CheckBoxState[] checkBoxStates, int subItemCount, bool enabled, bool fullRowSelect, int editedSubItemIndex, bool cacheImages)
	{
		Graphics graphics = eventArgs.Graphics;
		BetterListViewItem item = eventArgs.Item;
		BetterListViewItemBounds itemBounds = eventArgs.ItemBounds;
		BetterListView listView = item.ListView;

		if (item.ShowsExpandButton && !itemBounds.BoundsExpandButton.IsEmpty)
		{
			DrawExpandBox(graphics, itemBounds.BoundsExpandButton, item.IsExpanded, false, enabled);
		}

		bool selected = (drawContext == ItemDrawContext.Selected || drawContext == ItemDrawContext.SelectedFocused || drawContext == ItemDrawContext.HotSelected || drawContext == ItemDrawContext.HotSelectedFocused);
		Color itemForeColor = !item.ForeColor.IsEmpty ? item.ForeColor : (listView != null ? listView.ForeColor : SystemColors.WindowText);
		BetterListViewSearchHighlight searchHighlight = item.SearchHighlight;
		int count = Math.Min(subItemCount, Math.Min(item.SubItems.Count, itemBounds.SubItemBounds.Count));

		for (int index = 0; index < count; index++)
		{
			BetterListViewSubItem subItem = item.SubItems[index];
			BetterListViewSubItemBounds bounds = itemBounds.SubItemBounds[index];

			// the first check box is the item's and shows only while the control has check boxes
			bool checkBoxVisible = (index == 0)
				? (item.CheckBoxAppearance == BetterListViewCheckBoxAppearance.CheckBox && listView != null && listView.CheckBoxesVisible)
				: subItem.CheckBoxAppearance == BetterListViewCheckBoxAppearance.CheckBox;
			if (checkBoxVisible && !bounds.BoundsCheckBox.IsEmpty)
			{
				CheckBoxState checkBoxState = (checkBoxStates != null && index < checkBoxStates.Length) ? checkBoxStates[index] : CheckBoxState.UncheckedNormal;
				DrawCheckBox(graphics, bounds.BoundsCheckBox, checkBoxState, enabled && (index == 0 ? item.CheckEnabled : subItem.CheckEnabled));
			}

			Image image = ImageHelper.GetElementImage(subItem, imageList);
			if (image != null && !bounds.BoundsImage.IsEmpty)
			{
				if (imageBorderType != ImageBorderType.None && imageBorderThickness > 0)
				{
					Rectangle frame = bounds.BoundsImage;
					frame.Inflate(imageBorderThickness, imageBorderThickness);
					ControlPaint.DrawBorder(graphics, frame, imageBorderColor, imageBorderThickness, ButtonBorderStyle.Solid, imageBorderColor, imageBorderThickness, ButtonBorderStyle.Solid, imageBorderColor, imageBorderThickness, ButtonBorderStyle.Solid, imageBorderColor, imageBorderThickness, ButtonBorderStyle.Solid);
				}
				// while the control caches images, the item's own image is drawn from its resized copy
				if (cacheImages && index == 0 && image.Size != bounds.BoundsImage.Size)
				{
					image = item.GetCachedImage(image, bounds.BoundsImage.Size);
				}
				DrawImage(graphics, image, bounds.BoundsImage, 1.0f, !enabled);
			}

			// the label editor covers the edited text
			if (index == editedSubItemIndex || subItem.Text.Length == 0 || bounds.BoundsText.IsEmpty)
			{
				continue;
			}
			Color textColor;
			if (!enabled)
			{
				textColor = SystemColors.GrayText;
			}
			else if (selected && (fullRowSelect || index == 0))
			{
				textColor = SystemColors.HighlightText;
			}
			else
			{
				textColor = subItem.ForeColor.IsEmpty ? itemForeColor : subItem.ForeColor;
			}
			TextAlignmentHorizontal alignment = (subItem.AlignHorizontal != TextAlignmentHorizontal.Default) ? subItem.AlignHorizontal : textAlignmentHorizontal;
			int lines = Math.Max(1, bounds.BoundsText.Height / Math.Max(1, subItem.Font.Height));
			DrawText(graphics, subItem.Text, subItem.Font, bounds.BoundsText, textColor, alignment, textAlignmentVertical, lines);

			if (enabled && !searchHighlight.IsEmpty && searchHighlight.SubItemIndex == index && lines == 1)
			{
				DrawSearchHighlight(graphics, subItem.Text, subItem.Font, bounds.BoundsText, alignment, textAlignmentVertical, searchHighlight, searchHighlightColor, searchHighlightBorderColor, searchHighlightTextColor);
			}
		}
	}

	/// <summary>
	/// Draws an item's background (its own back color).
	/// </summary>
	public static void DrawItemBackground(Graphics graphics, BetterListViewItem item, BetterListViewItemBounds itemBounds, int columnCount)
	{
		if (!item.BackColor.IsEmpty && !itemBounds.BoundsOuter.IsEmpty)
		{
			using (SolidBrush brush = new SolidBrush(item.BackColor))
			{
				graphics.FillRectangle(brush, itemBounds.BoundsOuter);
			}
		}
		// sub-items have cells of their own only under columns
		int count = Math.Min(columnCount, Math.Min(item.SubItems.Count, itemBounds.SubItemBounds.Count));
		for (int index = 0; index < count; index++)
		{
			Color backColor = item.SubItems[index].BackColor;
			Rectangle cell = itemBounds.SubItemBounds[index].BoundsCell;
			if (!backColor.IsEmpty && !cell.IsEmpty)
			{
				using (SolidBrush brush = new SolidBrush(backColor))
				{
					graphics.FillRectangle(brush, cell);
				}
			}
		}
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
				// the classic inactive selection, on which normal and gray texts stay readable
				fill = SystemColors.Control;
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
		// the flag comes with every item while focus rectangles show; only the focused item's contexts draw it
		bool focusedContext = (drawContext == ItemDrawContext.Focused || drawContext == ItemDrawContext.HotFocused || drawContext == ItemDrawContext.SelectedFocused || drawContext == ItemDrawContext.HotSelectedFocused);
		if ((drawFlags & DrawFlags.FocusRectangle) == DrawFlags.FocusRectangle && focusedContext)
		{
			// a focused sub-item gets the focus rectangle around its own cell
			Rectangle focusBounds = bounds;
			if (focusedSubItemIndex >= 0 && focusedSubItemIndex < itemBounds.SubItemBounds.Count && !itemBounds.SubItemBounds[focusedSubItemIndex].BoundsCell.IsEmpty)
			{
				focusBounds = itemBounds.SubItemBounds[focusedSubItemIndex].BoundsCell;
			}
			ControlPaint.DrawFocusRectangle(graphics, focusBounds, SystemColors.ControlText, fill.IsEmpty ? backColor : fill);
		}
	}

	/// <summary>
	/// Draws a group's background.
	/// </summary>
	public static void DrawGroupBackground(Graphics graphics, BetterListViewGroup group, BetterListViewGroupBounds groupBounds)
	{
		// In the classic look a group has no background of its own: the control's back color
		// shows through, and the header's hot and focused looks are drawn with the header (DrawGroup).
	}

	/// <summary>
	/// Draws a group header: image, text, separator line and expand button.
	/// </summary>
	public static void DrawGroup(BetterListViewDrawGroupEventArgs eventArgs, ImageList imageList, TextAlignmentHorizontal textAlignment, TextAlignmentHorizontal imageAlignment, GroupTextStyle textStyle, GroupExpandButtonVisual expandButton, Color backColor, bool enabled)
	{
		Graphics graphics = eventArgs.Graphics;
		BetterListViewGroup group = eventArgs.Group;
		BetterListViewGroupBounds bounds = eventArgs.GroupBounds;

		bool hot = false;
		bool pressed = false;
		bool focused = false;
		switch (textStyle)
		{
			case GroupTextStyle.Hot:
			case GroupTextStyle.ExpandedHot:
				hot = true;
				break;
			case GroupTextStyle.HotFocused:
			case GroupTextStyle.ExpandedHotFocused:
				hot = true;
				focused = true;
				break;
			case GroupTextStyle.Focused:
				focused = true;
				break;
			case GroupTextStyle.Pressed:
			case GroupTextStyle.PressedHot:
			case GroupTextStyle.ExpandedPressed:
			case GroupTextStyle.ExpandedPressedHot:
				pressed = true;
				break;
			case GroupTextStyle.ExpandedPressedFocused:
			case GroupTextStyle.ExpandedPressedHotFocused:
				pressed = true;
				focused = true;
				break;
		}
		Rectangle selection = bounds.BoundsSelection;
		if (enabled && (hot || pressed) && selection.Width > 0 && selection.Height > 0)
		{
			using (SolidBrush brush = new SolidBrush(Color.FromArgb(pressed ? 64 : 32, SystemColors.Highlight)))
			{
				graphics.FillRectangle(brush, selection);
			}
		}

		Image image = ImageHelper.GetElementImage(group, imageList);
		if (image != null && !bounds.BoundsImage.IsEmpty)
		{
			DrawImage(graphics, image, bounds.BoundsImage, 1.0f, !enabled);
		}

		Color color = SystemColors.GrayText;
		if (enabled)
		{
			BetterListView listView = group.ListView;
			color = !group.ForeColor.IsEmpty ? group.ForeColor : (listView != null ? listView.ForeColorGroups : BetterListViewGroup.ForeColorDefault);
		}
		Rectangle text = bounds.BoundsText;
		if (group.Header.Length != 0 && !text.IsEmpty)
		{
			TextAlignmentHorizontal alignment = (group.HeaderAlignment != TextAlignmentHorizontal.Default) ? group.HeaderAlignment : textAlignment;
			DrawText(graphics, group.Header, group.Font, text, color, alignment, VerticalAlignment.Center, 1);
		}

		// separator: a line under the header across its width
		Rectangle outer = bounds.BoundsOuter;
		if (outer.Width > 0 && outer.Height > 0)
		{
			using (Pen pen = new Pen(enabled ? SystemColors.ControlDark : SystemColors.GrayText))
			{
				graphics.DrawLine(pen, outer.Left, outer.Bottom - 1, outer.Right - 1, outer.Bottom - 1);
			}
		}

		if (expandButton != GroupExpandButtonVisual.None && !bounds.BoundsExpandButton.IsEmpty)
		{
			bool expanded = (expandButton == GroupExpandButtonVisual.Expanded || expandButton == GroupExpandButtonVisual.ExpandedHot || expandButton == GroupExpandButtonVisual.ExpandedPressed);
			bool buttonHot = (expandButton != GroupExpandButtonVisual.Collapsed && expandButton != GroupExpandButtonVisual.Expanded && expandButton != GroupExpandButtonVisual.CollapsedActive);
			DrawExpandBox(graphics, bounds.BoundsExpandButton, expanded, buttonHot, enabled);
		}

		if (focused && selection.Width > 0 && selection.Height > 0)
		{
			ControlPaint.DrawFocusRectangle(graphics, selection, SystemColors.ControlText, backColor);
		}
	}

	/// <summary>
	/// Draws the drag selection rectangle: translucent fill and a solid border.
	/// </summary>
	public static void DrawDragSelection(Graphics graphics, Rectangle selectionRectangle)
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

	/// <summary>
	/// Draws the image scaled into bounds, with the opacity (0..1) and grayed when disabled.
	/// </summary>
	private static void DrawImage(Graphics graphics, Image image, Rectangle bounds, float opacity, bool disabled)
	{
		if (bounds.Width <= 0 || bounds.Height <= 0)
		{
			return;
		}
		if (opacity >= 1.0f && !disabled)
		{
			graphics.DrawImage(image, bounds);
			return;
		}
		ColorMatrix matrix;
		if (disabled)
		{
			// gray and half transparent, like a disabled image
			matrix = new ColorMatrix(new float[][]
			{
				new float[] { 0.3f, 0.3f, 0.3f, 0, 0 },
				new float[] { 0.59f, 0.59f, 0.59f, 0, 0 },
				new float[] { 0.11f, 0.11f, 0.11f, 0, 0 },
				new float[] { 0, 0, 0, opacity * 0.5f, 0 },
				new float[] { 0, 0, 0, 0, 1 }
			});
		}
		else
		{
			matrix = new ColorMatrix();
			matrix.Matrix33 = opacity;
		}
		using (ImageAttributes attributes = new ImageAttributes())
		{
			attributes.SetColorMatrix(matrix);
			graphics.DrawImage(image, bounds, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
		}
	}

	/// <summary>
	/// Rectangle of the size placed in bounds by the alignment.
	/// </summary>
	private static Rectangle AlignRectangle(Size size, Rectangle bounds, ContentAlignment alignment)
	{
		int x = bounds.Left;
		int y = bounds.Top;
		if ((alignment & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
		{
			x += (bounds.Width - size.Width) / 2;
		}
		else if ((alignment & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
		{
			x = bounds.Right - size.Width;
		}
		if ((alignment & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0)
		{
			y += (bounds.Height - size.Height) / 2;
		}
		else if ((alignment & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
		{
			y = bounds.Bottom - size.Height;
		}
		return new Rectangle(new Point(x, y), size);
	}

	/// <summary>
	/// Text format flags for the alignments; more than one line wraps at words.
	/// </summary>
	private static TextFormatFlags GetTextFormatFlags(TextAlignmentHorizontal alignment, VerticalAlignment verticalAlignment, int lines)
	{
		TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform;
		flags |= (lines > 1) ? (TextFormatFlags.WordBreak | TextFormatFlags.WordEllipsis) : (TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
		switch (alignment)
		{
			case TextAlignmentHorizontal.Center:
				flags |= TextFormatFlags.HorizontalCenter;
				break;
			case TextAlignmentHorizontal.Right:
				flags |= TextFormatFlags.Right;
				break;
		}
		switch (verticalAlignment)
		{
			case VerticalAlignment.Center:
				flags |= TextFormatFlags.VerticalCenter;
				break;
			case VerticalAlignment.Bottom:
				flags |= TextFormatFlags.Bottom;
				break;
		}
		return flags;
	}

	private static void DrawText(Graphics graphics, string text, Font font, Rectangle bounds, Color color, TextAlignmentHorizontal alignment, VerticalAlignment verticalAlignment, int lines)
	{
		TextRenderer.DrawText(graphics, text, font, bounds, color, GetTextFormatFlags(alignment, verticalAlignment, lines));
	}

	/// <summary>
	/// Marks the searched part of a one-line text: a frame behind it and the part in its own color.
	/// </summary>
	private static void DrawSearchHighlight(Graphics graphics, string text, Font font, Rectangle bounds, TextAlignmentHorizontal alignment, VerticalAlignment verticalAlignment, BetterListViewSearchHighlight searchHighlight, Color color, Color borderColor, Color textColor)
	{
		int offset = Math.Min(Math.Max(searchHighlight.Offset, 0), text.Length);
		int length = Math.Min(searchHighlight.Length, text.Length - offset);
		if (length <= 0)
		{
			return;
		}
		TextFormatFlags measureFlags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding | TextFormatFlags.SingleLine;
		Size textSize = TextRenderer.MeasureText(graphics, text, font, new Size(int.MaxValue, int.MaxValue), measureFlags);
		int left = (offset == 0) ? 0 : TextRenderer.MeasureText(graphics, text.Substring(0, offset), font, new Size(int.MaxValue, int.MaxValue), measureFlags).Width;
		int right = TextRenderer.MeasureText(graphics, text.Substring(0, offset + length), font, new Size(int.MaxValue, int.MaxValue), measureFlags).Width;

		// where the drawn text starts, as placed by the alignments
		int x = bounds.Left;
		if (alignment == TextAlignmentHorizontal.Center)
		{
			x += (bounds.Width - textSize.Width) / 2;
		}
		else if (alignment == TextAlignmentHorizontal.Right)
		{
			x = bounds.Right - textSize.Width;
		}
		int y = bounds.Top;
		if (verticalAlignment == VerticalAlignment.Center)
		{
			y += (bounds.Height - textSize.Height) / 2;
		}
		else if (verticalAlignment == VerticalAlignment.Bottom)
		{
			y = bounds.Bottom - textSize.Height;
		}
		Rectangle highlight = Rectangle.Intersect(new Rectangle(x + left, y, right - left, textSize.Height), bounds);
		if (highlight.Width <= 0 || highlight.Height <= 0)
		{
			return;
		}

		using (SolidBrush brush = new SolidBrush(color))
		using (Pen pen = new Pen(borderColor))
		{
			graphics.FillRectangle(brush, highlight);
			graphics.DrawRectangle(pen, highlight.Left, highlight.Top, highlight.Width - 1, highlight.Height - 1);
		}
		// the whole text again, clipped to the match, so the letters line up with the first pass
		GraphicsState state = graphics.Save();
		graphics.IntersectClip(highlight);
		DrawText(graphics, text, font, bounds, textColor, alignment, verticalAlignment, 1);
		graphics.Restore(state);
	}

	/// <summary>
	/// Draws a check box in the classic look for the visual-style state.
	/// </summary>
	private static void DrawCheckBox(Graphics graphics, Rectangle bounds, CheckBoxState checkBoxState, bool enabled)
	{
		ButtonState buttonState = ButtonState.Normal;
		bool mixed = false;
		switch (checkBoxState)
		{
			case CheckBoxState.CheckedNormal:
			case CheckBoxState.CheckedHot:
				buttonState = ButtonState.Checked;
				break;
			case CheckBoxState.CheckedPressed:
				buttonState = ButtonState.Checked | ButtonState.Pushed;
				break;
			case CheckBoxState.CheckedDisabled:
				buttonState = ButtonState.Checked | ButtonState.Inactive;
				break;
			case CheckBoxState.UncheckedPressed:
				buttonState = ButtonState.Pushed;
				break;
			case CheckBoxState.UncheckedDisabled:
				buttonState = ButtonState.Inactive;
				break;
			case CheckBoxState.MixedNormal:
			case CheckBoxState.MixedHot:
				buttonState = ButtonState.Checked;
				mixed = true;
				break;
			case CheckBoxState.MixedPressed:
				buttonState = ButtonState.Checked | ButtonState.Pushed;
				mixed = true;
				break;
			case CheckBoxState.MixedDisabled:
				buttonState = ButtonState.Checked | ButtonState.Inactive;
				mixed = true;
				break;
		}
		if (!enabled)
		{
			buttonState |= ButtonState.Inactive;
		}
		// the box keeps its natural size, centered in the bounds
		Size size = new Size(Math.Min(13, bounds.Width), Math.Min(13, bounds.Height));
		Rectangle box = AlignRectangle(size, bounds, ContentAlignment.MiddleCenter);
		if (mixed)
		{
			ControlPaint.DrawMixedCheckBox(graphics, box, buttonState);
		}
		else
		{
			ControlPaint.DrawCheckBox(graphics, box, buttonState);
		}
	}

	/// <summary>
	/// Draws a plus/minus box (expand button) centered in the bounds.
	/// </summary>
	private static void DrawExpandBox(Graphics graphics, Rectangle bounds, bool expanded, bool hot, bool enabled)
	{
		int size = Math.Min(ExpandBoxSize, Math.Min(bounds.Width, bounds.Height));
		if (size < 5)
		{
			return;
		}
		Rectangle box = AlignRectangle(new Size(size, size), bounds, ContentAlignment.MiddleCenter);
		Color border = !enabled ? SystemColors.GrayText : (hot ? SystemColors.Highlight : SystemColors.ControlDark);
		graphics.FillRectangle(SystemBrushes.Window, box);
		using (Pen borderPen = new Pen(border))
		using (Pen signPen = new Pen(enabled ? SystemColors.ControlText : SystemColors.GrayText))
		{
			graphics.DrawRectangle(borderPen, box.Left, box.Top, box.Width - 1, box.Height - 1);
			int middleX = box.Left + box.Width / 2;
			int middleY = box.Top + box.Height / 2;
			graphics.DrawLine(signPen, box.Left + 2, middleY, box.Right - 3, middleY);
			if (!expanded)
			{
				graphics.DrawLine(signPen, middleX, box.Top + 2, middleX, box.Bottom - 3);
			}
		}
	}
}
