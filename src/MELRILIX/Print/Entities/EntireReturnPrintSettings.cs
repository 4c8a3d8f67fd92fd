using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// Settings of the entire-return print: one output setting per copy type (each knowing its
    /// copy type) and the options shared by all copies.
    /// </summary>
    public class EntireReturnPrintSettings : PrintSettings
    {
        public EntireReturnPrintSettings()
        {
            AccountantCopy = new PrintObjectSettings { CopyType = CopyTypeOptions.Accountant };
            GovernmentCopy = new PrintObjectSettings { CopyType = CopyTypeOptions.Government };
            ClientCopy = new PrintObjectSettings { CopyType = CopyTypeOptions.Client };
            K1Copy = new PrintObjectSettings { CopyType = CopyTypeOptions.K1 };
            PreparedCopyType = new PrintObjectSettings { CopyType = CopyTypeOptions.Prepared };
            SingleFileName = string.Empty;
        }

        public PrintObjectSettings AccountantCopy { get; set; }

        public PrintObjectSettings GovernmentCopy { get; set; }

        public PrintObjectSettings ClientCopy { get; set; }

        public PrintObjectSettings K1Copy { get; set; }

        public PrintObjectSettings PreparedCopyType { get; set; }

        /// <summary>Folder (or, for QC printing, full path) of the single combined file.</summary>
        public string SingleFileName { get; set; }

        /// <summary>True when more than one copy is printed, so the master copy is prepared first.</summary>
        public bool PrepareMasterCopy { get; set; }

        public bool IsJoin { get; set; }

        public bool Statement_Behind_Forms { get; set; }

        public bool IsAccount_Tickmark { get; set; }

        public DiagnosticsPrintFilter ErDiagnosticsPrintFilter { get; set; }

        public bool IsPDFPreview { get; set; }

        public bool IsQCPrinting { get; set; }

        public bool IsESignPDF { get; set; }

        public bool IsAutogenAllUnit { get; set; }

        public bool IsEmailSelected { get; set; }
    }
}
