namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// An element (item, group, column header) whose view state the control tracks.
	/// </summary>
	internal interface IBetterListViewStateElement
	{
		// Current view state of the element.
		ViewState State { get; }

		bool IsDisplayed { get; }

		bool IsVisible { get; }

		bool VisibleInView { get; }

		bool Selection { get; }

		// Tells the element that its state changes by the given action (e.g. Remeasure).
		void OnStateChanged(ViewAction action);
	}
}
