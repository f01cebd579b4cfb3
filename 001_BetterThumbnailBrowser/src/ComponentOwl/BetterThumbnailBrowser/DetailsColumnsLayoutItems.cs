using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Item layout of the Details view with visible column headers (one cell per column that
	/// the item has a sub-item for: hit testing reads the cells and sub-items by one index).
	/// </summary>
	public class DetailsColumnsLayoutItems : DetailsLayoutItems
	{
		internal DetailsColumnsLayoutItems(BetterListView listView)
			: base(listView)
		{
		}

		internal override int GetSubItemCount(BetterListViewItem item, int columnCount)
		{
			return Math.Max(Math.Min(columnCount, item.SubItems.Count), 1);
		}

		/// <summary>
		/// Width the cell of the sub-item at the column index needs (without indentation).
		/// </summary>
		internal int MeasureSubItem(Graphics graphics, BetterListViewItem item, ImageList imageList, int columnIndex, bool showExpandButtonSpace, bool checkBoxesVisible, int maximumWidth)
		{
			BetterListViewSubItem subItem = item.SubItems[columnIndex];
			int width = this.ElementInnerPadding.Horizontal + this.TextPadding.Horizontal;
			if (columnIndex == 0)
			{
				if (showExpandButtonSpace)
				{
					width += ExpandButtonSpace;
				}
				if (checkBoxesVisible && item.CheckBoxAppearance != BetterListViewCheckBoxAppearance.Hide)
				{
					width += CheckBoxSpace;
				}
			}
			Size frame = this.GetImageSize(columnIndex).MaximumSize;
			if (frame.Width > 0 && frame.Height > 0)
			{
				width += frame.Width + this.ImagePadding.Horizontal;
			}
			width += TextRenderer.MeasureText(graphics, subItem.Text, subItem.Font, Size.Empty, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine).Width;
			return Math.Min(width, maximumWidth);
		}
	}
}
