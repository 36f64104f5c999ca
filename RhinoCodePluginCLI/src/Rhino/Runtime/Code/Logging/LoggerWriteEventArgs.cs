using System;

namespace Rhino.Runtime.Code.Logging
{
    /// <summary>
    /// Argument for <see cref="ILogger.MessageLogged" /> events.
    /// </summary>
    public sealed class LoggerWriteEventArgs : EventArgs
    {
        /// <summary>
        /// Get the timestamp of this log message, in UTC.
        /// </summary>
        public DateTime TimeStamp { get; }

        /// <summary>
        /// Get the severity.
        /// </summary>
        public LogLevel Level { get; }

        /// <summary>
        /// Get the raw message.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Get the formatted message.
        /// </summary>
        public string FormattedMessage { get; }

        /// <summary>
        /// Create a new event argument set for a logger write event.
        /// </summary>
        /// <param name="level">The severity of the message.</param>
        /// <param name="message">The raw message.</param>
        /// <param name="formattedMessage">The formatted message.</param>
        public LoggerWriteEventArgs(LogLevel level, string message, string formattedMessage)
            : this(DateTime.UtcNow, level, message, formattedMessage)
        {
        }

        /// <summary>
        /// Create a new event argument set for a logger write event.
        /// </summary>
        /// <param name="timestamp">The timestamp of the message.</param>
        /// <param name="level">The severity of the message.</param>
        /// <param name="message">The raw message.</param>
        /// <param name="formattedMessage">The formatted message.</param>
        public LoggerWriteEventArgs(DateTime timestamp, LogLevel level, string message, string formattedMessage)
        {
            // The timestamp is passed in by the caller so it can match the time in the formatted
            // message.
            TimeStamp = timestamp;
            Level = level;
            Message = message;
            FormattedMessage = formattedMessage;
        }
    }
}
