using System.IO;

namespace RhinoRoslyn.Utils
{
    static class PathUtils
    {
        /// <summary>
        /// The full path, with relative segments resolved and the platform's directory separator.
        /// </summary>
        public static string NormalizePath(string path) =>
            Path.GetFullPath(path).Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
    }
}
