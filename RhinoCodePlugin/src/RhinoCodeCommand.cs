/*
 * Defines the RhinoCode command. Run interactively, it opens the editor window. Run from a script,
 * it prompts for one of the options in s_options and calls the matching handler with the document.
 * A handler that returns Result.Nothing sends the prompt round again, so Languages can be listed
 * and another option picked; any other result ends the command. RhinoAppIO is a write-only stream
 * that passes script output to the command line; Run and the pipe server's script jobs both use
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Eto.Forms;

using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.UI;

using RhinoCodePlugin.Dialogs;
using RhinoCodePlugin.Editor;
using RhinoCodePlugin.Forms;

namespace RhinoCodePlugin
{
    public class RhinoCodeCommand : Rhino.Commands.Command
    {
        /// <summary>
        /// Each key is both the option name shown at the prompt and the lookup key for the chosen
        /// option, so adding an entry here adds a handler.
        /// </summary>
        static readonly IDictionary<string, Func<RhinoDoc, Result>> s_options = new Dictionary<string, Func<RhinoDoc, Result>>()
        {
            { "Run", Run },
            { "Debug", Debug },
            { "Editor", Editor },
            { "Languages", Languages },
            { "Logs", Logs }
        };

        public static RhinoCodeCommand Instance { get; private set; }

        public override string EnglishName => "RhinoCode";

        public RhinoCodeCommand()
        {
            Instance = this;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Interactive mode skips the option prompt entirely.
            if (mode == RunMode.Interactive)
            {
                return Editor(doc);
            }

            var getOpt = new GetOption();
            getOpt.SetCommandPrompt("Select Option");

            foreach (var option in s_options)
            {
                getOpt.AddOption(option.Key);
            }

            while (true)
            {
                var getResult = getOpt.Get();
                // Escape, Enter or any input other than an option ends the loop, and the command
                // returns Cancel.
                if (getResult != GetResult.Option)
                {
                    break;
                }

                var option = getOpt.Option();
                // Looked up by the option's LocalName; a name not found in the table ends the
                // command with Cancel.
                if (!s_options.TryGetValue(option.LocalName, out Func<RhinoDoc, Result> method))
                {
                    break;
                }

                var methodResult = method(doc);
                if (methodResult == Result.Nothing) { continue; }
                return methodResult;
            }
            return Result.Cancel;
        }

        internal static Result Run(RhinoDoc doc)
        {
            // A cancelled dialog gives an empty string, which fails EnsureScript, so cancelling
            // logs the bad-script message and returns Cancel.
            var scriptFile = PromptForScript();
            if (!EnsureScript(scriptFile))
            {
                RhinoCode.Logger.Error($" Bad script at \"{scriptFile}\"");
                return Result.Cancel;
            }

            // Only standard output is redirected here, unlike the pipe server's jobs, which
            // redirect standard error as well.
            var config = new ExecConfigs()
            {
                AllowCaching = false,
                StandardOutput = new RhinoAppIO()
            };

            RhinoCode.RunScript(scriptFile, config);
            return Result.Success;
        }

        /// <summary>
        /// Stream adapter that writes decoded text to the command line. Reads, seeks and length are
        /// unsupported, and CanSeek is false.
        /// </summary>
        public class RhinoAppIO : Stream
        {
            /// <summary>
            /// One lock per stream keeps concurrent writes whole and in order, and guards the
            /// decoder state they share.
            /// </summary>
            readonly object _writeLock = new object();
            public override bool CanRead
            {
                get { return true; }
            }

            public override bool CanWrite
            {
                get { return true; }
            }

            public override bool CanSeek
            {
                get { return false; }
            }

            public override long Length
            {
                get { throw new NotImplementedException(); }
            }

            public override long Position
            {
                get
                {
                    throw new NotImplementedException();
                }
                set
                {
                    throw new NotImplementedException();
                }
            }

            Encoding _outputEncoding = Encoding.UTF8;
            // Kept across writes, so a character whose bytes are split between two writes decodes
            // whole.
            Decoder _decoder = Encoding.UTF8.GetDecoder();

            public Encoding OutputEncoding
            {
                get { return _outputEncoding; }
                // Replacing the decoder drops any bytes of a half-received character held under
                // the old encoding.
                set { _outputEncoding = value; _decoder = value.GetDecoder(); }
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new NotImplementedException();
            }

            public override void SetLength(long value)
            {
                throw new NotImplementedException();
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// Nothing is buffered here, since each Write passes its text straight to
            /// RhinoApp.Write.
            /// </summary>
            public override void Flush()
            {
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                lock (_writeLock)
                {
                    // Decodes with OutputEncoding; the bytes of a character that is not complete yet
                    // wait in the decoder for the next write.
                    var chars = new char[_decoder.GetCharCount(buffer, offset, count)];
                    _decoder.GetChars(buffer, offset, count, chars, 0);
                    RhinoApp.Write(new string(chars));
                }
            }
        }

        internal static Result Debug(RhinoDoc doc)
        {

            // Shows a warning dialog and returns Success, so the option prompt closes.
            Rhino.UI.Dialogs.ShowMessage("Not yet implemented.", "RhinoCode Command", ShowMessageButton.OK, ShowMessageIcon.Warning);
            return Result.Success;
        }

        internal static Result Editor(RhinoDoc doc)
        {
            try
            {
                // The editor window is shown modeless. Failures are logged, and the command still
                // reports Success.
                new RCE().Show();
            }
            catch (Exception xcp)
            {
                RhinoCode.Logger.Error($"{xcp.Message}\n{xcp.StackTrace}");
            }
            return Result.Success;
        }

        internal static Result Languages(RhinoDoc doc)
        {
            var languages = RhinoCode.Languages.Query();
            if (languages.Any())
            {
                RhinoCode.Logger.Info(" Registered Languages:");
                foreach (var lang in languages)
                {
                    RhinoCode.Logger.Info($"{lang}");
                }
            }
            else
            {
                RhinoCode.Logger.Error("There are no languages registered yet. Make sure the language plugin is properly loaded.");
            }

            // Returning Nothing keeps the option prompt open after the list is shown.
            return Result.Nothing;
        }

        internal static Result Logs(RhinoDoc doc)
        {
            LogWindow.Open();
            return Result.Success;
        }

        internal static string PromptForScript()
        {
            var dialog = new OpenCodeDialog();
            // Shown with no owner window.
            var result = dialog.ShowDialog((Window)null);
            if (result == DialogResult.Ok)
            {
                return dialog.FileName;
            }
            return string.Empty;
        }

        internal static bool EnsureScript(string scriptFile)
        {
            // A null path passes the first test, but File.Exists returns false for null, so the
            // result is false.
            return scriptFile != string.Empty && File.Exists(scriptFile);
        }
    }
}
