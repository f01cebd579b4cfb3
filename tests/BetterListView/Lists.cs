using System.Drawing;
using System.Windows.Forms;
using ComponentOwl.BetterThumbnailBrowser;

namespace ComponentOwl.Tests.BetterListView
{
    // The Details list and the points on it that the editing and interaction tests share
    internal static class Lists
    {
        // Name and Size columns, an item for each name with its index times ten as the size
        public static ComponentOwl.BetterThumbnailBrowser.BetterListView CreateList(params string[] names)
        {
            ComponentOwl.BetterThumbnailBrowser.BetterListView listView = new ComponentOwl.BetterThumbnailBrowser.BetterListView();
            listView.Dock = DockStyle.Fill;
            listView.View = BetterListViewView.Details;
            listView.Columns.Add(new BetterListViewColumnHeader("Name", 120));
            listView.Columns.Add(new BetterListViewColumnHeader("Size", 80));
            for (int i = 0; i < names.Length; i++)
            {
                listView.Items.Add(new BetterListViewItem(new string[] { names[i], (i * 10).ToString() }));
            }

            return listView;
        }

        public static Point Centre(Rectangle bounds)
        {
            return new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
        }

        // Centre of the item's text in the first column
        public static Point ItemPoint(ComponentOwl.BetterThumbnailBrowser.BetterListView listView, int index)
        {
            return Centre(listView.GetItemBounds(listView.Items[index]).SubItemBounds[0].BoundsText);
        }

        // On the item's text, where a press selects the item
        public static Point TextPoint(ComponentOwl.BetterThumbnailBrowser.BetterListView listView, int index)
        {
            Rectangle text = listView.GetItemBounds(listView.Items[index]).SubItemBounds[0].BoundsText;
            return new Point(text.Left + 2, text.Top + text.Height / 2);
        }

        public static Point HeaderPoint(ComponentOwl.BetterThumbnailBrowser.BetterListView listView, int index)
        {
            return Centre(listView.GetColumnHeaderBounds(listView.Columns[index]).BoundsOuter);
        }
    }
}
