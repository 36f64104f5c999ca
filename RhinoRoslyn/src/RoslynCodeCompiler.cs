/*
 * Compiles one C# or Visual Basic source text in memory and loads the result into the current
 * application domain. For each language, a builder parses the text with the requested language
 * version and preprocessor symbols, gathers metadata references and sets compilation options. A
 * compile method then emits the image to memory streams, adds each emit diagnostic as a string to
 * messages and loads the bytes. Debug builds also emit symbols and load them with the image, and
 * an empty image makes the method return null. The runtime assemblies listed here are referenced
 * by every compilation and by the completion provider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.Formatting;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;

namespace RhinoRoslyn
{
  static class RoslynCodeCompiler
  {
    /// <summary>
    /// messages receives every emit diagnostic, warnings included, in Roslyn's default form such as
    /// path(3,5): error CS0103: text, which the builder's message pattern parses.
    /// </summary>
    public static Assembly CompileCSharpToAssembly(string sourceText, string sourcePath, string assemblyName, IEnumerable<string> references, IEnumerable<string> defines, Microsoft.CodeAnalysis.CSharp.LanguageVersion langVersion, bool debug, out List<string> messages)
    {
      var compilation = CreateCSharpCompilation(sourceText, sourcePath, assemblyName, references, defines, langVersion, debug, out messages);

      // false asks for a full image with method bodies, not metadata alone.
      var opts = new EmitOptions(false);
      if (debug)
      {
        using (var assemblyStream = new MemoryStream())
        using (var symbolsStream = new MemoryStream())
        {
          var diagnostics = compilation.Emit(assemblyStream, symbolsStream, options: opts).Diagnostics;
          foreach (var message in diagnostics)
          {
            messages.Add(message.ToString());
          }

          assemblyStream.Seek(0, SeekOrigin.Begin);
          // An empty stream is taken as a failed build and falls through to return null.
          if (assemblyStream.Length > 0)
          {
            return Assembly.Load(assemblyStream.ToArray(), symbolsStream.ToArray());
          }
        }
      }
      else
      {
        using (var assemblyStream = new MemoryStream())
        {
          var diagnostics = compilation.Emit(assemblyStream, options: opts).Diagnostics;
          foreach (var message in diagnostics)
          {
            messages.Add(message.ToString());
          }
          assemblyStream.Seek(0, SeekOrigin.Begin);
          if (assemblyStream.Length > 0)
          {
            return Assembly.Load(assemblyStream.ToArray());
          }
        }
      }

      return null;
    }

    /// <summary>
    /// messages is created here, empty, so the compile method can append emit diagnostics to it.
    /// </summary>
    private static CSharpCompilation CreateCSharpCompilation(string sourceText, string sourcePath, string assemblyName, IEnumerable<string> references, IEnumerable<string> defines, Microsoft.CodeAnalysis.CSharp.LanguageVersion langVersion, bool debug, out List<string> messages)
    {
      var opts = CSharpParseOptions.Default
        .WithLanguageVersion(langVersion)
        .WithPreprocessorSymbols(defines);

      var src = new List<SyntaxTree>
      {
        CSharpSyntaxTree.ParseText(sourceText, opts, sourcePath, Encoding.UTF8),
      };

      var metaRefs = BuildMetaRefs(references);

      messages = new List<string>();

      var debugOpt = debug ? OptimizationLevel.Debug : OptimizationLevel.Release;

      // Overflow checks make run-time arithmetic that leaves its range throw: int.MaxValue + 1
      // raises OverflowException instead of wrapping to int.MinValue.
      var compOpts = new CSharpCompilationOptions(
          outputKind: OutputKind.WindowsApplication,
          reportSuppressedDiagnostics: false,
          platform: Platform.AnyCpu)
        .WithOverflowChecks(true)
        .WithPlatform(Platform.AnyCpu)
        .WithOptimizationLevel(debugOpt)
        ;

      return CSharpCompilation.Create(assemblyName, src, metaRefs, compOpts);
    }

    // VB's own message form has no column; this one gives path(line,column) as C# does
    static readonly DiagnosticFormatter s_lineColumnFormatter = new DiagnosticFormatter();

    /// <summary>
    /// Mirrors the C# method, but each diagnostic is formatted with the line-and-column formatter
    /// so the builder's pattern can read it.
    /// </summary>
    public static Assembly CompileVisualBasicToAssembly(string sourceText, string sourcePath, string assemblyName, IEnumerable<string> references, IEnumerable<KeyValuePair<string, object>> defines, Microsoft.CodeAnalysis.VisualBasic.LanguageVersion langVersion, bool debug, out List<string> messages)
    {
      var compilation = CreateVisualBasicCompilation(sourceText, sourcePath, assemblyName, references, defines, langVersion, debug, out messages);

      var opts = new EmitOptions(false);
      if (debug)
      {
        using (var assemblyStream = new MemoryStream())
        using (var symbolsStream = new MemoryStream())
        {
          var diagnostics = compilation.Emit(assemblyStream, symbolsStream, options: opts).Diagnostics;
          foreach (var message in diagnostics)
          {
            messages.Add(s_lineColumnFormatter.Format(message));
          }

          assemblyStream.Seek(0, SeekOrigin.Begin);
          if (assemblyStream.Length > 0)
          {
            return Assembly.Load(assemblyStream.ToArray(), symbolsStream.ToArray());
          }
        }
      }
      else
      {
        using (var assemblyStream = new MemoryStream())
        {
          var diagnostics = compilation.Emit(assemblyStream, options: opts).Diagnostics;
          foreach (var message in diagnostics)
          {
            messages.Add(s_lineColumnFormatter.Format(message));
          }
          assemblyStream.Seek(0, SeekOrigin.Begin);
          if (assemblyStream.Length > 0)
          {
            return Assembly.Load(assemblyStream.ToArray());
          }
        }
      }

      return null;
    }

    private static VisualBasicCompilation CreateVisualBasicCompilation(string sourceText, string sourcePath, string assemblyName, IEnumerable<string> references, IEnumerable<KeyValuePair<string, object>> defines, Microsoft.CodeAnalysis.VisualBasic.LanguageVersion langVersion, bool debug, out List<string> messages)
    {
      var opts = VisualBasicParseOptions.Default
        .WithLanguageVersion(langVersion)
        .WithPreprocessorSymbols(defines)
        ;

      var src = new List<SyntaxTree>
      {
        VisualBasicSyntaxTree.ParseText(sourceText, opts, sourcePath, Encoding.UTF8),
      };

      // ordinary VB code calls its runtime library (conversions, late binding, modules)
      var metaRefs = BuildMetaRefs(references.Append(typeof(Microsoft.VisualBasic.CompilerServices.Conversions).Assembly.Location));

      messages = new List<string>();

      var debugOpt = debug ? OptimizationLevel.Debug : OptimizationLevel.Release;

      // Unlike the C# path, VB code is built as a class library, with the same overflow checks,
      // platform and optimization choice.
      var compOpts = new VisualBasicCompilationOptions(
          outputKind: OutputKind.DynamicallyLinkedLibrary,
          globalImports: null,
          moduleName: null,
          scriptClassName: "Script",
          parseOptions: null,
          reportSuppressedDiagnostics: false,
          publicSign: false,
          platform: Platform.AnyCpu)
        .WithOverflowChecks(true)
        .WithPlatform(Platform.AnyCpu)
        .WithOptimizationLevel(debugOpt)
        ;

      return VisualBasicCompilation.Create(assemblyName, src, metaRefs, compOpts);
    }

    /// <summary>
    /// Paths of the assemblies holding object, Uri and Enumerable, filled once by the static
    /// constructor.
    /// </summary>
    internal static string[] RuntimeAssemblies { get; }
    static RoslynCodeCompiler()
    {
      RuntimeAssemblies = new string[]
      {
        typeof(object).Assembly.Location,
        typeof(Uri).Assembly.Location,
        typeof(Enumerable).Assembly.Location,
      };
    }

    /// <summary>
    /// Copies the caller's paths, appends the runtime assemblies and turns each path into a
    /// file-based reference; duplicates are kept, so a path given by the caller and also listed
    /// here is referenced twice.
    /// </summary>
    static List<MetadataReference> BuildMetaRefs(IEnumerable<string> references)
    {
      var refs = references.ToList();
      refs.AddRange(RuntimeAssemblies);
      return refs.Select(r => AssemblyMetadata.CreateFromFile(r).GetReference()).ToList<MetadataReference>();
    }
  }
}
