using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RhinoRoslyn
{
  static partial class RoslynCodeBuilder<TCode, TLangVersion>
  {
    /// <summary>
    /// Compiles the code's text with the C# or Visual Basic compiler, chosen by the type of the
    /// language version; each compile gets an assembly name of its own so reloading never
    /// collides. Returns null when nothing was emitted; diagStrs holds the compiler's messages.
    /// The C# compiler takes "#r" lines only in scripts, and the references they name are resolved
    /// already: they are compiled as comments, which keeps the line numbers.
    /// </summary>
    static Assembly Compile(TCode code, bool debugBuild, List<string> refs, out List<string> diagStrs, TLangVersion languageVersion)
    {
      var sourcePath = code.Storage?.Uri ?? string.Empty;
      var assemblyName = $"RhinoRoslyn_{Guid.NewGuid():N}";

      switch (languageVersion)
      {
        case Microsoft.CodeAnalysis.CSharp.LanguageVersion csVersion:
          var csText = string.Join("\n", code.Text.Lines.Select(l => s_scriptRefFinder.IsMatch(l) && l.TrimStart().StartsWith("#") ? "//" + l : l));
          return RoslynCodeCompiler.CompileCSharpToAssembly(csText, sourcePath, assemblyName, refs, Enumerable.Empty<string>(), csVersion, debugBuild, out diagStrs);

        case Microsoft.CodeAnalysis.VisualBasic.LanguageVersion vbVersion:
          return RoslynCodeCompiler.CompileVisualBasicToAssembly(code.Text, sourcePath, assemblyName, refs, Enumerable.Empty<KeyValuePair<string, object>>(), vbVersion, debugBuild, out diagStrs);

        default:
          throw new NotSupportedException($"No compiler for language version {languageVersion}");
      }
    }
  }
}
