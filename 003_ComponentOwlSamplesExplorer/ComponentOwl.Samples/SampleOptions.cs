using System;

namespace ComponentOwl.Samples
{
    /// <summary>
    /// Options of a sample; the explorer tests NotSupported as 2 and Default as 4.
    /// </summary>
    [Flags]
    public enum SampleOptions
    {
        None = 0,
        NotSupported = 2,
        Default = 4
    }
}
