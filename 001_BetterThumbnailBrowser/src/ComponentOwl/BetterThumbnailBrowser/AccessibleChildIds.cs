using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Accessibility object of BetterListView; also maps elements to the child ids sent with
    /// accessibility notifications.
    /// </summary>
    internal class AccessibleChildIds : Control.ControlAccessibleObject
    {
        public AccessibleChildIds(BetterListView owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Child id 0 stands for the control itself, so elements are numbered from 1.
        /// </summary>
        public static int GetChildId(BetterListViewElementBase element)
        {
            return element.Index + 1;
        }
    }
}
