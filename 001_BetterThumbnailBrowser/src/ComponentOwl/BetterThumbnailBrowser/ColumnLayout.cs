/*
 * Carries the size of the content area and four flags that tell whether columns or items overflow
 * it in width or height. It is a struct whose fields cannot change after construction.
 */
using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Space left for content and which of columns/items overflow it (a struct, so an unset
	/// field reads as empty).
	/// </summary>
	internal struct ColumnLayout
	{
		/// <summary>
		/// Holds the same values as default(ColumnLayout), so Empty and an unassigned field can
		/// stand in for each other.
		/// </summary>
		private static readonly ColumnLayout empty = new ColumnLayout(false, false, false, false, Size.Empty);

		private readonly bool columnsWidthExceeded;
		private readonly bool columnsHeightExceeded;
		private readonly bool itemsWidthExceeded;
		private readonly bool itemsHeightExceeded;
		private readonly Size contentSize;

		public ColumnLayout(bool columnsWidthExceeded, bool columnsHeightExceeded, bool itemsWidthExceeded, bool itemsHeightExceeded, Size contentSize)
		{
			this.columnsWidthExceeded = columnsWidthExceeded;
			this.columnsHeightExceeded = columnsHeightExceeded;
			this.itemsWidthExceeded = itemsWidthExceeded;
			this.itemsHeightExceeded = itemsHeightExceeded;
			this.contentSize = contentSize;
		}

		public static ColumnLayout Empty
		{
			get { return empty; }
		}

		public bool ColumnsWidthExceeded
		{
			get { return this.columnsWidthExceeded; }
		}

		public bool ColumnsHeightExceeded
		{
			get { return this.columnsHeightExceeded; }
		}

		public bool ItemsWidthExceeded
		{
			get { return this.itemsWidthExceeded; }
		}

		public bool ItemsHeightExceeded
		{
			get { return this.itemsHeightExceeded; }
		}

		public Size ContentSize
		{
			get { return this.contentSize; }
		}

		// Width available for laying out elements.
		public int Width
		{
			get { return this.contentSize.Width; }
		}

		public bool IsEmpty
		{
			// Depends only on ContentSize. Size.IsEmpty is true only when the width and height are
			// both 0, so a 0x0 layout reads as empty even with flags set, while 0x20 does not.
			get { return this.contentSize.IsEmpty; }
		}
	}
}
