using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;

using Xunit;

// The language keeps one engine for the process and the platform runs one code at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RhinoCPython.Tests
{
    /// <summary>
    /// The Python language as the platform finds it, on a first start: a new home folder, so the
    /// question is asked, answered yes, and the runtime is deployed there.
    /// </summary>
    static class Python
    {
        public static readonly string Home = Environment.GetEnvironmentVariable("HOME");
        public static readonly string Question;
        public static readonly ILanguage Language;
        public static readonly string Wheels = TempFolder();

        static Python()
        {
            if (Directory.Exists(Path.Combine(Home, ".rhinocode")))
                Directory.Delete(Path.Combine(Home, ".rhinocode"), true);
            // pip reaches no index here: requirements come from the wheels the tests make
            Environment.SetEnvironmentVariable("PIP_NO_INDEX", "1");
            Environment.SetEnvironmentVariable("PIP_FIND_LINKS", Wheels);
            _ = typeof(CPython39).Assembly;
            Rhino.RhinoDoc.OpenDocument(null);

            Language = RhinoCode.Languages.Query().Single(l => l.Id.Name == "Python3");
            var question = WaitFor(() => Language.Status.CurrentState as LanguageWaitQuestionState);
            Question = question.Message;
            question.Clear(true);
            WaitFor(() => Language.Status.CurrentState as LanguageReadyState ?? (Language.Status.CurrentState is LanguageErrorState e ? throw new Exception(e.Message) : null));
            // the default environment lists its packages once the runtime is up
            WaitFor(() => { try { Language.Environs.Default.Contains(new PackageSpec("none")); return "listed"; } catch (NullReferenceException) { return null; } });
        }

        public static string RuntimeDirectory => Path.Combine(Home, ".rhinocode", "python3.9-1.13");

        public static T WaitFor<T>(Func<T> value) where T : class
        {
            for (int i = 0; i < 1200; i++)
            {
                var found = value();
                if (found != null)
                    return found;
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        public static string TempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "RhinoCPython.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static Code CreateCode(string text)
        {
            var code = Language.CreateCode();
            code.Text.Update(text);
            return code;
        }

        /// <summary>
        /// Runs the code as the editor does (Code.Run); returns what it printed and its errors.
        /// </summary>
        public static string Run(Code code, out ExecResult result)
        {
            var output = new MemoryStream();
            result = code.Run(new ExecConfigs { AllowCaching = false, StandardOutput = output, StandardError = output });
            return Encoding.UTF8.GetString(output.ToArray()).Replace("\r", "");
        }

        /// <summary>
        /// Writes the text to a .py file and runs it as the host does (RhinoCode.RunScript).
        /// </summary>
        public static string RunFile(string text, out ExecResult result, out string path)
        {
            path = Path.Combine(TempFolder(), "script.py");
            File.WriteAllText(path, text);
            var output = new MemoryStream();
            result = RhinoCode.RunScript(path, new ExecConfigs { AllowCaching = false, StandardOutput = output, StandardError = output });
            return Encoding.UTF8.GetString(output.ToArray()).Replace("\r", "");
        }

        /// <summary>
        /// A wheel of one module whose VALUE is its version, in the folder pip finds links in.
        /// </summary>
        public static void MakeWheel(string name, string version)
        {
            var info = $"{name}-{version}.dist-info";
            using (var wheel = ZipFile.Open(Path.Combine(Wheels, $"{name}-{version}-py3-none-any.whl"), ZipArchiveMode.Create))
            {
                void Add(string entry, string text)
                {
                    using (var writer = new StreamWriter(wheel.CreateEntry(entry).Open()))
                        writer.Write(text);
                }
                Add($"{name}.py", $"VALUE = '{version}'\n");
                Add($"{info}/METADATA", $"Metadata-Version: 2.1\nName: {name}\nVersion: {version}\n");
                Add($"{info}/WHEEL", "Wheel-Version: 1.0\nGenerator: tests\nRoot-Is-Purelib: true\nTag: py3-none-any\n");
                Add($"{info}/RECORD", $"{name}.py,,\n{info}/METADATA,,\n{info}/WHEEL,,\n{info}/RECORD,,\n");
            }
        }
    }
}
