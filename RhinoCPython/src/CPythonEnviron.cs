/*
 * Represents one package environment for the CPython runtime: a folder under the library path that
 * pip installs into with --target. Packages are listed and installed by running the runtime's
 * Python with pip arguments. The installed list is cached in _packages, which is filled in the
 * background after construction and refreshed after installs. Scripts declare their needs in a
 * comment line such as "# requirements: numpy, pandas==2.0". QueryPackageSpecs parses those lines,
 * and RestorePackages installs only when some spec is missing, reporting a failure as a diagnostic
 * on the code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using RhinoCPython.Packages;

namespace RhinoCPython;

internal class CPythonEnviron : Environ<CPythonCode>
{
  /// <summary>
  /// Matches "#", optional spaces, "requirements" or "r", a colon and one space, then captures the
  /// rest of the line as a comma-separated list.
  /// </summary>
  private static readonly Regex s_requirementsParser = new (@"^#\s*(requirements|r): (?<requirements>.+)");
  private readonly CPythonRuntime _runtime;

  private IEnumerable<IPackage>? _packages;

  private CPythonEnviron(CPythonRuntime runtime, string libPath)
  {
    _runtime = runtime;
    LibPath = libPath;
  }

  public CPythonEnviron(CPythonRuntime runtime, string libPath, string name) : this(runtime, libPath)
  {
    // Builds a fresh id from a SHA-256 hash of the library path joined with a new GUID. The last
    // six hash bytes encode to exactly eight Base64 characters with no padding, and "/" becomes
    // "_" so the id can serve as a folder name. For example, the name "default" gives "default-"
    // plus those eight characters, different on every call.
    using (var sha256 = SHA256.Create())
    {
      var str = Path.Combine(LibPath, Guid.NewGuid().ToString());
      var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(str));
      var hashStr = Convert.ToBase64String(hash.Skip(hash.Length - 6).Take(6).ToArray()).Replace("/", "_");
      Id = name + "-" + hashStr.Substring(hashStr.Length - 8, 8);
    }

    Name = name;
    Location = Path.Combine(LibPath, Id);

    if (!Directory.Exists(Location))
      Directory.CreateDirectory(Location);

    // Starts filling the package cache without waiting for it. Until it finishes, Contains lists
    // the packages synchronously.
    UpdatePackageCacheAsync();
  }

  /// <summary>
  /// Reopens an environment whose id is already known, so its existing folder is reused.
  /// </summary>
  public CPythonEnviron(CPythonRuntime runtime, string libPath, string id, string name) : this(runtime, libPath)
  {
    Id = id;
    Name = name;
    Location = Path.Combine(LibPath, Id);

    if (!Directory.Exists(Location))
      Directory.CreateDirectory(Location);

    UpdatePackageCacheAsync();
  }

  public string LibPath { get; }

  public override string Id { get; }

  public override string Name { get; }

  public override string Location { get; }

  internal bool HasInternet => _runtime.HasInternet;

  public override event EventHandler<PackageInstalledEventArgs>? PackageInstalled;

  public override event EventHandler<PackageRemovedEventArgs>? PackageRemoved;

  public override event EventHandler<PackagesRestoredEventArgs>? PackagesRestored;

  public override IEnumerable<IPackage> QueryPackages()
  {
    var packages = new List<IPackage>();
    var result = RunPIP(PipListCommand);
    // Split() with no separators splits on any whitespace, so each "name==version" line of the
    // freeze output becomes one token. Tokens without exactly one "==" are skipped.
    var lines = result.StandardOutput.Split();
    foreach (var line in lines)
    {
      var split = line.Split(new [] { "==" }, StringSplitOptions.RemoveEmptyEntries);
      if (split.Length == 2)
      {
        PackageVersion pkgVer;
        // A version that PackageVersion cannot parse is recorded as a default version, so the
        // package is still listed.
        try { pkgVer = new PackageVersion(split[1]); }
        catch { pkgVer = new PackageVersion(); }

        packages.Add(new ModulePyPI(split[0], pkgVer, false));
      }
    }

    return packages;
  }

  public override bool Contains(PackageSpec pkgSpec)
  {
    // Lists the packages now if the asynchronous cache fill has not yet set _packages.
    if (_packages == null)
      UpdatePackageCache();
    return _packages.Any(p => pkgSpec.Matches(p));
  }

  public override PackageSpecSet QueryPackageSpecs(CPythonCode code)
  {
    var pkgSpecSet = new PackageSpecSet();
    var sourceLines = code.Text.Lines;
    foreach (var s in sourceLines)
    {
      var match = s_requirementsParser.Match(s);
      if (match.Success)
      {
        var reqs = match.Groups["requirements"].Value.Split(',');
        foreach (var r in reqs)
        {
          var req = r.Trim();
          if (!string.IsNullOrWhiteSpace(req))
            pkgSpecSet.Add(new PackageSpec(req));
        }
      }
    }

    return pkgSpecSet;
  }

  public override bool RestorePackages(CPythonCode code, PackageSpecSet pkgSpecSet)
  {
    var diagnostic = false;

    // If every requested spec is already cached, nothing is installed and the method returns true;
    // an empty set takes this path too.
    var foundAll = pkgSpecSet.All(ps => Contains(ps));
    if (foundAll)
      return !diagnostic;

    // Versioned specs pass their full text to pip; unversioned ones pass only the package id.
    var specs = pkgSpecSet.Select(ps => ps.HasVersion ? ps.ToString() : ps.Id).ToList();
    if (specs.Count() > 0)
    {
      RhinoCode.Logger.Info("Installing requirements: " + string.Join(",", specs));
      try
      {
        // Blocks on the asynchronous install so this method can return its result synchronously.
        var installed = RunPIPInstallAsync(specs).GetAwaiter().GetResult();
        // pip reports a requirement that it cannot install by its exit code
        if (installed.ExitCode != 0)
          throw new Exception(installed.StandardError.Trim());
        // Relists the packages so later Contains calls see the new installs.
        UpdatePackageCache();
      }
      catch (Exception e)
      {
        diagnostic = true;
        // Replaces any existing diagnostics on the code with this single error, and the method
        // then returns false.
        code.Diagnostics = new List<Diagnostic> { new PIPInstallError(specs, code.Storage?.Uri, e) };
      }
    }

    return !diagnostic;
  }

  private string PipCommand { get; } = "-m pip --disable-pip-version-check";

  private async void UpdatePackageCacheAsync()
  {
    await CPythonRuntime.Yield();
    UpdatePackageCache();
  }

  private void UpdatePackageCache()
  {
    _packages = QueryPackages();
  }

  #region internals

  /// <summary>
  /// Lists only the packages under this environment's folder, one "name==version" per line.
  /// </summary>
  private string PipListCommand => $"list --path \"{Location}\" --format freeze";

  /// <summary>
  /// Installs into this folder rather than the interpreter's site-packages. With --retries 0 and
  /// --timeout 1, pip makes one attempt with a one-second network timeout.
  /// </summary>
  private string PipInstallCommand => $"install --target \"{Location}\" --no-warn-script-location --retries 0 --timeout 1";

  /// <summary>
  /// Removes any inner quotes and wraps the argument in double quotes, so "numpy&gt;=1.2" reaches
  /// pip as one argument and the operator is not treated as a shell redirect.
  /// </summary>
  private static string QuoteArg(string? arg) => $"\"{arg?.Replace("\"", string.Empty)}\"";

  internal async Task<ProcessResult> RunPIPAsync(string args, Action<ProcessStartInfo>? configCallback = null)
  {
    return await _runtime.RunPythonAsync($"{PipCommand} {args}", CancellationToken.None, configCallback);
  }

  internal ProcessResult RunPIP(string args)
  {
    return _runtime.RunPython($"{PipCommand} {args}", CancellationToken.None);
  }

  internal async Task<ProcessResult> RunPIPInstallAsync(IEnumerable<string> packages, bool noDependencies = false, Action<ProcessStartInfo>? configCallback = null)
  {
    // Builds the same command line as RunPIPInstall, but awaits the runtime's asynchronous runner.
    var noDep = noDependencies ? " --no-dependencies" : string.Empty;
    return await _runtime.RunPythonAsync($"{PipCommand} {PipInstallCommand}{noDep} {string.Join(" ", packages.Select(QuoteArg))}", CancellationToken.None, configCallback);
  }

  internal ProcessResult RunPIPInstall(IEnumerable<string> packages, bool noDependencies = false, Action<ProcessStartInfo>? configCallback = null)
  {
    var noDep = noDependencies ? " --no-dependencies" : string.Empty;
    return _runtime.RunPython($"{PipCommand} {PipInstallCommand}{noDep} {string.Join(" ", packages.Select(QuoteArg))}", CancellationToken.None, configCallback);
  }

  #endregion
}
