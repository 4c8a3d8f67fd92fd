using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Threading;

namespace MELRILIX.Print.ExceptionHandle
{
    /// <summary>
    /// Writes the print module's log: exceptions, warnings and trace messages, one line each (an
    /// exception with its stack), to the file the appSettings entry "PrintLogFile" names, by
    /// default "PrintLogs/Printing.log" under the temp folder. A log that cannot be written is
    /// skipped, so logging never stops a print job.
    /// </summary>
    public static class LoggingHelper
    {
        /// <summary>appSettings key of the log file path.</summary>
        public const string LogFileSetting = "PrintLogFile";

        private static readonly object SyncRoot = new object();

        /// <summary>The log file in use.</summary>
        public static string LogFilePath
        {
            get
            {
                string configured = ConfigurationManager.AppSettings[LogFileSetting];
                return string.IsNullOrWhiteSpace(configured)
                    ? Path.Combine(Path.GetTempPath(), "PrintLogs", "Printing.log")
                    : configured;
            }
        }

        /// <summary>Logs an exception with its stack; <paramref name="source"/> names where it was caught.</summary>
        public static void LogException(Exception exception, string source)
        {
            Write("ERROR", source, exception.ToString());
        }

        /// <summary>
        /// Logs an exception the caller recovers from. Each inner exception of an
        /// <see cref="AggregateException"/> gets its own entry.
        /// </summary>
        public static void LogExceptionAndContine(Exception exception, string source)
        {
            AggregateException aggregate = exception as AggregateException;
            if (aggregate == null)
            {
                Write("ERROR", source, exception.ToString());
                return;
            }

            foreach (Exception inner in aggregate.Flatten().InnerExceptions)
            {
                Write("ERROR", source, inner.ToString());
            }
        }

        /// <summary>Logs a failure that only skips one item (a form, a page): its message, not its stack.</summary>
        public static void LogWarning(Exception exception, string source)
        {
            Write("WARN", source, exception.GetType().Name + ": " + exception.Message);
        }

        /// <summary>Logs a progress message; <paramref name="identifier"/> is usually the return being printed.</summary>
        public static void LogTraceMessageOnly(string identifier, string message)
        {
            Write("TRACE", identifier, message);
        }

        private static void Write(string level, string source, string text)
        {
            string line = string.Format(
                CultureInfo.InvariantCulture,
                "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}] {3}: {4}{5}",
                DateTime.Now,
                level,
                Thread.CurrentThread.ManagedThreadId,
                source,
                text,
                Environment.NewLine);
            string path = LogFilePath;
            lock (SyncRoot)
            {
                try
                {
                    string folder = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }

                    File.AppendAllText(path, line);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
