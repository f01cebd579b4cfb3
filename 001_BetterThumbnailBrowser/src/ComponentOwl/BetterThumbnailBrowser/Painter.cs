using System;
using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Size arithmetic and default colors for drawing thumbnails.
	/// </summary>
	internal static class Painter
	{
		/// <summary>
		/// Color of the frame around thumbnail images.
		/// </summary>
		public static Color DefaultBorderColor
		{
			get { return SystemColors.ControlDark; }
		}

		/// <summary>
		/// Scales size into bounds keeping its aspect ratio. Without allowEnlarge a smaller size is
		/// kept; with fill the result covers bounds instead of fitting in them. At least 1x1.
		/// </summary>
		public static Size ToIsotropicSize(Size size, Size bounds, bool allowEnlarge, bool fill)
		{
			if (size.Width <= 0 || size.Height <= 0)
			{
				return size;
			}
			double scaleX = (double)bounds.Width / size.Width;
			double scaleY = (double)bounds.Height / size.Height;
			double scale = fill ? Math.Max(scaleX, scaleY) : Math.Min(scaleX, scaleY);
			if (!allowEnlarge && scale > 1.0)
			{
				scale = 1.0;
			}
			return new Size(Math.Max(1, (int)Math.Round(size.Width * scale)), Math.Max(1, (int)Math.Round(size.Height * scale)));
		}
	}
}
