using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Looks up element images and draws small marks (insertion mark, debug overlay).
	/// </summary>
	internal static class ImageHelper
	{
		/// <summary>
		/// The image itself if set, else the image list's image by index, else by key (or null).
		/// </summary>
		public static Image GetImage(Image image, int imageIndex, string imageKey, ImageList imageList)
		{
			if (image != null)
			{
				return image;
			}
			if (imageList == null)
			{
				return null;
			}
			if (imageIndex >= 0 && imageIndex < imageList.Images.Count)
			{
				return imageList.Images[imageIndex];
			}
			if (!string.IsNullOrEmpty(imageKey) && imageList.Images.ContainsKey(imageKey))
			{
				return imageList.Images[imageKey];
			}
			return null;
		}

		/// <summary>
		/// Image shown by the element (its own image or one from the image list).
		/// </summary>
		public static Image GetElementImage(BetterListViewElementBase element, ImageList imageList)
		{
			BetterListViewSubItem subItem = element as BetterListViewSubItem;
			if (subItem != null)
			{
				return GetImage(subItem.Image, subItem.ImageIndex, subItem.ImageKey, imageList);
			}
			BetterListViewItem item = element as BetterListViewItem;
			if (item != null)
			{
				return GetImage(item.Image, item.ImageIndex, item.ImageKey, imageList);
			}
			BetterListViewGroup group = element as BetterListViewGroup;
			if (group != null)
			{
				return GetImage(group.Image, group.ImageIndex, group.ImageKey, imageList);
			}
			BetterListViewColumnHeader columnHeader = element as BetterListViewColumnHeader;
			if (columnHeader != null)
			{
				return GetImage(columnHeader.Image, columnHeader.ImageIndex, columnHeader.ImageKey, imageList);
			}
			return null;
		}

		/// <summary>
		/// Draws an insertion mark: a line with a small triangle at each end pointing inwards.
		/// </summary>
		public static void DrawChisel(Graphics graphics, Point location, int length, bool isHorizontal, Color color, bool isEnabled)
		{
			Color lineColor = isEnabled ? color : SystemColors.GrayText;
			const int size = 3;
			using (Pen pen = new Pen(lineColor))
			using (SolidBrush brush = new SolidBrush(lineColor))
			{
				if (isHorizontal)
				{
					int right = location.X + length - 1;
					graphics.DrawLine(pen, location.X, location.Y, right, location.Y);
					graphics.FillPolygon(brush, new Point[] { new Point(location.X, location.Y - size), new Point(location.X + size, location.Y), new Point(location.X, location.Y + size) });
					graphics.FillPolygon(brush, new Point[] { new Point(right, location.Y - size), new Point(right - size, location.Y), new Point(right, location.Y + size) });
				}
				else
				{
					int bottom = location.Y + length - 1;
					graphics.DrawLine(pen, location.X, location.Y, location.X, bottom);
					graphics.FillPolygon(brush, new Point[] { new Point(location.X - size, location.Y), new Point(location.X, location.Y + size), new Point(location.X + size, location.Y) });
					graphics.FillPolygon(brush, new Point[] { new Point(location.X - size, bottom), new Point(location.X, bottom - size), new Point(location.X + size, bottom) });
				}
			}
		}

		/// <summary>
		/// Frames the bounds so the layout can be checked by eye in debug mode.
		/// </summary>
		public static void DrawDebugOverlay(Graphics graphics, Rectangle bounds)
		{
			using (Pen pen = new Pen(Color.Magenta))
			{
				graphics.DrawRectangle(pen, bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
			}
		}

		/// <summary>
		/// Whether cached text measurements may be stale at paint time (they are not kept across paints).
		/// </summary>
		public static bool RequiresRemeasure()
		{
			return false;
		}
	}
}
