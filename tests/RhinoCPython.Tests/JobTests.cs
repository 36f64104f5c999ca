/*
 * Each test works through the Python helper, whose static setup deletes the .rhinocode home
 * folder, answers the start question yes, waits for the ready state, and only then lets tests run.
 * The tests cover first-start deployment, running code and files, pip requirements served only
 * from wheels the tests build, virtual environments, editor support, stubs and templates. All
 * tests share one language and one runtime folder, so packages installed by one test stay for
 * later ones. Output is compared with carriage returns stripped by the helper.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;

using RhinoCPython.Packages;

using Xunit;

namespace RhinoCPython.Tests
{
    /// <summary>
    /// One test per job of the Python language.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void FirstStart_AsksThenDeploysAndLoads_LaterStartAsksNothing()
        {
            // The question text was captured while the helper's setup waited, before it answered
            // yes.
            Assert.StartsWith("Initialize Python Runtime?", Python.Question);
            // Each entry may be a file or a folder; the entry name is the failure message, so a
            // failing run shows which item was not deployed.
            foreach (var deployed in new[] { "config.json", "python.exe", "TelteRa.Python39.Runtime.dll", "scripts/pyminilsp_server.py", "site-rhinopython/rhinoscriptsyntax.py", "site-support/black" })
                Assert.True(File.Exists(Path.Combine(Python.RuntimeDirectory, deployed)) || Directory.Exists(Path.Combine(Python.RuntimeDirectory, deployed)), deployed);

            // A new runtime object over the folder already deployed is expected to read its
            // configs back as true.
            Assert.True(new CPythonRuntime((CPython)Python.Language).InitConfigs());
        }

        [Fact]
        public void Script_PrintsStarterTextAndDocument_BrokenScriptGivesFileAndLine()
        {
            // New code holds the language's starter text, and the test expects exactly two printed
            // Rhino.RhinoDoc lines from it.
            var output = Python.Run(Python.Language.CreateCode(), out var result);
            Assert.Equal(ExecResult.Ran, result);
            Assert.Equal("Rhino.RhinoDoc\nRhino.RhinoDoc\n", output);

            output = Python.RunFile("print('before')\n\ndef f():\n    return undefined_name\n\nf()\n", out result, out var path);
            Assert.Equal(ExecResult.Error, result);
            // Standard output and error share one stream in RunFile, so the printed text comes
            // before the error message.
            Assert.StartsWith("before\nname 'undefined_name' is not defined", output);
            Assert.Contains($"File \"{path}\", line 4, in f", output);
            // The logged run error gives path(line,column) with column 0 and the id CPY010.
            Assert.Contains($"{path}(4,0): Error CPY010: name 'undefined_name' is not defined", RhinoCode.Logger.Read());
        }

        [Fact]
        public void Requirements_InstalledWithPipIntoTheEnvironment_UnknownPackageGivesDiagnostic()
        {
            // The wheel lands in the PIP_FIND_LINKS folder; with PIP_NO_INDEX set, pip can install
            // only from there.
            Python.MakeWheel("rcpy_tests_pkg", "1.2.0");
            // The "# r:" line makes the run install the requirement before import; VALUE is the
            // version MakeWheel wrote.
            var output = Python.RunFile("# r: rcpy_tests_pkg==1.2.0\nimport rcpy_tests_pkg\nprint(rcpy_tests_pkg.VALUE)\n", out var result, out _);
            Assert.Equal((ExecResult.Ran, "1.2.0"), (result, output.Trim()));
            Assert.Contains(Python.Language.Environs.Default.QueryPackages(), p => p.Id == "rcpy_tests_pkg" && p.Version.ToString() == "1.2.0");

            var code = Python.CreateCode("# requirements: rcpy_no_such_package\n");
            // No wheel matches and no index is reachable, so restoring fails and exactly one
            // diagnostic with id PIP001 is expected.
            Assert.False(code.RestorePackages());
            Assert.Equal("PIP001", Assert.Single(code.Diagnostics).Id);
        }

        [Fact]
        public async Task Environments_CreatedListedAndDeletedUnderSiteEnvs()
        {
            var environs = (IVirtualEnvirons)Python.Language.Environs;
            var created = environs.CreateEnviron("tests");
            // Environments live under site-envs in the runtime folder, in a folder named by the
            // environment's Id.
            Assert.Equal(Path.Combine(Python.RuntimeDirectory, "site-envs", created.Id), created.Location);
            Assert.True(Directory.Exists(created.Location));
            Assert.Contains(created, environs.QueryEnvirons());
            // Assert.Throws matches the exact type Exception, not a subclass, for a name that
            // differs from "tests" only in case.
            Assert.Throws<Exception>(() => environs.CreateEnviron("Tests"));

            // a requirement restored at once, before the environment has listed its packages
            Python.MakeWheel("rcpy_tests_env", "1.0.0");
            var code = (CPythonCode)Python.CreateCode("# r: rcpy_tests_env==1.0.0\n");
            var fresh = (CPythonEnviron)environs.CreateEnviron("fresh");
            // Restores straight into a new environment from the specs it parsed, before anything
            // has queried its packages.
            Assert.True(fresh.RestorePackages(code, fresh.QueryPackageSpecs(code)));
            // A wheel of one module installs as a single .py file at the environment's root.
            Assert.True(File.Exists(Path.Combine(fresh.Location, "rcpy_tests_env.py")));
            // a shipped package named by its bare id is installed from its wheel
            Assert.IsType<Success>(await new ModulePyPI("pyflakes", new PackageVersion("2.4.0"), false).InstallAsync(fresh));
            Assert.True(Directory.Exists(Path.Combine(fresh.Location, "pyflakes")));
            // fresh is removed here so the listing below only has to lose created.
            Assert.True(environs.DeleteEnviron(fresh));

            Assert.True(environs.DeleteEnviron(created));
            Assert.False(Directory.Exists(created.Location));
            Assert.DoesNotContain(created, environs.QueryEnvirons());
        }

        [Fact]
        public void EditorSupport_DiagnosesCompletesAndFormats()
        {
            var support = Python.Language.EditorSupport;
            var code = Python.CreateCode("import os\nx = undefined_name\n");
            var diagnostics = support.Diagnose(code, new EditorDiagnoseOptions()).Select(d => (d.Id, d.Target.Location.LineNumber)).ToList();
            Assert.Contains(("FUnusedImport", 1), diagnostics);
            Assert.Contains(("FUndefinedName", 2), diagnostics);

            // The completion offset is the text's end, just after "os.pa".
            code.Text.Update("import os\nos.pa");
            Assert.Contains("path", support.Complete(code, code.Text.ToString().Length));

            code.Text.Update("x=[1,2 ,3]\n");
            // Format returns the reformatted text, with spacing fixed around "=" and after each
            // comma.
            Assert.Equal("x = [1, 2, 3]\n", support.Format(code, new EditorFormatOptions()));
        }

        [Fact]
        public void Stubs_WrittenForLoadedAssemblies_ReadByCompletion()
        {
            // Stubs form one __init__.pyi per namespace folder under site-stubs.
            var stubs = Directory.GetFiles(Path.Combine(Python.RuntimeDirectory, "site-stubs"), "__init__.pyi", SearchOption.AllDirectories);
            var rhino = Assert.Single(stubs, s => Path.GetFileName(Path.GetDirectoryName(s)) == "Rhino" && File.ReadAllText(s).Contains("class RhinoDoc:"));
            // The property's type is written as a quoted, fully qualified name.
            Assert.Contains("    ActiveDoc: \"Rhino.RhinoDoc\"", File.ReadAllText(rhino));
            var stubbed = ((CPython39)Python.Language).Runtime.Configs.StubTargets.Single().Stubs.Select(s => s.Name).ToList();
            // Every stub name recorded in the single stub target's config appears once.
            Assert.Equal(stubbed.Distinct(), stubbed);

            var code = Python.CreateCode("import Rhino\nRhino.RhinoDoc.Active");
            // Completion on the Rhino namespace is expected to find ActiveDoc, a member the stub
            // above declares.
            Assert.Contains("ActiveDoc", Python.Language.EditorSupport.Complete(code, code.Text.ToString().Length));
        }

        [Fact]
        public void Templates_FirstPrintsIntersection_SecondReadsItsNumbersFromTheCommandLine()
        {
            var templates = Python.Language.Templates.ToList();
            // The first template prints two equal point tuples.
            Assert.Equal("((2.2, 3.2, 0.0), (2.2, 3.2, 0.0))\n", Python.Run(Python.Language.CreateCode(templates[0]), out var result));

            // The three lines are queued before the run, and the second template's prompts read
            // them in order.
            Rhino.RhinoApp.SetCommandLineInput(new StringReader("0\n1\n8\n"), false);
            Python.Run(Python.Language.CreateCode(templates[1]), out result);
            Assert.Equal(ExecResult.Ran, result);
            // Reads rhinoscriptsyntax's internal _objects table to find the last curve added,
            // printing its point count and the z of its last point.
            var curve = Python.Run(Python.CreateCode("import rhinoscriptsyntax as rs\nc = [o for o in rs._objects.values() if o['kind'] == 'curve'][-1]\nprint(len(c['points']), c['points'][-1][2])\n"), out _);
            Assert.Equal("7 5.0\n", curve);
        }
    }
}
