using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MELRILIX.Print.Common.Classes;

namespace MELRILIX.Print.Core
{
    /// <summary>
    /// The watermarks print settings can choose, by key (a GUID): read once from the watermark
    /// list (Watermarks.xml beside the assembly, or the file the appSettings entry "Watermarks"
    /// names) and kept in the print cache. Keys match in any case.
    /// </summary>
    public static class WatermarkHelper
    {
        /// <summary>appSettings key of the watermark list file.</summary>
        public const string WatermarksSetting = "Watermarks";

        /// <summary>Print cache key of the loaded watermarks.</summary>
        public const string CacheKey = "PrintWatermarks";

        public static string WatermarksPath
        {
            get
            {
                string configured = ConfigurationManager.AppSettings[WatermarksSetting];
                return string.IsNullOrWhiteSpace(configured)
                    ? Path.Combine(Path.GetDirectoryName(typeof(WatermarkHelper).Assembly.Location), "Watermarks.xml")
                    : configured;
            }
        }

        /// <summary>The watermark texts by key.</summary>
        public static Dictionary<string, string> GetWaterMarksFromCache()
        {
            Dictionary<string, string> watermarks = PrintCacheManager.GetDataFromCache<Dictionary<string, string>>(CacheKey);
            if (watermarks == null)
            {
                watermarks = XDocument.Load(WatermarksPath).Root.Elements("Watermark")
                    .ToDictionary(w => (string)w.Attribute("id"), w => (string)w.Attribute("text"), StringComparer.OrdinalIgnoreCase);
                PrintCacheManager.LoadDataIntoCache(CacheKey, watermarks);
            }
            return watermarks;
        }
    }
}
