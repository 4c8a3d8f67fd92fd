// Stands in for the master-data common service with its feature settings contract (the features are the appSettings
// entries whose key starts with "Feature.", e.g. "Feature.EXTRA_LARGE_PRINT_SIZE", answered locally) and for the batch
// print service's item states.
using System.Collections.Generic;
using System.Configuration;
using MELRILIX.Pfx.MDS.DataContracts;

namespace MELRILIX.Pfx.MDS.DataContracts
{
    public class FeatureSetting
    {
        public string FeatureCode { get; set; }

        public string FeatureValue { get; set; }
    }

    public class FeatureCollection : List<FeatureSetting>
    {
    }
}

namespace MELRILIX.Pfx.MDS.Service.Common
{
    public class CommonService
    {
        public const string FeaturePrefix = "Feature.";

        public FeatureCollection GetAllFeatureSettings()
        {
            var features = new FeatureCollection();
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
            {
                if (key.StartsWith(FeaturePrefix))
                {
                    features.Add(new FeatureSetting { FeatureCode = key.Substring(FeaturePrefix.Length), FeatureValue = ConfigurationManager.AppSettings[key] });
                }
            }

            return features;
        }
    }
}

namespace MELRILIX.Pfx.ProdProc.Common
{
    /// <summary>The batch print service's item states.</summary>
    public static class BatchItemStatus
    {
        public const string InProcess = "InProcess";
        public const string Complete = "Complete";
        public const string Error = "Error";
    }
}
