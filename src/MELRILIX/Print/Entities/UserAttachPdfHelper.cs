using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// Rules for PDFs the user attached to the return: from which tax year they print, in which
    /// copies of the entire return, and how their cache files are named.
    /// </summary>
    public static class UserAttachPdfHelper
    {
        /// <summary>First tax year whose returns can carry user-attached PDFs.</summary>
        public const int FirstTaxYear = 2018;

        /// <summary>Longest full path the cache files may have (the Windows limit, less one).</summary>
        public const int MaxPathLength = 259;

        private static readonly char[] InvalidFileNameChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|', ';' };

        public static bool AllowUserAttachPdfByTaxYear(int taxYear)
        {
            return taxYear >= FirstTaxYear;
        }

        public static bool AllowUserAttachPdfByIReturn(IReturn taxReturn)
        {
            return taxReturn != null && AllowUserAttachPdfByTaxYear(taxReturn.ReturnInfo.TaxSystemInfo.Year);
        }

        /// <summary>Identifies the return in the log.</summary>
        public static string GetReturnIdentifier(IReturn taxReturn)
        {
            return ConstantData.GetReturnIDForLogging(taxReturn);
        }

        /// <summary>
        /// True when the entire return's settings include user-attached PDFs (the option is
        /// selected) and the copy is one of the return's own copies. The K-1 copy, which goes to
        /// partners, never carries them.
        /// </summary>
        public static bool IncludeUserAttachPdfInEntireReturnByCopyType(EntireReturnPrintSettings settings, CopyTypeOptions copyType)
        {
            if (settings == null || !settings.UserAttachPdfSelected)
            {
                return false;
            }

            return copyType == CopyTypeOptions.Accountant
                || copyType == CopyTypeOptions.Government
                || copyType == CopyTypeOptions.Client
                || copyType == CopyTypeOptions.Prepared;
        }

        /// <summary>The attachment id (or "id;file" name) made usable as a file name: characters a file name may not hold become "_".</summary>
        public static string SanitzeAttachId(string attachId)
        {
            if (string.IsNullOrEmpty(attachId))
            {
                return string.Empty;
            }

            return new string(attachId.Select(c => Array.IndexOf(InvalidFileNameChars, c) >= 0 || char.IsControl(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// A path no longer than <see cref="MaxPathLength"/>: a longer file name is cut and ends
        /// in a short hash of the full name, so different long names stay different. The folder
        /// and extension are kept.
        /// </summary>
        public static string TryShortenLongFileName(string path)
        {
            if (string.IsNullOrEmpty(path) || path.Length <= MaxPathLength)
            {
                return path;
            }

            string folder = Path.GetDirectoryName(path) ?? string.Empty;
            string extension = Path.GetExtension(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string hash = ShortHash(name);
            int room = MaxPathLength - folder.Length - 1 - extension.Length - hash.Length - 1;
            if (room <= 0)
            {
                return path;
            }

            return Path.Combine(folder, name.Substring(0, Math.Min(room, name.Length)) + "_" + hash + extension);
        }

        private static string ShortHash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] digest = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(digest, 0, 4).Replace("-", string.Empty);
            }
        }
    }
}
