/*
 * Records the state captured when a column header drag starts: the click point, the horizontal
 * scroll offset, the pressed header and a bitmap of it. A shared Empty instance carries null
 * header and image.
 */
using System;
using System.Drawing;

using ComponentOwl.BetterThumbnailBrowser;

/// <summary>
/// A column header being dragged to a new position; holds the header's drag image.
/// </summary>
internal sealed class ColumnReorderState : IDisposable
{
	/// <summary>
	/// Every caller shares this single instance, and its image is null, so calling Dispose on it
	/// changes nothing.
	/// </summary>
	private static readonly ColumnReorderState empty = new ColumnReorderState(Point.Empty, 0, null, null);

	public ColumnReorderState(Point clickPosition, int horizontalScrollPosition, BetterListViewColumnHeader headerOnClickDown, Bitmap headerImage)
	{
		this.ClickPosition = clickPosition;
		this.HorizontalScrollPosition = horizontalScrollPosition;
		this.HeaderOnClickDown = headerOnClickDown;
		this.HeaderImage = headerImage;
	}

	public static ColumnReorderState Empty
	{
		get { return empty; }
	}

	public Point ClickPosition { get; private set; }

	// ScrollPositionHorizontal when the drag started.
	public int HorizontalScrollPosition { get; private set; }

	public BetterListViewColumnHeader HeaderOnClickDown { get; private set; }

	public Bitmap HeaderImage { get; private set; }

	public void Dispose()
	{
		if (this.HeaderImage != null)
		{
			this.HeaderImage.Dispose();
			// Clearing the reference makes a second Dispose call do nothing.
			this.HeaderImage = null;
		}
	}
}
