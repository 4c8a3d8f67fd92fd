using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Common.Classes
{
    /// <summary>
    /// The print caches: a folder per return for the Lite documents (under the root the appSettings
    /// entry "PrintCacheRoot" names, by default "PrintCache" under the temp folder), and an
    /// in-memory cache, shared by the process, of prepared data and documents by key.
    /// </summary>
    public static class PrintCacheManager
    {
        /// <summary>appSettings key of the cache root folder.</summary>
        public const string CacheRootSetting = "PrintCacheRoot";

        private static readonly ConcurrentDictionary<string, object> _cache = new ConcurrentDictionary<string, object>();

        /// <summary>The folder all print caches are kept under.</summary>
        public static string CacheRoot
        {
            get
            {
                string configured = ConfigurationManager.AppSettings[CacheRootSetting];
                return string.IsNullOrWhiteSpace(configured) ? Path.Combine(Path.GetTempPath(), "PrintCache") : configured;
            }
        }

        /// <summary>
        /// The return's Lite cache folder (named by its return GUID), created if missing. It ends
        /// with a directory separator, because callers append file names to it directly.
        /// </summary>
        public static string GetReturnSpecificPrintLiteCachePath(IReturn taxReturn)
        {
            string folder = Path.Combine(CacheRoot, taxReturn.ReturnGUID);
            Directory.CreateDirectory(folder);
            return folder + Path.DirectorySeparatorChar;
        }

        /// <summary>Keeps <paramref name="data"/> under <paramref name="key"/>, replacing what was there.</summary>
        public static void LoadDataIntoCache(string key, object data)
        {
            _cache[key] = data;
        }

        /// <summary>The data kept under <paramref name="key"/>; null when there is none or it is not a <typeparamref name="T"/>.</summary>
        public static T GetDataFromCache<T>(string key) where T : class
        {
            object data;
            return _cache.TryGetValue(key, out data) ? data as T : null;
        }

        /// <summary>Keeps a built document under its cache key, so it can be reused in this session.</summary>
        public static void CacheFixedDocument(Element document, string key)
        {
            _cache[key] = document;
        }
    }
}
