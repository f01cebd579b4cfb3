using ComponentOwl.Samples;

namespace ComponentOwl.BetterThumbnailBrowser.Samples
{
    /// <summary>
    /// Marks this assembly as the samples of the thumbnail browser.
    /// </summary>
    [SamplesForm("Better Thumbnail Browser")]
    public class BetterThumbnailBrowserSamplesForm : SamplesForm
    {
    }
}
