using System.Windows.Forms;
using Xunit;

namespace ComponentOwl.Tests.BetterThumbnailBrowser
{
    public class ShowTests
    {
        [Fact]
        public void AnEmptyBrowserShowsOnAForm()
        {
            UiThread.Run(() =>
            {
                ComponentOwl.BetterThumbnailBrowser.BetterThumbnailBrowser browser = new ComponentOwl.BetterThumbnailBrowser.BetterThumbnailBrowser();
                browser.Dock = DockStyle.Fill;
                using (UiThread.Show(browser))
                {
                    browser.Refresh();
                    Assert.True(browser.Visible);
                    Assert.Equal(0, browser.Items.Count);
                }
            });
        }
    }
}
