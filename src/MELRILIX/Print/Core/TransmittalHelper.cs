using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Core
{
    /// <summary>
    /// Finds the transmittal entries in a return's diagnostic table. Their entry type says which
    /// report prints them: 5 the filing instructions, 23 to 26 the extra report (descriptions,
    /// data, counterclaim descriptions and data), 27 the income report, 32 the federal election.
    /// </summary>
    public static class TransmittalHelper
    {
        /// <summary>The return's transmittal entries grouped by report, in table order; a report without entries is absent.</summary>
        public static TransmittalMap GetTransmittalCollection(IReturn taxReturn)
        {
            TransmittalMap map = new TransmittalMap();
            DiagTableEntryCollection table = taxReturn.GetNamedProperty(DiagnosticHelper.DiagTableProperty) as DiagTableEntryCollection;
            if (table == null)
            {
                return map;
            }
            foreach (DiagTableEntry entry in table)
            {
                SpecialFormType report = GetTransmittalReport(entry.DiagType);
                if (report == SpecialFormType.None)
                {
                    continue;
                }
                TransmittalData data;
                if (!map.TryGetValue(report, out data))
                {
                    data = new TransmittalData();
                    map.Add(report, data);
                }
                data.Entries.Add(entry);
            }
            return map;
        }

        /// <summary>The report that prints entries of the type; None for a diagnostic.</summary>
        internal static SpecialFormType GetTransmittalReport(int diagType)
        {
            switch (diagType)
            {
                case 5:
                    return SpecialFormType.TransmittalInstructions;
                case 23:
                case 24:
                case 25:
                case 26:
                    return SpecialFormType.ExtraReport;
                case 27:
                    return SpecialFormType.IncomeReportTransmittal;
                case 32:
                    return SpecialFormType.FederalElectionTransmittal;
                default:
                    return SpecialFormType.None;
            }
        }
    }
}
