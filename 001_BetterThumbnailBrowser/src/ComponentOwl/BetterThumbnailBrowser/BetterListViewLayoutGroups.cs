using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Layout of the groups; the subclasses stack them vertically or horizontally.
	/// </summary>
	public abstract class BetterListViewLayoutGroups : BetterListViewLayoutBase
	{
		// Space around the header's expand button, image and text.
		private const int HeaderPadding = 3;
		private const int ExpandButtonSize = 11;
		// Width of a group side by side with others when it shows no items.
		private const int MinimumGroupWidth = 100;

		// Header height found by MeasureGroups(), and whether expand buttons are shown.
		private int headerHeight;
		private bool showExpandButtons = true;

		internal BetterListViewLayoutGroups(BetterListView listView)
			: base(listView)
		{
		}

		/// <summary>
		/// Whether groups laid out this way can be collapsed.
		/// </summary>
		public virtual bool AllowsExpandableGroups
		{
			get { return true; }
		}

		public virtual TextAlignmentHorizontal DefaultTextAlignmentHorizontal
		{
			get { return TextAlignmentHorizontal.Left; }
		}

		public virtual TextAlignmentHorizontal DefaultImageAlignmentHorizontal
		{
			get { return TextAlignmentHorizontal.Left; }
		}

		/// <summary>
		/// Space between the group's edges and its items (Top: below the header, Bottom: before the next group).
		/// </summary>
		public override Padding LayoutPadding
		{
			get { return new Padding(4, 2, 4, 4); }
		}

		/// <summary>
		/// True when groups are stacked from top to bottom.
		/// </summary>
		public abstract bool OrientationVertical { get; }

		/// <summary>
		/// Group among first..last whose bounds contain the point.
		/// </summary>
		internal BetterListViewGroup FindGroupAt(ReadOnlyCollection<BetterListViewGroup> groups, Point location, int first, int last)
		{
			return FindElementCore(groups, location, first, last);
		}

		/// <summary>
		/// Computes the header bounds of the groups for the available size.
		/// </summary>
		internal void CalculateBounds(ReadOnlyCollection<BetterListViewGroup> groups, Size size, Graphics graphics, ImageList imageList, bool showExpandButtons, BetterListViewGroup hiddenHeaderGroup)
		{
			this.showExpandButtons = showExpandButtons;
			foreach (BetterListViewGroup group in groups)
			{
				this.MeasureHeader(group, graphics, imageList);
				// The headers now carry their bounds, so the control can show the groups.
				IBetterListViewStateElement state = group;
				if (state.State == ViewState.Included)
				{
					state.OnStateChanged(ViewAction.Measure);
				}
			}
		}

		/// <summary>
		/// Size of the groups first..last with their items laid out in the content size.
		/// </summary>
		internal GroupLayout CalculateBoundsContent(IList<BetterListViewGroup> groups, int first, int last, Size contentSize)
		{
			return this.Arrange(groups, first, last, this.ListView.ItemsReadOnly, this.ListView.LayoutItemsCurrent, contentSize, false);
		}

		internal void CheckOverflows(ReadOnlyCollection<BetterListViewGroup> groups, ReadOnlyCollection<BetterListViewItem> items, BetterListViewLayoutItems layoutItems, Size size, ref bool widthExceeded, ref bool heightExceeded)
		{
			if (groups.Count == 0)
			{
				widthExceeded = false;
				heightExceeded = false;
				return;
			}
			GroupLayout layout = this.Arrange(groups, 0, groups.Count - 1, items, layoutItems, size, false);
			widthExceeded = layout.Width > size.Width;
			heightExceeded = layout.Height > size.Height;
		}

		/// <summary>
		/// Group reached from the group at index by a keyboard move (page size, range, direction);
		/// null when the move leaves the range.
		/// </summary>
		internal BetterListViewGroup GetTargetGroup(ReadOnlyCollection<BetterListViewGroup> groups, int index, int columns, int pageSize, int first, int last, BetterListViewTargetElement targetElement)
		{
			int next;
			switch (targetElement)
			{
				case BetterListViewTargetElement.Up:
				case BetterListViewTargetElement.Left:
					next = index - 1;
					break;
				case BetterListViewTargetElement.Down:
				case BetterListViewTargetElement.Right:
					next = index + 1;
					break;
				case BetterListViewTargetElement.PageUp:
					next = (index == first) ? -1 : Math.Max(index - Math.Max(pageSize - 1, 1), first);
					break;
				case BetterListViewTargetElement.PageDown:
					next = (index == last) ? -1 : Math.Min(index + Math.Max(pageSize - 1, 1), last);
					break;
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
			if (next < first || next > last || next < 0 || next >= groups.Count)
			{
				return null;
			}
			return groups[next];
		}

		/// <summary>
		/// Group whose area contains the point, else the nearest one; null only without groups.
		/// </summary>
		internal BetterListViewElementBase GetGroupAt(ReadOnlyCollection<BetterListViewGroup> groups, Point location)
		{
			BetterListViewGroup nearest = null;
			long nearestDistance = long.MaxValue;
			foreach (BetterListViewGroup group in groups)
			{
				long distance = BetterListViewLayoutItems.GetDistance(((IBetterListViewLayoutElementDisplayable)group).LayoutBounds.BoundsSpacing, location);
				if (distance < nearestDistance)
				{
					nearest = group;
					nearestDistance = distance;
				}
			}
			return nearest;
		}

		/// <summary>
		/// Work needed by the groups when the item layout needs the given work (e.g. on resize).
		/// </summary>
		internal BetterListViewInvalidationInfo GetInvalidationInfo(BetterListViewInvalidationInfo itemsInvalidationInfo)
		{
			return new BetterListViewInvalidationInfo(BetterListViewInvalidationLevel.Layout, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw, Rectangle.Empty);
		}

		/// <summary>
		/// Horizontal offset of the group's spacing area; groups are not nested.
		/// </summary>
		internal int GetSpacingLevelOffset(BetterListViewGroup group)
		{
			return 0;
		}

		/// <summary>
		/// Groups whose area (header and items) meets the view bounds.
		/// </summary>
		internal VisibleRange GetVisibleRange(ReadOnlyCollection<BetterListViewGroup> groups, Rectangle viewBounds, Point offset, int first, int last)
		{
			int rangeFirst = -1;
			int rangeLast = -1;
			for (int index = 0; index < groups.Count; index++)
			{
				Rectangle bounds = ((IBetterListViewLayoutElementDisplayable)groups[index]).LayoutBounds.BoundsSpacing;
				bounds.Offset(offset);
				if (bounds.IntersectsWith(viewBounds))
				{
					if (rangeFirst < 0)
					{
						rangeFirst = index;
					}
					rangeLast = index;
				}
			}
			return rangeFirst < 0 ? VisibleRange.Empty : new VisibleRange(rangeFirst, rangeLast);
		}

		/// <summary>
		/// Measures all groups together; the result tells failure and the size left for items.
		/// </summary>
		internal GroupsLayoutResult MeasureGroups(ReadOnlyCollection<BetterListViewGroup> groups, Graphics graphics, Size size, bool showExpandButtons)
		{
			if (groups.Count == 0)
			{
				return new GroupsLayoutResult(false, size);
			}
			if (graphics == null)
			{
				return new GroupsLayoutResult(true, size);
			}
			this.showExpandButtons = showExpandButtons;
			int textHeight = (this.AutoSizeText && this.MinimumTextHeight > 0) ? this.MinimumTextHeight : TextMetrics.GetLinesHeight(graphics, this.ListView.FontGroups, 1);
			int buttonHeight = (showExpandButtons && this.AllowsExpandableGroups) ? ExpandButtonSize : 0;
			this.headerHeight = Math.Max(Math.Max(textHeight, this.ImageSize.MaximumSize.Height), buttonHeight) + 2 * HeaderPadding;
			Padding padding = this.LayoutPadding;
			Size itemsSize = this.OrientationVertical
				? new Size(Math.Max(0, size.Width - padding.Horizontal), size.Height)
				: new Size(size.Width, Math.Max(0, size.Height - this.headerHeight - padding.Vertical));
			return new GroupsLayoutResult(false, itemsSize);
		}

		/// <summary>
		/// Measures one group with the common result of MeasureGroups().
		/// </summary>
		internal void MeasureGroup(BetterListViewGroup group, Graphics graphics, GroupsLayoutResult groupsLayoutResult, ImageList imageList, bool showHeader)
		{
			this.MeasureHeader(group, graphics, imageList);
		}

		/// <summary>
		/// Places the groups and their items.
		/// </summary>
		internal void LayoutElements(ReadOnlyCollection<BetterListViewGroup> groups, ReadOnlyCollection<BetterListViewItem> items, BetterListViewColumnHeaderBounds columnHeaderBounds, int width, BetterListViewLayoutItems layoutItems)
		{
			BetterListView listView = this.ListView;
			// Group headers span the columns when they are wider than the view.
			ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders = listView.ColumnHeaders;
			if (columnHeaderBounds != null && columnHeaders.Count != 0)
			{
				width = Math.Max(width, ((IBetterListViewLayoutElementDisplayable)columnHeaders[columnHeaders.Count - 1]).LayoutBounds.BoundsOuter.Right);
			}
			this.Arrange(groups, 0, groups.Count - 1, items, layoutItems, new Size(width, listView.BoundsContent.Height), true);
			foreach (BetterListViewGroup group in groups)
			{
				this.MeasureHeader(group, listView.CachedGraphics, listView.ImageListGroups);
			}
		}

		/// <summary>
		/// Lays the groups first..last out one after another with their items, and returns the size
		/// they take; place also moves the groups and items there.
		/// </summary>
		private GroupLayout Arrange(IList<BetterListViewGroup> groups, int first, int last, IList<BetterListViewItem> items, BetterListViewLayoutItems layoutItems, Size contentSize, bool place)
		{
			Padding padding = this.LayoutPadding;
			bool vertical = this.OrientationVertical;
			// Details rows stay under their columns; other items are indented.
			int itemsIndent = layoutItems.IsRowLayout ? 0 : padding.Left;
			int position = 0;
			int extent = 0;
			for (int index = first; index <= last && index < groups.Count; index++)
			{
				BetterListViewGroup group = groups[index];
				int header = this.IsHeaderShown(group) ? this.headerHeight : 0;
				bool hasItems = group.FirstItemIndex >= 0 && group.LastItemIndex >= group.FirstItemIndex && group.LastItemIndex < items.Count;
				Size itemsArea = vertical
					? new Size(Math.Max(0, contentSize.Width - (layoutItems.IsRowLayout ? 0 : padding.Horizontal)), contentSize.Height)
					: new Size(contentSize.Width, Math.Max(0, contentSize.Height - header - padding.Vertical));
				GroupLayout itemsLayout = hasItems ? layoutItems.CalculateBounds(items, group.FirstItemIndex, group.LastItemIndex, itemsArea) : GroupLayout.Empty;
				// Keyboard moves divide by the columns, so a group always has one.
				group.LayoutItems = hasItems ? itemsLayout : new GroupLayout(1, 0, 0);
				int groupHeight = header + padding.Top + itemsLayout.Height + padding.Bottom;
				Rectangle headerBounds;
				Rectangle spacing;
				Point itemsOrigin;
				if (vertical)
				{
					headerBounds = new Rectangle(0, position, contentSize.Width, header);
					spacing = new Rectangle(0, position, contentSize.Width, groupHeight);
					itemsOrigin = new Point(itemsIndent, position + header + padding.Top);
					position += groupHeight;
					extent = Math.Max(extent, itemsIndent + itemsLayout.Width + (layoutItems.IsRowLayout ? 0 : padding.Right));
				}
				else
				{
					int groupWidth = Math.Max(itemsLayout.Width, MinimumGroupWidth) + padding.Horizontal;
					headerBounds = new Rectangle(position, 0, groupWidth, header);
					spacing = new Rectangle(position, 0, groupWidth, groupHeight);
					itemsOrigin = new Point(position + padding.Left, header + padding.Top);
					position += groupWidth;
					extent = Math.Max(extent, groupHeight);
				}
				if (place)
				{
					BetterListViewGroupBounds bounds = (BetterListViewGroupBounds)((IBetterListViewLayoutElementDisplayable)group).LayoutBounds;
					bounds.Reset();
					bounds.BoundsSpacing = spacing;
					bounds.BoundsOuter = headerBounds;
					bounds.BoundsOuterExtended = headerBounds;
					bounds.BoundsSelection = headerBounds;
					if (hasItems)
					{
						layoutItems.LayoutElementsCore(items, group.FirstItemIndex, group.LastItemIndex, itemsArea, itemsOrigin);
					}
				}
			}
			return vertical ? new GroupLayout(1, extent, position) : new GroupLayout(Math.Max(last - first + 1, 0), position, extent);
		}

		/// <summary>
		/// Fills the inner bounds of the group's header (expand button, image, text) within the
		/// header bounds the group was placed at.
		/// </summary>
		private void MeasureHeader(BetterListViewGroup group, Graphics graphics, ImageList imageList)
		{
			BetterListViewGroupBounds bounds = (BetterListViewGroupBounds)((IBetterListViewLayoutElementDisplayable)group).LayoutBounds;
			Rectangle outer = bounds.BoundsOuter;
			bounds.BoundsExpandButton = Rectangle.Empty;
			bounds.BoundsImageFrame = Rectangle.Empty;
			bounds.BoundsImage = Rectangle.Empty;
			bounds.BoundsText = Rectangle.Empty;
			bounds.IsTextShrunk = false;
			Rectangle inner = new Rectangle(outer.Left + HeaderPadding, outer.Top + HeaderPadding, Math.Max(0, outer.Width - 2 * HeaderPadding), Math.Max(0, outer.Height - 2 * HeaderPadding));
			bounds.BoundsInner = inner;
			if (outer.Height == 0)
			{
				return;
			}
			int middle = inner.Top + inner.Height / 2;
			int x = inner.Left;
			if (this.showExpandButtons && this.AllowsExpandableGroups)
			{
				bounds.BoundsExpandButton = new Rectangle(x, middle - ExpandButtonSize / 2, ExpandButtonSize, ExpandButtonSize);
				x += ExpandButtonSize + HeaderPadding;
			}
			Size frame = this.ImageSize.MaximumSize;
			if (frame.Width > 0 && frame.Height > 0)
			{
				Rectangle imageFrame = new Rectangle(x, middle - frame.Height / 2, frame.Width, frame.Height);
				bounds.BoundsImageFrame = imageFrame;
				Image image = ImageHelper.GetElementImage(group, imageList);
				bounds.BoundsImage = (image != null) ? BetterListViewImageSize.GetLocation(imageFrame, image.Size, group.HeaderAlignmentHorizontalImage, group.HeaderAlignmentVerticalImage) : Rectangle.Empty;
				x = imageFrame.Right + HeaderPadding;
			}
			Rectangle text = new Rectangle(x, inner.Top, Math.Max(0, inner.Right - x), inner.Height);
			bounds.BoundsText = text;
			if (graphics != null && !string.IsNullOrEmpty(group.Header))
			{
				bounds.IsTextShrunk = TextRenderer.MeasureText(graphics, group.Header, group.Font, Size.Empty, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine).Width > text.Width;
			}
		}

		// The default group (in no collection) hides its header unless the control shows it.
		private bool IsHeaderShown(BetterListViewGroup group)
		{
			return group.Index != -1 || this.ListView.ShowDefaultGroupHeader;
		}
	}
}
