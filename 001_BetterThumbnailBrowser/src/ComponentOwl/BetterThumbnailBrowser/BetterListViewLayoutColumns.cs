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
		// Half the width of the strip at a header's right edge that resizes the column.
		private const int BorderWidth = 4;

		// Height of the header row found by MeasureColumnHeaders(); 0 when the headers are not shown.
		private int headerHeight;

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
			int x = (first > 0) ? ((IBetterListViewLayoutElementDisplayable)columnHeaders[first - 1]).LayoutBounds.BoundsOuter.Right : 0;
			for (int index = first; index <= last; index++)
			{
				BetterListViewElementBoundsBase bounds = ((IBetterListViewLayoutElementDisplayable)columnHeaders[index]).LayoutBounds;
				Rectangle outer = bounds.BoundsOuter;
				bounds.Offset(new Point(x - outer.X, -outer.Y));
				x += outer.Width;
			}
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
		internal ColumnLayoutResult MeasureColumnHeaders(ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders, Graphics graphics, BetterListViewSortList sortList, ImageList imageList, bool headerRowHidden)
		{
			if (graphics == null)
			{
				return new ColumnLayoutResult(true);
			}
			// The flag is set when every header has the None style (HeaderStyle None): the row is not shown.
			if (headerRowHidden)
			{
				this.headerHeight = 0;
			}
			else
			{
				int textHeight = (this.AutoSizeText && this.MinimumTextHeight > 0) ? this.MinimumTextHeight : TextMetrics.GetLinesHeight(graphics, this.ListView.FontColumns, 1);
				this.headerHeight = Math.Max(textHeight, this.ImageSize.MaximumSize.Height) + 2 * TextPadding;
			}
			return new ColumnLayoutResult(false);
		}

		/// <summary>
		/// Measures one header with the common result of MeasureColumnHeaders().
		/// </summary>
		internal void MeasureColumnHeader(BetterListViewColumnHeader columnHeader, Graphics graphics, ImageList imageList, BetterListViewSortList sortList, ColumnLayoutResult columnLayoutResult)
		{
			BetterListViewColumnHeaderBounds bounds = (BetterListViewColumnHeaderBounds)((IBetterListViewLayoutElementDisplayable)columnHeader).LayoutBounds;
			// Placed after the header before it; MeasureElements places them all again.
			int layoutIndex = ((IBetterListViewLayoutElementDisplayable)columnHeader).LayoutIndex;
			ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders = this.ListView.ColumnHeaders;
			int x = (layoutIndex > 0 && layoutIndex <= columnHeaders.Count) ? ((IBetterListViewLayoutElementDisplayable)columnHeaders[layoutIndex - 1]).LayoutBounds.BoundsOuter.Right : 0;
			Rectangle outer = new Rectangle(x, 0, columnHeader.Visible ? columnHeader.Width : 0, this.headerHeight);
			bounds.Reset();
			bounds.BoundsSpacing = outer;
			bounds.BoundsOuter = outer;
			bounds.BoundsOuterExtended = outer;
			Rectangle inner = new Rectangle(outer.Left + TextPadding, outer.Top, Math.Max(0, outer.Width - 2 * TextPadding), outer.Height);
			bounds.BoundsInner = inner;
			bounds.BoundsBorder = new Rectangle(outer.Right - BorderWidth, outer.Top, 2 * BorderWidth, outer.Height);
			int left = inner.Left;
			int right = inner.Right;
			if (sortList != null && sortList.Contains(columnHeader.Index))
			{
				int glyphWidth = SystemInformation.VerticalScrollBarWidth / 2;
				Rectangle glyph = new Rectangle(Math.Max(left, right - glyphWidth), outer.Top + (outer.Height - glyphWidth / 2) / 2, glyphWidth, glyphWidth / 2);
				bounds.BoundsSortGlyph = glyph;
				right = Math.Max(left, glyph.Left - TextPadding);
			}
			Size frame = this.ImageSize.MaximumSize;
			if (frame.Width > 0 && frame.Height > 0)
			{
				Rectangle imageFrame = new Rectangle(left, outer.Top + (outer.Height - frame.Height) / 2, frame.Width, frame.Height);
				bounds.BoundsImageFrame = imageFrame;
				Image image = ImageHelper.GetElementImage(columnHeader, imageList);
				bounds.BoundsImage = (image != null) ? BetterListViewImageSize.GetLocation(imageFrame, image.Size, columnHeader.AlignHorizontalImage, columnHeader.AlignVerticalImage) : Rectangle.Empty;
				left = imageFrame.Right + TextPadding;
			}
			Rectangle text = new Rectangle(left, inner.Top, Math.Max(0, right - left), inner.Height);
			bounds.BoundsText = text;
			if (graphics != null && !string.IsNullOrEmpty(columnHeader.Text))
			{
				bounds.IsTextShrunk = TextRenderer.MeasureText(graphics, columnHeader.Text, columnHeader.Font, Size.Empty, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine).Width > text.Width;
			}
		}

		/// <summary>
		/// Size of the header row for headers first to last in the given width.
		/// </summary>
		internal GroupLayout MeasureHeaderRow(ReadOnlyCollection<BetterListViewColumnHeader> columnHeaders, int first, int last, int width)
		{
			if (last < first)
			{
				return GroupLayout.Empty;
			}
			int left = ((IBetterListViewLayoutElementDisplayable)columnHeaders[first]).LayoutBounds.BoundsOuter.Left;
			int right = ((IBetterListViewLayoutElementDisplayable)columnHeaders[last]).LayoutBounds.BoundsOuter.Right;
			return new GroupLayout(last - first + 1, right - left, this.headerHeight, this.MaximumTextLines);
		}
	}
}
