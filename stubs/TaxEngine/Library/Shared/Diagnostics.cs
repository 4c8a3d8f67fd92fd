// Stands in for the product's tax engine: the diagnostic table of a return (diagnostics and transmittal entries).
using System.Collections.Generic;

namespace MELRILIX.Tax.Library.Shared
{
    public class DiagTableEntry
    {
        public ushort FormNumber { get; set; }

        public uint Occurrence { get; set; }

        /// <summary>Index of the diagnostic or transmittal text block.</summary>
        public int BlockNo { get; set; }

        public int DiagType { get; set; }

        public double DiagParam { get; set; }
    }

    public class DiagTableEntryCollection : List<DiagTableEntry>
    {
    }

    /// <summary>Which diagnostics print: all, or only those not signed off.</summary>
    public enum DiagnosticsPrintFilter
    {
        All,
        FilterDiagnosticsData
    }
}
