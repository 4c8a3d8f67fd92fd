// Stands in for the tax UI's e-sign and autogen status events: what the printing module reports to the
// e-file work item through the CAB topics topic://CreateESignPkgCompleted and topic://UpdateAutogenPdfStatus.
using System;
using System.Collections.Generic;

namespace MELRILIX.Tax.UI.Shared.Entities
{
    /// <summary>States of an e-sign package; the printing module reports Printing.</summary>
    public enum ESignStatus
    {
        Printing
    }

    /// <summary>States of an autogen run; the autogen caller chooses them, the printing module only hands them on.</summary>
    public enum AutogenStatus
    {
    }

    public class ESignEventArgs : EventArgs
    {
        public string ESignPDFFilePath { get; set; }

        public string ErrorCode { get; set; }

        public string ProgressStatus { get; set; }

        public ESignStatus Status { get; set; }
    }

    public class ElfAutogenEventArgs : EventArgs
    {
        /// <summary>PDF files by form names.</summary>
        public Dictionary<string[], List<string>> PdfFiles { get; set; }

        public string ErrorCode { get; set; }

        public string ProgressStatus { get; set; }

        public AutogenStatus Status { get; set; }
    }
}
