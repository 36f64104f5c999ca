using System.IO;

namespace RhinoCPython.Utils
{
  internal static class PathUtils
  {
    /// <summary>
    /// Creates the folder and any missing parents; an existing folder is left as it is.
    /// </summary>
    public static void EnsureDirectory(string path)
    {
      if (!Directory.Exists(path))
        Directory.CreateDirectory(path);
    }
  }
}
