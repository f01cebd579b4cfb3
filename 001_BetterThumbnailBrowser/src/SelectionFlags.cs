using System;

/// <summary>
/// What a selection change does.
/// </summary>
[Flags]
internal enum SelectionFlags
{
    // The hit element replaces the selection.
    SelectionReset = 0x0001,
    SelectionAdd = 0x0002,
    SelectionRemove = 0x0004,
    // From the focused element to the hit element.
    SelectionRange = 0x0008,
    FocusUpdate = 0x0010,
    // The hit element becomes the focus target.
    AnchorUpdate = 0x0020,
    SearchReset = 0x0040,
    Keyboard = 0x0080,
    Navigate = 0x0100,
    EnsureVisible = 0x0200,
    EnsureInsertionPointVisible = 0x0400,
    Selected = 0x0800,
    // Only the hit element stays selected, and takes the focus.
    ResetOthers = SelectionReset | FocusUpdate | AnchorUpdate
}
