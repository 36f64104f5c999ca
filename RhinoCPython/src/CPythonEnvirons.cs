/*
 * Keeps the set of CPython environments for the runtime, each in a folder under the runtime
 * directory's site-envs folder. The constructor reuses the id of a "default" entry in the runtime
 * configs. If there is none, it creates a new default environment and adds its entry to the
 * configs. Environments from CreateEnviron are held only in this in-memory set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Environments;

namespace RhinoCPython;

internal class CPythonEnvirons : VirtualEnvirons<CPythonEnviron>
{
  private readonly HashSet<CPythonEnviron> _envs = new ();

  private readonly CPythonRuntime _runtime;

  public override CPythonEnviron Default { get; }

  public override IEnumerable<CPythonEnviron> QueryEnvirons()
  {
    return _envs.ToList();
  }

  private CPythonEnvirons(CPythonRuntime runtime)
  {
    _runtime = runtime;
    // Names are compared case-insensitively, so a "Default" entry in the file also counts.
    var info = _runtime.Configs.Environs.Find(v => v.Name.Equals("default", StringComparison.OrdinalIgnoreCase));
    if (info != null)
    {
      Default = new CPythonEnviron(_runtime, EnvsSitePath, info.Id, "default");
    }
    else
    {
      Default = new CPythonEnviron(_runtime, EnvsSitePath, "default");
      _runtime.Configs.Environs.Add(new EnvInfo
      {
        Id = Default.Id,
        Name = Default.Name
      });
    }

    _envs.Add(Default);
  }

  public override CPythonEnviron CreateEnviron(string name)
  {
    // Names must be unique ignoring case; a duplicate throws before any folder is created.
    if (_envs.Any(e => e.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
      throw new Exception($"Environment with name \"{name}\" already exists");

    var environ = new CPythonEnviron(_runtime, EnvsSitePath, name);
    _envs.Add(environ);
    return environ;
  }

  public override bool DeleteEnviron(CPythonEnviron environ)
  {
    try
    {
      if (Directory.Exists(environ.Location))
        Directory.Delete(environ.Location, true);

      // First throws if the environment is not in the set. The catch below then logs it, and the
      // method returns false.
      var removed = _envs.First(e => e.Equals(environ));
      if (removed != null)
        return _envs.Remove(removed);
    }
    catch (Exception e)
    {
      RhinoCode.Logger.Error($"Error deleting environ {environ} | {e.Message}");
    }

    return false;
  }

  public string EnvsSitePath => Path.Combine(_runtime.RuntimeDirectory, "site-envs");

  #region static init

  internal static async Task<CPythonEnvirons> CreateAsync(CPythonRuntime runtime)
  {
    // Construction is synchronous; the result is only wrapped in a completed task.
    return await Task.FromResult(new CPythonEnvirons(runtime));
  }

  #endregion
}
