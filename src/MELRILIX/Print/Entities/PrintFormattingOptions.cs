/*
 * Carries the rendering settings of one output as plain settable properties; nothing here checks
 * or combines them, so each caller reads a switch exactly as another set it.
 */
using MELRILIX.Print.Common.Classes;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Entities
{
    /// <summary>How the forms of one output are rendered: copy, destination, watermark, masking, statements, tick marks.</summary>
    public class PrintFormattingOptions
    {
        public PrintFormattingOptions()
        {
            // Only these two strings get a value, empty rather than null; the flags start false
            // and every other property starts at its type's default.
            Watermark = PrintDestination = string.Empty;
        }

        public CopyTypeOptions CopyType { get; set; }

        public PrintType PrintType { get; set; }

        public string PrintDestination { get; set; }

        public string Watermark { get; set; }

        public bool DoNotPrintData { get; set; }

        public bool IsMasked { get; set; }

        public bool IsESign { get; set; }

        public bool IsOneStatementperPage { get; set; }

        public bool EnableStatementCache { get; set; }

        public bool IsTickmarkonAccountantCopy { get; set; }

        public bool IsPrintCautionTextOnPdfCoverSheet { get; set; }

        public DiagnosticsPrintFilter DiagnosticsPrintFormatFilter { get; set; }
    }
}
