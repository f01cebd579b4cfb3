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
		/// True when groups are stacked from top to bottom.
		/// </summary>
		public abstract bool OrientationVertical { get; }

		/// <summary>
		/// Group among first..last whose bounds contain the point.
		/// </summary>
		internal BetterListViewGroup a(ReadOnlyCollection<BetterListViewGroup> groups, Point location, int first, int last)
		{
			return FindElementCore(groups, location, first, last);
		}

		/// <summary>
		/// Computes the header bounds of the groups for the available size.
		/// </summary>
		internal void CalculateBounds(ReadOnlyCollection<BetterListViewGroup> groups, Size size, Graphics graphics, ImageList imageList, bool showExpandButtons, BetterListViewGroup hiddenHeaderGroup)
		{
			if (groups.Count == 0)
			{
				return;
			}
			throw new NotImplementedException();
		}

		/// <summary>
		/// Size of the groups first..last with their items laid out in the content size.
		/// </summary>
		internal GroupLayout CalculateBoundsContent(IList<BetterListViewGroup> groups, int first, int last, Size contentSize)
		{
			throw new NotImplementedException();
		}

		internal void CheckOverflows(ReadOnlyCollection<BetterListViewGroup> groups, ReadOnlyCollection<BetterListViewItem> items, BetterListViewLayoutItems layoutItems, Size size, ref bool widthExceeded, ref bool heightExceeded)
		{
			if (groups.Count == 0)
			{
				widthExceeded = false;
				heightExceeded = false;
				return;
			}
			throw new NotImplementedException();
		}

		/// <summary>
		/// Group reached from the group at index by a keyboard move (page size, range, direction).
		/// </summary>
		internal BetterListViewGroup d(ReadOnlyCollection<BetterListViewGroup> groups, int index, int columns, int pageSize, int first, int last, BetterListViewTargetElement targetElement)
		{
			throw new NotImplementedException();
		}

		internal BetterListViewElementBase GetGroupAt(ReadOnlyCollection<BetterListViewGroup> groups, Point location)
		{
			return FindElementCore(groups, location, 0, groups.Count - 1);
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

		internal VisibleRange GetVisibleRange(ReadOnlyCollection<BetterListViewGroup> groups, Rectangle viewBounds, Point offset, int first, int last)
		{
			return GetVisibleRangeCore(groups, viewBounds, offset);
		}

		/// <summary>
		/// Measures all groups together; the result tells failure and the size left for items.
		/// </summary>
		internal GroupsLayoutResult h(ReadOnlyCollection<BetterListViewGroup> groups, Graphics graphics, Size size, bool showExpandButtons)
		{
			if (groups.Count == 0)
			{
				return new GroupsLayoutResult(false, size);
			}
			throw new NotImplementedException();
		}

		/// <summary>
		/// Measures one group with the common result of h().
		/// </summary>
		internal void i(BetterListViewGroup group, Graphics graphics, GroupsLayoutResult groupsLayoutResult, ImageList imageList, bool showHeader)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Places the groups and their items.
		/// </summary>
		internal void LayoutElements(ReadOnlyCollection<BetterListViewGroup> groups, ReadOnlyCollection<BetterListViewItem> items, BetterListViewColumnHeaderBounds columnHeaderBounds, int width, BetterListViewLayoutItems layoutItems)
		{
			throw new NotImplementedException();
		}
	}
}
