using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MELRILIX.Print.FxControlLibrary.Lite.Utils
{
    /// <summary>
    /// Finds TrueType files for the font families of the layouts in the system font folders
    /// (Windows fonts, /usr/share/fonts, /usr/local/share/fonts). Families are matched by kind:
    /// Courier and other fixed-pitch names take a monospaced font, Times and serif names a serif
    /// font, every other name a sans-serif font. On Linux the DejaVu (fonts-dejavu-core) or
    /// Liberation (fonts-liberation) fonts serve.
    /// </summary>
    public static class FontFileLocator
    {
        private static readonly string[] _monospaced = { "cour.ttf", "LiberationMono-Regular.ttf", "DejaVuSansMono.ttf", "FreeMono.ttf" };
        private static readonly string[] _monospacedBold = { "courbd.ttf", "LiberationMono-Bold.ttf", "DejaVuSansMono-Bold.ttf", "FreeMonoBold.ttf" };
        private static readonly string[] _serif = { "times.ttf", "LiberationSerif-Regular.ttf", "DejaVuSerif.ttf", "FreeSerif.ttf" };
        private static readonly string[] _serifBold = { "timesbd.ttf", "LiberationSerif-Bold.ttf", "DejaVuSerif-Bold.ttf", "FreeSerifBold.ttf" };
        private static readonly string[] _sans = { "arial.ttf", "LiberationSans-Regular.ttf", "DejaVuSans.ttf", "FreeSans.ttf" };
        private static readonly string[] _sansBold = { "arialbd.ttf", "LiberationSans-Bold.ttf", "DejaVuSans-Bold.ttf", "FreeSansBold.ttf" };

        private static readonly Lazy<Dictionary<string, string>> _files = new Lazy<Dictionary<string, string>>(IndexFontFiles);

        /// <summary>
        /// The TrueType file for the family and weight; a regular face when the family has no bold
        /// file (bold is then false on return). Throws when no TrueType font is installed.
        /// </summary>
        public static string Find(string familyName, ref bool bold)
        {
            string family = (familyName ?? string.Empty).ToLowerInvariant();
            string[] regular = _sans;
            string[] boldFaces = _sansBold;
            if (family.Contains("courier") || family.Contains("mono") || family.Contains("console") || family.Contains("consolas"))
            {
                regular = _monospaced;
                boldFaces = _monospacedBold;
            }
            else if (family.Contains("times") || family.Contains("serif") && !family.Contains("sans") || family.Contains("georgia"))
            {
                regular = _serif;
                boldFaces = _serifBold;
            }

            string path = bold ? FirstInstalled(boldFaces) : null;
            if (path == null)
            {
                bold = false;
                path = FirstInstalled(regular) ?? FirstInstalled(_sans) ?? _files.Value.Values.OrderBy(p => p, StringComparer.Ordinal).FirstOrDefault();
            }
            if (path == null)
            {
                throw new InvalidOperationException("No TrueType font is installed (Linux: install fonts-dejavu-core or fonts-liberation).");
            }
            return path;
        }

        private static string FirstInstalled(IEnumerable<string> fileNames)
        {
            foreach (string fileName in fileNames)
            {
                string path;
                if (_files.Value.TryGetValue(fileName, out path))
                {
                    return path;
                }
            }
            return null;
        }

        private static Dictionary<string, string> IndexFontFiles()
        {
            Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            List<string> folders = new List<string>
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                "/usr/share/fonts",
                "/usr/local/share/fonts",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts")
            };
            foreach (string folder in folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)))
            {
                foreach (string file in Directory.EnumerateFiles(folder, "*.ttf", SearchOption.AllDirectories))
                {
                    string name = Path.GetFileName(file);
                    if (!files.ContainsKey(name))
                    {
                        files.Add(name, file);
                    }
                }
            }
            return files;
        }
    }
}
