using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Layout of the items in one view; the subclasses set the direction and the defaults.
	/// </summary>
	public abstract class BetterListViewLayoutItems : BetterListViewLayoutBase
	{
		private bool center;
		private Padding elementInnerPadding;
		private Size elementOuterPadding;
		private Padding imagePadding;
		private Padding textPadding;
		private Color imageBorderColor;
		private int imageBorderThickness;
		private ImageBorderType imageBorderType;
		private int itemWidth;
		private int itemHeight;
		private Size emptyTextSize;
		private BetterListViewImageSize[] subItemImageSizes;

		// Sizes found by the last measuring pass (MeasureItems): the item without its spacing, the text
		// lines, the image frame and the check box.
		private Size itemSize = new Size(1, 1);
		private int textHeight;
		private Size imageFrameSize;
		private Size checkBoxSize;

		private const int CheckBoxGlyphSize = 13;
		private const int ExpandButtonSize = 9;
		// Gap after the expand button and the check box.
		private const int PartSpacing = 2;
		internal const int CheckBoxSpace = CheckBoxGlyphSize + PartSpacing;
		internal const int ExpandButtonSpace = ExpandButtonSize + PartSpacing;
		// Text width of views with the image above the text when the images are narrower.
		private const int MinimumTextWidth = 64;
		private const TextFormatFlags TextFlags = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;

		internal BetterListViewLayoutItems(BetterListView listView)
			: base(listView)
		{
			this.center = this.DefaultCenter;
			this.elementInnerPadding = this.DefaultElementInnerPadding;
			this.elementOuterPadding = this.DefaultElementOuterPadding;
			this.imagePadding = this.DefaultImagePadding;
			this.textPadding = this.DefaultTextPadding;
			this.imageBorderColor = Painter.DefaultBorderColor;
			this.imageBorderThickness = this.DefaultImageBorderThickness;
			this.imageBorderType = this.DefaultImageBorderType;
			this.MaximumTextLines = this.DefaultMaximumTextLines;
			this.subItemImageSizes = new BetterListViewImageSize[0];
		}

		#region Defaults

		public virtual bool DefaultCenter
		{
			get { return true; }
		}

		public virtual Padding DefaultElementInnerPadding
		{
			get { return new Padding(2); }
		}

		public virtual Size DefaultElementOuterPadding
		{
			get { return new Size(2, 2); }
		}

		public virtual Padding DefaultImagePadding
		{
			get { return new Padding(2); }
		}

		public virtual Padding DefaultTextPadding
		{
			get { return new Padding(2); }
		}

		public virtual int DefaultImageBorderThickness
		{
			get { return 1; }
		}

		public virtual ImageBorderType DefaultImageBorderType
		{
			get { return default(ImageBorderType); }
		}

		public virtual int DefaultMaximumTextLines
		{
			get { return 1; }
		}

		public virtual TextAlignmentHorizontal DefaultTextAlignmentHorizontal
		{
			get { return TextAlignmentHorizontal.Left; }
		}

		#endregion

		#region Settings

		/// <summary>
		/// True when items flow in rows (scrolling vertically); false when they fill columns.
		/// </summary>
		public abstract bool OrientationVertical { get; }

		/// <summary>
		/// True when items are stacked one under another.
		/// </summary>
		public abstract bool DirectionVertical { get; }

		// Only one boundary (the item's) is drawn around the selection.
		public virtual bool SingleBoundary
		{
			get { return false; }
		}

		public virtual TextAlignmentHorizontal TextAlignmentHorizontal
		{
			get { return this.DefaultTextAlignmentHorizontal; }
		}

		public virtual VerticalAlignment TextAlignmentVertical
		{
			get { return VerticalAlignment.Top; }
		}

		/// <summary>
		/// Items are centered in the space left in their row.
		/// </summary>
		public bool Center
		{
			get { return this.center; }
			set
			{
				if (this.center != value)
				{
					this.center = value;
					this.OnPropertyChanged(LayoutProperty.Size);
				}
			}
		}

		public Padding ElementInnerPadding
		{
			get { return this.elementInnerPadding; }
			set
			{
				if (this.elementInnerPadding != value)
				{
					this.elementInnerPadding = value;
					this.OnPropertyChanged(LayoutProperty.Size);
				}
			}
		}

		public Size ElementOuterPadding
		{
			get { return this.elementOuterPadding; }
			set
			{
				if (this.elementOuterPadding != value)
				{
					this.elementOuterPadding = value;
					this.OnPropertyChanged(LayoutProperty.Size);
				}
			}
		}

		public Padding ImagePadding
		{
			get { return this.imagePadding; }
			set
			{
				if (this.imagePadding != value)
				{
					this.imagePadding = value;
					this.OnPropertyChanged(LayoutProperty.Size);
				}
			}
		}

		public Padding TextPadding
		{
			get { return this.textPadding; }
			set
			{
				if (this.textPadding != value)
				{
					this.textPadding = value;
					this.OnPropertyChanged(LayoutProperty.Size);
				}
			}
		}

		public Color ImageBorderColor
		{
			get { return this.imageBorderColor; }
			set
			{
				if (this.imageBorderColor != value)
				{
					this.imageBorderColor = value;
					this.OnPropertyChanged(LayoutProperty.View);
				}
			}
		}

		public int ImageBorderThickness
		{
			get { return this.imageBorderThickness; }
			set
			{
				if (this.imageBorderThickness != value)
				{
					this.imageBorderThickness = value;
					this.OnPropertyChanged(LayoutProperty.Size);
				}
			}
		}

		public ImageBorderType ImageBorderType
		{
			get { return this.imageBorderType; }
			set
			{
				if (this.imageBorderType != value)
				{
					this.imageBorderType = value;
					this.OnPropertyChanged(LayoutProperty.Size);
				}
			}
		}

		// Fixed item size (0: measured).
		public int ItemWidth
		{
			get { return this.itemWidth; }
			set { this.itemWidth = value; }
		}

		public int ItemHeight
		{
			get { return this.itemHeight; }
			set { this.itemHeight = value; }
		}

		// Smallest item size, also used while there are no items (set while measuring).
		internal Size EmptyTextSize
		{
			get { return this.emptyTextSize; }
			set { this.emptyTextSize = value; }
		}

		// Auto-sized image sizes per sub-item (set while measuring).
		public BetterListViewImageSize[] SubItemImageSizes
		{
			get { return this.subItemImageSizes; }
			set { this.subItemImageSizes = value; }
		}

		/// <summary>
		/// True when the image is drawn above the text (large icons, thumbnails).
		/// </summary>
		internal virtual bool ImageAboveText
		{
			get { return false; }
		}

		// Items stacked one per row (Details).
		internal bool IsRowLayout
		{
			get { return this.OrientationVertical && this.DirectionVertical; }
		}

		// Size an item takes with its spacing.
		internal Size CellSize
		{
			get { return new Size(Math.Max(this.itemSize.Width + 2 * this.ElementOuterPadding.Width, 1), Math.Max(this.itemSize.Height + 2 * this.ElementOuterPadding.Height, 1)); }
		}

		/// <summary>
		/// Work needed by the items when the control is resized.
		/// </summary>
		internal BetterListViewInvalidationInfo InvalidationInfo
		{
			get { return new BetterListViewInvalidationInfo(BetterListViewInvalidationLevel.Layout, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw, Rectangle.Empty); }
		}

		#endregion

		#region Measuring

		/// <summary>
		/// Image size of the sub-item at the index: the auto-sized one if any, else ImageSize.
		/// </summary>
		internal BetterListViewImageSize GetImageSize(int subItemIndex)
		{
			if (this.AutoSizeImages && subItemIndex >= 0 && subItemIndex < this.subItemImageSizes.Length && this.subItemImageSizes[subItemIndex] != null)
			{
				return this.subItemImageSizes[subItemIndex];
			}
			return this.ImageSize;
		}

		internal int GetMaximumTextLines(BetterListViewSubItem subItem)
		{
			return (subItem.Index == 0) ? this.MaximumTextLines : 1;
		}

		/// <summary>
		/// Number of sub-item bounds an item keeps in this layout.
		/// </summary>
		internal virtual int GetSubItemCount(BetterListViewItem item, int columnCount)
		{
			return 1;
		}

		/// <summary>
		/// Width of one level of child item indentation.
		/// </summary>
		internal virtual int GetIndentWidth(Graphics graphics, int itemSpacing)
		{
			return SystemInformation.SmallIconSize.Width + itemSpacing;
		}

		/// <summary>
		/// Indentation of a child item at the level.
		/// </summary>
		internal virtual int GetIndent(int level, int indentWidth)
		{
			return level * indentWidth;
		}

		/// <summary>
		/// Offset of child items at the level from their parent (for the expand button lines).
		/// </summary>
		internal int GetChildItemOffset(Graphics graphics, int itemSpacing, int level)
		{
			return this.GetIndent(level, this.GetIndentWidth(graphics, itemSpacing));
		}

		internal VisibleRange GetVisibleRange(ReadOnlyCollection<BetterListViewItem> items, Rectangle viewBounds, Point offset, int first, int last)
		{
			return GetVisibleRangeCore(items, viewBounds, offset);
		}

		/// <summary>
		/// Item whose bounds contain the point, else the nearest one (layout coordinates); null
		/// only without items.
		/// </summary>
		internal BetterListViewElementBase FindElement(ReadOnlyCollection<BetterListViewItem> items, Point location)
		{
			BetterListViewItem nearest = null;
			long nearestDistance = long.MaxValue;
			foreach (BetterListViewItem item in items)
			{
				long distance = GetDistance(((IBetterListViewLayoutElementDisplayable)item).LayoutBounds.BoundsOuter, location);
				if (distance < nearestDistance)
				{
					nearest = item;
					nearestDistance = distance;
					if (distance == 0)
					{
						break;
					}
				}
			}
			return nearest;
		}

		internal BetterListViewElementBase FindElementInRange(ReadOnlyCollection<BetterListViewItem> items, Point location, int first, int last)
		{
			return FindElementCore(items, location, first, last);
		}

		/// <summary>
		/// Size of the items first..last laid out in the content size.
		/// </summary>
		internal GroupLayout CalculateBounds(IList<BetterListViewItem> items, int first, int last, Size contentSize)
		{
			int count = last - first + 1;
			if (count <= 0 || items.Count == 0)
			{
				return GroupLayout.Empty;
			}
			Size cell = this.CellSize;
			if (this.IsRowLayout)
			{
				// Rows may be wider than the cell where their text was measured.
				int width = cell.Width;
				for (int index = first; index <= last && index < items.Count; index++)
				{
					width = Math.Max(width, ((IBetterListViewLayoutElementDisplayable)items[index]).LayoutBounds.BoundsSpacing.Width);
				}
				return new GroupLayout(1, width, count * cell.Height);
			}
			if (this.OrientationVertical)
			{
				int perRow = Math.Max(1, contentSize.Width / cell.Width);
				int rows = (count + perRow - 1) / perRow;
				return new GroupLayout(perRow, Math.Min(count, perRow) * cell.Width, rows * cell.Height);
			}
			int perColumn = Math.Max(1, contentSize.Height / cell.Height);
			int columns = (count + perColumn - 1) / perColumn;
			return new GroupLayout(perColumn, columns * cell.Width, Math.Min(count, perColumn) * cell.Height);
		}

		internal void CheckOverflows(ReadOnlyCollection<BetterListViewItem> items, int first, int last, Size size, ref bool widthExceeded, ref bool heightExceeded)
		{
			GroupLayout layout = this.CalculateBounds(items, first, last, size);
			widthExceeded = layout.Width > size.Width;
			heightExceeded = layout.Height > size.Height;
		}

		/// <summary>
		/// Item reached from the item at index by a keyboard move (columns, page size, range, direction);
		/// null when the move leaves the range.
		/// </summary>
		internal BetterListViewItem GetTargetItem(ReadOnlyCollection<BetterListViewItem> items, int index, int columns, int pageSize, int first, int last, BetterListViewTargetElement targetElement)
		{
			if (items.Count == 0 || first < 0 || last < first)
			{
				return null;
			}
			columns = Math.Max(columns, 1);
			// Rows flow left to right (most views); columns flow top to bottom (List).
			bool rows = this.OrientationVertical;
			int position = index - first;
			int next;
			switch (targetElement)
			{
				case BetterListViewTargetElement.Up:
					next = rows ? index - columns : (position % columns == 0 ? -1 : index - 1);
					break;
				case BetterListViewTargetElement.Down:
					next = rows ? index + columns : ((position + 1) % columns == 0 ? -1 : index + 1);
					break;
				case BetterListViewTargetElement.Left:
					next = rows ? (position % columns == 0 ? -1 : index - 1) : index - columns;
					break;
				case BetterListViewTargetElement.Right:
					next = rows ? ((position + 1) % columns == 0 ? -1 : index + 1) : index + columns;
					break;
				case BetterListViewTargetElement.PageUp:
				case BetterListViewTargetElement.PageDown:
				{
					// A page keeps one line of the previous page in view.
					int step = Math.Max(columns, pageSize - columns);
					if (rows)
					{
						step = Math.Max(columns, step / columns * columns);
					}
					next = (targetElement == BetterListViewTargetElement.PageUp) ? Math.Max(index - step, first) : Math.Min(index + step, last);
					if (next == index)
					{
						next = -1;
					}
					break;
				}
				case BetterListViewTargetElement.Home:
					next = first;
					break;
				case BetterListViewTargetElement.End:
					next = last;
					break;
				default:
					next = -1;
					break;
			}
			if (next < first || next > last || next >= items.Count)
			{
				return null;
			}
			return items[next];
		}

		/// <summary>
		/// Measures the visible items together; the result is passed on to each item's measuring.
		/// </summary>
		internal ListViewDefaults MeasureItems(List<BetterListViewItem> items, Graphics graphics, Size contentSize, ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders, bool hasChildItems, bool checkBoxesVisible, int itemSpacing)
		{
			if (graphics == null)
			{
				return new ListViewDefaults(true);
			}
			BetterListView listView = this.ListView;
			int lines = Math.Max(this.MaximumTextLines, 1);
			int lineHeight;
			// The control has put the tallest item font into EmptyTextSize (times the lines in horizontal layouts).
			if (this.AutoSizeText && this.EmptyTextSize.Height > 0)
			{
				lineHeight = this.OrientationVertical ? this.EmptyTextSize.Height : this.EmptyTextSize.Height / lines;
			}
			else
			{
				lineHeight = TextMetrics.GetLinesHeight(graphics, listView.FontItems, 1);
			}
			this.textHeight = lineHeight * lines;
			this.imageFrameSize = this.GetImageSize(0).MaximumSize;
			this.checkBoxSize = checkBoxesVisible ? new Size(CheckBoxGlyphSize, CheckBoxGlyphSize) : Size.Empty;
			Padding inner = this.ElementInnerPadding;
			int imageWidth = this.imageFrameSize.Width > 0 ? this.imageFrameSize.Width + this.ImagePadding.Horizontal : 0;
			int imageHeight = this.imageFrameSize.Height > 0 ? this.imageFrameSize.Height + this.ImagePadding.Vertical : 0;
			int textBlockHeight = this.textHeight + this.TextPadding.Vertical;
			int width;
			int height;
			if (this.ImageAboveText)
			{
				int textWidth = Math.Max(this.imageFrameSize.Width, MinimumTextWidth);
				width = inner.Horizontal + Math.Max(imageWidth, textWidth + this.TextPadding.Horizontal);
				height = inner.Vertical + imageHeight + textBlockHeight;
			}
			else
			{
				height = inner.Vertical + Math.Max(Math.Max(this.checkBoxSize.Height, imageHeight), textBlockHeight);
				if (this.IsRowLayout)
				{
					// Rows span the columns, or the content without them.
					width = (columnHeaders != null && columnHeaders.Count != 0) ? ((IBetterListViewLayoutElementDisplayable)columnHeaders[columnHeaders.Count - 1]).LayoutBounds.BoundsOuter.Right : contentSize.Width;
				}
				else if (this.ItemWidth > 0)
				{
					width = this.ItemWidth;
				}
				else
				{
					// Every cell is as wide as the widest text, so the items keep a grid.
					int textWidth = 0;
					foreach (BetterListViewItem item in listView.ItemsReadOnly)
					{
						textWidth = Math.Max(textWidth, TextRenderer.MeasureText(graphics, item.Text, item.Font, Size.Empty, TextFlags).Width);
					}
					textWidth = Math.Min(textWidth, listView.MaximumAutoSizeWidth);
					width = inner.Horizontal + (this.checkBoxSize.Width > 0 ? this.checkBoxSize.Width + PartSpacing : 0) + imageWidth + textWidth + this.TextPadding.Horizontal;
				}
			}
			if (this.ItemWidth > 0)
			{
				width = this.ItemWidth;
			}
			if (this.ItemHeight > 0)
			{
				height = this.ItemHeight;
			}
			this.itemSize = new Size(Math.Max(width, 1), Math.Max(height, 1));
			this.EmptyTextSize = this.itemSize;
			return new ListViewDefaults(false);
		}

		/// <summary>
		/// Places the items first..last.
		/// </summary>
		internal void LayoutElements(ReadOnlyCollection<BetterListViewItem> items, BetterListViewColumnHeaderBounds columnHeaderBounds, int first, int last, int width, Size offset)
		{
			// Columns of the List view fill the height of the content area.
			this.LayoutElementsCore(items, first, last, new Size(width, this.ListView.BoundsContent.Height), new Point(offset.Width, offset.Height));
		}

		/// <summary>
		/// Places the items first..last in the given area from the origin (layout coordinates).
		/// Measured items keep their inner bounds and are moved; the others get their cell only.
		/// </summary>
		internal void LayoutElementsCore(IList<BetterListViewItem> items, int first, int last, Size contentSize, Point origin)
		{
			GroupLayout layout = this.CalculateBounds(items, first, last, contentSize);
			if (layout.Columns == 0)
			{
				return;
			}
			Size cell = this.CellSize;
			int shift = 0;
			if (this.Center && this.OrientationVertical && !this.DirectionVertical)
			{
				shift = Math.Max(0, (contentSize.Width - layout.Columns * cell.Width) / 2);
			}
			for (int index = first; index <= last; index++)
			{
				int position = index - first;
				int row;
				int column;
				if (this.OrientationVertical)
				{
					row = position / layout.Columns;
					column = position % layout.Columns;
				}
				else
				{
					column = position / layout.Columns;
					row = position % layout.Columns;
				}
				this.PlaceItem(items[index], new Point(origin.X + shift + column * cell.Width, origin.Y + row * cell.Height));
			}
		}

		private void PlaceItem(BetterListViewItem item, Point location)
		{
			BetterListViewItemBounds bounds = (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)item).LayoutBounds;
			if (bounds.BoundsSpacing.IsEmpty)
			{
				Size outerPadding = this.ElementOuterPadding;
				Rectangle outer = new Rectangle(location.X + outerPadding.Width, location.Y + outerPadding.Height, this.itemSize.Width, this.itemSize.Height);
				bounds.BoundsSpacing = new Rectangle(location, this.CellSize);
				bounds.BoundsOuter = outer;
				bounds.BoundsOuterExtended = outer;
				bounds.BoundsInner = Deflate(outer, this.ElementInnerPadding);
				bounds.BoundsSelection = outer;
			}
			else
			{
				bounds.Offset(new Point(location.X - bounds.BoundsSpacing.X, location.Y - bounds.BoundsSpacing.Y));
			}
		}

		internal void MeasureItem(BetterListViewItem item, Graphics graphics, ImageList imageList, ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders, bool fullRowSelect, bool showExpandButtonSpace, bool showExpandButton, bool checkBoxSpace, bool checkBoxVisible, Size groupPadding, ListViewDefaults layoutDefaults, ReadOnlyCollection<int> columnPositions)
		{
			BetterListViewItemBounds bounds = (BetterListViewItemBounds)((IBetterListViewLayoutElementDisplayable)item).LayoutBounds;
			// Measured in the cell the item was placed in; a later placement moves it.
			Point location = bounds.BoundsSpacing.Location;
			Size outerPadding = this.ElementOuterPadding;
			Padding inner = this.ElementInnerPadding;
			Rectangle outer = new Rectangle(location.X + outerPadding.Width, location.Y + outerPadding.Height, this.itemSize.Width, this.itemSize.Height);
			bool rowLayout = this.IsRowLayout;
			bool hasColumns = rowLayout && columnHeaders != null && columnHeaders.Count != 0;
			// Details rows without columns take the width of their content unless sized to the client.
			bool measureWidth = rowLayout && !hasColumns && !this.ListView.AutoSizeItemsInDetailsView;
			int indent = 0;
			if (rowLayout)
			{
				if (columnPositions != null && columnPositions.Count != 0)
				{
					indent = columnPositions[Math.Max(0, Math.Min(item.Level, columnPositions.Count - 1))];
				}
				indent += groupPadding.Width;
			}
			bounds.BoundsExpandButton = Rectangle.Empty;
			int selectionLeft = -1;
			int right = outer.Left;
			for (int index = 0; index < bounds.SubItemBounds.Count; index++)
			{
				BetterListViewSubItemBounds subItemBounds = bounds.SubItemBounds[index];
				BetterListViewSubItem subItem = (index < item.SubItems.Count) ? item.SubItems[index] : null;
				Rectangle cell = outer;
				if (hasColumns)
				{
					Rectangle column = (index < columnHeaders.Count) ? ((IBetterListViewLayoutElementDisplayable)columnHeaders[index]).LayoutBounds.BoundsOuter : Rectangle.Empty;
					cell = new Rectangle(outer.Left + column.Left, outer.Top, column.Width, outer.Height);
				}
				subItemBounds.Reset();
				subItemBounds.BoundsSpacing = cell;
				subItemBounds.BoundsOuter = cell;
				subItemBounds.BoundsCell = cell;
				Rectangle cellInner = Deflate(cell, inner);
				subItemBounds.BoundsInner = cellInner;
				string text = (subItem != null) ? subItem.Text : string.Empty;
				Font font = (subItem != null) ? subItem.Font : item.Font;
				Size frame = this.GetImageSize(index).MaximumSize;
				Image image = (subItem != null) ? ImageHelper.GetElementImage(subItem, imageList) : null;
				TextAlignmentHorizontal alignImage = (subItem != null) ? subItem.AlignHorizontalImage : TextAlignmentHorizontal.Default;
				VerticalAlignment alignImageVertical = (subItem != null) ? subItem.AlignVerticalImage : VerticalAlignment.Center;
				Rectangle textBounds;
				if (this.ImageAboveText)
				{
					int y = cellInner.Top;
					if (frame.Width > 0 && frame.Height > 0)
					{
						Rectangle imageFrame = new Rectangle(cellInner.Left + (cellInner.Width - frame.Width) / 2, y + this.ImagePadding.Top, frame.Width, frame.Height);
						subItemBounds.BoundsImageFrame = imageFrame;
						subItemBounds.BoundsImage = (image != null) ? BetterListViewImageSize.GetLocation(imageFrame, image.Size, alignImage, alignImageVertical) : Rectangle.Empty;
						y = imageFrame.Bottom + this.ImagePadding.Bottom;
					}
					if (index == 0 && checkBoxSpace && checkBoxVisible)
					{
						subItemBounds.BoundsCheckBox = new Rectangle(cellInner.Left, cellInner.Top, CheckBoxGlyphSize, CheckBoxGlyphSize);
					}
					textBounds = new Rectangle(cellInner.Left + this.TextPadding.Left, y + this.TextPadding.Top, Math.Max(0, cellInner.Width - this.TextPadding.Horizontal), this.textHeight);
				}
				else
				{
					int middle = cellInner.Top + cellInner.Height / 2;
					int x = cellInner.Left;
					if (index == 0)
					{
						x += indent;
						if (showExpandButtonSpace)
						{
							if (showExpandButton)
							{
								bounds.BoundsExpandButton = new Rectangle(x, middle - ExpandButtonSize / 2, ExpandButtonSize, ExpandButtonSize);
							}
							x += ExpandButtonSpace;
						}
						if (checkBoxSpace)
						{
							if (checkBoxVisible)
							{
								subItemBounds.BoundsCheckBox = new Rectangle(x, middle - CheckBoxGlyphSize / 2, CheckBoxGlyphSize, CheckBoxGlyphSize);
							}
							x += CheckBoxSpace;
						}
						selectionLeft = x;
					}
					if (frame.Width > 0 && frame.Height > 0)
					{
						Rectangle imageFrame = new Rectangle(x + this.ImagePadding.Left, middle - frame.Height / 2, frame.Width, frame.Height);
						subItemBounds.BoundsImageFrame = imageFrame;
						subItemBounds.BoundsImage = (image != null) ? BetterListViewImageSize.GetLocation(imageFrame, image.Size, alignImage, alignImageVertical) : Rectangle.Empty;
						x = imageFrame.Right + this.ImagePadding.Right;
					}
					int textLeft = x + this.TextPadding.Left;
					int textWidth = Math.Max(0, cellInner.Right - this.TextPadding.Right - textLeft);
					if (measureWidth && index == 0)
					{
						textWidth = TextRenderer.MeasureText(graphics, text, font, Size.Empty, TextFlags).Width;
					}
					textBounds = new Rectangle(textLeft, middle - this.textHeight / 2, textWidth, this.textHeight);
				}
				subItemBounds.BoundsText = textBounds;
				if (graphics != null && text.Length != 0)
				{
					subItemBounds.IsTextShrunk = (subItem != null && this.GetMaximumTextLines(subItem) > 1)
						? TextRenderer.MeasureText(graphics, text, font, new Size(Math.Max(textBounds.Width, 1), int.MaxValue), TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak).Height > textBounds.Height
						: TextRenderer.MeasureText(graphics, text, font, Size.Empty, TextFlags).Width > textBounds.Width;
				}
				right = Math.Max(right, textBounds.Right + this.TextPadding.Right + inner.Right);
			}
			if (measureWidth)
			{
				outer.Width = Math.Max(right - outer.Left, 1);
				BetterListViewSubItemBounds first = bounds.SubItemBounds[0];
				first.BoundsSpacing = outer;
				first.BoundsOuter = outer;
				first.BoundsCell = outer;
				first.BoundsInner = Deflate(outer, inner);
			}
			// Without full row selection a row is selected from its image or text to the end of its first cell.
			Rectangle selection = (selectionLeft >= 0) ? Rectangle.FromLTRB(selectionLeft, outer.Top, Math.Max(selectionLeft, bounds.SubItemBounds[0].BoundsCell.Right), outer.Bottom) : outer;
			bounds.BoundsSpacing = new Rectangle(location.X, location.Y, outer.Width + 2 * outerPadding.Width, outer.Height + 2 * outerPadding.Height);
			bounds.BoundsOuter = outer;
			bounds.BoundsOuterExtended = outer;
			bounds.BoundsInner = Deflate(outer, inner);
			bounds.BoundsSelection = (!rowLayout || fullRowSelect) ? outer : selection;
		}

		/// <summary>
		/// MeasureItem with a text height cache and the index of the column being resized (-1).
		/// </summary>
		internal void MeasureItem(BetterListViewItem item, Graphics graphics, ImageList imageList, ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders, bool fullRowSelect, bool showExpandButtonSpace, bool showExpandButton, bool checkBoxSpace, bool checkBoxVisible, Size groupPadding, ListViewDefaults layoutDefaults, ReadOnlyCollection<int> columnPositions, Dictionary<int, int> textHeightCache, int resizedColumnIndex)
		{
			this.MeasureItem(item, graphics, imageList, columnHeaders, fullRowSelect, showExpandButtonSpace, showExpandButton, checkBoxSpace, checkBoxVisible, groupPadding, layoutDefaults, columnPositions);
		}

		internal static Rectangle Deflate(Rectangle bounds, Padding padding)
		{
			return new Rectangle(bounds.Left + padding.Left, bounds.Top + padding.Top, Math.Max(0, bounds.Width - padding.Horizontal), Math.Max(0, bounds.Height - padding.Vertical));
		}

		/// <summary>
		/// Squared distance of the point from the rectangle (0 inside).
		/// </summary>
		internal static long GetDistance(Rectangle bounds, Point location)
		{
			long dx = (location.X < bounds.Left) ? bounds.Left - location.X : (location.X >= bounds.Right ? location.X - bounds.Right + 1 : 0);
			long dy = (location.Y < bounds.Top) ? bounds.Top - location.Y : (location.Y >= bounds.Bottom ? location.Y - bounds.Bottom + 1 : 0);
			return dx * dx + dy * dy;
		}

		#endregion
	}
}
