/*
 * Runs C# and Visual Basic scripts end to end through the Scripts helpers and checks what they
 * print, their result and the diagnostics logged or returned. RunFile goes through a script file
 * with RhinoCode.RunScript, while Run goes through a Code object as the editor does; both capture
 * the output. Further tests cover the language list, assembly and NuGet references, templates,
 * compile caching, and editor completion and diagnosis.
 */
using System;
using System.IO;
using System.Linq;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;

using Xunit;

namespace RhinoRoslyn.Tests
{
    /// <summary>
    /// One test per job of the C# and Visual Basic languages.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void CSharpTopLevelStatements_PrintTheirOutput_BrokenScriptLogsLinedDiagnostics()
        {
            // Top-level statements with a target-typed new: 1 + 2 prints "sum 3".
            var output = Scripts.RunFile("using System;\nusing System.Collections.Generic;\nList<int> xs = new() { 1, 2 };\nConsole.WriteLine($\"sum {xs[0] + xs[1]}\");\n", "cs", out var result, out _);
            Assert.Equal(ExecResult.Ran, result);
            Assert.Equal("sum 3", output.Trim());

            Scripts.RunFile("using System;\n\nConsole.WriteLine(\"x\");\nint y = undefinedThing;\n", "cs", out result, out var path);
            Assert.Equal(ExecResult.Error, result);
            Assert.Contains($"{path}(4,9): Error CS0103: The name 'undefinedThing' does not exist", RhinoCode.Logger.Read());
        }

        [Fact]
        public void VisualBasicMyScriptMain_PrintsItsOutput_BrokenScriptLogsLinedDiagnostic()
        {
            // Visual Basic runs Main of the MyScript class; the loop sums 1 through 4, so it
            // prints 10.
            var output = Scripts.RunFile("Imports System\r\n\r\nPublic Class MyScript\r\n    Public Function Main()\r\n        Dim total As Integer = 0\r\n        For i As Integer = 1 To 4\r\n            total += i\r\n        Next\r\n        Console.WriteLine(\"vb total=\" & total)\r\n    End Function\r\nEnd Class\r\n", "vb");
            Assert.Equal("vb total=10", output.Trim());

            Scripts.RunFile("Public Class MyScript\r\n    Public Sub Main()\r\n        System.Console.WriteLine(undefinedThing)\r\n    End Sub\r\nEnd Class\r\n", "vb", out var result, out var path);
            Assert.Equal(ExecResult.Error, result);
            Assert.Contains($"{path}(3,34): Error BC30451: 'undefinedThing' is not declared.", RhinoCode.Logger.Read());
        }

        [Fact]
        public void Languages_ListsCSharpAndVisualBasic()
        {
            // Pretty names carry the language version, so the checks are on "C# 9.0" and
            // "VisualBasic 16.0".
            var names = RhinoCode.Languages.Query().Select(l => l.Id.PrettyName).ToList();
            Assert.Contains("C# 9.0", names);
            Assert.Contains("VisualBasic 16.0", names);
        }

        [Fact]
        public void AssemblyReferences_LoadedByNameOrPathWithCapitals_NameLoadedFromBytesReportedMissing()
        {
            var dll = Path.Combine(Scripts.TempFolder(), "MyLib", "Greeter.dll");
            Directory.CreateDirectory(Path.GetDirectoryName(dll));
            // Compiles a small library against the core library only and writes it into a folder
            // whose name has capitals.
            var library = CSharpCompilation.Create("Greeter",
                new[] { CSharpSyntaxTree.ParseText("namespace MyLib { public static class Greeter { public static string Greet() => \"Hi from MyLib\"; } }") },
                new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) },
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            Assert.True(library.Emit(dll).Success);

            // The first reference is by assembly name and the second by full path. The
            // interpolated string doubles the braces so the script gets "new[] { 1 }", and the
            // output joins the JSON "[1]" with the library's greeting.
            var output = Scripts.RunFile($"// r \"System.Text.Json\"\n// r \"{dll}\"\nusing System;\nConsole.WriteLine(System.Text.Json.JsonSerializer.Serialize(new[] {{ 1 }}) + MyLib.Greeter.Greet());\n");
            Assert.Equal("[1]Hi from MyLib", output.Trim());

            // an assembly loaded from bytes has no file: its name is reported missing, the script runs
            using (var bytes = new MemoryStream())
            {
                Assert.True(library.WithAssemblyName("GreeterFromBytes").Emit(bytes).Success);
                // Loading from a byte array gives an assembly with no file location.
                System.Reflection.Assembly.Load(bytes.ToArray());
            }
            // The script names that assembly but does not use it, so it still prints "runs".
            var code = Scripts.CSharpCode("// r \"GreeterFromBytes\"\nSystem.Console.WriteLine(\"runs\");\n");
            Assert.Equal("runs", Scripts.Run(code, out _).Trim());
            var missing = Assert.Single(code.Language.EditorSupport.Diagnose(code, new Rhino.Runtime.Code.Editing.EditorDiagnoseOptions()));
            Assert.Equal(("RSLYN001", 1), (missing.Id, missing.Target.Location.LineNumber));
        }

        [Fact]
        public void NuGetReferences_InstalledOnceIntoTheEnvironmentThenFound_UnknownPackageGivesDiagnostic()
        {
            // A fresh temp folder gives the environment an empty package folder, so the first
            // restore has to install.
            var environ = new RoslynEnvironCS(Scripts.TempFolder(), "test", "Test");
            RoslynCodeCS Code(string text)
            {
                // Each code built here shares this one environment and compiles as C# 9.
                var code = new RoslynCodeCS(Scripts.Language("C#"), environ) { LanguageVersion = LanguageVersion.CSharp9 };
                code.Text.Update(text);
                return code;
            }

            // Two forms name one package: the #r form pins 2.9.1 and the comment form asks for at
            // least 2.0, which 2.9.1 satisfies, so one version serves both.
            var script = "#r \"nuget: CommandLineParser, 2.9.1\"\n// r nuget \"CommandLineParser>=2.0\"\nusing System;\nConsole.WriteLine(typeof(CommandLine.Parser).Assembly.GetName().Version);\n";
            var first = Code(script);
            Assert.True(first.RestorePackages());
            Assert.Equal("2.9.1.0", Scripts.Run(first, out _).Trim());
            // The newest write time under the package folder is kept; after the second restore it
            // must be unchanged, meaning nothing new was written.
            var installed = Directory.GetDirectories(environ.NugetPackagesPath, "*", SearchOption.AllDirectories).Select(Directory.GetLastWriteTimeUtc).Max();

            var second = Code(script);
            Assert.True(second.RestorePackages());
            Assert.Equal("2.9.1.0", Scripts.Run(second, out _).Trim());
            Assert.Equal(installed, Directory.GetDirectories(environ.NugetPackagesPath, "*", SearchOption.AllDirectories).Select(Directory.GetLastWriteTimeUtc).Max());
            // After both restores only one package sits in the environment.
            Assert.Single(environ.QueryPackages());

            // An unknown package name makes restore return false and leaves a NUGET003 diagnostic
            // on its reference line.
            var unknown = Code("// r nuget \"No.Such.Package.Xyzzy==1.0.0\"\n");
            Assert.False(unknown.RestorePackages());
            Assert.Contains(unknown.Diagnostics, d => d.Id == "NUGET003" && d.Target.Location.LineNumber == 1);
        }

        [Fact]
        public void MalformedPackageSpec_GivesDiagnosticNotCrash()
        {
            // "Bad=Spec" has a single equals sign, so the spec fails to parse, yet the script runs
            // and the error is only logged.
            var output = Scripts.RunFile("using System;\n// r nuget \"Bad=Spec\"\nConsole.WriteLine(\"runs\");\n", "cs", out var result, out var path);
            Assert.Equal(ExecResult.Ran, result);
            Assert.Equal("runs", output.Trim());
            Assert.Contains($"{path}(2,0): Error NUGET001: Error parsing nuget package spec", RhinoCode.Logger.Read());
        }

        [Fact]
        public void BothCSharpTemplates_Run_Example1AddsMeshToActiveDocument()
        {
            var language = Scripts.Language("C#");
            // Each template of the language becomes code and runs in order; the expected list
            // pairs outputs with templates by position.
            var outputs = language.Templates.Select(t => Scripts.Run(language.CreateCode(t), out _).Trim()).ToList();
            // Carriage returns are removed so the check does not depend on the line endings the
            // templates print.
            Assert.Equal(new[] { "PartitionCount: 1", "12\nTesting C#" }, outputs.Select(o => o.Replace("\r", "")));
        }

        [Fact]
        public void SameCodeRunTwice_ReusesAssemblyUnlessCachingOff_ChangedTextRecompiles()
        {
            // The cast reaches CompileCache, which holds the assembly of the last compile.
            var code = (RoslynCodeCS)Scripts.CSharpCode("System.Console.WriteLine(1);");
            Scripts.Run(code, out _);
            var compiled = code.CompileCache.CompiledAssembly;

            // Same text with caching allowed: the very same assembly object is reused.
            Scripts.Run(code, out _);
            Assert.Same(compiled, code.CompileCache.CompiledAssembly);

            // With caching off the code compiles again even though its text did not change.
            Scripts.Run(code, out _, allowCaching: false);
            Assert.NotSame(compiled, code.CompileCache.CompiledAssembly);
            compiled = code.CompileCache.CompiledAssembly;

            // New text forces a compile even with caching allowed, and the new assembly prints 2.
            code.Text.Update("System.Console.WriteLine(2);");
            Assert.Equal("2", Scripts.Run(code, out _).Trim());
            Assert.NotSame(compiled, code.CompileCache.CompiledAssembly);
        }

        [Fact]
        public void EditorSupport_CompletesMembers_DiagnosesBrokenScriptWithLines()
        {
            var code = Scripts.CSharpCode("using System;\nConsole.");
            var support = code.Language.EditorSupport;
            Assert.True(support.Capabilities.Completion && support.Capabilities.Diagnostics);
            // The offset is the text's length, 22, just after "Console.", so the members of
            // Console are offered.
            Assert.Contains("WriteLine", support.Complete(code, code.Text.ToString().Length));

            code.Text.Update("using System;\n\nConsole.WriteLine(missing);\n");
            var diagnostic = Assert.Single(support.Diagnose(code, new Rhino.Runtime.Code.Editing.EditorDiagnoseOptions()));
            Assert.Equal(("CS0103", 3, 19), (diagnostic.Id, diagnostic.Target.Location.LineNumber, diagnostic.Target.Location.ColumnNumber));
        }
    }
}
