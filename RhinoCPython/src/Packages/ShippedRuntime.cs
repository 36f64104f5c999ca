using System;
using System.IO;
using System.Linq;

using System.Threading.Tasks;

using Rhino.Runtime.Code;

namespace RhinoCPython.Packages
{

  /// <summary>
  /// Defines a Python Runtime which has its lib and DLLs shipped in the assembly.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
  internal sealed class ShippedRuntime : CPythonResource
  {
    public ShippedRuntime(string resKey) : base(resKey) { }

    public bool IsInstalled(CPythonRuntime runtime)
    {
      // Runtime counts as installed only if the lib folder and both executables are present.
      var libs = new[] { "lib" }.Select(d => Path.Combine(runtime.RuntimeDirectory, d));
      var hasLibs = libs.All(d => Directory.Exists(d));

      var files = new[] { "python.exe", "python39.dll" }.Select(f => Path.Combine(runtime.RuntimeDirectory, f));
      var hasFiles = files.All(f => File.Exists(f));

      return hasLibs && hasFiles;
    }

    /// <summary>
    /// Task to uninstall an existing runtime installation
    /// </summary>
    private async Task<Result> UninstallAsync(CPythonRuntime runtime)
    {
      // Deletes the whole runtime folder recursively, including anything installed into it later.
      return await Task.Run<Result>(() =>
      {
        try
        {
          RhinoCode.Logger.Info("Clearing exiting runtime");
          if (Directory.Exists(runtime.RuntimeDirectory))
            Directory.Delete(runtime.RuntimeDirectory, true);

          return new Success($"Successfully uninstalled existing runtime at {runtime.RuntimeDirectory}");
        }
        catch (Exception ex)
        {
          return new Failure($"Error clearing existing runtime | {ex.Message}", ex);
        }
      });
    }

    /// <summary>
    /// Task to install the ShippedRuntime to the given CPythonRuntime
    /// </summary>
    public async Task<Result> InstallAsync(CPythonRuntime runtime)
    {
      // Clear out the runtime
      var failed = await UninstallAsync(runtime) as Failure;
      // Runtime must be cleared first, because the unpack step throws on existing files.
      if (failed != null)
        return failed;

      // Extract the runtime embedded in the assembly to the temp folder and unpack it after
      var result = await ExtractToAsync(ResourceKey, TempPath);
      if (result is Failure ex)
        return ex;

      // There should only be one file extracted, overwrite temp runtime each time for now
      var success = result as Success;
      // ExtractTo returns exactly one entry, the temp copy of the archive.
      var runtimepkg = success.Entries.First();

      // Unpack all the contents of the runtime archive to the runtime directory
      RhinoCode.Logger.Info($"Unpacking python runtime from: {runtimepkg}");
      var unpacked = await UnpackToAsync(runtimepkg, runtime.RuntimeDirectory) as Failure;
      if (unpacked != null)
        return new Failure($"Error unpacking python runtime from: {runtimepkg}", unpacked.ErrorException);

      // Unpack the cpython standard library to the shipped runtime lib directory
      var runtimeLibVersion = runtime.Language.CPythonVersion;
      // The standard library zip name comes from the language version, e.g. 3.9 gives
      // "python39.zip", and the runtime archive must contain it.
      var runtimeLib = Path.Combine(runtime.RuntimeDirectory, $"python{runtimeLibVersion.Major}{runtimeLibVersion.Minor}.zip");
      var libDir = Path.Combine(runtime.RuntimeDirectory, "lib");
      RhinoCode.Logger.Info($"Unpacking python standard library from: {runtimeLib}");
      // The runtime archive is unpacked first, because that step places this zip in the runtime
      // folder.
      var unpackedLib = await UnpackToAsync(runtimeLib, libDir) as Failure;
      if (unpackedLib != null)
        return new Failure($"Error unpacking python standard library from: {runtimeLib}", unpackedLib.ErrorException);

      // Lastly use get-pip to install pip, from the web when connected, otherwise from the
      // bundled wheels
      RhinoCode.Logger.Info("Installing pip");
      ProcessResult process;
      // The offline branch assumes these wheel files can be found by get_pip.py, so their names
      // must match the shipped files.
      if (runtime.HasInternet)
      {
        process = await runtime.RunPythonAsync($"get_pip.py --no-warn-script-location pip setuptools wheel", System.Threading.CancellationToken.None);
      }
      else
      {
        process = await runtime.RunPythonAsync($"get_pip.py --no-warn-script-location pip-21.2.4-py3-none-any.whl setuptools-57.4.0-py3-none-any.whl wheel-0.37.0-py2.py3-none-any.whl", System.Threading.CancellationToken.None);
      }

      // Output and error streams are both included so pip failures can be diagnosed.
      if (process.ExitCode != 0)
        return new Failure($"Failed to install pip\nstdout: {process.StandardOutput}\nstderr: {process.StandardError}");

      return new Success($"Successfully installed python runtime to {runtime.RuntimeDirectory}");
    }
  }
}
