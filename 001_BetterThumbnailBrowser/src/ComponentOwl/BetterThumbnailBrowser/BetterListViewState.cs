/*
 * Names the control's current interaction, one value at a time; Normal is the value 0 and so the
 * default, and members such as ColumnBeforeResize and ColumnResize are distinct values.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// What the user is doing with the control.
    /// </summary>
    public enum BetterListViewState
    {
        Normal,
        ColumnSelection,
        ColumnBeforeResize,
        ColumnResize,
        ColumnBeforeReorder,
        ColumnReorder,
        GroupBeforeExpand,
        GroupBeforeSelection,
        ItemBeforeCheckKeyboard,
        ItemBeforeCheckMouse,
        ItemBeforeSelection,
        ItemSelection,
        ItemBeforeDrag,
        ItemDrag,
        ItemBeforeLabelEdit,
        LabelEditInit,
        LabelEdit
    }
}
