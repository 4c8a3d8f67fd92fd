using System;
using System.Collections.Generic;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// Where and how one print object (or one copy of the entire return) is printed: the forms,
    /// the destination and device, the output file, the watermark and the publish targets.
    /// </summary>
    public class PrintObjectSettings : ICloneable, IDisposable
    {
        public PrintObjectSettings()
        {
            Name = CopyTypeName = Description = string.Empty;
            FileName = PathName = PathFileName = TempFile = string.Empty;
            PrintDestination = PrintDevice = PdfPassword = string.Empty;
            WaterMark = WatermarkDescription = CurrentStatementName = string.Empty;
            NumberOfCopies = 1;
            PrintForms = new List<IPrintForm>();
            InterviewPrintForms = new List<InterviewPrintForm>();
        }

        /// <summary>The print object's name, e.g. "K-1 Packages" or "BlankOrganizer".</summary>
        public string Name { get; set; }

        public CopyTypeOptions CopyType { get; set; }

        /// <summary>Display name of the copy (or print item) the output is for.</summary>
        public string CopyTypeName { get; set; }

        public string Description { get; set; }

        /// <summary>Output file name; may hold the "PrintObjectName" placeholder.</summary>
        public string FileName { get; set; }

        /// <summary>Output folder.</summary>
        public string PathName { get; set; }

        /// <summary>Full output path; empty until a name is chosen.</summary>
        public string PathFileName { get; set; }

        /// <summary>Temporary file the writer produced before it is dispatched.</summary>
        public string TempFile { get; set; }

        /// <summary>"Printer", "PDF", "XPS", "TIFF", "Fax", "Document Imager", or "Printer and ...".</summary>
        public string PrintDestination { get; set; }

        public string PrintDevice { get; set; }

        public int NumberOfCopies { get; set; }

        public string PdfPassword { get; set; }

        public string WaterMark { get; set; }

        public string WatermarkDescription { get; set; }

        public bool IsMasked { get; set; }

        public bool IsEmailSelected { get; set; }

        public bool IsAutoGen { get; set; }

        public bool IsCopyTypeSelected { get; set; }

        public bool IsCopyTypeEnabled { get; set; }

        public bool PublishPdfToEngagement { get; set; }

        public bool PublishToDocument { get; set; }

        public bool PublishToPortal { get; set; }

        public DiagnosticsPrintFilter OtherDiagnosticsPrintFilter { get; set; }

        /// <summary>When set, only the statement of this name is printed.</summary>
        public string CurrentStatementName { get; set; }

        public List<IPrintForm> PrintForms { get; set; }

        public List<InterviewPrintForm> InterviewPrintForms { get; set; }

        /// <summary>A copy with its own form lists (the forms themselves are shared).</summary>
        public object Clone()
        {
            PrintObjectSettings copy = (PrintObjectSettings)MemberwiseClone();
            copy.PrintForms = PrintForms == null ? null : new List<IPrintForm>(PrintForms);
            copy.InterviewPrintForms = InterviewPrintForms == null ? null : new List<InterviewPrintForm>(InterviewPrintForms);
            return copy;
        }

        /// <summary>Lets go of the form lists.</summary>
        public void Dispose()
        {
            PrintForms = null;
            InterviewPrintForms = null;
        }
    }
}
