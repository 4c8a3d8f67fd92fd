using System.Xml.Linq;

namespace MELRILIX.Print.DataAccess.Classes
{
    /// <summary>
    /// The bill settings of a default pricing catalog, which the memo bill prices with: the package
    /// thresholds (mini, midi, maxi), the amended-return cut-off date (MMDD), the fallback prices of
    /// state and city forms (tenths of a cent) and the per-item charges (cents).
    /// </summary>
    public class BillConfigProvider
    {
        /// <summary>Reads the catalog's BillConfig element; without one every setting is 0 or empty.</summary>
        public BillConfigProvider(XElement config)
        {
            DtxMini = (double?)Attribute(config, "mini") ?? 0;
            DtxMidi = (double?)Attribute(config, "midi") ?? 0;
            DtxMaxi = (double?)Attribute(config, "maxi") ?? 0;
            DtxCutOffDate = (string)Attribute(config, "cutOffDate") ?? string.Empty;
            DtxStateRegular = (int?)Attribute(config, "stateRegular") ?? 0;
            DtxStateSchedules = (int?)Attribute(config, "stateSchedules") ?? 0;
            DtxCityReturn = (int?)Attribute(config, "cityReturn") ?? 0;
            DtxCitySchedule = (int?)Attribute(config, "citySchedule") ?? 0;
            DtxPropertyCharge = (int?)Attribute(config, "propertyCharge") ?? 0;
            DtxNextYearDeprPerAsset = (int?)Attribute(config, "nextYearDeprPerAsset") ?? 0;
            DtxStateAddOn = (ushort)((int?)Attribute(config, "stateAddOn") ?? 0);
            DtxXtraCopyFed = (int?)Attribute(config, "extraCopyFed") ?? 0;
            DtxAlternantBasePrice = (int?)Attribute(config, "alternateBasePrice") ?? 0;
        }

        public double DtxMini { get; private set; }

        public double DtxMidi { get; private set; }

        public double DtxMaxi { get; private set; }

        public string DtxCutOffDate { get; private set; }

        public int DtxStateRegular { get; private set; }

        public int DtxStateSchedules { get; private set; }

        public int DtxCityReturn { get; private set; }

        public int DtxCitySchedule { get; private set; }

        public int DtxPropertyCharge { get; private set; }

        public int DtxNextYearDeprPerAsset { get; private set; }

        public ushort DtxStateAddOn { get; private set; }

        public int DtxXtraCopyFed { get; private set; }

        public int DtxAlternantBasePrice { get; private set; }

        private static XAttribute Attribute(XElement config, string name)
        {
            return config == null ? null : config.Attribute(name);
        }
    }
}
