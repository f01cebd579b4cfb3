using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the DragDropEffectSetting event: handlers set Effect for the drag over the control.
    /// </summary>
    public class BetterListViewDragDropEffectSettingEventArgs : DragEventArgs
    {
        public BetterListViewDragDropEffectSettingEventArgs(IDataObject data, int keyState, int x, int y, DragDropEffects allowedEffect, DragDropEffects effect, bool isItemReorder, bool updateInsertionMark)
            : base(data, keyState, x, y, allowedEffect, effect)
        {
            this.IsItemReorder = isItemReorder;
            this.UpdateInsertionMark = updateInsertionMark;
        }

        // Whether items of this control are dragged.
        public bool IsItemReorder { get; private set; }

        // Whether the insertion mark follows the drag; handlers may turn it off.
        public bool UpdateInsertionMark { get; set; }
    }

    public delegate void BetterListViewDragDropEffectSettingEventHandler(object sender, BetterListViewDragDropEffectSettingEventArgs e);
}
