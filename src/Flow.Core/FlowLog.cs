/*
 * Appends timestamped lines to a shared log file in the temp folder. One lock serialises all
 * writes, and each line is flushed as it is written.
 */
using System;
using System.IO;

namespace Flow.Core
{
    public enum Severity { Debug, Info, Error }

    /// <summary>
    /// Writes Flow's log to Flow.log in the temp folder.
    /// </summary>
    public static class FlowLog
    {
        private static readonly object logLock = new object();
        /// <summary>
        /// The static fields open the file the first time the class is used. Append creates the
        /// file if it is missing, and ReadWrite sharing lets other readers and writers open it
        /// meanwhile.
        /// </summary>
        private static readonly FileStream file = new FileStream(Path.Combine(Path.GetTempPath(), "Flow.log"), FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
        private static readonly StreamWriter writer = new StreamWriter(file);

        public static void Log(string source, Severity severity, string text)
        {
            Log(source, severity, text, null);
        }

        public static void Log(string source, Severity severity, Exception ex)
        {
            Log(source, severity, null, ex);
        }

        public static void Log(string source, Severity severity, string text, Exception ex)
        {
            lock (logLock)
            {
                // Each line holds the local time to the millisecond, then severity, source, text
                // and exception. A null text or exception prints as empty.
                writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}: {3} {4}", DateTime.Now, severity, source, text, ex);
                writer.Flush();
            }
        }

        /// <summary>
        /// Makes sure that the whole log is on disk.
        /// </summary>
        public static void SaveOnExit()
        {
            lock (logLock)
            {
                writer.Flush();
                // Flush(true) asks the operating system to write its buffers through to disk as
                // well.
                file.Flush(true);
            }
        }
    }
}
