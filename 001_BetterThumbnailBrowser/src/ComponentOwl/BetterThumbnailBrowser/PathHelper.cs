using System;
using System.IO;

namespace ComponentOwl.BetterThumbnailBrowser
{
    internal static class PathHelper
    {
        /// <summary>
        /// True when both strings name the same location: full paths are compared without trailing
        /// separators, ignoring case except on Unix. A null or invalid path equals nothing.
        /// </summary>
        public static bool PathsEqual(string pathA, string pathB)
        {
            string fullA = PathHelper.Normalize(pathA);
            string fullB = PathHelper.Normalize(pathB);
            if (fullA == null || fullB == null)
            {
                return false;
            }
            StringComparison comparison = (Environment.OSVersion.Platform == PlatformID.Unix)
                ? StringComparison.Ordinal
                : StringComparison.OrdinalIgnoreCase;
            return string.Equals(fullA, fullB, comparison);
        }

        private static string Normalize(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            try
            {
                string full = Path.GetFullPath(path);
                string trimmed = full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                // Keep the root ("/" or "C:\") rather than trimming it away.
                return (trimmed.Length == 0 || trimmed.EndsWith(Path.VolumeSeparatorChar.ToString())) ? full : trimmed;
            }
            catch (Exception)
            {
                // ArgumentException, NotSupportedException, PathTooLongException, SecurityException
                return null;
            }
        }
    }
}
