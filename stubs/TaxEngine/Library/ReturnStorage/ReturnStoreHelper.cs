// Stands in for the tax library's return store helpers: the store is a folder tree under the appSettings entry "ReturnStoreRoot" (default "ReturnStore" under the temp folder).
using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;

namespace MELRILIX.Tax.Library.ReturnStorage.ReturnSource
{
    public static class ReturnStoreHelper
    {
        public const string StoreTypeSetting = "ReturnStoreType";

        /// <summary>The store's type, the appSettings entry "ReturnStoreType" (default "Local"); a local store has no sub-path.</summary>
        public static string GetReturnStoreType(out string subReturnStorePath)
        {
            subReturnStorePath = string.Empty;
            return ConfigurationManager.AppSettings[StoreTypeSetting] ?? "Local";
        }

        /// <summary>The tax year a return URI starts with (e.g. "2024" of "2024I\SAMPLE001.rtn"); empty when it starts with none.</summary>
        public static string TryGetYear(string returnUri)
        {
            Match year = Regex.Match(returnUri ?? string.Empty, @"^\d{4}");
            return year.Success ? year.Value : string.Empty;
        }
    }

    public static class RTNStoreHelper
    {
        public const string StoreRootSetting = "ReturnStoreRoot";

        public static string StoreRoot
        {
            get { return ConfigurationManager.AppSettings[StoreRootSetting] ?? Path.Combine(Path.GetTempPath(), "ReturnStore"); }
        }

        /// <summary>The folder of a store's returns of a year: root\type\year\sub-path\folder.</summary>
        public static string GetReturnStorePathEx(string storeType, string year, string subPath, string folder)
        {
            return Path.Combine(StoreRoot, storeType, year, subPath, folder);
        }
    }
}
