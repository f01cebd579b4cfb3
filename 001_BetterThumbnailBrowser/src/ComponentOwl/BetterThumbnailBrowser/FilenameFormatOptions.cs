using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// How file names are shown as item text.
    /// </summary>
    [Flags]
    public enum FilenameFormatOptions
    {
        ShowExtension = 1,
        LowerCase = 2,
        UpperCase = 4
    }
}
