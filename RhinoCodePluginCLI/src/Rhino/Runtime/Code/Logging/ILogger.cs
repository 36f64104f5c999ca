using System;

namespace Rhino.Runtime.Code.Logging
{
    /// <summary>
    /// Logger
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Get or set the threshold for messages.
        /// </summary>
        /// <remarks>
        /// Only messages with a level at or above this value is logged.
        /// </remarks>
        LogLevel Level { get; set; }

        /// <summary>
        /// Logs a critical message.
        /// </summary>
        /// <param name="message"></param>
        void Critical(string message);

        /// <summary>
        /// Logs an error.
        /// </summary>
        /// <param name="message"></param>
        void Error(string message);

        /// <summary>
        /// Logs a warning.
        /// </summary>
        /// <param name="message"></param>
        void Warn(string message);

        /// <summary>
        /// Logs an info message.
        /// </summary>
        /// <param name="message"></param>
        void Info(string message);

        /// <summary>
        /// Logs a debug message.
        /// </summary>
        /// <param name="message"></param>
        void Debug(string message);

        /// <summary>
        /// Logs a trace message.
        /// </summary>
        /// <param name="message"></param>
        void Trace(string message);

        /// <summary>
        /// Reads the entire contents of the log ignoring the current file position
        /// that was used during the most recent write operation.
        /// </summary>
        /// <remarks>
        /// This feature can be used to show the Terminal window.
        /// Not all loggers will implement this (such as those that log to the console).
        /// This will leave the current write pointer position untouched.
        /// </remarks>
        /// <returns>All text written to the log since it was created, or out to the console for most intents and purposes.</returns>
        string Read();

        /// <summary>
        /// Writes a message to the log.
        /// </summary>
        /// <param name="level">
        /// The severity of the message.
        /// </param>
        /// <param name="message">
        /// The message to be written.
        /// </param>
        void Write(LogLevel level, string message);

        /// <summary>
        /// Raised after a message has been successfully logged.
        /// </summary>
        event EventHandler<LoggerWriteEventArgs> MessageLogged;
    }
}
