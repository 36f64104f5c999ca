using System;
using System.IO;
using System.Linq;
using System.Text;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;

using Xunit;

// Runs change the process-wide console and the platform runs one code at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RhinoRoslyn.Tests
{
    /// <summary>
    /// The languages as the platform finds them, and scripts run the way the host runs them.
    /// </summary>
    static class Scripts
    {
        static Scripts()
        {
            // The host loads the part's assembly; here the reference does.
            _ = typeof(RhinoRoslynPlugin).Assembly;
            Rhino.RhinoDoc.OpenDocument(null);
        }

        public static ILanguage Language(string name) => RhinoCode.Languages.Query().Single(l => l.Id.Name == name);

        public static string TempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "RhinoRoslyn.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes the text to a new file of that extension and runs it with RhinoCode.RunScript;
        /// returns what it printed.
        /// </summary>
        public static string RunFile(string text, string extension, out ExecResult result, out string path)
        {
            path = Path.Combine(TempFolder(), "script." + extension);
            File.WriteAllText(path, text);
            var output = new MemoryStream();
            result = RhinoCode.RunScript(path, new ExecConfigs { AllowCaching = false, StandardOutput = output, StandardError = output });
            return Encoding.UTF8.GetString(output.ToArray());
        }

        public static string RunFile(string text, string extension = "cs") => RunFile(text, extension, out _, out _);

        /// <summary>
        /// Runs the code as the editor does (Code.Run); returns what it printed.
        /// </summary>
        public static string Run(Code code, out ExecResult result, bool allowCaching = true)
        {
            var output = new MemoryStream();
            result = code.Run(new ExecConfigs { AllowCaching = allowCaching, StandardOutput = output, StandardError = output });
            return Encoding.UTF8.GetString(output.ToArray());
        }

        public static Code CSharpCode(string text)
        {
            var code = Language("C#").CreateCode();
            code.Text.Update(text);
            return code;
        }
    }
}
