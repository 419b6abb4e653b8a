namespace Microsoft.DVP
{
    /// <summary>
    /// Designation of importance of a log line written by Logger.WriteEntry
    /// </summary>
    internal enum LogLevel
    {
        /// <summary>
        /// Diagnostic detail; left out of the log
        /// </summary>
        Debug,

        /// <summary>
        /// A step of the client's execution
        /// </summary>
        Info,

        /// <summary>
        /// A failure that stops the client's execution
        /// </summary>
        Error
    }
}
