/*
 * ILogger that prints each message at or above its threshold to standard output and then raises
 * MessageLogged. The CLI shares a single instance: Main sets its Level from the parsed arguments,
 * and every command and the static pipe client log through it.
 */
using System;
using Rhino.Runtime.Code.Logging;

namespace RhinoCodePluginCLI
{
    class ConsoleLogger : ILogger
    {
        /// <summary>
        /// Stays Critical until Main calls ParseLogLevel, so any message logged before that point
        /// must be Critical to print.
        /// </summary>
        public LogLevel Level { get; set; } = LogLevel.Critical;

        /// <summary>
        /// Only two outcomes are possible: -v or --verbose gives Debug, which shows everything
        /// except Trace; otherwise only Critical messages print.
        /// </summary>
        public static LogLevel ParseLogLevel(RCRPipeCLI.Args args)
        {
            if (args.IsVerbose)
            {
                return LogLevel.Debug;
            }

            return LogLevel.Critical;
        }

        public void Critical(string message)
        {
            Write(LogLevel.Critical, message);
        }

        public void Error(string message)
        {
            Write(LogLevel.Error, message);
        }

        public void Warn(string message)
        {
            Write(LogLevel.Warn, message);
        }

        public void Info(string message)
        {
            Write(LogLevel.Info, message);
        }

        public void Debug(string message)
        {
            Write(LogLevel.Debug, message);
        }

        public void Trace(string message)
        {
            Write(LogLevel.Trace, message);
        }

        public string Read()
        {
            // No log history is kept, so callers always get an empty string.
            return string.Empty; // no TextRead support for now
        }

        public event EventHandler<LoggerWriteEventArgs> MessageLogged;

        public void Write(LogLevel level, string message)
        {
            // Levels compare by their numeric values. With Level Debug (1), Trace (0) is dropped
            // while Info (2) and above print.
            if (level < Level)
            {
                return;
            }

            var timeStampInUtc = DateTime.UtcNow;
            // The timestamp is formatted with the current culture, giving output like "Info <time>
            // [rhinocode] text".
            var formattedMessage = $"{level} {timeStampInUtc} [rhinocode] {message}";

            Console.WriteLine(formattedMessage);
            // Raised only for messages that passed the threshold, after the console write, with
            // the same timestamp used in the printed text.
            MessageLogged?.Invoke(this, new LoggerWriteEventArgs(timeStampInUtc, level, message, formattedMessage));
        }
    }
}
