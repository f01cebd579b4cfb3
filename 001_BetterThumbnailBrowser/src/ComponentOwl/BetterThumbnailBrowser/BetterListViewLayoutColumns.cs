using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Layout of the column headers (Details view).
	/// </summary>
	public class BetterListViewLayoutColumns : BetterListViewLayoutBase
	{
		// Space around the header text.
		private const int TextPadding = 4;

		internal BetterListViewLayoutColumns(BetterListView listView)
			: base(listView)
		{
		}

		/// <summary>
		/// Whether the measured headers are wider or taller than the available size.
		/// </summary>
		internal void CheckOverflows(ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders, Size size, ref bool widthExceeded, ref bool heightExceeded)
		{
			int right = 0;
			int bottom = 0;
			foreach (BetterListViewColumnHeader columnHeader in columnHeaders)
			{
				Rectangle bounds = ((IBetterListViewLayoutElementDisplayable)columnHeader).LayoutBounds.BoundsOuter;
				right = Math.Max(right, bounds.Right);
				bottom = Math.Max(bottom, bounds.Bottom);
			}
			widthExceeded = right > size.Width;
			heightExceeded = bottom > size.Height;
		}

		internal VisibleRange GetVisibleRange(ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders, Rectangle viewBounds, Point offset, int first, int last)
		{
			return GetVisibleRangeCore(columnHeaders, viewBounds, offset);
		}

		/// <summary>
		/// Places the measured headers from first to last side by side.
		/// </summary>
		internal void MeasureElements(ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders, int first, int last)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Width the header needs for its image, text and sort glyph.
		/// </summary>
		internal int MeasureHeaderWidth(BetterListViewColumnHeader columnHeader, Graphics graphics, ImageList imageList, bool sortGlyph)
		{
			Size textSize = TextRenderer.MeasureText(graphics, columnHeader.Text, columnHeader.Font, Size.Empty, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
			int width = textSize.Width + 2 * TextPadding;
			Image image = ImageHelper.GetElementImage(columnHeader, imageList);
			if (image != null)
			{
				width += image.Width + TextPadding;
			}
			if (sortGlyph)
			{
				width += SystemInformation.VerticalScrollBarWidth / 2 + TextPadding;
			}
			return width;
		}

		/// <summary>
		/// Measures all headers together; the result tells whether measuring failed.
		/// </summary>
		internal ColumnLayoutResult b(ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders, Graphics graphics, BetterListViewSortList sortList, ImageList imageList, bool allColumnHeadersVisible)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Measures one header with the common result of b().
		/// </summary>
		internal void c(BetterListViewColumnHeader columnHeader, Graphics graphics, ImageList imageList, BetterListViewSortList sortList, ColumnLayoutResult columnLayoutResult)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Size of the header row for headers first to last in the given width.
		/// </summary>
		internal GroupLayout o(ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders, int first, int last, int width)
		{
			throw new NotImplementedException();
		}
	}
}
