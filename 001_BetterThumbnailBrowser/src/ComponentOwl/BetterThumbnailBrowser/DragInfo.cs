namespace ComponentOwl.BetterThumbnailBrowser
{
	using System.Collections.Generic;

	/// <summary>
	/// A drag-and-drop in progress over the control: its kind, the dragged items and the element under
	/// the mouse.
	/// </summary>
	internal sealed class DragInfo
	{
		private static readonly DragInfo empty = new DragInfo(DragMode.External, new BetterListViewItem[0]);

		public DragInfo(DragMode mode, IEnumerable<BetterListViewItem> items)
			: this(mode, items, null)
		{
		}

		public DragInfo(DragMode mode, IEnumerable<BetterListViewItem> items, BetterListViewElementBase targetElement)
		{
			this.Mode = mode;
			this.Items = items;
			this.TargetElement = targetElement;
		}

		public static DragInfo Empty
		{
			get { return empty; }
		}

		public DragMode Mode { get; private set; }

		public IEnumerable<BetterListViewItem> Items { get; private set; }

		// Element under the mouse.
		public BetterListViewElementBase TargetElement { get; private set; }

		// Group under the mouse, highlighted as drop target.
		public BetterListViewGroup HotGroup
		{
			get { return this.TargetElement as BetterListViewGroup; }
		}
	}
}
