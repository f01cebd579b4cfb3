namespace ComponentOwl.BetterThumbnailBrowser
{
	using System.Drawing;

	/// <summary>
	/// What the mouse or keyboard is doing with the control right now (column resize, drag, label
	/// edit...) and the data that interaction needs. A value type: callers change a copy and hand it
	/// to SetInteractionState.
	/// </summary>
	internal struct InteractionState
	{
		private static readonly InteractionState empty = new InteractionState
		{
			State = BetterListViewState.Normal,
			ColumnResize = ColumnResizeState.Empty,
			ColumnReorder = global::ColumnReorderState.Empty,
			ColumnTracking = ColumnHeaderTracking.Empty,
			CheckData = ItemCheckData.Empty,
			LabelEditInfo = LabelEditContext.Empty,
			DragDropData = DragInfo.Empty,
			DragSelection = ColumnHeadersState.Empty,
			MouseDragAt = MouseDragInfo.Empty,
			MouseUpAt = MouseUpInfo.Empty,
			ClickedLastAt = ClickInfo.Empty,
			DoubleClickedLastAt = ClickInfo.Empty,
			HoverAt = HoverInfo.Empty,
			AutoScroll = AutoScrollInfo.Empty
		};

		public static InteractionState Empty
		{
			get { return empty; }
		}

		public BetterListViewState State { get; set; }

		public ColumnResizeState ColumnResize { get; set; }

		public global::ColumnReorderState ColumnReorder { get; set; }

		public ColumnHeaderTracking ColumnTracking { get; set; }

		// The check box pressed (by the mouse or by Space) with the items it checks and the press's
		// hit test.
		public ItemCheckData CheckData { get; set; }

		public LabelEditContext LabelEditInfo { get; set; }

		public DragInfo DragDropData { get; set; }

		// Drag-rectangle (item selection) data taken at mouse down.
		public ColumnHeadersState DragSelection { get; set; }

		// The control had no focus when the mouse went down.
		public bool WasUnfocused { get; set; }

		public Point MovedTo { get; set; }

		public MouseDragInfo MouseDragAt { get; set; }

		public MouseUpInfo MouseUpAt { get; set; }

		public ClickInfo ClickedLastAt { get; set; }

		public ClickInfo DoubleClickedLastAt { get; set; }

		public HoverInfo HoverAt { get; set; }

		public AutoScrollInfo AutoScroll { get; set; }

		public static bool operator ==(InteractionState left, InteractionState right)
		{
			return left.State == right.State &&
				object.ReferenceEquals(left.ColumnResize, right.ColumnResize) &&
				object.ReferenceEquals(left.ColumnReorder, right.ColumnReorder) &&
				object.ReferenceEquals(left.ColumnTracking, right.ColumnTracking) &&
				object.ReferenceEquals(left.CheckData, right.CheckData) &&
				left.LabelEditInfo == right.LabelEditInfo &&
				object.ReferenceEquals(left.DragDropData, right.DragDropData) &&
				object.ReferenceEquals(left.DragSelection, right.DragSelection) &&
				left.WasUnfocused == right.WasUnfocused &&
				left.MovedTo == right.MovedTo &&
				object.ReferenceEquals(left.MouseDragAt, right.MouseDragAt) &&
				object.ReferenceEquals(left.MouseUpAt, right.MouseUpAt) &&
				object.ReferenceEquals(left.ClickedLastAt, right.ClickedLastAt) &&
				object.ReferenceEquals(left.DoubleClickedLastAt, right.DoubleClickedLastAt) &&
				object.ReferenceEquals(left.HoverAt, right.HoverAt) &&
				object.ReferenceEquals(left.AutoScroll, right.AutoScroll);
		}

		public static bool operator !=(InteractionState left, InteractionState right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return obj is InteractionState && this == (InteractionState)obj;
		}

		public override int GetHashCode()
		{
			return (int)this.State;
		}
	}
}
