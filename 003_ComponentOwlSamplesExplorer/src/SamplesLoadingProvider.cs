/*
 * Creates each sample's control lazily as the thumbnail browser loads its item, and caches it on
 * the SampleItem held in the item's Tag.
 */
namespace ComponentOwl.SamplesExplorer {
using System;
using System.Windows.Forms;
using System.Drawing;
using ComponentOwl.BetterThumbnailBrowser;

using ComponentOwl.Samples;

internal sealed class SamplesLoadingProvider : CustomLoadingProvider {

    public SamplesLoadingProvider(BetterThumbnailBrowser thumbnailBrowser) : base(thumbnailBrowser) { }

    protected override void LoadItemAsync(BetterThumbnailBrowserItem item, Size targetImageSize, out ILoadingProviderData data) {
        data = null;
    }

    protected override void LoadItemSync(BetterThumbnailBrowserItem item, ILoadingProviderData data) {
        SampleItem sample = (SampleItem)item.Tag;
        // The control was already created on an earlier load, so it is reused; CreateInstance
        // needs a public parameterless constructor.
        if(sample.SampleControl != null) return;

        sample.SampleControl = (ISampleControl)Activator.CreateInstance(sample.SampleControlType);
    }

}

}
