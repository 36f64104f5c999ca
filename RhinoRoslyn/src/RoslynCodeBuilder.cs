/*
 * Turns a script code object into a loaded assembly and reports problems as diagnostics. Build
 * first resolves each assembly reference to a file path, trying in order an existing path, an
 * assembly already loaded here, Rhino's own folder and the plugin folder. It then adds the
 * libraries of installed NuGet packages and passes all those paths to Compile. Only when no
 * assembly comes back does it parse the compiler's message strings into CompileError entries. The
 * list of loaded assemblies is cached and dropped on every assembly load event, so lookups see
 * newly loaded ones.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.VisualBasic;

using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using RhinoRoslyn.Utils;

using Diagnostic = Rhino.Runtime.Code.Diagnostics.Diagnostic;

namespace RhinoRoslyn
{
  static partial class RoslynCodeBuilder<TCode, TLangVersion>
    where TCode : RoslynCode<TLangVersion>
  {
    static readonly Regex s_scriptRefFinder = new Regex(@"#\s*r\s");
    static readonly Regex s_msgParser = new Regex(@"((?<path>.+?)?\((?<line>\d+),(?<column>\d+)\):\s)?(?<kind>.+?)\s(?<code>.+?):\s(?<message>.+)");
    /// <summary>
    /// Codes dropped from the reported diagnostics; Build matches them by substring against the
    /// parsed code.
    /// </summary>
    static readonly string[] s_skippedMessages = new string[]
    {
      "CS1633",
    };

    static RoslynCodeBuilder()
    {
      // Any load, on any thread, invalidates the cached list below.
      AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;
    }

    static Assembly[] s_assemblies = null;

    static void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
    {
      s_assemblies = null;
    }

    /// <summary>
    /// Folder of the assembly holding RhinoCode, searched for libraries shipped with Rhino.
    /// </summary>
    static readonly string s_systemPath = Path.GetDirectoryName(typeof(RhinoCode).Assembly.Location);

    /// <summary>
    /// Returns the normalized location of the first loaded assembly with a file on disk whose simple
    /// name matches, ignoring case, or null if none does.
    /// </summary>
    internal static string GetLoadedAssemblyPath(string name)
    {
      // A local copy, as a load on another thread may clear the cache during the loop.
      var assemblies = s_assemblies ??= AppDomain.CurrentDomain.GetAssemblies();
      foreach (var assembly in assemblies)
      {
        // Dynamic assemblies, and those loaded from bytes (empty location), have no file on disk
        // to reference.
        if (assembly.IsDynamic || string.IsNullOrEmpty(assembly.Location))
          continue;

        var assemName = assembly.GetName().Name;
        if (!assemName.Equals(name, StringComparison.OrdinalIgnoreCase))
          continue;

        return PathUtils.NormalizePath(assembly.Location);
      }

      return null;
    }

    /// <summary>
    /// Looks for the name plus .dll in that folder, so Grasshopper maps to Grasshopper.dll there;
    /// null when no such file exists.
    /// </summary>
    internal static string GetShippedAssemblyPath(string name)
    {
      var path = Path.Combine(s_systemPath, name + ".dll");
      if (!File.Exists(path))
      {
        return null;
      }
      return PathUtils.NormalizePath(path);
    }

    internal static string GetRoslynPluginAssemblyPath(string name)
    {
      var path = Path.Combine(RhinoRoslynPlugin.PluginLocation, name + ".dll");
      if (!File.Exists(path))
        return null;

      return PathUtils.NormalizePath(path);
    }

    /// <summary>
    /// Appends an error to diags for each reference it cannot resolve, keeping what is already
    /// there, and returns only the paths it found; for each reference the first lookup that
    /// succeeds wins.
    /// </summary>
    internal static List<string> ResolveReferences(TCode code, ref List<Diagnostic> diags)
    {
      var uri = code.Storage?.Uri;

      var references = new List<string>();
      foreach (var assem in code.QueryPackageSpecs().OfType<AssemblyReference>())
      {
        // Trivial: new project system files (RhinoCommon)
        if (File.Exists(assem.Id))
        {
          references.Add(assem.Id);
          continue;
        }

        // Trivial: loaded direct in this AppDomain (RhinoCommon)
        var newRef = GetLoadedAssemblyPath(assem.Id);
        if (newRef != null)
        {
          references.Add(newRef);
          continue;
        }

        // Defaults: access files shipped with this version of Rhino (EG: Grasshopper)
        newRef = GetShippedAssemblyPath(assem.Id);
        if (newRef != null)
        {
          references.Add(newRef);
          continue;
        }

        // Special: access files installed with this plugin (RhinoRoslyn)
        newRef = GetRoslynPluginAssemblyPath(assem.Id);
        if (newRef != null)
        {
          references.Add(newRef);
          continue;
        }

        diags.Add(new MissingAssemblyError(assem.Id, uri, assem.LineNumber));
      }

      // NuGet references are looked up only under a RoslynEnviron; with any other environment they
      // are skipped without a diagnostic.
      var roslynEnviron = code.Environ as RoslynEnviron<TCode, TLangVersion>;
      if (roslynEnviron != null)
        foreach (var nuget in code.QueryPackageSpecs().OfType<NuGetReference>())
        {
          var package = roslynEnviron.QueryPackage(nuget) as NugetPackage<TCode, TLangVersion>;
          if (package != null)
          {
            foreach (var library in package.GetLibraries(roslynEnviron))
              references.Add(library);
          }
          else
          {
            diags.Add(new NuGetPackageNotInstalledError(nuget, uri, nuget.LineNumber));
          }
        }

      return references;
    }

    /// <summary>
    /// Returns the compiled assembly or null; reference errors are added to diags either way,
    /// compile errors only on failure.
    /// </summary>
    internal static Assembly Build(TCode code, ref List<Diagnostic> diags, bool debugBuild = false)
    {
      var refs = ResolveReferences(code, ref diags);

      var asm = Compile(code, debugBuild, refs, out var diagStrs, code.LanguageVersion);

      // Messages from a successful build, warnings included, are not turned into diagnostics.
      if (asm is null)
      {
        var uri = code.Storage?.Uri;
        foreach (var diagStr in diagStrs)
        {
          var match = s_msgParser.Match(diagStr);
          // Lines the pattern cannot read are dropped.
          if (!match.Success)
            continue;

          var diagCode = match.Groups["code"].Value;
          if (s_skippedMessages.Any(s => diagCode.Contains(s)))
            continue;

          diags.Add(new CompileError(match, uri));
        }
      }

      return asm;
    }
  }
}
