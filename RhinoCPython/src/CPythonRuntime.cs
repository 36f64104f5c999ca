/*
 * Prepares and hosts an embedded Python runtime for the scripting host. The constructor reads
 * required shipped-asset attributes from the language type and derives the versioned staging
 * directories. InitConfigs picks a saved or fresh config. InitRuntimeAsync checks what is
 * installed and redeploys runtime, site-support packages, engine and scripts if anything is
 * missing. It then saves configs, loads the engine assembly by reflection and signals the static
 * event that Yield waits on. The Run* helpers launch cmd.exe or the bundled python.exe with
 * redirected streams and kill the child when the cancellation token fires.
 */
using Rhino.Runtime.Code;
using RhinoCPython.Packages;
using RhinoCPython.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace RhinoCPython
{
  internal class CPythonRuntime
  {
    /// <summary>
    /// Holds the engine instance created by reflection in LoadEngine. It stays null until loading
    /// succeeds and is reset to null if loading throws. Engine exposes it as dynamic because its
    /// type is known only at run time.
    /// </summary>
    private object _engine = null;
    private readonly ShippedRuntimeVersion _runtimeVersion;
    private readonly ShippedRuntime _embeddedRuntime;
    private readonly ShippedEngineAssembly _engineAssembly;
    private readonly IEnumerable<ShippedScripts> _embeddedScripts;

    public CPython Language { get; }
    public CPythonConfigs Configs { get; private set; }
    public bool HasInternet { get; private set; }

    public string RuntimeDirectory { get; }
    public string CachesDirectory { get; }
    public string PythonLibDirectory { get; }
    public string PythonExecutable { get; }

    public string EngineName => _engineAssembly.AssemblyName;
    public string EnginePath => Path.Combine(RuntimeDirectory, EngineName + ".dll");

    /// <summary>
    /// Only script packages flagged AddToSysPath contribute, each mapped to its packages path under
    /// this runtime; the sequence is re-evaluated on every read.
    /// </summary>
    public IEnumerable<string> ScriptPaths =>
      _embeddedScripts
        .Where((s) => s.AddToSysPath)
        .Select((s) => s.GetPackagesPath(this));
    /// <summary>
    /// Returns the full path of a file directly inside RuntimeDirectory, or null when it does not
    /// exist, so callers must check for null.
    /// </summary>
    public string GetFile(string filename)
    {
      var path = Path.Combine(RuntimeDirectory, filename);
      if (File.Exists(path)) return path;
      return null;
    }

    public dynamic Engine => _engine;
    public CPythonEnvirons Environs { get; private set; }
    public CPythonEnviron SitePackagesEnv { get; private set; }
    public CPythonEnviron SiteSupportEnv { get; private set; }

    /// <summary>
    /// Static and manual-reset, so it is shared by every runtime instance and stays set once
    /// InitRuntimeAsync sets it. Yield returns a task that blocks a pool thread until then and
    /// completes with true. If initialization throws before the Set call, Yield tasks keep waiting.
    /// </summary>
    private static readonly ManualResetEvent s_isInitd = new ManualResetEvent(false);
    public static Task<bool> Yield()
    {
      return Task.Run(() => s_isInitd.WaitOne());
    }

    public CPythonRuntime(CPython cpyLang)
    {
      Language = cpyLang;

      // Each of these three attributes is mandatory and a missing one throws here; ShippedScripts
      // may appear any number of times, including none.
      var versionAttr = Language.GetType().GetCustomAttribute<ShippedRuntimeVersion>();
      if (versionAttr != null) _runtimeVersion = versionAttr;
      else throw new Exception("CPython language definition is missing runtime version attribute");

      var embeddedAttr = Language.GetType().GetCustomAttribute<ShippedRuntime>();
      if (embeddedAttr != null) _embeddedRuntime = embeddedAttr;
      else throw new Exception("CPython language definition is missing embedded runtime package attribute");

      var engineAttr = Language.GetType().GetCustomAttribute<ShippedEngineAssembly>();
      if (engineAttr != null) _engineAssembly = engineAttr;
      else throw new Exception("CPython language definition is missing runtime engine attribute");

      _embeddedScripts = Language.GetType().GetCustomAttributes<ShippedScripts>();

      var cpyVersion = Language.CPythonVersion;
      var runtimeVersion = _runtimeVersion.Version;
      // The name joins the Python major.minor with the runtime package major.minor, so Python 3.9
      // with runtime version 8.1 gives "python3.9-8.1" under the staging directory, and a change
      // in either gets its own tree.
      this.RuntimeDirectory = Path.Combine(RhinoCode.StagingDirectory, $"python{cpyVersion.Major}.{cpyVersion.Minor}-{runtimeVersion.Major}.{runtimeVersion.Minor}");
      this.CachesDirectory = Path.Combine(this.RuntimeDirectory, "cache");
      this.PythonLibDirectory = Path.Combine(this.RuntimeDirectory, "lib");
      this.PythonExecutable = Path.Combine(this.RuntimeDirectory, "python.exe");
      // Only the runtime and cache directories are created here; PythonLibDirectory is not.
      PathUtils.EnsureDirectory(this.RuntimeDirectory);
      PathUtils.EnsureDirectory(this.CachesDirectory);
    }
    public async Task InitRuntimeAsync(bool forceInstall, bool allowInternet = true)
    {
      Language.Status.BeginStep("Creating Python Envionment", 1f / 6f);
      // Internet use needs both the caller's permission and a passing check; with allowInternet
      // false no check runs at all.
      this.HasInternet = allowInternet && await CheckInternetAccess();
      Environs = await CPythonEnvirons.CreateAsync(this);
      // Both environments are built before the install checks because HaveSiteSupports and
      // DeployPackagesAsync use SiteSupportEnv.
      this.SitePackagesEnv = new CPythonEnviron(this, this.PythonLibDirectory, "site-packages", "SitePackagesLibs");
      this.SiteSupportEnv = new CPythonEnviron(this, this.RuntimeDirectory, "site-support", "SiteSupportLibs");

      // With forceInstall true the && short-circuits, so no IsInstalled check runs and all three
      // flags are false. With no ShippedScripts attributes, All returns true and scripts count as
      // installed.
      var runtimeInstalled = !forceInstall && _embeddedRuntime.IsInstalled(this) && HaveSiteSupports();
      var engineInstalled = !forceInstall && _engineAssembly.IsInstalled(this);
      var scriptsInstalled = !forceInstall && _embeddedScripts.All(es => es.IsInstalled(this));

      // One missing part triggers a redeploy of all four parts in this order. A failure in any
      // step throws and skips the later steps, the config save and the engine load.
      if (forceInstall || !(runtimeInstalled && engineInstalled && scriptsInstalled))
      {
        RhinoCode.Logger.Info("Redploying python runtime: " +
          $"force={forceInstall} " +
          $"runtime={runtimeInstalled} " +
          $"engine={engineInstalled} " +
          $"scripts={scriptsInstalled}");
        await DeployRuntimeAsync();
        await DeployPackagesAsync(this.SiteSupportEnv);
        await DeployEngineAsync();
        await DeployScriptsAsync();
      }

      // Stores whatever Configs holds, and only InitConfigs assigns Configs, so InitConfigs has to
      // run first for a config to be saved.
      await SaveConfigsAsync();
      LoadEngine();
      CPythonStubbler.ActivateStubbler(this);
      // Signalled last, so Yield callers resume only after the engine is loaded and the stubbler
      // activated.
      s_isInitd.Set();
    }
 
    /// <summary>
    /// Returns true and keeps the saved config only when config.json loads and was written on the
    /// same process architecture. Otherwise, including when LoadConfigs returns null, it installs a
    /// fresh CPythonConfigs bound to the same path and returns false.
    /// </summary>
    public bool InitConfigs()
    {
      var configFile = Path.Combine(this.RuntimeDirectory, "config.json");
      var configs = CPythonConfigs.LoadConfigs(configFile);
      if (configs != null)
      {
        if (configs.MachineInfo.Architecture != RuntimeInformation.ProcessArchitecture)
        {
          RhinoCode.Logger.Info($"Skipping runtime created on {configs.MachineInfo.Architecture} architecure");
        }
        else
        {
          RhinoCode.Logger.Info("Using existing runtime");
          Configs = configs;
          return true;
        }
      }

      RhinoCode.Logger.Info($"Configuring runtime@{_runtimeVersion} for the first time on {RuntimeInformation.ProcessArchitecture}");
      Configs = new CPythonConfigs
      (
        configFile
      );

      return false;
    }

    private async Task DeployRuntimeAsync()
    {
      Language.Status.BeginStep("Deploying Python Runtime", 1.5f / 6f);
      RhinoCode.Logger.Info("Deploying python runtime");
      // The message dereferences ErrorException, so a Failure from the runtime install must carry
      // an exception.
      if (
        await _embeddedRuntime.InstallAsync(this) is Failure error
      )
      {
        throw new Exception("Error deploying python runtime | " + error.Message + " (" + error.ErrorException.Message + ")\n" + error.ErrorException.StackTrace);
      }
    }

    private async Task DeployEngineAsync()
    {
      Language.Status.BeginStep("Deploying Python Engine", 2.5f / 6f);
      RhinoCode.Logger.Info("Deploying python engine");
      var response = await _engineAssembly.InstallAsync(this);
      if (response is Failure error)
        throw new Exception("Error deplpoying python engine | " + error.Message);
    }

    private async Task DeployScriptsAsync()
    {
      Language.Status.BeginStep("Deploying Python Helper Scripts", 3.5f / 6f);
      RhinoCode.Logger.Info("Deploying python helper scripts");
      // Packages install one at a time in the order the attributes are returned, and the first
      // failure throws, leaving later ones undeployed.
      foreach (var embeddedScriptPkg in _embeddedScripts)
      {
        RhinoCode.Logger.Info($"Deploying scripts from \"{embeddedScriptPkg}\"");
        if (
          await embeddedScriptPkg.InstallAsync(this) is Failure error
        )
        {
          throw new Exception($"Error deploying script \"{embeddedScriptPkg}\" | {error.Message}");
        }
      }
    }

    private bool HaveSiteSupports()
    {
      // Site support counts as installed only if every non-inherited CPythonPackage attribute
      // reports installed in SiteSupportEnv; with none declared the result is true.
      var cpyPackages = this.Language.GetType().GetCustomAttributes(typeof(CPythonPackage), false).Cast<CPythonPackage>();
      return cpyPackages.All(p => p.IsInstalled(this.SiteSupportEnv));
    }

    private async Task DeployPackagesAsync(CPythonEnviron env)
    {
      Language.Status.BeginStep("Deploying Python Runtime Packages", 2f / 6f);

      var cpyPackages = this.Language.GetType().GetCustomAttributes(typeof(CPythonPackage), false).Cast<CPythonPackage>();
      var step = 0.1f / cpyPackages.Count();
      foreach (var package in cpyPackages)
      {
        Language.Status.BeginStep("Deploying Python Runtime Packages", 2f / 6f + step);
        // Packages for another architecture are skipped rather than failing. The comparison goes
        // through int, so it relies on CPythonPackageArch sharing numeric values with
        // Architecture.
        if (package.Architecture != CPythonPackageArch.Any && (int)package.Architecture != (int)RuntimeInformation.ProcessArchitecture)
        {
          RhinoCode.Logger.Info(
            $"Skipped installing package \"{package}\"({package.Architecture}) for {RuntimeInformation.ProcessArchitecture} platform"
          );
          continue;
        }

        RhinoCode.Logger.Info($"Installing package \"{package}\"");
        if (
          await package.InstallAsync(env) is Failure error
        )
        {
          throw new Exception($"Error installing package \"{package}\" | {error.Message}");
        }
        step += step;
      }
    }

    private async Task SaveConfigsAsync()
    {
      Language.Status.BeginStep("Saving Runtime Configs", 4f / 6f);
      RhinoCode.Logger.Info("Saving python runtime configs");
      await Task.Run(() => CPythonConfigs.StoreConfigs(this.Configs));
    }

    private void LoadEngine()
    {
      // Set on the whole process before the engine is created, so anything loaded afterwards in
      // this process sees it. The value carries the Windows extended-length prefix "\\?\", the
      // same form RunPython gives child interpreters.
      Environment.SetEnvironmentVariable("PYTHONHOME", @"\\?\" + RuntimeDirectory);
      RhinoCode.Logger.Info("PYTHONHOME: " + Environment.GetEnvironmentVariable("PYTHONHOME"));
      RhinoCode.Logger.Info("PYTHONPATH: " + Environment.GetEnvironmentVariable("PYTHONPATH"));
      Language.Status.BeginStep("Loading Python Runtime", 4.5f / 6f);
      try
      {
        RhinoCode.Logger.Info("Loading python runtime from " + this.EnginePath);
        var engineAsm = Assembly.LoadFrom(this.EnginePath);
        // The type is looked up by full name and built with a constructor taking the runtime
        // directory and Python version. A missing type or any constructor error is rethrown below
        // with its stack trace, leaving _engine null.
        var engineType = engineAsm.GetType("Python.Runtime.RhinoCodePythonEngine");
        if (engineType == null)
          throw new Exception("Error finding python engine");
        RhinoCode.Logger.Info($"Engine Type: {engineType}");
        _engine = Activator.CreateInstance(
          engineType,
          new object[] { this.RuntimeDirectory, this.Language.CPythonVersion }
        );
      }
      catch (Exception exc)
      {
        _engine = null;
        throw new Exception("Error loading python engine | " + exc.Message + "\n" + exc.StackTrace);
      }
    }

    internal async Task<ProcessResult> RunShellAsync(
      string command,
      System.Threading.CancellationToken token,
      Action<ProcessStartInfo> configCallback = null
    )
    {
      // The command is quoted after /C, so "pip list" becomes the arguments /C "pip list" and
      // cmd.exe exits when it finishes.
      var filename = "cmd.exe";
      var args = "/C \"" + command + "\"";
      return await this.RunProcessAsync(filename, args, token, configCallback);
    }
    internal ProcessResult RunShell(
      string command,
      System.Threading.CancellationToken token,
      Action<ProcessStartInfo> configCallback = null
    )
    {
      var filename = "cmd.exe";
      var args = "/C \"" + command + "\"";
      return this.RunProcess(filename, args, token, configCallback);
    }
    internal async Task<ProcessResult> RunPythonAsync(
      string arguments,
      System.Threading.CancellationToken token,
      Action<ProcessStartInfo> configCallback = null
    )
    {
      // The caller's callback runs before PYTHONHOME is set, so callers can change other start
      // settings but cannot override the home directory.
      return await this.RunProcessAsync(
        this.PythonExecutable,
        arguments,
        token,
        (ProcessStartInfo startInfo) =>
        {
          configCallback?.Invoke(startInfo);
          startInfo.EnvironmentVariables["PYTHONHOME"] = @"\\?\" + RuntimeDirectory;
        }
      );
    }
    internal ProcessResult RunPython(
      string arguments,
      System.Threading.CancellationToken token,
      Action<ProcessStartInfo> configCallback = null
    )
    {
      return this.RunProcess(
        this.PythonExecutable,
        arguments,
        token,
        (ProcessStartInfo startInfo) =>
        {
          configCallback?.Invoke(startInfo);
          startInfo.EnvironmentVariables["PYTHONHOME"] = @"\\?\" + RuntimeDirectory;
        }
      );
    }

    async private Task<ProcessResult> RunProcessAsync(
      string filename,
      string args,
      System.Threading.CancellationToken token,
      Action<ProcessStartInfo> configCallback = null
    )
    {
      // Using declarations dispose in reverse order, so the token registration below is removed
      // before the process is disposed.
      using var process = this.PrepareProcess(filename, args, configCallback);

      var stderr = string.Empty;
      var stdout = string.Empty;

      // Lines arrive on background threads. Each line, including the final null that marks end of
      // stream, is appended with a newline, and non-blank lines are also logged.
      process.ErrorDataReceived += (s, e) =>
      {
        stderr += e.Data + System.Environment.NewLine;
        if (!string.IsNullOrWhiteSpace(e.Data))
          RhinoCode.Logger.Info(e.Data);
      };
      process.OutputDataReceived += (s, e) =>
      {
        stdout += e.Data + System.Environment.NewLine;
        if (!string.IsNullOrWhiteSpace(e.Data))
          RhinoCode.Logger.Info(e.Data);
      };

      RhinoCode.Logger.Info("Running async process: " + filename + " " + args);
      process.Start();
      process.BeginOutputReadLine();
      process.BeginErrorReadLine();
      // Registered after Start, so an already-cancelled token kills the child at once; errors from
      // a process that exits meanwhile are swallowed.
      using var cancelKill = token.Register(() =>
      {
        try
        {
          if (!process.HasExited)
            process.Kill();
        }
        catch (Exception)
        {
          /**/
        }
      });
      // The token only stops the wait task from starting if already cancelled, and then awaiting
      // it throws; once running, cancellation ends the wait by killing the process.
      await Task.Run(() => { process.WaitForExit(); }, token);
      RhinoCode.Logger.Info($"Process exited with code {process.ExitCode}");
      return new ProcessResult(process.ExitCode, stdout, stderr);
    }
    private ProcessResult RunProcess(
      string filename,
      string args,
      System.Threading.CancellationToken token,
      Action<ProcessStartInfo> configCallback = null
    )
    {
      using var process = this.PrepareProcess(filename, args, configCallback);

      RhinoCode.Logger.Info("Running process: " + filename + " " + args);
      process.Start();

      using var cancelKill = token.Register(() =>
      {
        try
        {
          if (!process.HasExited)
            process.Kill();
        }
        catch (Exception)
        {
          /**/
        }
      });
      // stderr is read alongside stdout, so a child that fills the stderr pipe first does not
      // stall before stdout closes.
      var stderrRead = process.StandardError.ReadToEndAsync();
      // This blocks until the child closes stdout, and WaitForExit follows so ExitCode is valid.
      var stdout = process.StandardOutput.ReadToEnd();
      var stderr = stderrRead.GetAwaiter().GetResult();
      process.WaitForExit();
      RhinoCode.Logger.Info($"Proceess exited with code {process.ExitCode}");
      return new ProcessResult(process.ExitCode, stdout, stderr);
    }
    private Process PrepareProcess(
      string filename,
      string args,
      Action<ProcessStartInfo> configCallback = null
    )
    {
      // Redirecting all three streams requires UseShellExecute false. The callback runs after
      // these defaults, so it can override any of them.
      ProcessStartInfo startInfo = new ProcessStartInfo
      {
        FileName = filename,
        WorkingDirectory = this.RuntimeDirectory,
        Arguments = args,
        CreateNoWindow = true,
        UseShellExecute = false,
        RedirectStandardError = true,
        RedirectStandardInput = true,
        RedirectStandardOutput = true,
        WindowStyle = ProcessWindowStyle.Hidden
      };
      configCallback?.Invoke(startInfo);
      return new Process { StartInfo = startInfo, };
    }

    /// <summary>
    /// The host's internet-access setting is checked first, so no request is made when it forbids
    /// access.
    /// </summary>
    private async Task<bool> CheckInternetAccess()
    {
      Language.Status.BeginStep("Checking Internet Access", 1f / 12f);
      if (Rhino.RhinoApp.IsInternetAccessAllowed)
      {
        if (await IsInternetConnected())
          return true;
      }
      return false;
    }

    /// <summary>
    /// Any exception, such as a failed connection or the one-second timeout, yields false; only an
    /// HTTP 200 yields true.
    /// </summary>
    private async Task<bool> IsInternetConnected()
    {
      try
      {
        var googleReq = (HttpWebRequest)WebRequest.Create("https://www.google.com");
        googleReq.KeepAlive = false;
        googleReq.Timeout = 1000;
        var response = (HttpWebResponse)await googleReq.GetResponseAsync();
        if (response.StatusCode == HttpStatusCode.OK)
          return true;
      }
      catch
      { /**/ }
      return false;
    }
  }
}
