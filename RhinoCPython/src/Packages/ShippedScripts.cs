using System.IO;
using System.Linq;

using System.Threading.Tasks;

using Rhino.Runtime.Code;

namespace RhinoCPython.Packages
{
  /// <summary>
  /// Defines a Python script module which has its module sources shipped in the assembly.
  /// Generally these embedded resources contain a zip of python modules to be extracted to
  /// the given 'deploy directory' within the given python runtime directory.
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
  internal sealed class ShippedScripts : CPythonResource
  {
    public string DeployDirectory { get; }
    public bool AddToSysPath { get; }

    /// <summary>
    /// deployDir is relative to the runtime folder. AllowMultiple lets one class carry several
    /// script bundles.
    /// </summary>
    public ShippedScripts(string deployDir, string resKey, bool addToSysPath = false)
      : base(resKey)
    {
      DeployDirectory = deployDir;
      AddToSysPath = addToSysPath;
    }

    /// <summary>
    /// Combining with an absolute deployDir would return that path instead, bypassing the runtime
    /// folder.
    /// </summary>
    public string GetPackagesPath(CPythonRuntime runtime) => Path.Combine(runtime.RuntimeDirectory, DeployDirectory);
    /// <summary>
    /// An empty folder still counts as installed.
    /// </summary>
    public bool IsInstalled(CPythonRuntime runtime) => Directory.Exists(GetPackagesPath(runtime));

    /// <summary>
    /// Task to uninstall an existing script package installation which removes the entire contents of the extracted
    /// package path.
    /// </summary>
    private async Task<Result> UninstallAsync(CPythonRuntime runtime)
    {
      return await Task.Run<Result>(() =>
      {
        try
        {
          var pkgsPath = GetPackagesPath(runtime);
          RhinoCode.Logger.Info($"Clearing exiting scripts at {pkgsPath}");
          // Removing the deploy folder is required because unpacking fails on existing files.
          if (Directory.Exists(pkgsPath))
            Directory.Delete(pkgsPath, true);

          return new Success("Successfully uninstalled existing scripts");
        }
        catch (System.Exception ex)
        {
          return new Failure($"Error clearing existing scripts | {ex.Message}", ex);
        }
      });
    }

    /// <summary>
    /// Task to install the ShippedScripts to the given CPythonRuntime
    /// </summary>
    public async Task<Result> InstallAsync(CPythonRuntime runtime)
    {
      // Clear out the runtime packages
      var failed = await UninstallAsync(runtime) as Failure;
      if (failed != null)
        return failed;

      // Get the package installation path and extract it embedded file to the temp directory
      var pkgsPath = GetPackagesPath(runtime);
      var result = await ExtractToAsync(ResourceKey, TempPath);
      if (result is Failure ex)
        return ex;

      // There should only be one file extracted, overwrite temp packages each time for now
      var success = result as Success;
      // ExtractTo returns exactly one entry, the temp copy of the zip.
      var scripts = success.Entries.First();

      // Unpack the zip contents to the installation packages directory
      RhinoCode.Logger.Info($"Unpacking {ResourceKey} from: {scripts}");
      var unpacked = await UnpackToAsync(scripts, pkgsPath) as Failure;
      if (unpacked != null)
        return new Failure($"Error unpacking {ResourceKey} from: {scripts}", unpacked.ErrorException);

      return new Success($"Successfully installed {ResourceKey} to {pkgsPath}");
    }
  }
}
