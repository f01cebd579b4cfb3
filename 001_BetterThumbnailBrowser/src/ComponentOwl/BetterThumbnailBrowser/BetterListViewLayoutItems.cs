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
		/// Item whose bounds contain the point (layout coordinates).
		/// </summary>
		internal BetterListViewElementBase FindElement(ReadOnlyCollection<BetterListViewItem> items, Point location)
		{
			return FindElementCore(items, location, 0, items.Count - 1);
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
			throw new NotImplementedException();
		}

		internal void CheckOverflows(ReadOnlyCollection<BetterListViewItem> items, int first, int last, Size size, ref bool widthExceeded, ref bool heightExceeded)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Item reached from the item at index by a keyboard move (columns, page size, range, direction).
		/// </summary>
		internal BetterListViewItem d(ReadOnlyCollection<BetterListViewItem> items, int index, int columns, int pageSize, int first, int last, BetterListViewTargetElement targetElement)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Measures the visible items together; the result is passed on to each item's measuring.
		/// </summary>
		internal ListViewDefaults h(List<BetterListViewItem> items, Graphics graphics, Size contentSize, ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders, bool hasChildItems, bool checkBoxesVisible, int itemSpacing)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Places the items first..last.
		/// </summary>
		internal void LayoutElements(ReadOnlyCollection<BetterListViewItem> items, BetterListViewColumnHeaderBounds columnHeaderBounds, int first, int last, int width, Size offset)
		{
			throw new NotImplementedException();
		}

		internal void MeasureItem(BetterListViewItem item, Graphics graphics, ImageList imageList, ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders, bool fullRowSelect, bool showExpandButtonSpace, bool showExpandButton, bool checkBoxSpace, bool checkBoxVisible, Size groupPadding, ListViewDefaults layoutDefaults, ReadOnlyCollection<int> columnPositions)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// MeasureItem with a text height cache and the index of the column being resized (-1).
		/// </summary>
		internal void q(BetterListViewItem item, Graphics graphics, ImageList imageList, ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders, bool fullRowSelect, bool showExpandButtonSpace, bool showExpandButton, bool checkBoxSpace, bool checkBoxVisible, Size groupPadding, ListViewDefaults layoutDefaults, ReadOnlyCollection<int> columnPositions, Dictionary<int, int> textHeightCache, int resizedColumnIndex)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
