/*
 * Sends a print request to the printer, TIFF or PDF handler from PrintDestinationFactory according
 * to the PrintDestination text, in the order printer, then TIFF, then PDF. Before each file
 * handler runs, PathFileName gets its file extension. After a file is written successfully, its
 * final path goes into static lists that persist across calls until a caller clears them.
 * FilesToEmail is changed only under a lock and skips paths it already holds. PDFs go to the
 * email, engagement, document and portal lists, while TIFFs go only to the email, document and
 * portal lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using MELRILIX.Print.Entities;

namespace MELRILIX.Print.Printing.Classes
{
    public class PrintDestinations
    {
        /// <summary>
        /// Every read and write of FilesToEmail in this class goes through this lock, so concurrent
        /// print calls cannot interleave a Contains check with an Add or Clear.
        /// </summary>
        private static readonly object emailFilesLock = new object();

        /// <summary>
        /// Holds plain path values, at most one per distinct path when added through
        /// CreateFilePathArrayForEmail, until ClearFilesToEmailContents empties it.
        /// </summary>
        public static ArrayList FilesToEmail = new ArrayList();
        /// <summary>
        /// Each publish list receives a PrintPublish entry only when the matching publish flag in
        /// the settings is set.
        /// </summary>
        public static List<PrintPublish> FilesToEngagement = new List<PrintPublish>();
        public static List<PrintPublish> FilesToDocument = new List<PrintPublish>();
        public static List<PrintPublish> FilesToPortal = new List<PrintPublish>();

        /// <summary>
        /// Method to add file path details to files to email.
        /// </summary>
        /// <param name="printSettings">Print setting.</param>
        private static void CreateFilePathArrayForEmail(PrintObjectSettings printSettings)
        {
            if (printSettings.IsEmailSelected)
            {
                lock (emailFilesLock)
                {
                    // The check uses the PathFileName current at this moment, which already has
                    // its extension appended by the caller.
                    if (!FilesToEmail.Contains(printSettings.PathFileName))
                    {
                        FilesToEmail.Add(printSettings.PathFileName);
                    }
                }
            }   
        }

        /// <summary>
        /// Method to clear FilesToEmail array contents.
        /// </summary>
        public static void ClearFilesToEmailContents()
        {
            // Clearing under the same lock keeps a concurrent add from landing in a list that is
            // being emptied.
            lock (emailFilesLock)
            {
                FilesToEmail.Clear();
            }
        }

        /// <summary>
        /// Method to apply Print settings to print destination
        /// </summary>
        /// <param name="printSettings">print settings to apply</param>
        /// <param name="fds">fixed document sequence to print</param>
        /// <param name="printTicket">print Ticket to print with</param>
        public static string ApplySettingsToPrint(PrintObjectSettings printSettings, FixedDocumentSequence fds, PrintTicket printTicket)
        {
            var filePath = string.Empty;
            // Work happens only with a temp file and no document, or with a document that has at
            // least one reference. For example, with fds null and an empty TempFile, nothing is
            // printed and an empty string is returned.
            if ((fds == null && !string.IsNullOrEmpty(printSettings.TempFile)) || (fds != null && fds.References.Count > 0))
            {
                // "Document Imager" also goes to the printer handler, and the printer handler's
                // result is not checked.
                if (printSettings.PrintDestination == "Printer" || printSettings.PrintDestination == "Printer and PDF" || printSettings.PrintDestination == "Printer and TIFF" || printSettings.PrintDestination == "Document Imager")
                {
                    var printDestinationFactory = PrintDestinationFactory.Get(SupportedPrintDestination.Printer);
                    printDestinationFactory.Print(printSettings, fds, printTicket);
                }

                if (printSettings.PrintDestination == "TIFF" || printSettings.PrintDestination == "Printer and TIFF")
                {
                    // Setting the extension before calling the handler means the TIFF handler, the
                    // email list and the publish lists all see the same final name.
                    printSettings.PathFileName = ConstantData.VerifyAndAppendFileExtensionIfMissing(printSettings.PathFileName, ".tiff");

                    var printDestinationFactory = PrintDestinationFactory.Get(SupportedPrintDestination.TIFF);
                    var success = printDestinationFactory.Print(printSettings, fds, null);

                    // Add to email list if selected and printed successfully
                    if (success)
                    {
                        CreateFilePathArrayForEmail(printSettings);
                        // TIFF output is never added to FilesToEngagement; only the PDF branch
                        // adds to that list.
                        CreateFilePathArrayForPublisher(printSettings, PublishDestination.Document, FilesToDocument);
                        CreateFilePathArrayForPublisher(printSettings, PublishDestination.Portal, FilesToPortal);
                    }
                }

                if (printSettings.PrintDestination == "PDF" || printSettings.PrintDestination == "Printer and PDF")
                {
                    printSettings.PathFileName = ConstantData.VerifyAndAppendFileExtensionIfMissing(printSettings.PathFileName, ".pdf");
                    // filePath is set before the PDF is generated, so the path is returned even
                    // when generation fails. Printer-only and TIFF-only runs return an empty
                    // string.
                    filePath = printSettings.PathFileName;

                    var printDestinationFactory = PrintDestinationFactory.Get(SupportedPrintDestination.PDF);
                    var success = printDestinationFactory.Print(printSettings, fds, null);

                    // Add to email list if selected and printed successfully
                    if (success)
                    {
                        CreateFilePathArrayForEmail(printSettings);
                        CreateFilePathArrayForPublisher(printSettings, PublishDestination.Engagement, FilesToEngagement);
                        CreateFilePathArrayForPublisher(printSettings, PublishDestination.Document, FilesToDocument);
                        CreateFilePathArrayForPublisher(printSettings, PublishDestination.Portal, FilesToPortal);
                    }
                }
            }

            return filePath;
        }


        /// <summary>
        /// Method to apply Print settings to XPS print destination
        /// </summary>
        /// <param name="printSettings">print settings to apply</param>
        /// <param name="fds">fixed document sequence to print</param>
        /// <param name="printTicket">print Ticket to print with</param>
        public static void ApplySettingsToXPSPrint(PrintObjectSettings printSettings, FixedDocumentSequence fds, PrintTicket printTicket)
        {
            // Uses the same guard as ApplySettingsToPrint but covers only the printer and TIFF
            // destinations. A PDF request is ignored here and is handled by
            // ApplySettingsToPDFPrint.
            if ((fds == null && !string.IsNullOrEmpty(printSettings.TempFile)) || (fds != null && fds.References.Count > 0))
            {
                if (printSettings.PrintDestination == "Printer" || printSettings.PrintDestination == "Printer and PDF" || printSettings.PrintDestination == "Printer and TIFF" || printSettings.PrintDestination == "Document Imager")
                {
                    var printDestinationFactory = PrintDestinationFactory.Get(SupportedPrintDestination.Printer);
                    printDestinationFactory.Print(printSettings, fds, printTicket);
                }

                if (printSettings.PrintDestination == "TIFF" || printSettings.PrintDestination == "Printer and TIFF")
                {
                    printSettings.PathFileName = ConstantData.VerifyAndAppendFileExtensionIfMissing(printSettings.PathFileName, ".tiff");

                    var printDestinationFactory = PrintDestinationFactory.Get(SupportedPrintDestination.TIFF);
                    var success = printDestinationFactory.Print(printSettings, fds, null);

                    // Add to email list if selected and printed successfully
                    if (success)
                    {
                        CreateFilePathArrayForEmail(printSettings);
                        CreateFilePathArrayForPublisher(printSettings, PublishDestination.Document, FilesToDocument);
                        CreateFilePathArrayForPublisher(printSettings, PublishDestination.Portal, FilesToPortal);
                    }
                    else
                    {
                        // Unlike ApplySettingsToPrint, a failed TIFF here is reported to the user
                        // with a message box.
                        MessageBox.Show("Error while generating TIFF file");
                    }
                }


            }
        }

        /// <summary>
        /// Handles PDF output only. For "Printer and PDF", the printer part must come from
        /// ApplySettingsToXPSPrint or ApplySettingsToPrint, and a failed PDF shows a message box.
        /// </summary>
        public static void ApplySettingsToPDFPrint(PrintObjectSettings printSettings, FixedDocumentSequence fds, PrintTicket printTicket)
        {
            if ((fds == null && !string.IsNullOrEmpty(printSettings.TempFile)) || (fds != null && fds.References.Count > 0))
            {
                if (printSettings.PrintDestination == "PDF" || printSettings.PrintDestination == "Printer and PDF")
                {
                    printSettings.PathFileName = ConstantData.VerifyAndAppendFileExtensionIfMissing(printSettings.PathFileName, ".pdf");

                    var printDestinationFactory = PrintDestinationFactory.Get(SupportedPrintDestination.PDF);
                    var success = printDestinationFactory.Print(printSettings, fds, null);
                    // Add to email list if selected and printed successfully
                    if (success)
                    {
                        CreateFilePathArrayForEmail(printSettings);
                        CreateFilePathArrayForPublisher(printSettings, PublishDestination.Engagement, FilesToEngagement);
                        CreateFilePathArrayForPublisher(printSettings, PublishDestination.Document, FilesToDocument);
                        CreateFilePathArrayForPublisher(printSettings, PublishDestination.Portal, FilesToPortal);
                    }
                    else
                    {
                        MessageBox.Show("Error while generating PDF file");
                    }
                }
            }
        }

        private static void CreateFilePathArrayForPublisher(PrintObjectSettings printSettings, PublishDestination destination, List<PrintPublish> filesToPublish)
        {
            // The destination argument alone picks which flag is tested; the list passed in is not
            // checked against it, so callers must pair each list with its matching destination.
            if ((printSettings.PublishPdfToEngagement && destination == PublishDestination.Engagement) ||
                (printSettings.PublishToDocument && destination == PublishDestination.Document) ||
                (printSettings.PublishToPortal && destination == PublishDestination.Portal))
            {
                var path = new PrintPublish();
                // The entry captures the path as it is at call time, after the extension has been
                // appended.
                path.FilePathName = printSettings.PathFileName;
                path.DocumentType = GetDocumentType(printSettings);
                filesToPublish.Add(path);
            }

        }

        private static string GetDocumentType(PrintObjectSettings printSettings)
        {
            // Standard copies use the custom CopyTypeName from the settings. The vertical and
            // horizontal first-page variants, and any unlisted value, give an empty document type.
            switch (printSettings.CopyType)
            {
                case CopyTypeOptions.Standard:
                    return printSettings.CopyTypeName;

                case CopyTypeOptions.UnlimitedCopy:
                    return MELRILIX.Print.Common.Classes.CopyTypes.Unlimited.ToString();

                case CopyTypeOptions.FirstCopy:
                    return MELRILIX.Print.Common.Classes.CopyTypes.FirstCopy.ToString();

                case CopyTypeOptions.FirstPage:
                    return MELRILIX.Print.Common.Classes.CopyTypes.FirstPage.ToString();

                case CopyTypeOptions.AdditionalPage:
                    return MELRILIX.Print.Common.Classes.CopyTypes.AdditionalPage.ToString();

                case CopyTypeOptions.FirstPage_Vertical:
                case CopyTypeOptions.FirstPage_Horizontal:
                    return string.Empty;

                default:
                    return string.Empty;
            }

        }
    }
}
