using System;
using System.Configuration;
using System.Threading;
using MELRILIX.Print.ExceptionHandle;

namespace MELRILIX.Print.ShellServices
{
    /// <summary>
    /// The print module's exception policy. Every exception handed in is logged; the result tells
    /// the caller whether to rethrow it. Critical runtime failures are always rethrown. Any other
    /// exception is handled here, so one failing form or report does not stop the print job,
    /// unless the appSettings entry "PrintRethrowExceptions" is "true".
    /// </summary>
    public static class PrintExceptionHelper
    {
        /// <summary>appSettings key: "true" rethrows every handled exception.</summary>
        public const string RethrowSetting = "PrintRethrowExceptions";

        /// <summary>An exception the code anticipated (service, file or data errors). True: rethrow.</summary>
        public static bool HandleApplicationException(Exception exception)
        {
            LoggingHelper.LogException(exception, "Print application exception");
            return MustRethrow(exception);
        }

        /// <summary>An exception nobody anticipated. True: rethrow.</summary>
        public static bool HandleUnHandledException(Exception exception)
        {
            LoggingHelper.LogException(exception, "Print unhandled exception");
            return MustRethrow(exception);
        }

        private static bool MustRethrow(Exception exception)
        {
            bool rethrowAll;
            bool.TryParse(ConfigurationManager.AppSettings[RethrowSetting], out rethrowAll);
            return rethrowAll || IsCritical(exception);
        }

        private static bool IsCritical(Exception exception)
        {
            return exception is OutOfMemoryException
                || exception is StackOverflowException
                || exception is AccessViolationException
                || exception is ThreadAbortException
                || exception is InvalidProgramException;
        }
    }
}
