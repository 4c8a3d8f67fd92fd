using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// Fixed names and paths of the print module, its process-wide print switches, and small
    /// helpers the jobs share (log identifiers, memory use, file extensions).
    /// </summary>
    public static class ConstantData
    {
        /// <summary>appSettings key of the Document publisher's registry path (32-bit Windows).</summary>
        public const string DOCUMENT_APP_CONFIG_KEY = "DocumentInstallRegistryKey";

        /// <summary>appSettings key of the Document publisher's registry path (64-bit Windows).</summary>
        public const string DOCUMENT_APP_CONFIG_KEYWOW6432 = "DocumentInstallRegistryKeyWow6432";

        /// <summary>appSettings key of the Engagement publisher's registry path.</summary>
        public const string ENGAGEMENT_APP_CONFIG_KEY = "EngagementInstallRegistryKey";

        /// <summary>appSettings key: "true" logs how long correspondence content took to generate.</summary>
        public const string LogCorrespondenceDurationSetting = "LogCorrespondenceContentGenerationDuration";

        /// <summary>Registry path (under the local machine) whose presence means the Document publisher is installed.</summary>
        public const string DOCUMENT_INSTALL_REGISTRY_KEY = @"SOFTWARE\MELRILIX\Document";

        public const string DOCUMENT_INSTALL_REGISTRY_KEY_WOW6432 = @"SOFTWARE\Wow6432Node\MELRILIX\Document";

        /// <summary>Registry path (under the current user) whose presence means the Engagement publisher is installed.</summary>
        public const string ENGAGEMENT_INSTALL_REGISTRY_KEY = @"SOFTWARE\MELRILIX\Engagement";

        /// <summary>Folder, inside a return's folder, of its Lite cache.</summary>
        public const string PRINTLITE_CACHE_FILE_PATH = "PrintLite";

        /// <summary>Text printed on PDF cover sheets when the caution option is on.</summary>
        public const string CautionMessagePdf = "CAUTION: This PDF is a copy of the return for your records. Do not file this copy.";

        /// <summary>Cache folder of correspondence letters (one folder per return).</summary>
        public static string CORRESPONDENCE_CACHE_PATH
        {
            get { return Path.Combine(PrintCacheManager.CacheRoot, "Correspondence"); }
        }

        /// <summary>Cache folder of external objects (one folder per return).</summary>
        public static string EXTERNAL_OBJECTS_CACHE_PATH
        {
            get { return Path.Combine(PrintCacheManager.CacheRoot, "ExternalObjects"); }
        }

        /// <summary>True once a job prints through the Lite pipeline.</summary>
        public static bool IsLitePrinting { get; set; }

        /// <summary>True while a report is written straight to PDF.</summary>
        public static bool IsPDFSharpPrinting { get; set; }

        /// <summary>True while the current output goes to a PDF file.</summary>
        public static bool IsPdfPrintDestination { get; set; }

        /// <summary>True when the X-out (strike-through) formatting is chosen.</summary>
        public static bool IsXoutSelected { get; set; }

        /// <summary>Identifies a return in the log: its client ID and return GUID.</summary>
        public static string GetReturnIDForLogging(IReturn taxReturn)
        {
            if (taxReturn == null)
            {
                return string.Empty;
            }

            string clientId = taxReturn.ReturnInfo == null ? string.Empty : taxReturn.ReturnInfo.GetClientID();
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", clientId, taxReturn.ReturnGUID);
        }

        /// <summary>The process's working set, e.g. "182.4 MB".</summary>
        public static string GetMemoryUsedByCurrentProcess()
        {
            using (Process process = Process.GetCurrentProcess())
            {
                return string.Format(CultureInfo.InvariantCulture, "{0:0.0} MB", process.WorkingSet64 / (1024.0 * 1024.0));
            }
        }

        public static bool LogCorrespondceContentGenerationDurationEnabled()
        {
            bool enabled;
            return bool.TryParse(ConfigurationManager.AppSettings[LogCorrespondenceDurationSetting], out enabled) && enabled;
        }

        /// <summary><paramref name="fileName"/> ending in <paramref name="extension"/> (compared without case), appended when missing.</summary>
        public static string VerifyAndAppendFileExtensionIfMissing(string fileName, string extension)
        {
            return fileName.EndsWith(extension, StringComparison.OrdinalIgnoreCase) ? fileName : fileName + extension;
        }
    }
}
