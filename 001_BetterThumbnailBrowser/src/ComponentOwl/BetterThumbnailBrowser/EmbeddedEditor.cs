namespace ComponentOwl.BetterThumbnailBrowser
{
	using System;

	/// <summary>
	/// A control that edits a sub-item's label in place. Implementations must be Controls.
	/// </summary>
	internal interface EmbeddedEditor
	{
		// The user accepted the edit (e.g. Enter).
		event EventHandler AcceptRequested;

		// The user cancelled the edit (e.g. Escape).
		event EventHandler CancelRequested;

		// Current text of the editor.
		string Label { get; }

		// Sizes and aligns the editor for the sub-item.
		void ApplyPlacement(BetterListViewSubItem subItem, BetterListViewEmbeddedControlPlacement placement);

		// Loads the label to edit.
		void LoadLabel(BetterListViewSubItem subItem, string label);

		// Writes the accepted label back to the sub-item.
		void SaveLabel(BetterListViewSubItem subItem, string label);
	}
}
