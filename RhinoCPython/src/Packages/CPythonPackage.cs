/*
 * Describes a Python package embedded in the assembly that can be checked for and installed into a
 * CPythonEnviron. Installation extracts the package's own resource and then each required resource
 * into the temp path, collects the extracted file paths, and passes them all to the environment's
 * pip install in one call. An extraction failure is returned at once and pip is not run. Otherwise
 * the pip exit code decides between Success and Failure. Descriptive metadata such as the title
 * and license is always empty.
 */
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;

using Rhino.Runtime.Code.Environments;

namespace RhinoCPython.Packages
{
  internal class CPythonPackage : CPythonResource, IPackage
  {
    public string Id { get; protected set; }
    public PackageVersion Version { get; protected set; }

    public string InstallName { get; protected set; }
    public string Title => string.Empty;
    public string Description => string.Empty;
    public string Authors => string.Empty;
    public string License => string.Empty;
    public string Copyright => string.Empty;
    public string Tags => string.Empty;

    public CPythonPackageArch Architecture { get; protected set; }

    internal string[] RequiredResourceKeys { get; }
    internal bool HasRequiredResources => RequiredResourceKeys != null && RequiredResourceKeys.Length > 0;
    internal Dictionary<string, string> EnvironVariables { get; } = new Dictionary<string, string>();

    internal CPythonPackage(string pkgName, string[] requiredResources, CPythonPackageArch platformArch)
      : base(pkgName)
    {
      Id = pkgName;
      InstallName = Id;
      RequiredResourceKeys = requiredResources;
      Architecture = platformArch;
    }

    internal CPythonPackage(string pkgName, string installName, string[] requiredResources, CPythonPackageArch platformArch)
      : base(pkgName)
    {
      Id = pkgName;
      InstallName = installName;
      RequiredResourceKeys = requiredResources;
      Architecture = platformArch;
    }

    internal bool IsInstalled(CPythonEnviron env)
    {
      // Falls back to Id when InstallName is null. The package counts as installed if either a
      // package directory or a single-module .py file of that name exists in the environment
      // location, so the name foo checks both foo/ and foo.py.
      var installName = InstallName ?? Id;
      var pkgPath = Path.Combine(env.Location, installName);
      var pyPath = Path.Combine(env.Location, $"{installName}.py");
      return Directory.Exists(pkgPath) || File.Exists(pyPath);
    }

    /// <summary>
    /// This path always lets pip resolve dependencies; subclasses can call the protected overload
    /// with noDependencies set to true.
    /// </summary>
    internal virtual async Task<Result> InstallAsync(CPythonEnviron env) => await InstallAsync(env, false);

    protected async Task<Result> InstallAsync(CPythonEnviron env, bool noDependencies)
    {
      var packages = new List<string>();

      // Extract the package wheel first
      var pkgResult = await ExtractToAsync(ResourceKey, TempPath);
      if (pkgResult is Success pkg)
      {
        packages.AddRange(pkg.Entries);

        // Then extract any additional requirements/dependencies to the environment
        if (HasRequiredResources)
        {
          foreach (var requiredRes in RequiredResourceKeys)
          {
            var resResult = await ExtractToAsync(requiredRes, TempPath);
            if (resResult is Success res)
              packages.AddRange(res.Entries);
            else
              return resResult;
          }
        }

        // Pass the embedded packages to the environment pip to install
        var process = await env.RunPIPInstallAsync(packages, noDependencies);
        // Exit code 0 gives a Success with the trimmed stdout, and any other code gives a Failure
        // with the trimmed stderr.
        return process.ExitCode == 0 ?
          new Success(process.StandardOutput.Trim()) :
          new Failure(process.StandardError.Trim());
      }

      return pkgResult;
    }

    public override string ToString() => $"{Id}=={Version}";
  }
}
