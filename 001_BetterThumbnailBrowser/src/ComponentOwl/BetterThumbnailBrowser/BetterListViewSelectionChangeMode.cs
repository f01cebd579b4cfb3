/*
 * Tells what caused a selection change; Undefined is the value 0 and so the default of an unset
 * field.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// What changed the selection.
    /// </summary>
    public enum BetterListViewSelectionChangeMode
    {
        Undefined,
        UserCode,
        MouseButton,
        MouseDragSelection,
        MouseDragSelectionEnd,
        Keyboard,
        DragDrop,
        DataBinding,
        PropertyChanged,
        Collapse
    }
}
