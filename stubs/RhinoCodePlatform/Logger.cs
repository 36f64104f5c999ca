// Stand-in for the host application's scripting platform: the logger that keeps what it logged.
using System;
using System.Text;

namespace Rhino.Runtime.Code.Logging
{
    /// <summary>
    /// Drops a message below Level, then appends the formatted line to the kept log under a lock,
    /// prints it to the console and raises MessageLogged with it.
    /// </summary>
    public sealed class Logger : ILogger
    {
        readonly StringBuilder _log = new StringBuilder();

        public LogLevel Level { get; set; } = LogLevel.Info;

        public event EventHandler<LoggerWriteEventArgs> MessageLogged;

        public void Critical(string message) => Write(LogLevel.Critical, message);
        public void Error(string message) => Write(LogLevel.Error, message);
        public void Warn(string message) => Write(LogLevel.Warn, message);
        public void Info(string message) => Write(LogLevel.Info, message);
        public void Debug(string message) => Write(LogLevel.Debug, message);
        public void Trace(string message) => Write(LogLevel.Trace, message);

        public string Read()
        {
            lock (_log)
                return _log.ToString();
        }

        public void Write(LogLevel level, string message)
        {
            if (level < Level)
                return;

            var timeStamp = DateTime.UtcNow;
            var formatted = $"{level} {timeStamp:O} {message}";
            lock (_log)
                _log.AppendLine(formatted);
            Console.WriteLine(formatted);
            MessageLogged?.Invoke(this, new LoggerWriteEventArgs(timeStamp, level, message, formatted + Environment.NewLine));
        }
    }
}
