using System.Linq;
using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Core
{
    /// <summary>
    /// The diagnostics of a return: the entries of its diagnostic table (the named property
    /// "DiagTable") that are not transmittal entries, in table order.
    /// </summary>
    public static class DiagnosticHelper
    {
        /// <summary>Named property of the return that holds its diagnostic table.</summary>
        public const string DiagTableProperty = "DiagTable";

        /// <summary>The diagnostics; empty when the return has no diagnostic table.</summary>
        public static DiagTableEntryCollection GetDiagCollection(IReturn taxReturn)
        {
            DiagTableEntryCollection diagnostics = new DiagTableEntryCollection();
            DiagTableEntryCollection table = taxReturn.GetNamedProperty(DiagTableProperty) as DiagTableEntryCollection;
            if (table != null)
            {
                diagnostics.AddRange(table.Where(e => TransmittalHelper.GetTransmittalReport(e.DiagType) == SpecialFormType.None));
            }
            return diagnostics;
        }
    }
}
