namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// The print dialog's settings for one print object: its output settings and the options that
    /// shape the output (separate files, bookmarks, statements, federal/state/city letters and
    /// attachments, user-attached PDFs).
    /// </summary>
    public class PrintSettings
    {
        public PrintSettings()
        {
            PrintObjectSettings = new PrintObjectSettings();
            CreateSeparateFileProp = new PrintSettingOption();
            PrintObjectName = PdfPassword = CurrentStatementName = string.Empty;
        }

        public PrintObjectSettings PrintObjectSettings { get; set; }

        public string PrintObjectName { get; set; }

        public PrintSettingOption CreateSeparateFileProp { get; set; }

        /// <summary>True when the separate-files option is both enabled and selected.</summary>
        public bool CreateSeparateFiles
        {
            get { return CreateSeparateFileProp.IsOptionEnabled && CreateSeparateFileProp.IsOptionSelected; }
        }

        public bool CreateBookMarks { get; set; }

        public bool DoNotPrintData { get; set; }

        public bool PrintOneStatementPerPage { get; set; }

        public string PdfPassword { get; set; }

        /// <summary>When set, only the statement of this name is printed.</summary>
        public string CurrentStatementName { get; set; }

        public bool IsServerPrint { get; set; }

        public bool IsFSCLetterVisible { get; set; }

        public bool IsFSCLetterEnabled { get; set; }

        public bool IsFSCLetterSelected { get; set; }

        public bool IsFSCAttachmentVisible { get; set; }

        public bool IsFSCAttachmentEnabled { get; set; }

        public bool IsFSCAttachmentSelected { get; set; }

        public bool UserAttachPdfSelected { get; set; }
    }
}
