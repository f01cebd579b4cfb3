using System.IO;

namespace ComponentOwl.Samples
{
    /// <summary>
    /// Path helpers of the samples.
    /// </summary>
    public static class IOUtils
    {
        /// <summary>
        /// Returns the full form of the path, upper case when the comparison isn't case sensitive.
        /// </summary>
        public static string NormalizePath(string path, bool caseSensitive, bool usePlaceholder)
        {
            string pathFull = Path.GetFullPath(path);

            return caseSensitive ? pathFull : pathFull.ToUpperInvariant();
        }
    }
}
