/*
 * Treats two paths as equal after making them absolute, removing trailing backslashes and
 * lowercasing. Relative paths resolve against the current directory, so C:\Dir\ and c:\dir match.
 */
using System.IO;

namespace Cyviza.Common.Comparison
{
    public class PathComparer
    {
        public static bool AreWindowsPathsEqual(string path1, string path2)
        {
            var fqPath1 = (Path.GetFullPath(path1).TrimEnd('\\')).ToLowerInvariant();
            var fqPath2 = (Path.GetFullPath(path2).TrimEnd('\\')).ToLowerInvariant();

            return fqPath1 == fqPath2;
        }
    }
}
