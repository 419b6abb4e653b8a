using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace Microsoft.DVP
{
    /// <summary>
    /// This class is a helper for Logging
    /// </summary>
    /// <remarks>
    /// Log output is written through the "Trace" listeners.  Log writers
    /// flush their connection to a log file after every use, preventing
    /// the possibility that we will lose log data should a critical
    /// failure occur that would not give us a chance to flush logs or
    /// clean up file connections. The drawback is that this makes
    /// logging noticeably slower.
    /// </remarks>
    internal static class Logger
    {
        /// <summary>
        /// Creates a file-based log that receives trace information related
        /// to the DVP client's execution
        /// </summary>
        /// <param name="LogFilePath">Path to where the log file should be saved</param>
        public static void AddLogfileWriter(string LogFilePath)
        {
            Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(LogFilePath));
            Trace.AutoFlush = true;
        }

        /// <summary>
        /// Discontinues any log files that have been created
        /// related to the DVP client's execution
        /// </summary>
        /// <remarks>
        /// This function should be called whenever the execution time of the DVP code
        /// most likely is about to end.
        /// </remarks>
        public static void StopLogWriters()
        {
            List<TextWriterTraceListener> listenersToRemove = new List<TextWriterTraceListener>();


            for (int i = 0; i < Trace.Listeners.Count; i++)
            {
                if (Trace.Listeners[i].GetType() == typeof(TextWriterTraceListener))
                {
                    listenersToRemove.Add((TextWriterTraceListener)Trace.Listeners[i]);
                }
            }

            foreach (TextWriterTraceListener listener in listenersToRemove)
            {
                listener.Flush();
                listener.Writer.Flush();
                listener.Writer.Close();
                listener.Writer.Dispose();
                listener.Close();
                listener.Dispose();

                Trace.Listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Writes an entry is the log
        /// </summary>
        /// <param name="LogString">Log line</param>
        /// <param name="logLevel">Designation of importance of log line</param>
        /// <param name="sourceFilePath">
        /// (This value is set by the compiler by using metadata fed to this function)
        /// Path within source fileset where function was defined.
        /// </param>
        /// <param name="sourceLineNumber">
        /// (This value is set by the compiler by using metadata fed to this function)
        /// Line number within source file where function was defined.
        /// </param>
        public static void WriteEntry(string LogString, LogLevel logLevel, [CallerFilePath]string sourceFilePath = "", [CallerLineNumber]int sourceLineNumber = 0)
        {
            string LogFilePrefix = string.Format(Utilities.GetFormatProvider(),"[{0}:{1}]",Path.GetFileName(sourceFilePath), sourceLineNumber).PadRight(30,' ') +
                                   string.Format(Utilities.GetFormatProvider(), "[{0}]: " ,logLevel).PadLeft(12,' ');                  

            if (logLevel != LogLevel.Debug) {
                Trace.WriteLine(LogFilePrefix + LogString);
            }
        }

        /// <summary>
        /// Writes exception information to the log
        /// </summary>
        /// <param name="ex">Exception that should be shown in the log</param>
        public static void WriteException(Exception ex)
        {
            Trace.WriteLine("************ Exception Information *************\n");
            Trace.Indent();
            if (ex == null)
            {
                Trace.WriteLine("[Exception object is null]");
            }
            else
            {
                _WriteException(ex);
            }
            Trace.Unindent();
            Trace.WriteLine("************************************************\n");
        }

        /// <summary>
        /// Internal recursive function that helps to write exception log information
        /// </summary>
        /// <param name="ex">Exception data to write to log</param>
        private static void _WriteException(Exception ex)
        {
            Trace.WriteLine(string.Format(Utilities.GetFormatProvider(), "Message:  {0}\n", ex.Message));
            
            Trace.WriteLine(string.Format(Utilities.GetFormatProvider(), "Source:  {0}\n", ex.Source));
            
            Trace.WriteLine(string.Format(Utilities.GetFormatProvider(), "HResult: 0x{0:X}\n", ex.HResult));

            Trace.WriteLine("Stack:");
            Trace.Indent();
            Trace.Indent();

            if (ex.StackTrace == null)
            {
                Trace.WriteLine("[Stack is unavailable]");
            }
            else {
                foreach (string stackItem in ex.StackTrace.Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
                {                    
                    Trace.WriteLine(stackItem.Trim());
                }
            }

            Trace.Unindent();
            Trace.Unindent();

            if (ex.InnerException != null)
            {
                Trace.WriteLine("There is an inner exception:\n");
                Trace.Indent();
                _WriteException(ex.InnerException);
                Trace.Unindent();
            }

        }
    }
}
