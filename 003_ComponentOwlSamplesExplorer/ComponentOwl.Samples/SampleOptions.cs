using System;

namespace ComponentOwl.Samples
{
    /// <summary>
    /// Options of a sample; the explorer tests the NotSupported and Default flags.
    /// </summary>
    [Flags]
    public enum SampleOptions
    {
        None = 0,
        NotSupported = 2,
        Default = 4
    }
}
