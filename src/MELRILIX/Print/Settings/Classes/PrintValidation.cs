using System.IO;
using MELRILIX.Print.Entities;

namespace MELRILIX.Print.Settings.Classes
{
    /// <summary>
    /// Checks the output path a user (or the print server) gave before a file is written, and
    /// repairs one that cannot be used.
    /// </summary>
    public class PrintValidation
    {
        /// <summary>True for a rooted path with a file name that holds no character a file name may not hold.</summary>
        public bool IsValidFullPath(string pathFileName)
        {
            if (string.IsNullOrWhiteSpace(pathFileName) || pathFileName.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }

            string fileName = Path.GetFileName(pathFileName);
            return Path.IsPathRooted(pathFileName)
                && !string.IsNullOrWhiteSpace(fileName)
                && fileName.IndexOfAny(FileUtils.InvalidFileNameChars) < 0;
        }

        /// <summary>
        /// Repairs the settings' output path: the file name is cleaned (or, when empty, made from
        /// the description), and a folder that is missing or not rooted becomes the temp folder.
        /// </summary>
        public PrintObjectSettings FixFullPathFileName(PrintObjectSettings printSettings)
        {
            string path = printSettings.PathFileName ?? string.Empty;
            int cut = path.LastIndexOfAny(new[] { '\\', '/' });
            string folder = cut >= 0 ? path.Substring(0, cut) : string.Empty;
            string fileName = FileUtils.GetCleansedClientIDForFileName(cut >= 0 ? path.Substring(cut + 1) : path);
            if (fileName.Length == 0)
            {
                fileName = FileUtils.GetCleansedClientIDForFileName(printSettings.Description);
            }

            if (folder.Length == 0 || !Path.IsPathRooted(folder) || folder.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                folder = Path.GetTempPath();
            }

            printSettings.PathFileName = Path.Combine(folder, fileName);
            return printSettings;
        }
    }
}
