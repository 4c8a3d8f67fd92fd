// Stands in for the tax library's log helper: warnings go to the trace listeners.
using System;
using System.Diagnostics;

namespace MELRILIX.Tax.Library.Shared
{
    public static class LogHelper
    {
        public static void LogWarning(string message)
        {
            Trace.TraceWarning(message);
        }

        public static void LogWarning(string message, Exception exception)
        {
            Trace.TraceWarning(message + ": " + exception.Message);
        }

        public static void LogWarning(string message, string category, Exception exception)
        {
            Trace.TraceWarning(message + " (" + category + "): " + exception.Message);
        }
    }
}
