// Stands in for the product's tax UI: the entries of a diagnostic report and the options it is built with.
using System;
using System.Collections;
using System.Collections.Generic;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Tax.UI.Shared.Entities.Diagnostics
{
    public enum DiagOpMode
    {
        Show
    }

    public enum DiagViewFormType
    {
        Full
    }

    /// <summary>What a diagnostic refers the reader to.</summary>
    public enum DiagViewReferenceType
    {
        Form,
        Webpage,
        FieldDescription
    }

    public class DiagnosticReportEntry
    {
        public DiagnosticReportEntry()
        {
            DiagDetail = new List<DiagnosticDetail>();
        }

        public ushort FormNumber { get; set; }

        public uint Occurrence { get; set; }

        public int BlockNo { get; set; }

        public string HeadLine { get; set; }

        public List<DiagnosticDetail> DiagDetail { get; private set; }

        /// <summary>Null when the diagnostic is not signed off.</summary>
        public DiagSignoffDetail SignoffDetail { get; set; }

        /// <summary>All entries match All; FilterDiagnosticsData leaves out signed-off entries.</summary>
        public bool MatchSignOffFilterOption(DiagnosticsPrintFilter filter)
        {
            return filter == DiagnosticsPrintFilter.All || SignoffDetail == null;
        }
    }

    public class DiagnosticDetail
    {
        public string Data { get; set; }

        /// <summary>The text with identifying numbers masked; empty when the report is not redacted.</summary>
        public string MaskedData { get; set; }
    }

    public class DiagSignoffDetail
    {
        public string SignedOffBy { get; set; }

        public DateTime SignedOffDateUtc { get; set; }
    }

    public class DiagnosticReportEntryCollection
    {
        private readonly List<DiagnosticReportEntry> _entries = new List<DiagnosticReportEntry>();

        public DiagnosticReportEntry this[int index]
        {
            get { return _entries[index]; }
        }

        public int Count
        {
            get { return _entries.Count; }
        }

        public IEnumerable GetCollection()
        {
            return _entries;
        }

        public void Add(DiagnosticReportEntry entry)
        {
            _entries.Add(entry);
        }

        public void Sort(Comparison<DiagnosticReportEntry> comparison)
        {
            _entries.Sort(comparison);
        }
    }
}
