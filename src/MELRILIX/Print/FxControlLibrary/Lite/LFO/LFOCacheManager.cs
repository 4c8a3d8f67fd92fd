using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.IO;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.FxControlLibrary.Lite.LFO
{
    /// <summary>
    /// The print-lite cache of a return: processed documents (lite files) and the bytes of outside
    /// files (letters, attachments, images) kept while a return is printed and between prints.
    /// Keys are full paths in the return's print-lite cache folder, built by the callers from
    /// PrintCacheManager.GetReturnSpecificPrintLiteCachePath, so entries are per return; they also
    /// work without a loaded return (printing from lite files).
    /// A document is stored as a lite file at its key; data is stored beside its key as
    /// "&lt;key&gt;.lfo", so the file the data came from may be deleted or still be open.
    /// </summary>
    public static class LFOCacheManager
    {
        /// <summary>Extension of the file holding data cached under a key.</summary>
        public const string DataExtension = ".lfo";

        private static readonly object _sync = new object();

        public static void CacheDocument(IReturn returnObject, string key, Element element)
        {
            lock (_sync)
            {
                EnsureFolder(key);
                using (FileStream stream = new FileStream(key, FileMode.Create, FileAccess.Write))
                {
                    LiteModelSerializer.Serialize(element, stream);
                }
            }
        }

        public static T GetDocument<T>(IReturn returnObject, string key) where T : Element
        {
            lock (_sync)
            {
                if (string.IsNullOrEmpty(key) || !File.Exists(key))
                {
                    return null;
                }
                using (FileStream stream = File.OpenRead(key))
                {
                    return LiteModelSerializer.Deserialize(stream) as T;
                }
            }
        }

        public static void CacheData(IReturn returnObject, string key, byte[] data)
        {
            lock (_sync)
            {
                EnsureFolder(key);
                File.WriteAllBytes(key + DataExtension, data);
            }
        }

        /// <summary>The bytes cached with CacheData under the key, or null.</summary>
        public static byte[] GetData(IReturn returnObject, string key)
        {
            lock (_sync)
            {
                if (string.IsNullOrEmpty(key) || !File.Exists(key + DataExtension))
                {
                    return null;
                }
                return File.ReadAllBytes(key + DataExtension);
            }
        }

        /// <summary>True when a document or data is cached under the key.</summary>
        public static bool DocumentExists(IReturn returnObject, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            lock (_sync)
            {
                return File.Exists(key + DataExtension) || File.Exists(key);
            }
        }

        /// <summary>
        /// Gives the form the name of its lite file (the file name of its cache key), when the form
        /// has a document and a key.
        /// </summary>
        public static void BundleForm(IReturn returnObject, IPrintForm printForm, Element element, string cacheKey, string maskCacheKey = null)
        {
            if (string.IsNullOrEmpty(cacheKey) || element == null)
            {
                return;
            }
            printForm.LiteFileName = Path.GetFileName(cacheKey);
        }

        private static void EnsureFolder(string key)
        {
            string folder = Path.GetDirectoryName(key);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }
    }
}
