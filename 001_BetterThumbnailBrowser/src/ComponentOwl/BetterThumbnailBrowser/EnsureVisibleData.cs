/*
 * Holds one EnsureVisible target: items, one element or an area. Each constructor sets a single
 * field, leaving the others null or Rectangle.Empty, which tells readers which kind was given.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// What EnsureVisible has to bring into view: items, one element or an area.
	/// </summary>
	internal sealed class EnsureVisibleData
	{
		private readonly IEnumerable<BetterListViewItem> layoutElements;
		private readonly BetterListViewElementBase layoutElement;
		private readonly Rectangle layoutBounds;

		public EnsureVisibleData(ICollection<BetterListViewItem> items)
		{
			// The collection is kept by reference, not copied.
			this.layoutElements = items;
		}

		public EnsureVisibleData(BetterListViewElementBase element)
		{
			this.layoutElement = element;
		}

		public EnsureVisibleData(Rectangle area)
		{
			this.layoutBounds = area;
		}

		public IEnumerable<BetterListViewItem> LayoutElements
		{
			get { return this.layoutElements; }
		}

		public BetterListViewElementBase LayoutElement
		{
			get { return this.layoutElement; }
		}

		public Rectangle LayoutBounds
		{
			get { return this.layoutBounds; }
		}
	}
}
