using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Item layout of the Details view with visible column headers (one cell per column).
	/// </summary>
	public class DetailsColumnsLayoutItems : DetailsLayoutItems
	{
		internal DetailsColumnsLayoutItems(BetterListView listView)
			: base(listView)
		{
		}

		internal override int GetSubItemCount(BetterListViewItem item, int columnCount)
		{
			return Math.Max(columnCount, 1);
		}

		/// <summary>
		/// Width the cell of the sub-item at the column index needs (without indentation).
		/// </summary>
		internal int MeasureSubItem(Graphics graphics, BetterListViewItem item, ImageList imageList, int columnIndex, bool showExpandButtonSpace, bool checkBoxesVisible, int maximumWidth)
		{
			throw new NotImplementedException();
		}
	}
}
