/*
 * Turns tax-return print forms into WPF fixed document sequences and sends them to a printer, fax,
 * document imager or PDF, TIFF and XPS files, reporting progress through three static events. For
 * the entire return, ProcessCopyTypes groups each selected copy type by destination and builds one
 * sequence per copy type. It then either merges those sequences into one job or writes them as
 * separate files. Other print objects go through ProcessPrinting. When a master copy is requested,
 * the static xpsCombiner is created first and each distinct form is rendered once into it. Each
 * copy type is then cut from that master instead of being rendered again, with watermark, page
 * numbers, tickmark removal and caution text applied afterwards; the combiner being non-null is
 * what switches the document builders into this mode.
 */
using System.Collections.Generic;
using System.IO;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using MELRILIX.Pfx.Tax.Entities;
using MELRILIX.Pfx.Tax.ReturnHelper;
using MELRILIX.Print.Common.PrintDocument;
using MELRILIX.Print.Core;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Settings.Classes;
using MELRILIX.Tax.Library.ReturnStorage.ReturnSource;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.Shared.ReturnSource;
using FileUtils = MELRILIX.Print.Settings.Classes.FileUtils;
using System.Diagnostics.CodeAnalysis;
using System;
namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Every member is static, so event subscriptions and the combiner field are shared by all
    /// callers in the process.
    /// </summary>
    public class ProcessPrintObjects
    {
        /// <summary>
        /// Signature of ProcessingUnitChanged, whose argument is the display name of the form being
        /// prepared, chosen by GetFormNameToDisplay.
        /// </summary>
        public delegate void SetProcessingUnit(string processingUnit);

        /// <summary>
        /// Signature of ProcessingCopyTypeChanged, whose argument is phase text such as "Preparing
        /// &lt;&lt;Entire Return - Client&gt;&gt; Forms".
        /// </summary>
        public delegate void SetProcessingCopyType(string copyType);

        /// <summary>
        /// Signature of CopyTypeAndProcessingUnitChanged: the first argument is text like "Printing
        /// &lt;&lt;Entire Return&gt;&gt; Forms to" and the second is the destination name, e.g.
        /// "Printer".
        /// </summary>
        public delegate void SetCopyTypeAndProcessingUnit(string copyType, string processingUnit);

        /// <summary>
        /// Raised on the UI dispatcher for each form as it is prepared. Having any subscriber also
        /// makes DispatchToPrintDestination run the print call on the UI thread instead of the
        /// calling thread.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "This event declaration is intended. No plan to change the parameters.")]
        public static event ProcessPrintObjects.SetProcessingUnit ProcessingUnitChanged;

        /// <summary>
        /// Raised on the UI dispatcher when preparation of a print object or a copy type begins.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "This event declaration is intended. No plan to change the parameters.")]
        public static event ProcessPrintObjects.SetProcessingCopyType ProcessingCopyTypeChanged;

        /// <summary>
        /// Raised on the UI dispatcher just before a finished sequence is sent to its destination,
        /// carrying the status text and the destination name.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "This event declaration is intended. No plan to change the parameters.")]
        public static event ProcessPrintObjects.SetCopyTypeAndProcessingUnit CopyTypeAndProcessingUnitChanged;

        /// <summary>
        /// Non-null only while the three-argument ProcessCopyTypes runs with PrepareMasterCopy set.
        /// GetDocumentSequnce and FormDocumentSequnce test it to decide whether documents are
        /// sliced from the master copy, so a combiner left set would change how every later print
        /// object is built.
        /// </summary>
        private static XPSCombiner xpsCombiner;

        /// <summary>
        /// Entry point for the entire return. printForms is read only to build the master copy; the
        /// per-copy-type sequences come from each copy type's own PrintForms list.
        /// </summary>
        public static void ProcessCopyTypes(EntireReturnPrintSettings entireReturnSettings, IReturn returnObject, List<IPrintForm> printForms)
        {
            if (entireReturnSettings.PrepareMasterCopy)
            {
                // Must be assigned before PrepareMasterCopy, because FormDocumentSequnce records
                // master references only while the combiner exists.
                xpsCombiner = new XPSCombiner();
                try
                {
                    // The master copy has to be complete before any copy type is processed, since
                    // CreateFromMasterCopy looks each form's key up in
                    // MasterCopyDocumentsReferences.
                    PrepareMasterCopy(entireReturnSettings, returnObject, printForms);
                    ProcessCopyTypes(entireReturnSettings, returnObject);
                }
                finally
                {
                    // Disposed and cleared even when processing throws, so a failed run does not
                    // leave later print jobs in master-copy mode.
                    xpsCombiner.Dispose();
                    xpsCombiner = null;
                }
            }
            else
            {
                // Without a master copy each copy type renders its own forms through
                // FormDocumentSequnce.
                ProcessCopyTypes(entireReturnSettings, returnObject);
            }
        }
        /// <summary>
        /// Renders each distinct form key once, in the order of printForms, and stores the result
        /// in the combiner. No watermark and no caution text are requested here; those are applied
        /// per copy type in CreateFromMasterCopy.
        /// </summary>
        private static void PrepareMasterCopy(EntireReturnPrintSettings entireReturnSettings, IReturn returnObject,
                                              List<IPrintForm> printForms)
        {
            GetEntireReturnObjectStatus(CopyTypeOptions.ReturnMasterCopy);
            // Only the tickmark and one-statement-per-page flags are set, so the master pages are
            // built with the accountant tickmark setting and copy types other than the
            // accountant's remove tickmarks later.
            var printFormattingOptions = new PrintFormattingOptions
                                             {
                                                 IsTickmarkonAccountantCopy = entireReturnSettings.IsAccount_Tickmark,
                                                 IsOneStatementperPage = entireReturnSettings.PrintOneStatementPerPage,
                                             };
            // With ReturnMasterCopy and a live combiner, FormDocumentSequnce registers each
            // rendered document's key together with its ordinal within this sequence.
            var fds = FormDocumentSequnce(printForms, CopyTypeOptions.ReturnMasterCopy, printFormattingOptions, returnObject);
            // CreateFds consumes the sequence and returns a file name, which becomes the
            // combiner's InputFileName for the child copies cut later.
            xpsCombiner.InputFileName = (xpsCombiner.CreateFds(fds));
        }

        /// <summary>
        /// Builds the key that links a form to its document in the master copy. Most forms use
        /// Name_CurrentEntity_CurrentSheet; e.g. Name "Stmt A", entity "1" and sheet "2" give "Stmt
        /// A_1_2". Forms producing the same key share one master document.
        /// </summary>
        private static string GetFixedDocumentCacheKey(IPrintForm printForm)
        {
            string documentKey = printForm.Name + "_" + printForm.CurrentEntity + "_" + printForm.CurrentSheet;
            // Only PrintForm instances get the statement and tax-notice variants; any other
            // IPrintForm keeps the base key.
            if (printForm is PrintForm)
            {
                var pForm = printForm as PrintForm;
                // For a statement the key above, e.g. "Stmt A_1_2" with StatementNumber 5, becomes
                // "Stmt_A_1_2_5"; spaces are replaced only in this branch. A tax notice instead
                // replaces the base key entirely with Name, LetterTemplateGUID and TaxUnit run
                // together without separators, so entity and sheet play no part in it.
                if (pForm.FormType == PrintFormType.Statement)
                {
                    // for multiple copies of entire statement Name remains the same hence statement number is added to differentiate
                    documentKey = documentKey.Replace(" ", "_") + "_" + pForm.StatementNumber;
                }
                else if (pForm.FormType == PrintFormType.TaxNotice)
                {
                    // for multiple copies of tax notice Name remains the same hence TaxUnitGUID and LetterTemplateGUID added to differentiate
                    documentKey = pForm.Name + pForm.LetterTemplateGUID + pForm.TaxUnit;
                }
            }

            return documentKey;
        }

        /// <summary>
        /// This method is used to  process the entire return print object
        /// for all the copy types selected at once .
        /// </summary>
        public static void ProcessCopyTypes(EntireReturnPrintSettings entireReturnSettings, IReturn returnObject)
        {
            FixedDocumentSequence fdsToPrint = null;
            FixedDocumentSequence fdsLetterssToPrint = null;
            // Maps each destination, and for printer, fax and imager each device as well, to the
            // copy-type jobs sent there, in the order GetJobInfoCollection adds them.
            var jobsDict = new Dictionary<PrintDestinationDetails, List<PrintJobInfo>>();
            // The name template holds a "<CopyTypes>" placeholder that is later replaced by the
            // space-joined short names of the copy types in the job and then cleansed for use as a
            // file name.
            var fileName = FileUtils.GetFileName(returnObject, "<CopyTypes>");
            GetJobInfoCollection(entireReturnSettings, ref jobsDict);
            foreach (var jobInfo in jobsDict)
            {
                var printDestinationName = jobInfo.Key;
                var listJobInfo = jobInfo.Value;
                // Only the six destinations below produce output. A combined "Printer and ..."
                // setting has already been split into a Printer entry and a file entry, and any
                // other destination value falls through the switch without output.
                switch (printDestinationName.PrintDestination)
                {
                    case "Printer":
                    case "Document Imager":
                    case "Fax":
                        // One print job per device: every copy type and every copy is concatenated
                        // into a single sequence, with correspondence collected in a second one.
                        fdsToPrint = new FixedDocumentSequence();
                        fdsLetterssToPrint = new FixedDocumentSequence();
                        var processedAllPrintJobs = false;
                        var description = string.Empty;
                        // Repeated passes are what produce multiple copies. Each pass appends one
                        // set for every job still reporting unprocessed, in list order, and
                        // decrements that job's CopyNumberToPrint. The loop ends only after a pass
                        // finds that every job reports IsCopyTypeProcessed.
                        do
                        {
                            foreach (var job in listJobInfo)
                            {
                                if (!job.IsCopyTypeProcessed)
                                {
                                    GetEntireReturnObjectStatus(job.CopyType);
                                    GetCopySettings(entireReturnSettings, job.CopyType);

                                    FixedDocumentSequence fds, fdsLetters;
                                    // Either rendered afresh or sliced from the master copy,
                                    // depending on whether the combiner exists; in master mode
                                    // every pass cuts a new child copy.
                                    GetCopyTypeDocumentSequence(entireReturnSettings, job.CopyType, out fds, out fdsLetters,
                                                                returnObject);
                                    // The description grows by one short name for every appended
                                    // set, so a job printed twice contributes its name twice.
                                    description = description + " " + CopyTypeShortName.GetCopyTypeShortname(job.CopyType);
                                    // AddDocumentSequences moves the documents of this set into
                                    // the combined sequence by wrapping each in a new reference.
                                    AddDocumentSequences(fdsToPrint, fds);
                                    AddDocumentSequences(fdsLetterssToPrint, fdsLetters);
                                    --job.CopyNumberToPrint;
                                    // Tested after each job rather than once per pass, so the flag
                                    // is raised as soon as the last outstanding job is handled.
                                    if (listJobInfo.FindAll(x => x.IsCopyTypeProcessed == false).Count == 0)
                                    {
                                        processedAllPrintJobs = true;
                                    }
                                }
                            }
                        }
                        while (!processedAllPrintJobs);
                        // The joined short names replace the placeholder and the result is
                        // cleansed; here it is used as the job description, not as a file path.
                        description = FileUtils.GetCleansedClientIDForFileName(fileName.Replace("<CopyTypes>", description));
                        UpdatePrintingStatus("Entire Return", printDestinationName.PrintDestination);
                        // Main forms go to this entry's device; correspondence always goes to the
                        // configured correspondence printer, even when this entry is fax or the
                        // imager.
                        PrintFixedDocumentSequence(printDestinationName, fdsToPrint, description);
                        PrintCorrespondenceFixedDocumentSequence(fdsLetterssToPrint, description);

                        break;

                    case "PDF":
                    case "TIFF":
                    case "XPS":
                        // File destinations do not read CopyNumberToPrint: each copy type is
                        // written once.
                        var fdsEachCopyTypeToPrint = new FixedDocumentSequence();
                        FixedDocumentSequence fdsEachCopyTypeLettersToPrint = null;
                        // Separate files: one output per copy type, each with its own cloned
                        // settings.
                        if (entireReturnSettings.CreateSeparateFiles)
                        {
                            foreach (var job in listJobInfo)
                            {
                                GetEntireReturnObjectStatus(job.CopyType);
                                var copySettings = GetCopySettings(entireReturnSettings, job.CopyType);
                                // Cloned so that setting PrintDestination and the derived file
                                // names leaves the copy type's stored settings unchanged.
                                var copySettingsClone = (PrintObjectSettings) copySettings.Clone();
                                copySettingsClone.PrintDestination = printDestinationName.PrintDestination;
                                // With no full path set, one is built from PathName and FileName,
                                // with the "PrintObjectName" placeholder in FileName replaced by
                                // the copy type's short name and the destination's extension
                                // appended.
                                if (copySettingsClone.PathFileName.Length == 0)
                                {
                                    copySettingsClone.FileName = copySettingsClone.FileName.Replace("PrintObjectName",
                                                                                  CopyTypeShortName.GetCopyTypeShortname(
                                                                                      job.CopyType));
                                    copySettingsClone.PathFileName = Path.Combine(copySettingsClone.PathName, copySettingsClone.FileName) +
                                                   FileUtils.GetFileExtn(copySettingsClone.PrintDestination);
                                }
                                // A full path given without any extension gets the destination's
                                // extension appended, so the written file always carries one.
                                if (Path.GetExtension(copySettingsClone.PathFileName).Length == 0)
                                {
                                    var extn = FileUtils.GetFileExtn(copySettingsClone.PrintDestination);
                                    copySettingsClone.PathFileName += extn;
                                }

                                // Each copy type's sequence is built just before it is written,
                                // rather than all at once.
                                GetCopyTypeDocumentSequence(entireReturnSettings, job.CopyType, out fdsEachCopyTypeToPrint,
                                                            out fdsEachCopyTypeLettersToPrint, returnObject);
                                UpdatePrintingStatus(GetEntireReturnPrintObjectName(copySettingsClone.CopyType),
                                                     printDestinationName.PrintDestination);

                                // In master mode the combiner's current OutputFileName is handed
                                // to the settings as TempFile, and the combiner's own value is
                                // then cleared.
                                if (xpsCombiner != null)
                                {
                                    copySettingsClone.TempFile = xpsCombiner.OutputFileName;
                                    xpsCombiner.OutputFileName = "";
                                }

                                // No print ticket is passed for file output.
                                DispatchToPrintDestination(copySettingsClone, fdsEachCopyTypeToPrint, null);

                                fdsEachCopyTypeToPrint = null;
                                fdsEachCopyTypeLettersToPrint = null;
                            }
                        }
                        else
                        {
                            // Single file: the sequences of all copy types for this file format
                            // are concatenated, each once, into one document.
                            fdsToPrint = new FixedDocumentSequence();
                            var copyTypesDescription = string.Empty;
                            foreach (var job in listJobInfo)
                            {
                                GetEntireReturnObjectStatus(job.CopyType);
                                GetCopySettings(entireReturnSettings, job.CopyType);

                                GetCopyTypeDocumentSequence(entireReturnSettings, job.CopyType, out fdsEachCopyTypeToPrint,
                                                            out fdsEachCopyTypeLettersToPrint, returnObject);
                                AddDocumentSequences(fdsToPrint, fdsEachCopyTypeToPrint);
                                copyTypesDescription = copyTypesDescription + " " + CopyTypeShortName.GetCopyTypeShortname(job.CopyType);
                            }
                            // New settings rather than any copy type's own, so the output takes
                            // its name and publishing flags only from the logic below.
                            PrintObjectSettings printSettings = null;
                            try
                            {
                                printSettings = new PrintObjectSettings();
                                printSettings.PrintDestination = printDestinationName.PrintDestination;
                                printSettings.CopyTypeName = copyTypesDescription;

                                // For QC printing SingleFileName is the full output path.
                                // Otherwise a non-empty SingleFileName is treated as a folder and
                                // the file name is built from the template and the copy type
                                // names. When it is empty and this is not QC printing, no file
                                // name is set here.
                                if (entireReturnSettings.IsQCPrinting)
                                {
                                    printSettings.FileName = Path.GetFileName(entireReturnSettings.SingleFileName);
                                    printSettings.PathFileName = entireReturnSettings.SingleFileName;
                                }
                                else if (entireReturnSettings.SingleFileName.Length > 0)
                                {
                                    printSettings.FileName = FileUtils.GetCleansedClientIDForFileName(fileName.Replace("<CopyTypes>", copyTypesDescription) +
                                        FileUtils.GetFileExtn(printDestinationName.PrintDestination));
                                    // The folder and name are joined with a literal backslash
                                    // rather than Path.Combine, so SingleFileName is expected
                                    // without a trailing separator.
                                    printSettings.PathFileName = entireReturnSettings.SingleFileName + @"\" + printSettings.FileName;
                                }

                                if (entireReturnSettings.IsEmailSelected)
                                {
                                    printSettings.IsEmailSelected = true;
                                }                                
                                // The publishing flags are the OR of the accountant, government,
                                // client and K1 copy settings; the prepared copy's flags are not
                                // consulted.
                                if (IsEngagmentEnabledInAnyOfTheCopyType(entireReturnSettings))
                                {
                                    printSettings.PublishPdfToEngagement = true;
                                }
                                if (IsDocumentEnabledInAnyOfTheCopyType(entireReturnSettings))
                                {
                                    printSettings.PublishToDocument = true;
                                }
                                UpdatePrintingStatus("Entire Return", printDestinationName.PrintDestination);
                                DispatchToPrintDestination(printSettings, fdsToPrint, null);
                            }
                            finally
                            { 
                                // Disposed after DispatchToPrintDestination returns; that call is
                                // synchronous even when marshalled to the UI thread, so printing
                                // is done with the settings by then.
                                if (printSettings != null)
                                {
                                    printSettings.Dispose();
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// This methods returns whether Engagement is Enabled for any of the copy type for a printing of Entire Return second phase process. 
        /// </summary>
        private static bool IsEngagmentEnabledInAnyOfTheCopyType(EntireReturnPrintSettings entireReturnSettings)
        {
            return (entireReturnSettings.AccountantCopy.PublishPdfToEngagement ||
                entireReturnSettings.GovernmentCopy.PublishPdfToEngagement ||
                entireReturnSettings.ClientCopy.PublishPdfToEngagement ||
                entireReturnSettings.K1Copy.PublishPdfToEngagement);
        }

        /// <summary>
        /// This methods returns whether Documents is enabled for any of the copy type for a printing of Entire Return second phase process.
        /// </summary>
        private static bool IsDocumentEnabledInAnyOfTheCopyType(EntireReturnPrintSettings entireReturnSettings)
        {
            return (entireReturnSettings.AccountantCopy.PublishToDocument ||
                    entireReturnSettings.GovernmentCopy.PublishToDocument ||
                    entireReturnSettings.ClientCopy.PublishToDocument ||
                    entireReturnSettings.K1Copy.PublishToDocument);
        }

        /// <summary>
        /// This method prints the correspondence alone to the Correspondence printer.
        /// </summary>
        /// <param name="corrFdsToProcess">corr FDS to process.</param>
        /// <param name="jobDescription">The job description.</param>
        private static void PrintCorrespondenceFixedDocumentSequence(FixedDocumentSequence corrFdsToProcess,
                                                                     string jobDescription)
        {
            PrintObjectSettings printSettings = null;

            try
            {
                // A null sequence and an empty one both print nothing.
                if (corrFdsToProcess != null)
                {
                    // Will have a reference count of zero unless correspondence needs printing.
                    if (corrFdsToProcess.References.Count > 0)
                    {
                        UpdatePrintingStatus("Correspondence", "Printer");
                        PrintDocument.DetachParent(corrFdsToProcess);

                        printSettings = new PrintObjectSettings();
                        printSettings.PrintDestination = "Printer";
                        printSettings.PrintDevice = PrinterSetupSerializationHelper.GetCorrespondencePrinter();
                        printSettings.Description = jobDescription;
                        // The copy count is fixed at 1; any repetition has to be present in the
                        // sequence itself.
                        printSettings.NumberOfCopies = 1;

                        // Uses the print ticket saved for the correspondence printer setup, not
                        // the print-object ticket.
                        var correspondencePrintTicket = PrinterSetupSerializationHelper.LoadPrintTicket(printSettings.PrintDevice,
                                                                                                               PrinterSetupType.Correspondence);
                        DispatchToPrintDestination(printSettings, corrFdsToProcess, correspondencePrintTicket);
                    }
                }
            }
            finally
            {
                if(printSettings != null)
                {
                    printSettings.Dispose();
                }
            }
        }

        /// <summary>
        /// This method prints the FixedDocumentSequence to the printDestination.
        /// </summary>
        /// <param name="printDestination">The print destination.</param>
        /// <param name="fdsToProcess">The FDS to process.</param>
        /// <param name="jobDescription">The job description.</param>
        private static void PrintFixedDocumentSequence(PrintDestinationDetails printDestination,
                                                       FixedDocumentSequence fdsToProcess, string jobDescription)
        {
            PrintObjectSettings printSettings = null;
            try
            {
                // Empty sequences are skipped, so no blank job is sent when, for example, every
                // form was suppressed.
                if (fdsToProcess != null)
                {
                    // Will have a reference count of zero unless form needs printing.
                    if (fdsToProcess.References.Count > 0)
                    {
                        printSettings = new PrintObjectSettings();
                        printSettings.PrintDestination = printDestination.PrintDestination;
                        printSettings.PrintDevice = printDestination.PrintDevice;
                        printSettings.Description = jobDescription;
                        // One copy per job, because the pass loop in ProcessCopyTypes already
                        // appended each requested copy to the sequence.
                        printSettings.NumberOfCopies = 1;
                        PrintDocument.DetachParent(fdsToProcess);

                        // The ticket comes from the setup saved for this device under PrintObject,
                        // separate from the correspondence ticket.
                        var printObjPrintTicket = PrinterSetupSerializationHelper.LoadPrintTicket(printSettings.PrintDevice,
                                                                                                               PrinterSetupType.PrintObject);

                        DispatchToPrintDestination(printSettings, fdsToProcess, printObjPrintTicket);
                    }
                }
            }
            finally
            {
                if (printSettings != null)
                {
                    printSettings.Dispose();
                }
                
            }
        }

        /// <summary>
        /// This method adds the forms pages in the FDS object to be printed to the Print Objects FDS object.
        /// Individual print configuration will be preset for each form.
        /// </summary>
        /// <param name="fdsToProcess">The FDS to process.</param>
        /// <param name="fds">The FDS.</param>
        private static void AddDocumentSequences(FixedDocumentSequence fdsToProcess, FixedDocumentSequence fds)
        {
            // Each document is detached from its current parent and placed in a new
            // DocumentReference in the target, so the document instance is moved rather than
            // duplicated.
            foreach (DocumentReference docRef in fds.References)
            {
                FixedDocument doc = docRef.GetDocument(false);
                PrintDocument.DetachParent(doc);
                var docClone = new DocumentReference();
                docClone.SetDocument(doc);
                fdsToProcess.References.Add(docClone);
            }
        }

        /// <summary>
        /// This method creates the jobInfo.
        /// </summary>
        /// <param name="entireReturnSettings">The entire return settings.</param>
        /// <param name="listJobInfo">The list job info.</param>
        private static void GetJobInfoCollection(EntireReturnPrintSettings entireReturnSettings,
            ref Dictionary<PrintDestinationDetails, List<PrintJobInfo>> listJobInfo)
        {
            // The order of these checks fixes the order of copy types within each destination, and
            // hence the order of sets in a combined job: accountant, government, client, K1,
            // prepared.
            if (entireReturnSettings.AccountantCopy.IsCopyTypeSelected)
            {
                UpdateJobInfo(entireReturnSettings.AccountantCopy, ref listJobInfo);
            }
            if (entireReturnSettings.GovernmentCopy.IsCopyTypeSelected)
            {
                UpdateJobInfo(entireReturnSettings.GovernmentCopy, ref listJobInfo);
            }
            if (entireReturnSettings.ClientCopy.IsCopyTypeSelected)
            {
                UpdateJobInfo(entireReturnSettings.ClientCopy, ref listJobInfo);
            }
            // K1 copies also need IsCopyTypeEnabled; the other copy types need only be selected.
            if (entireReturnSettings.K1Copy.IsCopyTypeSelected && entireReturnSettings.K1Copy.IsCopyTypeEnabled)
            {
                UpdateJobInfo(entireReturnSettings.K1Copy, ref listJobInfo);
            }
            if (entireReturnSettings.PreparedCopyType.IsCopyTypeSelected)
            {
                UpdateJobInfo(entireReturnSettings.PreparedCopyType, ref listJobInfo);
            }
        }

        /// <summary>
        /// This method creates the jobInfo collection.
        /// </summary>
        /// <param name="copyTypeSettings">The copy type settings.</param>
        /// <param name="listPrintJobInfo">The list print job info.</param>
        private static void UpdateJobInfo(PrintObjectSettings copyTypeSettings,
            ref Dictionary<PrintDestinationDetails, List<PrintJobInfo>> listPrintJobInfo)
        {
            // A "Printer and XPS", "Printer and TIFF" or "Printer and PDF" destination is split
            // into two entries that share this one PrintJobInfo instance. Any change made while
            // processing one entry, such as decrementing CopyNumberToPrint, is therefore seen by
            // the other.
            var job = CreateJob(copyTypeSettings);
            if (copyTypeSettings.PrintDestination == "Printer and XPS" ||
                copyTypeSettings.PrintDestination == "Printer and TIFF" ||
                copyTypeSettings.PrintDestination == "Printer and PDF")
            {
                var printDestinationName = new PrintDestinationDetails();
                printDestinationName.PrintDestination = "Printer";
                printDestinationName.PrintDevice = copyTypeSettings.PrintDevice;
                AddJobDetailsToCollection(printDestinationName, listPrintJobInfo, job);

                var destinationType = copyTypeSettings.PrintDestination;
                printDestinationName = new PrintDestinationDetails();
                // The file entry carries an empty device, since file destinations are grouped by
                // destination type alone.
                printDestinationName.PrintDevice = string.Empty;

                if (destinationType == "Printer and XPS")
                {
                    printDestinationName.PrintDestination = "XPS";
                }
                else if (destinationType == "Printer and TIFF")
                {
                    printDestinationName.PrintDestination = "TIFF";
                }
                else if (destinationType == "Printer and PDF")
                {
                    printDestinationName.PrintDestination = "PDF";
                }

                AddJobDetailsToCollection(printDestinationName, listPrintJobInfo, job);
            }
            else
            {
                // Any other destination is used as configured, device included.
                var printDestinationName = new PrintDestinationDetails()
                                      {
                                          PrintDestination = copyTypeSettings.PrintDestination,
                                          PrintDevice = copyTypeSettings.PrintDevice
                                      };
                AddJobDetailsToCollection(printDestinationName, listPrintJobInfo, job);
            }
        }

        /// <summary>
        /// This method adds the jobDetails to the collection
        /// </summary>
        /// <param name="printDestination">The print destination.</param>
        /// <param name="listPrintJobInfo">The list print job info.</param>
        /// <param name="job">The job.</param>
        private static void AddJobDetailsToCollection(PrintDestinationDetails printDestination,
            Dictionary<PrintDestinationDetails, List<PrintJobInfo>> listPrintJobInfo, PrintJobInfo job)
        {
            // Linear search by value: Printer, Document Imager and Fax match on destination and
            // device, while other destinations match on destination alone. Example: accountant on
            // printer A, client on printer B and government on printer A give two Printer keys, A
            // with [accountant, government] and B with [client].
            bool blnPrintDestFound = false;
            List<PrintJobInfo> listPrintJobObj = null;
            foreach (var kvp in listPrintJobInfo)
            {
                var printDestinationKey = kvp.Key;
                // After a break this holds the matching entry's list; it is read only when a match
                // was found.
                listPrintJobObj = kvp.Value;
                if (printDestinationKey.PrintDestination == printDestination.PrintDestination)
                {
                    if (printDestination.PrintDestination == "Printer" ||
                        printDestination.PrintDestination == "Document Imager" ||
                        printDestination.PrintDestination == "Fax")
                    {
                        if (printDestinationKey.PrintDevice == printDestination.PrintDevice)
                        {
                            blnPrintDestFound = true;
                            break;
                        }
                        // Same destination but another device, so the search goes on.
                        continue;
                    }
                    else
                    {
                        blnPrintDestFound = true;
                        break;
                    }
                }
                blnPrintDestFound = false;
            }

            if (!blnPrintDestFound)
            {
                var listPrintJob = new List<PrintJobInfo>();
                listPrintJob.Add(job);
                // A new key object is added only when no existing entry matched.
                listPrintJobInfo.Add(printDestination, listPrintJob);
            }
            else
            {
                listPrintJobObj.Add(job);
            }
        }

        /// <summary>
        /// This method creates a print job information which will hold the copyType
        /// and the NumberOfCopies to be printed.
        /// </summary>
        /// <param name="copyTypeSettings">The copy type settings.</param>
        /// <returns>job</returns>
        private static PrintJobInfo CreateJob(PrintObjectSettings copyTypeSettings)
        {
            // CopyNumberToPrint starts at the copy type's NumberOfCopies converted with
            // Convert.ToInt32; the Printer branch of ProcessCopyTypes counts it down once per
            // pass.
            var job = new PrintJobInfo()
                          {
                              CopyType = copyTypeSettings.CopyType,
                              CopyNumberToPrint = Convert.ToInt32(copyTypeSettings.NumberOfCopies)
                          };
            return job;
        }

        /// <summary>
        /// This method compares the copy type settings for a selected print destination.
        /// </summary>
        /// <param name="CS1">The C1.</param>
        /// <param name="CS2">The C2.</param>
        /// <param name="printDestination">The print destination.</param>
        private static bool ComparePrinterSettings(PrintObjectSettings CS1, PrintObjectSettings CS2, string printDestination)
        {
            // Printer settings match only when device and copy count agree, fax settings always
            // match, and any other destination never does.
            if (printDestination == "Printer")
            {
                if (CS1.PrintDevice == CS2.PrintDevice &&
                    CS1.NumberOfCopies == CS2.NumberOfCopies)
                {
                    return true;
                }
                return false;
            }
            else if (printDestination == "Fax")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This method gets the copy type settings.
        /// </summary>
        /// <param name="entireReturnSettings">The entire return settings.</param>
        /// <param name="CopyType">Type of the copy.</param>
        private static PrintObjectSettings GetCopySettings(EntireReturnPrintSettings entireReturnSettings, CopyTypeOptions CopyType)
        {
            // Maps each entire-return copy type to its settings object; ReturnMasterCopy,
            // OtherPrintObject and any other option yield null.
            switch (CopyType)
            {
                case CopyTypeOptions.ReturnAccountantCopy:
                    return entireReturnSettings.AccountantCopy;
                case CopyTypeOptions.ReturnGovernmentCopy:
                    return entireReturnSettings.GovernmentCopy;
                case CopyTypeOptions.ReturnClientCopy:
                    return entireReturnSettings.ClientCopy;
                case CopyTypeOptions.ReturnK1Copy:
                    return entireReturnSettings.K1Copy;
                case CopyTypeOptions.ReturnPreparedCopy:
                    return entireReturnSettings.PreparedCopyType;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Process the printing for any print object other than entire return.
        /// </summary>
        /// <param name="formsList">The forms list.</param>
        /// <param name="printSettings">The print settings.</param>
        /// <param name="returnObject">The return object.</param>
        public static void ProcessPrinting(List<IPrintForm> formsList, PrintSettings printSettings, IReturn returnObject)
        {
            // For print objects other than the entire return, forms are prepared as
            // OtherPrintObject, which is also the option passed to the suppression check.
            ShowOtherPrintObjectsStatus(printSettings.PrintObjectSettings.Name);

            var fds = new FixedDocumentSequence();
            var fdsLetters = new FixedDocumentSequence();

            // Null unless the destination involves a printer.
            var printObjPrintTicket = GetPrintTicket(printSettings.PrintObjectSettings);

            PrintFormattingOptions printFormattingOptions = GetFormattingOptions(printSettings, CopyTypeOptions.OtherPrintObject);

            // If this runs while a master copy is active, the documents are sliced from the master
            // copy instead of being rendered.
            GetDocumentSequnce(formsList, CopyTypeOptions.OtherPrintObject, printFormattingOptions, out fds, out fdsLetters, returnObject);
            UpdatePrintingStatus(printSettings.PrintObjectSettings.Name, printSettings.PrintObjectSettings.PrintDestination);
            // The configured settings are dispatched unchanged, so a combined "Printer and ..."
            // destination is left to ApplySettingsToPrint here rather than split as in
            // ProcessCopyTypes.
            DispatchToPrintDestination(printSettings.PrintObjectSettings, fds, printObjPrintTicket);
            // Correspondence goes to the correspondence printer, with this print object's
            // description as its job name.
            PrintCorrespondenceFixedDocumentSequence(fdsLetters, printSettings.PrintObjectSettings.Description);
        }
        /// <summary>
        /// Same flow as the IPrintForm overload, for organizer forms.
        /// </summary>
        public static void ProcessPrinting(List<OrganizerPrintForm> formsList, PrintSettings printSettings, IReturn returnObject)
        {
            ShowOtherPrintObjectsStatus(printSettings.PrintObjectSettings.Name);

            var fds = new FixedDocumentSequence();
            var fdsLetters = new FixedDocumentSequence();

            var printObjPrintTicket = GetPrintTicket(printSettings.PrintObjectSettings);

            PrintFormattingOptions printFormattingOptions = GetFormattingOptions(printSettings, CopyTypeOptions.OtherPrintObject);

            GetDocumentSequnce(formsList, CopyTypeOptions.OtherPrintObject, printFormattingOptions, out fds, out fdsLetters, returnObject);
            UpdatePrintingStatus(printSettings.PrintObjectSettings.Name, printSettings.PrintObjectSettings.PrintDestination);
            DispatchToPrintDestination(printSettings.PrintObjectSettings, fds, printObjPrintTicket);
            PrintCorrespondenceFixedDocumentSequence(fdsLetters, printSettings.PrintObjectSettings.Description);

        }

        /// <summary>
        /// For an EntireReturnPrintSettings the watermark and destination come from the matching
        /// copy type's settings and the accountant tickmark flag is added. For any other settings
        /// they come from PrintObjectSettings.
        /// </summary>
        private static PrintFormattingOptions GetFormattingOptions(PrintSettings printSettings, CopyTypeOptions copyTypeOption)
        {
            var printFormattingOptions = new PrintFormattingOptions();
            PrintObjectSettings printObjectSettings;
            if(printSettings is EntireReturnPrintSettings)
            {
                printObjectSettings = GetCopySettings((EntireReturnPrintSettings)printSettings, copyTypeOption);
                printFormattingOptions.IsTickmarkonAccountantCopy = ((EntireReturnPrintSettings)printSettings).IsAccount_Tickmark;
            }
            else
            {
                printObjectSettings = printSettings.PrintObjectSettings;
            }

            printFormattingOptions.DoNotPrintData = printSettings.DoNotPrintData;
            printFormattingOptions.IsOneStatementperPage = printSettings.PrintOneStatementPerPage;

            printFormattingOptions.Watermark = printObjectSettings.WaterMark;
            // The flag follows the configured destination, so for "Printer and PDF" the printer
            // output is built with the caution text as well as the PDF.
            printFormattingOptions.IsPrintCautionTextOnPdfCoverSheet = (printObjectSettings.PrintDestination == "PDF" || printObjectSettings.PrintDestination == "Printer and PDF");
            return printFormattingOptions;
        }

        /// <summary>
        /// Gets the print ticket for a printSetting.
        /// </summary>
        /// <param name="printSettings">The print settings.</param>
        private static PrintTicket GetPrintTicket(PrintObjectSettings printSettings)
        {
            // Printer destinations, combined ones included, load the saved PrintObject ticket for
            // the device; fax, imager and file destinations get null.
            PrintTicket printTicket = null;

            if (printSettings.PrintDestination == "Printer" ||
                printSettings.PrintDestination == "Printer and PDF" ||
                printSettings.PrintDestination == "Printer and TIFF" ||
                printSettings.PrintDestination == "Printer and XPS")
            {
                printTicket = PrinterSetupSerializationHelper.LoadPrintTicket(printSettings.PrintDevice, PrinterSetupType.PrintObject);
            }

            return printTicket;
        }

        /// <summary>
        /// Gets the FDS sequences for the selected copy type in entire return.
        /// </summary>
        /// <param name="entireReturnPrintSettings">The entire return print settings.</param>
        /// <param name="copyTypeOption">The copy type option.</param>
        /// <param name="fds">The FDS.</param>
        /// <param name="fdsLetters">The FDS letters.</param>
        /// <param name="returnObject">The return object.</param>
        private static void GetCopyTypeDocumentSequence(
            EntireReturnPrintSettings entireReturnPrintSettings, CopyTypeOptions copyTypeOption, out FixedDocumentSequence fds, out FixedDocumentSequence fdsLetters, IReturn returnObject)
        {
            // Forms come from the copy type's own PrintForms list, and formatting from that copy
            // type's settings.
            var printObjectSettings = GetCopySettings(entireReturnPrintSettings, copyTypeOption);

            var printFormattingOptions = GetFormattingOptions(entireReturnPrintSettings, copyTypeOption);

            GetDocumentSequnce(printObjectSettings.PrintForms, copyTypeOption, printFormattingOptions, out fds, out fdsLetters, returnObject);
        }

        /// <summary>
        /// Cuts one copy type out of the master copy. It collects the master references of the
        /// forms not suppressed for this copy type, asks the combiner for a child copy of just
        /// those and reads it back as a sequence. It then applies this copy type's watermark, page
        /// numbers, tickmark removal and caution text.
        /// </summary>
        private static FixedDocumentSequence CreateFromMasterCopy(List<IPrintForm> listPrintForm, PrintFormattingOptions printFormattingOptions, CopyTypeOptions copyTypeOption, IReturn iRet)
        {
            IList<string> listPrintFormHandlerIndex = new List<string>();
            List<PrintForm> printItemsList = new List<PrintForm>();
            if (listPrintForm.Count > 0)
            {
                // Every entry must be a PrintForm, because the foreach casts each one.
                foreach (PrintForm pForm in listPrintForm)
                {
                    if (!PrintFormHelper.IsFormTobeSuppressed(pForm, copyTypeOption))
                    {
                        SetCurrentlyProcessingObjectStatus(GetFormNameToDisplay(pForm));
                        var documentKey = GetFixedDocumentCacheKey(pForm);
                        // Forms missing from the master copy, e.g. ones that produced no pages
                        // when it was built, are skipped; a form whose key repeats adds the same
                        // master document again.
                        if (xpsCombiner.MasterCopyDocumentsReferences.ContainsKey(documentKey))
                        {

                            listPrintFormHandlerIndex.Add(xpsCombiner.GetDocumentReference(documentKey));
                            // printItemsList is kept parallel to listPrintFormHandlerIndex.
                            // ApplyWaterMarkPageNoAndRemoveTickMark pairs the i-th document of the
                            // child copy with printItemsList[i], so this relies on the child copy
                            // keeping the requested order.
                            printItemsList.Add(pForm);
                        }
                    }
                }
            }

            xpsCombiner.CreateChildCopy(listPrintFormHandlerIndex);
            // Reads the sequence back from the file named by the combiner's OutputFileName once
            // the child copy has been created.
            FixedDocumentSequence fdsToProcess = xpsCombiner.ReadFromXps(xpsCombiner.OutputFileName);

            string waterMarkStr = printFormattingOptions.Watermark;
            // A watermark is applied unless the value equals Guid.Empty's string form.
            bool applyWatermark = waterMarkStr != Guid.Empty.ToString();
            // The master copy is built with the accountant tickmark flag, so each copy type other
            // than the accountant's strips tickmarks whenever that flag is set.
            bool removeTickmark = (copyTypeOption != CopyTypeOptions.ReturnAccountantCopy && printFormattingOptions.IsTickmarkonAccountantCopy);
            string coverSheetCautionMessage = string.Empty;

            if (printFormattingOptions.IsPrintCautionTextOnPdfCoverSheet)
            {
                coverSheetCautionMessage = ConstantData.CautionMessagePdf;
            }
            ApplyWaterMarkPageNoAndRemoveTickMark(printItemsList, fdsToProcess, printFormattingOptions.Watermark, applyWatermark, removeTickmark, coverSheetCautionMessage, iRet);
            // Cleared once the sequence has been read.
            xpsCombiner.OutputFileName = "";
            return fdsToProcess;
        }

        /// <summary>
        /// Organizer version of the slicing above; its post-processing overload adds no page
        /// numbers or control lines.
        /// </summary>
        private static FixedDocumentSequence CreateFromMasterCopy(List<OrganizerPrintForm> listPrintForm, PrintFormattingOptions printFormattingOptions, CopyTypeOptions copyTypeOption, IReturn iRet)
        {
            IList<string> listPrintFormHandlerIndex = new List<string>();
            List<OrganizerPrintForm> printItemsList = new List<OrganizerPrintForm>();
            if (listPrintForm.Count > 0)
            {
                foreach (OrganizerPrintForm pForm in listPrintForm)
                {
                    if (!PrintFormHelper.IsFormTobeSuppressed(pForm, copyTypeOption))
                    {
                        SetCurrentlyProcessingObjectStatus(GetFormNameToDisplay(pForm));
                        var documentKey = GetFixedDocumentCacheKey(pForm);
                        if (xpsCombiner.MasterCopyDocumentsReferences.ContainsKey(documentKey))
                        {

                            listPrintFormHandlerIndex.Add(xpsCombiner.GetDocumentReference(documentKey));
                            printItemsList.Add(pForm);
                        }
                    }
                }
            }

            xpsCombiner.CreateChildCopy(listPrintFormHandlerIndex);
            FixedDocumentSequence fdsToProcess = xpsCombiner.ReadFromXps(xpsCombiner.OutputFileName);

            string waterMarkStr = printFormattingOptions.Watermark;
            bool applyWatermark = waterMarkStr != Guid.Empty.ToString();
            bool removeTickmark = (copyTypeOption != CopyTypeOptions.ReturnAccountantCopy && printFormattingOptions.IsTickmarkonAccountantCopy);
            string coverSheetCautionMessage = string.Empty;
            if (printFormattingOptions.IsPrintCautionTextOnPdfCoverSheet)
            {
                coverSheetCautionMessage = ConstantData.CautionMessagePdf;
            }

            ApplyWaterMarkPageNoAndRemoveTickMark(printItemsList, fdsToProcess, printFormattingOptions.Watermark, applyWatermark, removeTickmark, coverSheetCautionMessage);
            xpsCombiner.OutputFileName = "";
            return fdsToProcess;
        }

        /// <summary>
        /// Post-processes a sequence sliced from the master copy, walking documents and forms in
        /// step by index; formsList must hold at least as many entries as fds has references.
        /// </summary>
        private static void ApplyWaterMarkPageNoAndRemoveTickMark(List<PrintForm> formsList,
                                                                  FixedDocumentSequence fds, string waterMark,
                                                                  bool applyWatermark, bool removeTickmark,
                                                                  string coverSheetCautionMessage, IReturn iRet)
        {
            // Numbering restarts at 1 for each sliced sequence and advances by each document's
            // page count; e.g. documents of 2 and 3 pages start at 1 and 3, unless
            // AssignPageNumber, which takes pageNumber by ref, changes it.
            int pageNumber = 1;
            string footerControlLine = "";
            var pageNumberHelper = new PageNumberingHelper();
            DocumentReferenceCollection documentCollection = fds.References;
            for (int i = 0; i < documentCollection.Count; i++)
            {
                FixedDocument fdDoc = documentCollection[i].GetDocument(false);
                string currentFooterCtrlLine = string.Empty;
                // A footer control line is fetched only when the return's control-line setting and
                // the form's TopBottomBothLine call for one; otherwise an empty one is passed.
                if (ControlLineHelper.AssignFooterControlLine(iRet.SysVars._prtCTLLines, formsList[i].TopBottomBothLine))
                {
                    currentFooterCtrlLine = ControlLineHelper.GetFooterControlLine(iRet);
                }
                // footerControlLine carries over from form to form by ref; the return value says
                // whether numbers go into the form's margin.
                bool printPgNoInConsMargin = pageNumberHelper.AssignPageNumber(ref footerControlLine, ref pageNumber, formsList[i], currentFooterCtrlLine);
                // Missing or empty documents get no page numbers and do not advance the count.
                if (fdDoc != null && fdDoc.Pages.Count > 0)
                {
                    if (printPgNoInConsMargin)
                    {
                        PrintDocument.ApplyPageNumbers(fdDoc, formsList[i]);
                    }
                    pageNumber = pageNumber + fdDoc.Pages.Count;
                }
             
                if (applyWatermark)
                {
                    PrintDocument.AddWaterMark(fdDoc, waterMark);
                }
                if (removeTickmark)
                {
                    PrintDocument.RemoveTickMarks(fdDoc);
                }
                // The form's PageNumber is set back to 0 once ApplyPageNumbers has used it.
                formsList[i].PageNumber = 0;
               
                if(!string.IsNullOrEmpty(coverSheetCautionMessage))
                {

                    // Caution text goes only on forms whose name starts with "COPY" in any letter
                    // case, e.g. "Copy B", or with "ALTFILE" in capitals exactly.
                    if (formsList[i].Name.ToUpper().StartsWith("COPY") || formsList[i].Name.ToString().StartsWith("ALTFILE"))
                    {
                        PrintDocument.AddCautionMessage(fdDoc, coverSheetCautionMessage);
                    }
                }   
                
            }
        }

        
        /// <summary>
        /// Organizer variant: watermark, tickmark removal and caution text only, with no page
        /// numbering.
        /// </summary>
        private static void ApplyWaterMarkPageNoAndRemoveTickMark(List<OrganizerPrintForm> formsList,
                                                                  FixedDocumentSequence fds, string waterMark,
                                                                  bool applyWatermark, bool removeTickmark,
                                                                  string coverSheetCautionMessage)
        {
           
            var pageNumberHelper = new PageNumberingHelper();
            DocumentReferenceCollection documentCollection = fds.References;
            for (int i = 0; i < documentCollection.Count; i++)
            {
                FixedDocument fdDoc = documentCollection[i].GetDocument(false);
                if (applyWatermark)
                {
                    PrintDocument.AddWaterMark(fdDoc, waterMark);
                }
                if (removeTickmark)
                {
                    PrintDocument.RemoveTickMarks(fdDoc);
                }
                if (!string.IsNullOrEmpty(coverSheetCautionMessage))
                {

                    if (formsList[i].Name.ToUpper().StartsWith("COPY") || formsList[i].Name.ToString().StartsWith("ALTFILE"))
                    {
                        PrintDocument.AddCautionMessage(fdDoc, coverSheetCautionMessage);
                    }
                }   
               

            }
        }
        /// <summary>
        /// Chooses how documents are produced: with a live combiner they are sliced from the master
        /// copy, otherwise every form is rendered.
        /// </summary>
        private static void GetDocumentSequnce(List<IPrintForm> listPrintForm, CopyTypeOptions copyTypeOption,
                                                      PrintFormattingOptions printFormattingOptions,
                                                      out FixedDocumentSequence fds,
                                                      out FixedDocumentSequence fdsLetters, IReturn returnObject)
        {
            fds = new FixedDocumentSequence();
            fdsLetters = new FixedDocumentSequence();
            string commonFooterControlLine = ControlLineHelper.GetFooterControlLine(returnObject);
            if (xpsCombiner != null)
            {
                fds = CreateFromMasterCopy(listPrintForm, printFormattingOptions, copyTypeOption, returnObject);
            }
            else
            {

                fds = FormDocumentSequnce(listPrintForm, copyTypeOption, printFormattingOptions, returnObject);
            }
        }

        /// <summary>
        /// This method generated the combined fixed document sequence object
        /// that contains the pages of all forms forming part of the print object  for the given pass.
        /// </summary>
        /// <param name="printFormattingOptions">The print formatting options.</param>
        private static void GetDocumentSequnce(List<OrganizerPrintForm> listPrintForm, CopyTypeOptions copyTypeOption,
                                                      PrintFormattingOptions printFormattingOptions,
                                                      out FixedDocumentSequence fds,
                                                      out FixedDocumentSequence fdsLetters, IReturn returnObject)
        {
            fds = new FixedDocumentSequence();
            fdsLetters = new FixedDocumentSequence();
            if (xpsCombiner != null)
            {
                fds = CreateFromMasterCopy(listPrintForm, printFormattingOptions, copyTypeOption, returnObject);
            }
            else
            {

                fds = FormDocumentSequnce(listPrintForm, copyTypeOption, printFormattingOptions, returnObject);
            }
            
           
        }

        /// <summary>
        /// Renders the non-suppressed forms into a sequence. In the master-copy pass it renders
        /// each distinct key once and records its ordinal. Otherwise it renders every form with
        /// control line, page numbering and caution text.
        /// </summary>
        private static FixedDocumentSequence FormDocumentSequnce(IList<IPrintForm> listPrintForm, CopyTypeOptions copyTypeOption, PrintFormattingOptions printFormattingOptions, IReturn returnObject)
        {
             FixedDocumentSequence fds = new FixedDocumentSequence();
             int pageNumber = 1;
             string footerControlLine = "";
             var pageNumberHelper = new PageNumberingHelper();

            if (listPrintForm.Count > 0)
            {
                int pageNumberForMasterCopy = 1;
                string documentKey = "";
                // Every entry must be a PrintForm, because the foreach casts each one.
                foreach (PrintForm pForm in listPrintForm)
                {
                    if (!PrintFormHelper.IsFormTobeSuppressed(pForm, copyTypeOption))
                    {
                        SetCurrentlyProcessingObjectStatus(GetFormNameToDisplay(pForm));

                        FixedDocument doc = null;
                        // The master-copy pass is reached only from PrepareMasterCopy, since
                        // GetDocumentSequnce sends other copy types to CreateFromMasterCopy while
                        // the combiner exists.
                        if (xpsCombiner != null &&  CopyTypeOptions.ReturnMasterCopy == copyTypeOption)
                        {
                            documentKey = GetFixedDocumentCacheKey(pForm);
                            // Keys already recorded are not rendered again; doc stays null, so the
                            // repeat is not added to the sequence.
                            if (!xpsCombiner.MasterCopyDocumentsReferences.ContainsKey(documentKey))
                            {
                                doc = PrintDocument.GetLaserFileFixedDoc(returnObject, null, pForm, printFormattingOptions);
                                // The ordinal advances under the same condition that adds a
                                // document to fds below, so ordinal n names the n-th document in
                                // the master sequence. Example: forms A with 2 pages, B with none,
                                // A again and C give A→1 and C→2, and the sequence holds A then C.
                                if (CopyTypeOptions.ReturnMasterCopy == copyTypeOption && doc != null && doc.Pages.Count > 0)
                                {
                                    xpsCombiner.AddMasterCopyReference(documentKey, pageNumberForMasterCopy);
                                    pageNumberForMasterCopy = pageNumberForMasterCopy + 1;
                                }
                            }
                        }
                        else 
                        {
                            // Ordinary pass: the control line and page number are assigned before
                            // the form is rendered.
                            string currentFooterCtrlLine = string.Empty;
                            if (ControlLineHelper.AssignFooterControlLine(returnObject.SysVars._prtCTLLines, pForm.TopBottomBothLine))
                            {
                                currentFooterCtrlLine = ControlLineHelper.GetFooterControlLine(returnObject);
                            }                         
                          pageNumberHelper.AssignPageNumber(ref footerControlLine, ref pageNumber, pForm, currentFooterCtrlLine);
                                doc = PrintDocument.GetLaserFileFixedDoc(returnObject, null, pForm, printFormattingOptions);
                                if (doc != null)
                                {
                                    // Advances by the rendered page count, which is zero for an
                                    // empty document.
                                    pageNumber = pageNumber + doc.Pages.Count;
                                }
                            
                            // Caution text is added at render time here; in master mode it is
                            // added later, by ApplyWaterMarkPageNoAndRemoveTickMark.
                            if (printFormattingOptions.IsPrintCautionTextOnPdfCoverSheet)
                            {
                                if (pForm.Name.ToUpper().StartsWith("COPY") || pForm.Name.ToString().StartsWith("ALTFILE"))
                                {
                                    PrintDocument.AddCautionMessage(doc, ConstantData.CautionMessagePdf);
                                }
                            }
                        }
                        // Documents that are null or have no pages are not added to the sequence.
                        if (doc != null && doc.Pages.Count > 0)
                        {
                            var docRef = new DocumentReference();
                            docRef.SetDocument(doc);
                            fds.References.Add(docRef);
                        }
                       
                    }
                }

            }
            return fds;
        }

        /// <summary>
        /// Organizer version: the same master-copy logic, but no control lines or page numbers are
        /// assigned, and the return goes in GetLaserFileFixedDoc's second argument instead of its
        /// first.
        /// </summary>
        private static FixedDocumentSequence FormDocumentSequnce(IList<OrganizerPrintForm> listPrintForm, CopyTypeOptions copyTypeOption, PrintFormattingOptions printFormattingOptions, IReturn returnObject)
        {
            FixedDocumentSequence fds = new FixedDocumentSequence();
            int pageNumber = 1;
            var pageNumberHelper = new PageNumberingHelper();

            if (listPrintForm.Count > 0)
            {
                int pageNumberForMasterCopy = 1;
                string documentKey = "";
                foreach (OrganizerPrintForm pForm in listPrintForm)
                {
                    if (!PrintFormHelper.IsFormTobeSuppressed(pForm, copyTypeOption))
                    {
                        SetCurrentlyProcessingObjectStatus(GetFormNameToDisplay(pForm));

                        FixedDocument doc = null;
                        if (xpsCombiner != null && CopyTypeOptions.ReturnMasterCopy == copyTypeOption)
                        {
                            documentKey = GetFixedDocumentCacheKey(pForm);
                            if ( !xpsCombiner.MasterCopyDocumentsReferences.ContainsKey(documentKey))
                            {
                                doc = PrintDocument.GetLaserFileFixedDoc( null, returnObject, pForm, printFormattingOptions);
                                if (CopyTypeOptions.ReturnMasterCopy == copyTypeOption && doc != null && doc.Pages.Count > 0)
                                {
                                    xpsCombiner.AddMasterCopyReference(documentKey, pageNumberForMasterCopy);
                                    pageNumberForMasterCopy = pageNumberForMasterCopy + 1;
                                }
                            }
                        }
                        else
                        {
                                doc = PrintDocument.GetLaserFileFixedDoc(null, returnObject, pForm, printFormattingOptions);
                                if (doc != null)
                                {
                                    pageNumber = pageNumber + doc.Pages.Count;
                                }
                         
                            if (printFormattingOptions.IsPrintCautionTextOnPdfCoverSheet)
                            {
                                if (pForm.Name.ToUpper().StartsWith("COPY") || pForm.Name.ToString().StartsWith("ALTFILE"))
                                {
                                    PrintDocument.AddCautionMessage(doc, ConstantData.CautionMessagePdf);
                                }
                            }
                        }
                        if (doc != null && doc.Pages.Count > 0)
                        {
                            var docRef = new DocumentReference();
                            docRef.SetDocument(doc);
                            fds.References.Add(docRef);
                        }

                    }
                }

            }
            return fds;
        }

        /// <summary>
        /// This method will update current return status.
        /// </summary>
        /// <param name="returnObject">The return object.</param>
        public static void UpdateReturnPrintStatus(IReturn returnObject)
        {
            // Marks the return as printed: sets the runtime LastActivity to RP, then updates and
            // saves the stored return info and writes a history entry.
            if (returnObject == null)
            {
                return;
            }

            // beginning of transactional  process of tax returns
            IReturnSource returnSource = ReturnSourceFactory.GetDefaultReturnSource().ReturnSource;

            // first get the tax return info so we can save last activity and last activity date and pulse status
            TaxReturnInfo trInfo = returnObject.GetNamedProperty("TaxReturnInfo") as TaxReturnInfo;
            // Set before the stored info is looked up, so the in-memory preference changes even
            // when no stored record is found.
            returnObject.TaxruntimeContext.ReturnPreferences.LastActivity = LastActivityCode.RP;
            // If the return has no attached TaxReturnInfo, it is loaded from the default return
            // source by the ReturnGuid property; an empty key skips the lookup.
            if (trInfo == null)
            {
                string sReturnKey;
                sReturnKey = returnObject.GetNamedProperty("ReturnGuid").ToString();
                if (!string.IsNullOrEmpty(sReturnKey))
                {
                    trInfo = returnSource.GetReturn(sReturnKey);

                }
            }
            // Nothing is saved when no record could be found.
            if (trInfo == null)
            {
                return;
            }

            trInfo.LastActivityCode = "RP";
            trInfo.PulseType = "PRI";
            // Saved before the history entry is written, which uses the same record's ReturnGuid.
            returnSource.SaveReturn(trInfo);

            // save tax return history
            ReturnHelper.SaveTaxReturnHistory(trInfo.ReturnGuid, ReturnHistoryActivityStatusCd.UpdatePrintStatus);
        }

        /// <summary>
        /// Long copy-type names for status text; K1 maps to "K1P", and ReturnMasterCopy or any
        /// other option to an empty string.
        /// </summary>
        private static string GetCopyTypeName(CopyTypeOptions copyType)
        {
            switch (copyType)
            {
                case CopyTypeOptions.ReturnAccountantCopy:
                    return "Accountant";
                case CopyTypeOptions.ReturnGovernmentCopy:
                    return "Government";
                case CopyTypeOptions.ReturnClientCopy:
                    return "Client";
                case CopyTypeOptions.ReturnK1Copy:
                    return "K1P";
                case CopyTypeOptions.ReturnPreparedCopy:
                    return "Prepared";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Display name for progress: LongMenuName if set, else MenuName, else Name.
        /// </summary>
        private static string GetFormNameToDisplay(PrintForm pForm)
        {
            string currentFormNameToPrint;
            if (!string.IsNullOrEmpty(pForm.LongMenuName))
            {
                currentFormNameToPrint = pForm.LongMenuName;
            }
            else
            {
                if (!string.IsNullOrEmpty(pForm.MenuName))
                {
                    currentFormNameToPrint = pForm.MenuName;
                }
                else
                {
                    currentFormNameToPrint = pForm.Name;
                }
            }
            return currentFormNameToPrint;
        }

        /// <summary>
        /// Same fallback order for organizer forms.
        /// </summary>
        private static string GetFormNameToDisplay(OrganizerPrintForm pForm)
        {
            string currentFormNameToPrint;
            if (!string.IsNullOrEmpty(pForm.LongMenuName))
            {
                currentFormNameToPrint = pForm.LongMenuName;
            }
            else
            {
                if (!string.IsNullOrEmpty(pForm.MenuName))
                {
                    currentFormNameToPrint = pForm.MenuName;
                }
                else
                {
                    currentFormNameToPrint = pForm.Name;
                }
            }
            return currentFormNameToPrint;
        }

        /// <summary>
        /// This method shows the status for a print object.
        /// </summary>
        /// <param name="printCategory">The print category.</param>
        private static void ShowOtherPrintObjectsStatus(string printCategory)
        {
            // A category "X" gives "Preparing <<X>> Forms"; a null or empty category gives the
            // generic text.
            SetCopyTypeStatus(string.IsNullOrEmpty(printCategory)
                                  ? "Preparing Forms for Printing ..."
                                  : string.Format("Preparing <<{0}>> Forms",
                                                  printCategory));
        }

        /// <summary>
        /// This method gets the copy type for the entire return forms name.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        private static string GetEntireReturnPrintObjectName(CopyTypeOptions copyType)
        {
            // ReturnMasterCopy gives "Entire Return"; other types append the name, e.g. "Entire
            // Return - Client", or leave "Entire Return - " when GetCopyTypeName returns empty.
            string entireReturnUnitDescription = "";
            if (CopyTypeOptions.ReturnMasterCopy == copyType)
            {
                entireReturnUnitDescription = "Entire Return";
            }
            else
            {
                entireReturnUnitDescription = "Entire Return" + " - " + GetCopyTypeName(copyType);
            }
            return entireReturnUnitDescription;
        }

        /// <summary>
        /// This method displays the entire return object that is currently been prepared 
        /// in the status window.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        private static void GetEntireReturnObjectStatus(CopyTypeOptions copyType)
        {
            // Announces the copy type about to be prepared through ProcessingCopyTypeChanged.
            SetCopyTypeStatus(string.Format("Preparing <<{0}>> Forms",
                                                  GetEntireReturnPrintObjectName(copyType)));
        }

        /// <summary>
        /// This method invokes the event to update the UI status for Printing Status.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        /// <param name="printDestination">The print destination.</param>
        private static void UpdatePrintingStatus(string copyType, string printDestination)
        {
            string status;
            // Text is built only when someone listens: an empty copyType gives "Printing to",
            // otherwise e.g. "Printing <<Entire Return>> Forms to", and the destination is passed
            // as the second argument.
            if (CopyTypeAndProcessingUnitChanged != null)
            {
                status = string.IsNullOrEmpty(copyType)
                             ? "Printing to"
                             : string.Format("Printing <<{0}>> Forms to", copyType);
                // Dispatcher.Invoke runs the handler on the application's UI thread and blocks
                // this thread until it finishes, so Application.Current must exist whenever a
                // handler is attached.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Input,
                                                                      new System.Threading.SendOrPostCallback(
                                                                          c =>
                                                                              {
                                                                                  CopyTypeAndProcessingUnitChanged(
                                                                                      status, printDestination);
                                                                              }), null);
            }
        }

        /// <summary>
        /// This method updates the status of the form that is
        /// currently been printed.
        /// </summary>
        /// <param name="status">The status.</param>
        private static void SetCurrentlyProcessingObjectStatus(string status)
        {
            // Skipped when nothing is subscribed, so no dispatcher is needed in that case.
            if (ProcessingUnitChanged != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Input,
                                                                      new System.Threading.SendOrPostCallback(delegate
                                                                                                                  {
                                                                                                                      ProcessingUnitChanged(status);
                                                                                                                  }),
                                                                      null);
            }
        }

        /// <summary>
        /// This method updates the status of the print object.
        /// </summary>
        /// <param name="status">The status.</param>
        private static void SetCopyTypeStatus(string status)
        {
            // Same synchronous UI-thread pattern as the other status updates.
            if (ProcessingCopyTypeChanged != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Input,
                                                                      new System.Threading.SendOrPostCallback(delegate
                                                                      {
                                                                          ProcessingCopyTypeChanged(status);
                                                                      }),
                                                                      null);
            }
        }

        /// <summary>
        /// This method dispatches the actual PrintOperation to the corresponding
        /// printDestination.
        /// </summary>
        /// <param name="printSettings">The print settings.</param>
        /// <param name="fds">The FDS.</param>
        /// <param name="printTicket">The print ticket.</param>
        private static void DispatchToPrintDestination(PrintObjectSettings printSettings, FixedDocumentSequence fds,
            PrintTicket printTicket)
        {
            // Where printing runs depends on subscribers: with a ProcessingUnitChanged handler the
            // print call is marshalled synchronously to the UI thread, otherwise it runs on the
            // calling thread. Either way this returns only after ApplySettingsToPrint does, which
            // callers rely on before disposing the settings.
            if (ProcessingUnitChanged != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Input, new System.Threading.SendOrPostCallback(delegate
                {
                    PrintDestinations.ApplySettingsToPrint(printSettings, fds, printTicket);
                }),null);
                // Returning here keeps the job from being printed a second time on the calling
                // thread.
                return;
                
            }
            PrintDestinations.ApplySettingsToPrint(printSettings, fds, printTicket);
        }
        
    }
}
