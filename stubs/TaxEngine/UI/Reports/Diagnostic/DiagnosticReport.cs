// Stands in for the product's tax UI: the diagnostic report, which turns diagnostic table entries into categorised report entries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Shared.Entities.Diagnostics;
using LoadedReturn = MELRILIX.Tax.Library.ServerRuntime.Return;

namespace MELRILIX.Tax.UI.Reports.Diagnostic
{
    /// <summary>
    /// Each table entry whose block has a diagnostic text becomes an entry of its category (ELF,
    /// severe, caution or informational); entries without a text (transmittal blocks) are left
    /// out. The first detail line names the form occurrence the diagnostic refers to.
    /// </summary>
    public class DiagnosticReport : IDisposable
    {
        private readonly LoadedReturn _return;
        private readonly DiagViewReferenceType _referenceType;
        private readonly List<DiagTableEntry> _tableEntries = new List<DiagTableEntry>();

        public DiagnosticReport(int year, string country, string product, IReturn taxReturn, DiagOpMode mode, DiagViewReferenceType referenceType, DiagViewFormType formType)
        {
            _return = (LoadedReturn)taxReturn;
            _referenceType = referenceType;
            ElfEntries = new DiagnosticReportEntryCollection();
            SevereEntries = new DiagnosticReportEntryCollection();
            CautionEntries = new DiagnosticReportEntryCollection();
            InformationalEntries = new DiagnosticReportEntryCollection();
        }

        /// <summary>When set, each detail also carries its text with SSNs and EINs masked.</summary>
        public bool Redaction { get; set; }

        public bool IsTEQReturn { get; set; }

        public DiagnosticReportEntryCollection ElfEntries { get; private set; }

        public DiagnosticReportEntryCollection SevereEntries { get; private set; }

        public DiagnosticReportEntryCollection CautionEntries { get; private set; }

        public DiagnosticReportEntryCollection InformationalEntries { get; private set; }

        public void AddDiagTableEntryCollection(IEnumerable<DiagTableEntry> entries)
        {
            _tableEntries.AddRange(entries);
        }

        /// <summary>Builds the report entries of the table entries added so far.</summary>
        public void Process()
        {
            TaxSystemInfo info = _return.TaxSystem.Info;
            foreach (DiagTableEntry tableEntry in _tableEntries)
            {
                CatalogDiagText text = info.DiagTexts.FirstOrDefault(t => t.Block == tableEntry.BlockNo);
                if (text == null)
                {
                    continue;
                }

                var entry = new DiagnosticReportEntry
                {
                    FormNumber = tableEntry.FormNumber,
                    Occurrence = tableEntry.Occurrence,
                    BlockNo = tableEntry.BlockNo,
                    HeadLine = text.HeadLine
                };
                entry.DiagDetail.Add(Detail(Reference(info, tableEntry, text)));
                foreach (string detail in text.Details)
                {
                    entry.DiagDetail.Add(Detail(detail));
                }

                DiagSignOff signOff = _return.SignOffs.FirstOrDefault(s => s.FormNumber == tableEntry.FormNumber && s.Occurrence == tableEntry.Occurrence && s.BlockNo == tableEntry.BlockNo);
                if (signOff != null)
                {
                    entry.SignoffDetail = new DiagSignoffDetail { SignedOffBy = signOff.SignedOffBy, SignedOffDateUtc = signOff.SignedOffDateUtc };
                }

                Category(text.Category).Add(entry);
            }

            _tableEntries.Clear();
        }

        /// <summary>Orders each category by form, occurrence and block.</summary>
        public void SortAllDiagnosticEntries()
        {
            Comparison<DiagnosticReportEntry> order = (a, b) =>
            {
                int result = a.FormNumber.CompareTo(b.FormNumber);
                result = result != 0 ? result : a.Occurrence.CompareTo(b.Occurrence);
                return result != 0 ? result : a.BlockNo.CompareTo(b.BlockNo);
            };
            ElfEntries.Sort(order);
            SevereEntries.Sort(order);
            CautionEntries.Sort(order);
            InformationalEntries.Sort(order);
        }

        public void Dispose()
        {
            _tableEntries.Clear();
        }

        private DiagnosticReportEntryCollection Category(string category)
        {
            switch (category)
            {
                case "Elf":
                    return ElfEntries;
                case "Severe":
                    return SevereEntries;
                case "Caution":
                    return CautionEntries;
                default:
                    return InformationalEntries;
            }
        }

        /// <summary>The form (and occurrence) for the Form and Webpage views; the headline for the field-description view.</summary>
        private string Reference(TaxSystemInfo info, DiagTableEntry tableEntry, CatalogDiagText text)
        {
            if (_referenceType == DiagViewReferenceType.FieldDescription)
            {
                return text.HeadLine;
            }

            CatalogForm form = info.FindForm(tableEntry.FormNumber);
            string name = form == null ? tableEntry.FormNumber.ToString(CultureInfo.InvariantCulture) : form.MenuName;
            string occurrence = tableEntry.Occurrence.ToString(CultureInfo.InvariantCulture);
            return _referenceType == DiagViewReferenceType.Webpage
                ? "Reference: " + name + " input page, entry " + occurrence
                : "Reference: " + name + ", occurrence " + occurrence;
        }

        private DiagnosticDetail Detail(string data)
        {
            return new DiagnosticDetail
            {
                Data = data,
                MaskedData = Redaction ? MaskingHelper.MaskDataIfSSNorEINPresent(data, new MaskingOptions { MaskSSN = true, MaskEIN = true }) : string.Empty
            };
        }
    }
}
