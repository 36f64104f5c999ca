namespace Rhino.Runtime.Code.Logging
{
    /// <summary>
    /// Severity of a logged event.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Log entries that may be of interest only for the most detailed purposes.
        /// </summary>
        Trace = 0,

        /// <summary>
        /// Log entries that include diagnostic information.
        /// </summary>
        Debug = 1,

        /// <summary>
        /// Log entries that are informational, but not important to end users.
        /// </summary>
        Info = 2,

        /// <summary>
        /// Log entries that diverge from normal workflow, but do not have negative consequences.
        /// </summary>
        Warn = 3,

        /// <summary>
        /// Log entries triggered by runtime errors or unexpected conditions.
        /// </summary>
        Error = 4,

        /// <summary>
        /// Log entries that should rarely ever be logged, and only if the logger is configured to show them.
        /// </summary>
        Critical = 5,
    }
}
