// Stands in for the tax library's feature settings: a return is a large print when its print size is above the appSettings entry "LargePrintThreshold" (default 5000).
using System.Configuration;

namespace MELRILIX.Tax.Library.Shared.FeatureManager
{
    public class FeatureSettingsManager
    {
        public const string LargePrintThresholdSetting = "LargePrintThreshold";

        private static readonly FeatureSettingsManager _instance = new FeatureSettingsManager();

        public static FeatureSettingsManager Instance
        {
            get { return _instance; }
        }

        public bool IsLargePrint(long printSize)
        {
            long threshold;
            return printSize > (long.TryParse(ConfigurationManager.AppSettings[LargePrintThresholdSetting], out threshold) ? threshold : 5000);
        }
    }
}
