/*
 * Checks the rules beneath the jobs: how reference lines in a script become assembly and NuGet
 * specs, how a package spec picks an installed version, which method a script starts at, and how
 * compiler message lines become diagnostics. Package selection runs on a hand-built package
 * folder, and the message parser is a private regex reached by reflection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using Microsoft.CodeAnalysis.CSharp;

using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;

using Xunit;

namespace RhinoRoslyn.Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void ReferenceParsing_EachFormWithItsLine_BadSpecBecomesDiagnostic()
        {
            // Six lines: an assembly by name, an assembly by path, three NuGet forms for one
            // package, and a malformed spec.
            var code = Scripts.CSharpCode("// r \"System.Text.Json\"\n#r \"/Some/Path/My.Library.DLL\"\n// r nuget \"RestSharp==106.12.0\"\n// r nuget \"RestSharp>=106.10.1\"\n#r \"nuget: RestSharp, 106.11.7\"\n// r nuget \"Bad=Spec\"\n");
            // Each spec is reduced to its type name, its text and the line it came from.
            var specs = code.QueryPackageSpecs().Cast<Reference>().Select(r => (r.GetType().Name, r.ToString(), r.LineNumber));
            Assert.Equal(new[]
            {
                ("AssemblyReference", "RhinoCommon", 1),
                ("AssemblyReference", "System.Text.Json", 1),
                ("AssemblyReference", "/Some/Path/My.Library", 2),
                ("NuGetReference", "RestSharp==106.12.0", 3),
                ("NuGetReference", "RestSharp>=106.10.1", 4),
                ("NuGetReference", "RestSharp==106.11.7", 5),
            }, specs);
            var error = Assert.Single(code.Diagnostics);
            Assert.Equal(("NUGET001", 6), (error.Id, error.Target.Location.LineNumber));
        }

        [Fact]
        public void PackageSpecs_MatchInstalledVersions_HighestMatchWins()
        {
            var folder = Scripts.TempFolder();
            foreach (var version in new[] { "1.0.0", "1.2.0", "2.0.0" })
            {
                // Versions 1.0.0, 1.2.0 and 2.0.0 count as installed because each folder holds a
                // .nupkg.metadata file.
                Directory.CreateDirectory(Path.Combine(folder, "some.package", version));
                File.WriteAllText(Path.Combine(folder, "some.package", version, ".nupkg.metadata"), "{}");
            }
            // an install that did not finish
            Directory.CreateDirectory(Path.Combine(folder, "some.package", "3.0.0"));
            // The 3.0.0 folder has no metadata file, so none of the specs below picks it.
            var environ = new RoslynEnvironCS(folder, "test", "Test");

            // Returns the matched version in three parts, or null when no installed version
            // matches.
            string Found(string spec) => environ.QueryPackage(new PackageSpec(spec))?.Version.ToString(3);
            // The folder is "some.package" but the specs say "Some.Package", so name matching
            // ignores case; "==1.0" finds 1.0.0.
            Assert.Equal("1.0.0", Found("Some.Package==1.0"));
            // Both 1.2.0 and 2.0.0 satisfy ">=1.2.0", and the highest, 2.0.0, wins.
            Assert.Equal("2.0.0", Found("Some.Package>=1.2.0"));
            Assert.Equal("2.0.0", Found("Some.Package>1.0.0"));
            // With no version given, the highest finished install is 2.0.0, not 3.0.0.
            Assert.Equal("2.0.0", Found("Some.Package"));
            // Only the unfinished 3.0.0 lies above 2.0.0, so nothing matches.
            Assert.Null(Found("Some.Package>2.0.0"));
            Assert.Null(Found("Other.Package"));
        }

        [Fact]
        public void EntryPoint_TopLevelStatementsOrStaticMain_ElseMainOfFirstExportedClass()
        {
            // Top-level statements run ahead of class A's instance Main, so the output is "top".
            Assert.Equal("top", Scripts.Run(Scripts.CSharpCode("System.Console.WriteLine(\"top\");\npublic class A { public void Main() => System.Console.WriteLine(\"A\"); }"), out _).Trim());
            // A static Main is used when there are no top-level statements.
            Assert.Equal("static", Scripts.Run(Scripts.CSharpCode("public class P { public static void Main() => System.Console.WriteLine(\"static\"); }"), out _).Trim());

            var vb = Scripts.Language("VisualBasic");
            var code = vb.CreateCode();
            code.Text.Update("Public Class A\n    Public Sub Main()\n        System.Console.WriteLine(\"A\")\n    End Sub\nEnd Class\nPublic Class B\nEnd Class\n");
            // In Visual Basic the first exported class is A, and its Main runs.
            Assert.Equal("A", Scripts.Run(code, out _).Trim());

            code.Text.Update("Public Class A\nEnd Class\nPublic Class B\n    Public Sub Main()\n        System.Console.WriteLine(\"B\")\n    End Sub\nEnd Class\n");
            // Now A has no Main. B's Main is not used, nothing prints, and the run fails with one
            // RSLYN003.
            Assert.Equal("", Scripts.Run(code, out var result).Trim());
            Assert.Equal((ExecResult.Error, "RSLYN003"), (result, Assert.Single(code.Diagnostics).Id));
        }

        [Fact]
        public void CompileMessages_ParsedIntoDiagnostics_SkippedCodesAndUnmatchedDropped()
        {
            var code = Scripts.CSharpCode("#pragma warning restore nothing\n#pragma bogus\nint x = \"text\";\n");
            Assert.Equal(ExecResult.Error, code.Run(new ExecConfigs()));
            var error = Assert.Single(code.Diagnostics, d => d.Severity == DiagnosticSeverity.Error);
            Assert.Equal(("CS0029", 3, 9), (error.Id, error.Target.Location.LineNumber, error.Target.Location.ColumnNumber));
            Assert.DoesNotContain(code.Diagnostics, d => d.Id.Contains("CS1633"));

            // The parser is the private static regex s_msgParser of the C# code builder, read by
            // reflection.
            var parser = (Regex)typeof(RoslynCodeBuilder<RoslynCodeCS, LanguageVersion>).GetField("s_msgParser", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Text without the path(line,column): form matches nothing, so such lines give no
            // diagnostic.
            Assert.False(parser.Match("no message here").Success);
            // A CompileError takes the match and the file path; lower-case "warning" becomes
            // Warning severity, and 7,2 become line and column.
            var warning = new CompileError(parser.Match("script.cs(7,2): warning CS0168: The variable 'e' is declared but never used"), "script.cs");
            Assert.Equal(("CS0168", DiagnosticSeverity.Warning, 7, 2), (warning.Id, warning.Severity, warning.Target.Location.LineNumber, warning.Target.Location.ColumnNumber));

            // VB messages in the form the VB compile writes them
            var vbError = new CompileError(parser.Match("script.vb(3,5): error BC30451: 'y' is not declared."), "script.vb");
            // The same regex reads Visual Basic messages with BC codes, and the path passed to
            // CompileError becomes the target's path.
            Assert.Equal(("script.vb", "BC30451", DiagnosticSeverity.Error, 3), (vbError.Target.Path, vbError.Id, vbError.Severity, vbError.Target.Location.LineNumber));
            var vbWarning = new CompileError(parser.Match("script.vb(4,1): warning BC42105: Function 'Main' doesn't return a value on all code paths."), "script.vb");
            Assert.Equal(("BC42105", DiagnosticSeverity.Warning, 4), (vbWarning.Id, vbWarning.Severity, vbWarning.Target.Location.LineNumber));
        }
    }
}
