namespace ComponentOwl.BetterThumbnailBrowser
{
	using System.Collections.Generic;

	/// <summary>
	/// Data object content for items dragged from a list view.
	/// </summary>
	public class BetterListViewItemDragData
	{
		public BetterListViewItemDragData(string sourceName, string dragSourceID, BetterListViewItemCollection items)
		{
			this.SourceName = sourceName;
			this.DragSourceID = dragSourceID;
			this.Items = new List<BetterListViewItem>(items).ToArray();
		}

		// Name of the source control.
		public string SourceName { get; private set; }

		// Identifies the source control, so a target can tell its own items.
		public string DragSourceID { get; private set; }

		public BetterListViewItem[] Items { get; private set; }
	}
}
