// Stand-in for the host application's SDK: the application object. Output goes to standard
// output; the command-line input (typed lines split into words) is shared by the host's command
// loop and the getters, and Idle is raised while they wait for a line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Rhino
{
    public static partial class RhinoApp
    {
        static readonly Queue<string> s_words = new Queue<string>();
        static BlockingCollection<string> s_lines;
        static bool s_echo;

        /// <summary>
        /// Raised on the thread that reads the command line, about every 100 ms while it waits
        /// for a typed line.
        /// </summary>
        public static event EventHandler Idle;

        public static Version Version { get; } = typeof(RhinoApp).Assembly.GetName().Version;

        /// <summary>
        /// The host's setting that lets plug-ins reach outside addresses; off here.
        /// </summary>
        public static bool IsInternetAccessAllowed { get; set; }

        /// <summary>
        /// The process' standard output, kept apart from Console.Out, which a running script may
        /// point at a stream that writes here.
        /// </summary>
        static readonly TextWriter s_out = TextWriter.Synchronized(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });

        public static void Write(string message)
        {
            s_out.Write(message);
        }

        public static void WriteLine(string message)
        {
            s_out.WriteLine(message);
        }

        /// <summary>
        /// Host entry point: sets where typed lines come from. A background thread reads them
        /// into a queue, so that the waiting thread can raise Idle. With echo, every word taken
        /// is written after its prompt (for input that the terminal does not show).
        /// </summary>
        public static void SetCommandLineInput(TextReader input, bool echo)
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = input.ReadLine()) != null)
                    {
                        lines.Add(line);
                    }
                }
                finally
                {
                    lines.CompleteAdding();
                }
            })
            {
                IsBackground = true
            };
            s_lines = lines;
            s_echo = echo;
            s_words.Clear();
            reader.Start();
        }

        /// <summary>
        /// Host entry point, also used by the getters: the next typed word, taken from the rest
        /// of the current line or else from the next line; an empty string for an empty line,
        /// null at end of input.
        /// </summary>
        public static string ReadCommandLineWord()
        {
            var pending = s_words.Count > 0;
            if (!pending)
            {
                var line = ReadLine();
                if (line == null)
                {
                    s_out.WriteLine();
                    return null;
                }
                foreach (var word in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    s_words.Enqueue(word);
                }
            }

            var taken = s_words.Count > 0 ? s_words.Dequeue() : string.Empty;
            if (pending || s_echo)
            {
                s_out.WriteLine(taken);
            }
            return taken;
        }

        /// <summary>
        /// Runs the script's first word as a command, scripted (a leading "-" or "_" is ignored);
        /// its other words are taken as typed before anything else. True when the command succeeded.
        /// </summary>
        public static bool RunScript(string script, bool echo)
        {
            var words = script.Split(new[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return false;
            }
            var rest = words.Skip(1).Concat(s_words).ToList();
            s_words.Clear();
            rest.ForEach(s_words.Enqueue);
            return Commands.Command.Run("-" + words[0].TrimStart('-', '_'), out var result) && result == Commands.Result.Success;
        }

        static string ReadLine()
        {
            if (s_lines == null)
            {
                return null;
            }

            string line;
            while (!s_lines.TryTake(out line, 100))
            {
                if (s_lines.IsCompleted)
                {
                    return null;
                }
                RaiseIdle();
            }
            return line;
        }

        static void RaiseIdle()
        {
            try
            {
                Idle?.Invoke(null, EventArgs.Empty);
            }
            catch (Exception xcp)
            {
                WriteLine($"Idle handler failed: {xcp}");
            }
        }
    }
}
