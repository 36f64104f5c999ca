using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace RhinoCPython.Packages
{
  /// <summary>
  /// Defines an custom attribute or object which has an embedded resource which can be extracted and deployed.
  /// The inheriting class MUST have exactly one file embedded whose name contains its resource key.
  /// </summary>
  internal abstract class CPythonResource : Attribute
  {
    /// <summary>
    /// Hash algorithm used to compare files
    /// </summary>
    static readonly HashAlgorithm s_hasher = MD5.Create();

    /// <summary>
    /// Gets the assembly where all the embedded resources are located.
    /// </summary>
    public Assembly Assembly { get; }

    /// <summary>
    /// Gets the key or partial name for matching this resource.
    /// If this attribute was instantiated directly it the attribute name is assumed to be the resource key.
    /// If a task or plugin defines the attribute, thats the key is likely defined on that type.
    /// </summary>
    public string ResourceKey { get; private set; }
    /// <summary>
    /// Every extraction shares this folder, so extracting the same key twice overwrites the earlier
    /// file.
    /// </summary>
    protected string TempPath { get; } = Path.GetTempPath();

    /// <summary>
    /// Constructs a new CPythonResource definition for an embedded resource
    /// </summary>
    /// <param name="resourceName">Key or name used to match against other matching embedded resources</param>
    public CPythonResource(string resourceName)
    {
      // Resources are always read from this assembly, whatever type derives from this class.
      Assembly = typeof(CPythonResource).Assembly;
      ResourceKey = resourceName;
    }

    /// <summary>
    /// Called by the framework to locate the matching resource key in the given assembly
    /// </summary>
    /// <param name="resourceKey">Key to use to match the embedded resource partial name. (e.g. A key of "version" will match a file "version.txt")</param>
    /// <returns>The full name of the matching embedded resource</returns>
    protected string FindEmbeddedResource(string resourceKey)
    {
      var asm = typeof(CPythonResource).Assembly;
      // Substring match; the first manifest name containing the key wins, so a key that is part of
      // another resource name can select the wrong file.
      var key = asm.GetManifestResourceNames().FirstOrDefault(x => x.Contains(resourceKey));
      // A missing resource throws here, and ExtractTo turns that into a Failure.
      if (key == null)
        throw new ArgumentException($"\"{resourceKey}\" was not found embedded in \"{asm.FullName}\"");

      return key;
    }

    /// <summary>
    /// Asynchronously extracts the embedded resource with the matching resource key to a file in the target path. 
    /// </summary>
    /// <param name="resourceKey">Key to use to match the embedded resource partial name. (e.g. A key of "version" will match a file "version.txt")</param>
    /// <param name="targetPath">Target path to extract the resource to</param>
    /// <returns>A task which returns a Success with the resulting extracted file's path on success or a Failure result</returns>
    protected async Task<Result> ExtractToAsync(string resourceKey, string targetPath)
    {
      return await Task.Run(() => ExtractTo(resourceKey, targetPath));
    }

    /// <summary>
    /// Extracts the embedded resource with the matching resource key to a file in the target path. 
    /// </summary>
    /// <param name="resourceKey">Key to use to match the embedded resource partial name. (e.g. A key of "version" will match a file "version.txt")</param>
    /// <param name="targetPath">Target path to extract the resource to</param>
    /// <returns>Returns a Success with the extracted file's path on success or a Failure result</returns>
    protected Result ExtractTo(string resourceKey, string targetPath)
    {
      var asm = typeof(CPythonResource).Assembly;

      try
      {
        if (!Directory.Exists(targetPath))
          Directory.CreateDirectory(targetPath);

        var manifestName = FindEmbeddedResource(resourceKey);
        // The file is named after the matching manifest name, so a key that is part of a wheel's
        // name still gives the wheel's file name and extension.
        var tmpFile = Path.Combine(targetPath, manifestName);
        // FileMode.Create truncates any existing file with this name.
        using (var stream = asm.GetManifestResourceStream(manifestName))
        using (var outstream = new FileStream(tmpFile, FileMode.Create))
          stream.CopyTo(outstream);

        // The single entry is the extracted file path; installers read it with Entries.First().
        return new Success(string.Empty, new[] { tmpFile });
      }
      catch (Exception ex)
      {
        return new Failure($"Error extracting \"{resourceKey}\" from \"{asm.FullName}\"", ex);
      }
    }

    /// <summary>
    /// Asynchronously unpacks the zip/resource at the given path to the target path
    /// </summary>
    /// <param name="resourcePath">Path to the resource/zip to extract</param>
    /// <param name="targetPath">Target path to extract the resource/zip to</param>
    /// <returns>Returns a Success with all the extracted file paths on success or a Failure result</returns>
    protected async Task<Result> UnpackToAsync(string resourcePath, string targetPath)
    {
      return await Task.Run(() => UnpackTo(resourcePath, targetPath));
    }

    /// <summary>
    /// Unpacks the zip/resource at the given path to the target path
    /// </summary>
    /// <param name="resourcePath">Path to the resource/zip to extract</param>
    /// <param name="targetPath">Target path to extract the resource to</param>
    /// <returns>Returns a Success with all the extracted file paths on success or a Failure result</returns>
    protected Result UnpackTo(string resourcePath, string targetPath)
    {
      try
      {
        // ExtractToDirectory throws if any target file already exists, so callers clear the target
        // folder first.
        using (var archive = ZipFile.OpenRead(resourcePath))
        {
          archive.ExtractToDirectory(targetPath);
          // Lists only the top-level entries of the target folder, which may include items that
          // were there before unpacking.
          return new Success(string.Empty, Directory.EnumerateFileSystemEntries(targetPath).ToArray());
        }
      }
      catch (Exception ex)
      {
        return new Failure($"Error unpacking resource from {resourcePath} to {targetPath}", ex);
      }
    }

    /// <summary>
    /// Compares two files via MD5 to see whether they are the same
    /// </summary>
    /// <param name="firstFile">First file of the two files to compare</param>
    /// <param name="secondFile">Second file of the two files to compare</param>
    /// <returns>True if the files are the same, false otherwise</returns>
    protected bool IsMatching(string firstFile, string secondFile)
    {
      try
      {
        // Both files are read fully into memory. A missing or unreadable file makes the result
        // false instead of throwing.
        var hashOne = s_hasher.ComputeHash(File.ReadAllBytes(firstFile));
        var hashTwo = s_hasher.ComputeHash(File.ReadAllBytes(secondFile));
        return hashOne.SequenceEqual(hashTwo);
      }
      catch
      {
        return false;
      }
    }

    public override string ToString() => $"Resource:{ResourceKey}";
  }
}
