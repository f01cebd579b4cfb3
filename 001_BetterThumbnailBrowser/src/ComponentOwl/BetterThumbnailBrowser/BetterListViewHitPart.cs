using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Which part of an element a point hits; Bottom, Right, VCenter and HCenter are combined with Other.
    /// </summary>
    [Flags]
    public enum BetterListViewHitPart
    {
        // Nothing was hit.
        Undefined = 0,
        // Hit, in the upper-left quarter unless other flags say otherwise.
        Other = 0x01,
        Top = 0x02,
        Bottom = 0x04,
        Right = 0x08,
        VCenter = 0x10,
        HCenter = 0x20
    }
}
