using System.Windows.Forms.Design;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Design-time support for BetterListView; the standard control designer behaviour suffices.
    /// </summary>
    internal class BetterListViewDesigner : ControlDesigner
    {
    }
}
