using System;
using System.Drawing;

/// <summary>
/// Text metrics helper.
/// </summary>
internal static class TextMetrics
{
	/// <summary>
	/// Height in pixels of the given number of text lines in the font.
	/// </summary>
	public static int GetLinesHeight(Graphics graphics, Font font, int lines)
	{
		return (int)Math.Ceiling(font.GetHeight(graphics)) * lines;
	}
}
