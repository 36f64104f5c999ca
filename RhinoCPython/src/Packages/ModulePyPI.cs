using System;
using System.Linq;
using System.Threading.Tasks;

using Rhino.Runtime.Code.Environments;

namespace RhinoCPython.Packages
{
  /// <summary>
  /// A Python module from the package index, given by a pip spec such as "pylint==2.10.2". Its
  /// shipped wheels are resources, the first of them the module's own.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
  internal sealed class ModulePyPI : CPythonPackage
  {
    public bool Prerelease { get; }

    /// <summary>
    /// The architecture is the wheels' own.
    /// </summary>
    public ModulePyPI(string spec, string[] wheels)
      : this(spec, null, wheels, ArchitectureOf(wheels), false) { }

    public ModulePyPI(string spec, string[] wheels, CPythonPackageArch archOverride, bool prerelease = false)
      : this(spec, null, wheels, archOverride, prerelease) { }

    public ModulePyPI(string spec, string installName, string[] wheels)
      : this(spec, installName, wheels, ArchitectureOf(wheels), false) { }

    /// <summary>
    /// A module found installed in an environment; it ships no wheels.
    /// </summary>
    public ModulePyPI(string id, PackageVersion version, bool prerelease)
      : base(id, null, CPythonPackageArch.Any)
    {
      Version = version;
      Prerelease = prerelease;
    }

    private ModulePyPI(string spec, string installName, string[] wheels, CPythonPackageArch archOverride, bool prerelease)
      : base(wheels.First(), installName, wheels.Skip(1).ToArray(), archOverride)
    {
      var parts = spec.Split(new[] { "==" }, StringSplitOptions.None);
      Id = parts[0].Trim();
      InstallName = installName ?? Id;
      Version = parts.Length > 1 ? new PackageVersion(parts[1].Trim()) : null;
      Prerelease = prerelease;
    }

    /// <summary>
    /// The platform that the wheels' file names are built for: x64 or arm64 when one of them is,
    /// otherwise any.
    /// </summary>
    internal static CPythonPackageArch ArchitectureOf(string[] wheels)
    {
      if (wheels.Any(w => w.Contains("_amd64") || w.Contains("_x86_64")))
        return CPythonPackageArch.X64;
      if (wheels.Any(w => w.Contains("_arm64") || w.Contains("_aarch64")))
        return CPythonPackageArch.Arm64;
      return CPythonPackageArch.Any;
    }

    /// <summary>
    /// From the index when the runtime is online, else from the shipped wheels.
    /// </summary>
    internal override async Task<Result> InstallAsync(CPythonEnviron env)
    {
      if (!env.HasInternet)
        return await base.InstallAsync(env);

      var spec = Prerelease ? new[] { "--pre", ToString() } : new[] { ToString() };
      var process = await env.RunPIPInstallAsync(spec);
      return process.ExitCode == 0 ?
        new Success(process.StandardOutput.Trim()) :
        new Failure(process.StandardError.Trim());
    }
  }
}
