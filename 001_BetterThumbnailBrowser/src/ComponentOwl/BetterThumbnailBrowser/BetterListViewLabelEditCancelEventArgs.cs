using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the BeforeLabelEdit and AfterLabelEditCancel events; handlers may cancel the edit.
    /// </summary>
    public class BetterListViewLabelEditCancelEventArgs : BetterListViewLabelEditEventArgs
    {
        public BetterListViewLabelEditCancelEventArgs(bool cancelEdit, string label, BetterListViewSubItem subItem)
            : base(label, subItem)
        {
            this.CancelEdit = cancelEdit;
        }

        // Set by handlers to cancel the edit.
        public bool CancelEdit { get; set; }
    }

    public delegate void BetterListViewLabelEditCancelEventHandler(object sender, BetterListViewLabelEditCancelEventArgs e);
}
