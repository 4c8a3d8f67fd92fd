using System;
using System.Globalization;
using System.IO;
using System.Text;
using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.Shared;
using Microsoft.Practices.CompositeUI;

namespace MELRILIX.Print.Settings.Classes
{
    /// <summary>
    /// Names of the files the print jobs write: the return's base name, extensions by destination,
    /// cleaning for file systems, K-1 package files, publisher document names, renamed copies of
    /// read-only targets, and the key the print settings are kept under.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>Placeholder in a file name template that is replaced by the print object's short name.</summary>
        public const string PrintObjectNamePlaceholder = "PrintObjectName";

        /// <summary>Named property of the return that holds its version.</summary>
        public const string ReturnVersionProperty = "ReturnVersion";

        /// <summary>Characters no file name may hold on any supported file system.</summary>
        internal static readonly char[] InvalidFileNameChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        /// <summary>
        /// The return's base name: tax year and product, client ID and version, e.g.
        /// "2023I SMITH/01 V1". The client ID is raw; callers clean the final name.
        /// </summary>
        public static string GetFileName(IReturn taxReturn)
        {
            ITaxSystemInfo taxSystem = taxReturn.ReturnInfo.TaxSystemInfo;
            return string.Format(CultureInfo.InvariantCulture, "{0}{1} {2} V{3}",
                taxSystem.Year, taxSystem.ShortCode, taxReturn.ReturnInfo.GetClientID(), GetReturnVersion(taxReturn));
        }

        /// <summary>The return's base name followed by a space and <paramref name="suffix"/>.</summary>
        public static string GetFileName(IReturn taxReturn, string suffix)
        {
            return GetFileName(taxReturn) + " " + suffix;
        }

        /// <summary>The return's version (its "ReturnVersion" named property); "1" when the return does not say.</summary>
        public static string GetReturnVersion(IReturn taxReturn)
        {
            object version = taxReturn.GetNamedProperty(ReturnVersionProperty);
            return version == null || string.IsNullOrWhiteSpace(version.ToString()) ? "1" : version.ToString().Trim();
        }

        /// <summary>
        /// Makes a name (usually holding a client ID) safe as a file name: characters a file name
        /// may not hold become "_", runs of white space become one space, and leading or trailing
        /// spaces and trailing dots are removed.
        /// </summary>
        public static string GetCleansedClientIDForFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            StringBuilder cleaned = new StringBuilder(fileName.Length);
            bool lastWasSpace = false;
            foreach (char c in fileName)
            {
                if (char.IsWhiteSpace(c))
                {
                    if (!lastWasSpace)
                    {
                        cleaned.Append(' ');
                    }

                    lastWasSpace = true;
                    continue;
                }

                cleaned.Append(char.IsControl(c) || Array.IndexOf(InvalidFileNameChars, c) >= 0 ? '_' : c);
                lastWasSpace = false;
            }

            return cleaned.ToString().Trim().TrimEnd('.').TrimEnd();
        }

        /// <summary>
        /// The file extension of a print destination: ".pdf", ".xps" or ".tiff" for "PDF", "XPS"
        /// or "TIFF" (also as "Printer and ..."); empty for printers, fax and document imagers.
        /// </summary>
        public static string GetFileExtn(string printDestination)
        {
            string destination = (printDestination ?? string.Empty).Trim();
            const string printerAnd = "Printer and ";
            if (destination.StartsWith(printerAnd, StringComparison.OrdinalIgnoreCase))
            {
                destination = destination.Substring(printerAnd.Length).Trim();
            }

            switch (destination.ToUpperInvariant())
            {
                case "PDF":
                    return ".pdf";
                case "XPS":
                    return ".xps";
                case "TIFF":
                    return ".tiff";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// File name of one K-1 package: the name template (its placeholder replaced by "K1P"), or
        /// the return's base name with "K1P" when there is no template, then the partner's name
        /// and the extension. E.g. "2023P ACME V1 K1P Jane Doe.pdf".
        /// </summary>
        public static string GetSeperateK1FileName(IReturn taxReturn, string partnerName, string fileName, string extension)
        {
            string baseName = string.IsNullOrWhiteSpace(fileName)
                ? GetFileName(taxReturn, "K1P")
                : fileName.Replace(PrintObjectNamePlaceholder, "K1P");
            return baseName + " " + partnerName + extension;
        }

        /// <summary>
        /// Name of a published document: tax year and product, client ID and document type, e.g.
        /// "2023I SMITH01 Accountant". It leaves out the version, so each publish of the return
        /// updates the same document.
        /// </summary>
        public static string GetPublisherDocName(IReturn taxReturn, string documentType)
        {
            ITaxSystemInfo taxSystem = taxReturn.ReturnInfo.TaxSystemInfo;
            return string.Format(CultureInfo.InvariantCulture, "{0}{1} {2} {3}",
                taxSystem.Year, taxSystem.ShortCode, taxReturn.ReturnInfo.GetClientID(), documentType).Trim();
        }

        /// <summary>
        /// A new name, without folder or extension, for output whose target file could not be
        /// written: the old name followed by " (n)", with the first n for which no file of that
        /// name and the settings' extension exists in <paramref name="folder"/>.
        /// </summary>
        public static string GenerateFileNameForReadOnlyFiles(string outputFile, PrintObjectSettings printSettings, string folder)
        {
            string extension = Path.GetExtension(printSettings.PathFileName);
            string baseName = Path.GetFileNameWithoutExtension(outputFile);
            for (int n = 1; ; n++)
            {
                string candidate = string.Format(CultureInfo.InvariantCulture, "{0} ({1})", baseName, n);
                if (!File.Exists(Path.Combine(folder, candidate + extension)))
                {
                    return candidate;
                }
            }
        }

        /// <summary>Key of a print item's settings in a work item's state; settings are kept per work item and item name.</summary>
        public static string GetPrintSettingsCacheKey(string printItemName, WorkItem workItem)
        {
            return string.Format(CultureInfo.InvariantCulture, "PrintSettings:{0}:{1}", workItem.ID, printItemName);
        }
    }
}
