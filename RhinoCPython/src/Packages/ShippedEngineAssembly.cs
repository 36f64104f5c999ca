using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace RhinoCPython.Packages
{
  /// <summary>
  /// Defines the engine assembly that embeds the Python runtime, shipped in the assembly and
  /// deployed into the runtime folder, where it is loaded from.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
  internal sealed class ShippedEngineAssembly : CPythonResource
  {
    public string AssemblyName => ResourceKey;

    public ShippedEngineAssembly(string assemblyName) : base(assemblyName)
    {
    }

    public bool IsInstalled(CPythonRuntime runtime) => File.Exists(runtime.EnginePath);

    /// <summary>
    /// Task to install the ShippedEngineAssembly to the given CPythonRuntime
    /// </summary>
    public async Task<Result> InstallAsync(CPythonRuntime runtime)
    {
      var result = await ExtractToAsync(ResourceKey, TempPath);
      if (result is Failure)
        return result;

      try
      {
        File.Copy(((Success)result).Entries.First(), runtime.EnginePath, true);
        return new Success($"Successfully installed {AssemblyName} to {runtime.EnginePath}");
      }
      catch (Exception ex)
      {
        return new Failure($"Error installing {AssemblyName} to {runtime.EnginePath}", ex);
      }
    }
  }
}
