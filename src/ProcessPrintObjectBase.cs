/*
 * Turns a tax return's print forms into output for printers, document imagers, PDF files and TIFF
 * files. Selected copy types become PrintJobInfo entries grouped by destination
 * (GetJobInfoCollection, UpdateJobInfo, AddJobDetailsToCollection). For each destination a
 * printer, PDF or TIFF writer is created, filled by the subclass through GetDocumentSequnce,
 * committed, and then handed to DispatchToPrintDestination. The shared counters
 * TotalPrintJobsCount and ProcessedPrintJobsCount, updated under one lock, decide when the
 * completed event fires, while server printing reports per copy type results through
 * NotifyServerPrintingStatusEvent and BatchResult. Temp output files and opened XPS packages are
 * kept until Dispose, so an instance has to be disposed only after its output has been dispatched.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using MELRILIX.Infrastructure;
using MELRILIX.Infrastructure.Annotations;
using MELRILIX.Infrastructure.ServiceModel.Factories;
using MELRILIX.Pfx.MDS.DataContracts;
using MELRILIX.Pfx.MDS.Service.Common;
using MELRILIX.Pfx.ProdProc.Common;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Print.FxControlLibrary.Lite.IO;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Print.PrintPrepare;
using MELRILIX.Print.Settings.Classes;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.CAF;
using MELRILIX.Tax.UI.Return;
using System.Diagnostics.CodeAnalysis;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Base class for the print processors. A subclass must supply GetDocumentSequnce, and every
    /// public entry point declared here throws NotSupportedException until a subclass overrides it.
    /// </summary>
    [CodeAnnotation("Adding proper exception handling to prevent application crash", "09/29/2015", "Alex Morgan", new uint[]
    {
        133052,
        132116
    })]
    public abstract class ProcessPrintObjectBase : IDisposable
    {
        // Fallback threshold for IsExtraLargePrint, used when the EXTRA_LARGE_PRINT_SIZE feature
        // value is missing or is not a whole number. With it, a return whose PrintSize is 100000
        // or more counts as extra large.
        private const long DefaultLargePrintSize = 100000;
        // Process-wide cache of feature settings, shared by all instances and filled on the first
        // GetFeatureValue call. A null reply from the service is not kept, so the next call asks
        // the service again.
        private static FeatureCollection _featureSettingsCollection;
        // Every path handed out by GetTempFile is recorded here, and Dispose deletes each one that
        // exists. Output files therefore outlive the writers that produced them.
        private List<string> _tempFiles = new List<string>();
        // Packages opened by ReadFromXps. Each is disposed in Dispose, and the list is then
        // cleared.
        private List<IDisposable> _openXpsDocuments = new List<IDisposable>();
        // Guards the processed-job counter, the completion check and event raising across the
        // threads and tasks that run ProcessPrintJob. All lock statements read this field, so
        // replacing it through LockObject changes the lock used by every later call.
        private object _lockObject = new object();
        // Stores the writer mode and the special-return flag. Instances are normally obtained from
        // GetProcessPrintObjectInstance, which picks the subclass from the writer mode.
        protected ProcessPrintObjectBase(PrintObjectWriterMode writerMode, bool isSpecialReturn)
        {
            this.WriterMode = writerMode;
            this.IsSpecialReturn = isSpecialReturn;
        }

        public string PDFPreviewFullFilename { get; set; }

        public PrintObjectMode CurrentPrintObjectMode { get; set; }

        public PrintObjectWriterMode WriterMode { get; protected set; }

        // Cleared by ProcessCreateSeparateFileOption when a multi-job PDF master copy is made for
        // a return below the extra-large threshold.
        public bool IsMultiThreaded { get; set; }

        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "This event declaration is intended. No plan to change the parameters.")]
        public event NotifyServerPrintingStatus NotifyServerPrintingStatusEvent;

        // Dereferenced without a null check by every processing path, so it has to be assigned
        // before any print method runs.
        public PrintingStatusUpdateHelper PrintingStatusUpdateHelper { get; set; }

        public bool WaitForThreadsToEnd { get; set; }

        public string PrintLiteCachePath { get; set; }

        public LiteFileReturnInfo LiteFileReturnInfo { get; set; }

        // The getter throws when LiteFileReturnInfo is null. The setter replaces
        // LiteFileReturnInfo with a new instance, so values set earlier on the old instance are
        // lost.
        public ITaxSystem TaxSystem
        {
            get { return this.LiteFileReturnInfo.TaxSystem; }
            set
            {
                this.LiteFileReturnInfo = new LiteFileReturnInfo();
                this.LiteFileReturnInfo.TaxSystem = value;
            }
        }

        public CorrespondenceReturnOptions CorrespondenceReturnOptions { get; set; }

        protected ILiteModelWriterBase CorrLitePrinterWriter { get; set; }

        protected bool IsSpecialReturn { get; set; }

        protected bool EntireReturnCreateSingleFile { get; set; }

        protected bool IsTeqReturn { get; set; }

        protected object LockObject
        {
            get { return _lockObject; }
            set { _lockObject = value; }
        }

        // Set by subclasses once the master copy has been built.
        protected bool MasterCopyPrepared { get; set; }

        // Raised under the lock once for each copy type that finishes or fails.
        // RaisePrintCompletedEvent compares it with TotalPrintJobsCount.
        protected int ProcessedPrintJobsCount { get; set; }

        protected string ReturnIdentifierForLogging { get; set; }

        // Assigning a new list means that files recorded only in the old list are no longer
        // deleted by Dispose.
        protected List<string> TempFiles
        {
            get { return _tempFiles; }
            set { _tempFiles = value; }
        }

        // Sum of the job counts over all destinations of the current entire-return run. With
        // Printer and PDF for two copy types the total is 4.
        protected int TotalPrintJobsCount { get; set; }

        protected string CurrentStatementName { get; set; }

        // Per copy type outcome (Failed, Success or Draft) of the latest PDF/TIFF pass. Each
        // single-file or separate-file pass builds a new dictionary, so after several file
        // destinations only the last one's results remain.
        public Dictionary<CopyTypeOptions, PrintStatus> BatchResult { get; set; }

        // Records only the identifier used to prefix trace messages; subclasses that override
        // should call this so logging keeps the return identity.
        public virtual void Init(IReturn returnObject)
        {
            this.ReturnIdentifierForLogging = ConstantData.GetReturnIDForLogging(returnObject);
        }

        // Reached from PrintFormList when the print object's Name is "BlankOrganizer". Subclasses
        // that print blank organizers must override it.
        protected virtual void FormDocumentSequenceForBlankOrganizer(List<IPrintForm> listPrintForm, PrintFormattingOptions printFormattingOptions, ILiteModelWriterBase liteModelWriterBase)
        {
            throw new NotSupportedException();
        }

        // The one step every subclass supplies: it adds the given forms to the writer. Callers
        // read the writer's TotalForms afterwards to decide whether anything was produced.
        protected abstract void GetDocumentSequnce(List<IPrintForm> listPrintForm, CopyTypeOptions copyTypeOption, bool isK1Package, PrintFormattingOptions printFormattingOptions, IReturn returnObject, ILiteModelWriterBase liteModelWriterBase);

        public virtual void GenerateLiteFiles(List<IPrintForm> printForms, IReturn returnObject, DiagnosticsPrintFilter diagPrintFilter, PrintType printType)
        {
            throw new NotSupportedException();
        }

        public virtual void PrepareMasterCopy(EntireReturnPrintSettings entireReturnSettings, IReturn returnObject, List<IPrintForm> printForms)
        {
            throw new NotSupportedException();
        }

        public virtual void PrintThisPage(PrintObjectSettings printSettings, IReturn returnObject, string fileName, string formDescription, PrintFormType formType, string formUnit, int pageNo, MELRILIX.Tax.UI.ViewBinder.Interview.InterviewBinder viewBinder, StatementInfo stmtInfo)
        {
            throw new NotSupportedException();
        }

        public virtual void ProcessEntireReturn(EntireReturnPrintSettings entireReturnSettings, IReturn returnObject)
        {
            throw new NotSupportedException();
        }

        public virtual void ProcessEntireReturn(EntireReturnPrintSettings entireReturnSettings, string basicFilename, string printLiteCachePath, bool isspecialReturn)
        {
            throw new NotSupportedException();
        }

        public virtual string ProcessPrinting(List<IPrintForm> formsList, PrintSettings printSettings, string basicFilename, string printLiteCachePath, bool isspecialReturn)
        {
            throw new NotSupportedException();
        }

        public virtual string ProcessPrinting(List<IPrintForm> formsList, PrintSettings printSettings, IReturn returnObject)
        {
            throw new NotSupportedException();
        }

        public virtual void CancelPrinting()
        {
            throw new NotSupportedException();
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        protected void PerformEntireReturnProcessing(EntireReturnPrintSettings entireReturnSettings, IReturn returnObject, string basicFilename)
        {
            try
            {
                // The static PDF flag is cleared here and set again by
                // AssignWriterAndGetOutputFile when a PDF writer is made.
                ConstantData.IsPdfPrintDestination = false;
                Dictionary<PrintDestinationDetails, List<PrintJobInfo>> listPrintJobInfo = new Dictionary<PrintDestinationDetails, List<PrintJobInfo>>();
                this.GetJobInfoCollection(entireReturnSettings, ref listPrintJobInfo);

                // Counters are reset and then totalled over all destinations before any output, so
                // completion fires only after the last destination. For example, Printer plus PDF
                // for Accountant and Client gives a total of 4.
                this.TotalPrintJobsCount = 0;
                this.ProcessedPrintJobsCount = 0;
                foreach (var kvp in listPrintJobInfo)
                {
                    this.TotalPrintJobsCount += kvp.Value.Count;
                }

                foreach (var item in listPrintJobInfo)
                {
                    PrintDestinationDetails printDestination = item.Key;
                    List<PrintJobInfo> printJobInfoCollection = item.Value;

                    // Physical output: one writer per printer destination, named from the job
                    // description placed in the file name template.
                    if (printDestination.PrintDestination == "Printer" || printDestination.PrintDestination == "Document Imager")
                    {
                        LoggingHelper.LogTraceMessageOnly(this.ReturnIdentifierForLogging, "Print to " + printDestination.PrintDestination + " start");
                        using (ILiteModelWriterBase printWriter = new LiteModelPrinterWriter())
                        {
                            entireReturnSettings.PrintObjectSettings.PrintDevice = printDestination.PrintDevice;
                            var jobDescription = GetJobDecription(printJobInfoCollection);
                            // The "<CopyTypes>" placeholder in the base name is replaced by the
                            // short names of this destination's copy types, separated by single
                            // spaces.
                            var basicFileNameWithJobDescr = basicFilename.Replace("<CopyTypes>", jobDescription);
                            basicFileNameWithJobDescr = FileUtils.GetCleansedClientIDForFileName(basicFileNameWithJobDescr);

                            printWriter.Init(returnObject, entireReturnSettings.PrintObjectSettings, string.Empty, basicFileNameWithJobDescr);
                            bool isLoopCompleted = false;
                            // Each pass adds one copy of every copy type not yet flagged processed
                            // and lowers its CopyNumberToPrint. The loop ends only after a pass
                            // finds no unprocessed job, so it depends on IsCopyTypeProcessed
                            // following that count. If it does, two Client copies and one
                            // Accountant copy come out as Client, Accountant, Client.
                            do
                            {
                                foreach (var printJob in printJobInfoCollection)
                                {
                                    if (!printJob.IsCopyTypeProcessed)
                                    {
                                        LoggingHelper.LogTraceMessageOnly(this.ReturnIdentifierForLogging, printJob.CopyType.ToString() + " - " + printDestination.PrintDevice);
                                        this.PrintingStatusUpdateHelper.SetEntireReturnObjectStatus(printJob.CopyType);
                                        printWriter.CopyType = printJob.CopyType;

                                        GetCopyTypeDocumentSequence(entireReturnSettings, printJob.CopyType, returnObject, printWriter, printDestination.PrintDestination);

                                        printJob.CopyNumberToPrint--;
                                        if (printJobInfoCollection.FindAll(job => (!job.IsCopyTypeProcessed)).Count == 0)
                                        {
                                            isLoopCompleted = true;
                                        }

                                        // A copy type counts as one processed job only when its
                                        // last copy has been added, whatever NumberOfCopies was.
                                        lock (this._lockObject)
                                        {
                                            if (printJob.CopyNumberToPrint == 0)
                                            {
                                                this.ProcessedPrintJobsCount++;
                                            }
                                        }
                                    }
                                }
                            } while (!isLoopCompleted);

                            // An empty printer writer is not committed; the using block still
                            // disposes it.
                            if (printWriter.TotalForms > 0)
                            {
                                printWriter.Commit();
                            }
                        }
                        LoggingHelper.LogTraceMessageOnly(this.ReturnIdentifierForLogging, "Print to " + printDestination.PrintDestination + " end");
                        this.PrintingStatusUpdateHelper.UpdatePrintingStatus("Entire Return", printDestination.PrintDestination);

                        // Does nothing unless every job in every destination has been counted, so
                        // a pending PDF pass holds completion back.
                        this.RaisePrintCompletedEvent();
                    }

                    if (printDestination.PrintDestination == "PDF" || printDestination.PrintDestination == "TIFF")
                    {
                        // Files are produced once per copy type, so the copy count from the
                        // settings is reset to 1 for these destinations.
                        printJobInfoCollection.ForEach(p => { p.CopyNumberToPrint = 1; });

                        if (entireReturnSettings.CreateSeparateFiles)
                        {
                            ProcessCreateSeparateFileOption(entireReturnSettings, returnObject, printDestination, printJobInfoCollection);
                        }
                        else
                        {
                            LoggingHelper.LogTraceMessageOnly(this.ReturnIdentifierForLogging, "Create single file start");
                            // For PDF and TIFF, GetExtension gives ".pdf" or ".tiff".
                            // AssignWriterAndGetOutputFile maps both to a writer, so the finally
                            // block has an object to dispose.
                            var extension = this.GetExtension(printDestination.PrintDestination);
                            ILiteModelWriterBase liteModelWriter = null;
                            try
                            {
                                var tempOutputFile = this.AssignWriterAndGetOutputFile(extension, out liteModelWriter);
                                liteModelWriter.PrintLiteCachePath = this.PrintLiteCachePath;
                                liteModelWriter.Init(returnObject, tempOutputFile, entireReturnSettings.PdfPassword);
                                string toPrintCopyTypeDescr = string.Empty;
                                int lastOutlineEntryCount = 0;

                                // Raised only while the copy types below are being written into
                                // the shared file, which lets subclasses tell a combined file from
                                // a single-copy one.
                                this.EntireReturnCreateSingleFile = true;

                                // Copy types get their own top outline level when the file holds
                                // several of them, or for a PDF preview that holds only a selected
                                // and enabled K-1 copy.
                                liteModelWriter.IsMultiLevelOutline = (entireReturnSettings.IsPDFPreview && printJobInfoCollection.Count == 1 && entireReturnSettings.K1Copy.IsCopyTypeSelected && entireReturnSettings.K1Copy.IsCopyTypeEnabled)
                                                                    || (printJobInfoCollection.Count > 1);
                                liteModelWriter.QCPrint = entireReturnSettings.IsQCPrinting;
                                liteModelWriter.CreateBookMarks = entireReturnSettings.CreateBookMarks;
                                liteModelWriter.SeparateBookMarks = entireReturnSettings.CreateSeparateFiles;

                                // Every copy type starts as Failed. Only the server-print branch
                                // below replaces an entry with Success or Draft.
                                this.BatchResult = new Dictionary<CopyTypeOptions, PrintStatus>();

                                foreach (var printJob in printJobInfoCollection)
                                {
                                    this.BatchResult.Add(printJob.CopyType, PrintStatus.Failed);
                                    LoggingHelper.LogTraceMessageOnly(this.ReturnIdentifierForLogging, "Create single file - " + printJob.CopyType + " - start");
                                    this.PrintingStatusUpdateHelper.SetEntireReturnObjectStatus(printJob.CopyType);
                                    // Outline and form counts taken before this copy type is
                                    // written. They mark where its entries start and show whether
                                    // it added any forms.
                                    lastOutlineEntryCount = liteModelWriter.OutlineEntries.Count;
                                    var listPrintForm = liteModelWriter.TotalForms;
                                    liteModelWriter.CreateBookMarks = entireReturnSettings.CreateBookMarks;
                                    liteModelWriter.SeparateBookMarks = entireReturnSettings.CreateSeparateFiles;
                                    // Nested outline entries sit at level "4" when copy types have
                                    // their own level and bookmarks are on; otherwise they sit at
                                    // level "1".
                                    liteModelWriter.OutlineLevel = liteModelWriter.IsMultiLevelOutline && liteModelWriter.CreateBookMarks ? "4" : "1";
                                    liteModelWriter.PrintType = PrintType.EntireReturn;
                                    liteModelWriter.CopyType = printJob.CopyType;

                                    this.GetCopyTypeDocumentSequence(entireReturnSettings, printJob.CopyType, returnObject, liteModelWriter, printDestination.PrintDestination);

                                    // A copy type that added no forms gets no heading entry. The
                                    // heading is given the outline count recorded before the copy
                                    // type, so it points at that copy's first entry.
                                    if ((liteModelWriter.TotalForms > listPrintForm) && liteModelWriter.IsMultiLevelOutline)
                                    {
                                        liteModelWriter.AddDocumentStructureOutlineEntry("1", PrintDocument2.GetCopyTypeName(printJob.CopyType) + " Copy", lastOutlineEntryCount, printJob.CopyType, true);
                                    }

                                    // Builds the space-separated list of short names that later
                                    // fills "<CopyTypes>" in the combined file name.
                                    toPrintCopyTypeDescr = toPrintCopyTypeDescr + (string.IsNullOrEmpty(toPrintCopyTypeDescr) ? string.Empty : " ") + CopyTypeShortName.GetCopyTypeShortname(printJob.CopyType);

                                    lock (this._lockObject)
                                    {
                                        this.ProcessedPrintJobsCount++;
                                        // TotalForms counts the whole shared file, so a copy type
                                        // that adds nothing after one that did still gets Success.
                                        var copyTypePrintStatus = (liteModelWriter.TotalForms > 0) ? PrintStatus.Success : PrintStatus.Draft;
                                        if (entireReturnSettings.IsServerPrint)
                                        {
                                            // The last job's status is not sent from this loop;
                                            // only the empty-file case further down reports a
                                            // final status.
                                            if (this.ProcessedPrintJobsCount != this.TotalPrintJobsCount)
                                            {
                                                this.RaiseServerPrintStatuspdate(printJob.CopyType, BatchItemStatus.InProcess, copyTypePrintStatus);
                                            }

                                            this.BatchResult[printJob.CopyType] = copyTypePrintStatus;
                                        }
                                    }
                                    LoggingHelper.LogTraceMessageOnly(this.ReturnIdentifierForLogging, "Create single file - " + printJob.CopyType + " - end");
                                }

                                this.EntireReturnCreateSingleFile = false;
                                // Settings that describe the combined file rather than any single
                                // copy type. They are disposed when this block ends.
                                using (var copyTypeSettings = new PrintObjectSettings())
                                {
                                    copyTypeSettings.PrintDestination = printDestination.PrintDestination;
                                    copyTypeSettings.CopyTypeName = toPrintCopyTypeDescr;

                                    // File naming, first match wins. QC printing uses
                                    // SingleFileName as the full path. Preview and e-sign drop the
                                    // copy type list and write to the accountant copy folder.
                                    // Auto-generate keeps the temp file's GUID name in the
                                    // government copy folder. Otherwise SingleFileName is taken as
                                    // a folder.
                                    if (entireReturnSettings.IsQCPrinting)
                                    {
                                        copyTypeSettings.FileName = Path.GetFileName(entireReturnSettings.SingleFileName);
                                        copyTypeSettings.PathFileName = entireReturnSettings.SingleFileName;
                                    }
                                    else if (entireReturnSettings.IsPDFPreview)
                                    {
                                        // Emptying the list turns a base name such as
                                        // "Return_<CopyTypes>" into "Return_" followed by the
                                        // destination's extension.
                                        toPrintCopyTypeDescr = string.Empty;
                                        copyTypeSettings.FileName = FileUtils.GetCleansedClientIDForFileName(basicFilename.Replace("<CopyTypes>", toPrintCopyTypeDescr) + FileUtils.GetFileExtn(printDestination.PrintDestination));
                                        this.PDFPreviewFullFilename = copyTypeSettings.PathFileName = entireReturnSettings.AccountantCopy.PathName + "\\" + copyTypeSettings.FileName;
                                    }
                                    else if (entireReturnSettings.IsESignPDF)
                                    {
                                        toPrintCopyTypeDescr = string.Empty;
                                        // With base name "Return_<CopyTypes>" this formats
                                        // "Return__TaxReturn-efileAuthorization" plus the
                                        // extension, before the file name is cleansed.
                                        string newFilename = string.Format("{0}_{1}{2}", basicFilename.Replace("<CopyTypes>", toPrintCopyTypeDescr), "TaxReturn-efileAuthorization", FileUtils.GetFileExtn(printDestination.PrintDestination));
                                        copyTypeSettings.FileName = FileUtils.GetCleansedClientIDForFileName(newFilename);
                                        this.PDFPreviewFullFilename = copyTypeSettings.PathFileName = entireReturnSettings.AccountantCopy.PathName + "\\" + copyTypeSettings.FileName;
                                    }
                                    else if (entireReturnSettings.IsAutogenAllUnit)
                                    {
                                        copyTypeSettings.FileName = Path.GetFileName(tempOutputFile);
                                        this.PDFPreviewFullFilename = copyTypeSettings.PathFileName = entireReturnSettings.GovernmentCopy.PathName + "\\" + copyTypeSettings.FileName;
                                    }
                                    else if (entireReturnSettings.SingleFileName.Length > 0)
                                    {
                                        copyTypeSettings.FileName = FileUtils.GetCleansedClientIDForFileName(basicFilename.Replace("<CopyTypes>", toPrintCopyTypeDescr) + FileUtils.GetFileExtn(printDestination.PrintDestination));
                                        copyTypeSettings.PathFileName = Path.Combine(entireReturnSettings.SingleFileName, copyTypeSettings.FileName);

                                        // For server print the resolved full path is written back
                                        // into the settings, so the caller learns where the file
                                        // landed.
                                        if (entireReturnSettings.IsServerPrint)
                                        {
                                            entireReturnSettings.SingleFileName = copyTypeSettings.PathFileName;
                                        }
                                    }

                                    if (entireReturnSettings.IsEmailSelected)
                                    {
                                        copyTypeSettings.IsEmailSelected = true;
                                    }

                                    // The combined file holds every copy type, so it is published
                                    // to engagement, documents or the portal if any copy type asks
                                    // for that.
                                    if (IsEngagmentEnabledInAnyOfTheCopyType(entireReturnSettings))
                                    {
                                        copyTypeSettings.PublishPdfToEngagement = true;
                                    }

                                    if (this.IsDocumentEnabledInAnyOfTheCopyType(entireReturnSettings))
                                    {
                                        copyTypeSettings.PublishToDocument = true;
                                    }

                                    if (this.IsPortalEnabledInAnyOfTheCopyType(entireReturnSettings))
                                    {
                                        copyTypeSettings.PublishToPortal = true;
                                    }

                                    this.PrintingStatusUpdateHelper.UpdatePrintingStatus("Entire Return", printDestination.PrintDestination);
                                    copyTypeSettings.TempFile = tempOutputFile;

                                    // The writer is committed before TotalForms is checked, and
                                    // only a file that holds forms is dispatched.
                                    liteModelWriter.Commit();
                                    if (liteModelWriter.TotalForms > 0)
                                    {
                                        this.DispatchToPrintDestination(copyTypeSettings, null, null);
                                        if (entireReturnSettings.IsPDFPreview)
                                        {
                                            this.PDFPreviewFullFilename = copyTypeSettings.PathFileName;
                                        }
                                    }

                                    // An empty combined file is reported as Draft. The batch
                                    // status is Complete only when every job has been counted.
                                    if (liteModelWriter.TotalForms == 0 && entireReturnSettings.IsServerPrint)
                                    {
                                        this.RaiseServerPrintStatuspdate(copyTypeSettings.CopyType, this.ProcessedPrintJobsCount == this.TotalPrintJobsCount ? BatchItemStatus.Complete : BatchItemStatus.InProcess, PrintStatus.Draft);
                                    }
                                }
                            }
                            finally
                            {
                                // The writer is disposed even when building the file fails. The
                                // temp file stays listed until Dispose.
                                liteModelWriter.Dispose();
                            }

                            LoggingHelper.LogTraceMessageOnly(this.ReturnIdentifierForLogging, "Create single file end");
                            this.RaisePrintCompletedEvent();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception carries the current stack and is logged. It propagates only for
                // server printing. Because the catch sits outside the destination loop, a failure
                // also skips the destinations that remain.
                ex.Data["FullStackTrace"] = Environment.StackTrace;
                LoggingHelper.LogException(ex, "Performing entire return processing");
                if (entireReturnSettings != null && entireReturnSettings.IsServerPrint)
                {
                    throw;
                }
            }
        }

        // Picks a label for trace messages: CopyTypeName, then Name, then FileName of the object
        // settings. PrintObjectName is used only when there are no object settings, and null
        // settings give an empty string.
        private static string GetLoggingSectionIdentifier(PrintSettings printSettings)
        {
            if (printSettings == null)
            {
                return string.Empty;
            }

            var result = printSettings.PrintObjectName;
            if (printSettings.PrintObjectSettings != null)
            {
                result = printSettings.PrintObjectSettings.CopyTypeName;
                if (string.IsNullOrEmpty(result))
                {
                    result = printSettings.PrintObjectSettings.Name;
                }

                if (string.IsNullOrEmpty(result))
                {
                    result = printSettings.PrintObjectSettings.FileName;
                }
            }

            return result;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        protected string PrintFormList(List<IPrintForm> formsList, PrintSettings printSettings, IReturn returnObject, string basicFilename)
        {
            string loggingIdentifier = GetLoggingSectionIdentifier(printSettings);
            LoggingHelper.LogTraceMessageOnly(this.ReturnIdentifierForLogging, "ProcessPrinting - " + loggingIdentifier + " - start");
            var documentSendToExchange = string.Empty;

            // Kept so subclasses can read the statement name while building the sequence.
            this.CurrentStatementName = printSettings.CurrentStatementName;
            try
            {
                // Map job information to print destination
                Dictionary<PrintDestinationDetails, List<PrintJobInfo>> listPrintJobInfo = new Dictionary<PrintDestinationDetails, List<PrintJobInfo>>();

                this.UpdateJobInfo(printSettings.PrintObjectSettings, ref listPrintJobInfo);

                ConstantData.IsPdfPrintDestination = false;

                if (printSettings.PrintObjectSettings != null && printSettings.PrintObjectSettings.InterviewPrintForms != null)
                {
                    // Interview forms from the settings are appended to the caller's own list, so
                    // the caller sees them after the call.
                    formsList.AddRange(ConvertPrintFormListToIPrintFormList(printSettings.PrintObjectSettings.InterviewPrintForms));
                }

                // With nothing to print, an empty string is returned and no writer is created,
                // even though the job map was already built.
                if (formsList == null || formsList.Count == 0)
                {
                    return string.Empty;
                }

                if (printSettings == null)
                {
                    throw new ArgumentNullException("PrintSettings", "printSettings object is null");
                }

                if (printSettings.PrintObjectSettings == null)
                {
                    throw new ArgumentNullException("PrintSettings.PrintObjectSettings", "printSettings.PrintObjectSettings object is null");
                }

                // The file pass overwrites PrintDestination with the split value, such as "PDF".
                // The original value is kept so the finally block can restore a combined setting
                // like "Printer and PDF".
                var originalDestination = printSettings.PrintObjectSettings.PrintDestination;
                // for each destination open the writer, apply job information and print the forms 
                foreach (var item in listPrintJobInfo)
                {
                    var printDestination = item.Key;
                    var isPdfData = false;

                    LoggingHelper.LogTraceMessageOnly(this.ReturnIdentifierForLogging, "ProcessPrinting - " + printDestination.PrintDestination + " - start");

                    // Cleared for every pass so a printer pass does not carry the previous file
                    // pass's temp path.
                    printSettings.PrintObjectSettings.TempFile = string.Empty;

                    // Get printer ticket
                    PrintTicket printTicket = null;

                    // Get formatting options
                    PrintFormattingOptions printFormattingOptions = this.GetFormattingOptions(printSettings, CopyTypeOptions.None, printDestination.PrintDestination);

                    ILiteModelWriterBase liteModelWriterBase = null;
                    try
                    {
                        string subFileName = basicFilename.Replace("<CopyTypes>", printSettings.PrintObjectSettings.CopyTypeName);
                        subFileName = FileUtils.GetCleansedClientIDForFileName(subFileName);

                        // Printer passes set the flag that skips DispatchToPrintDestination after
                        // Commit, so nothing later in this method sends printer output on.
                        if (printDestination.PrintDestination == "Printer" || printDestination.PrintDestination == "Document Imager")
                        {
                            isPdfData = true;

                            printTicket = this.GetPrintTicket(printSettings.PrintObjectSettings);
                            liteModelWriterBase = new LiteModelPrinterWriter();
                            liteModelWriterBase.Init(returnObject, printSettings.PrintObjectSettings, printSettings.PrintObjectSettings.PrintDevice, subFileName);
                            LoggingHelper.LogTraceMessageOnly(this.ReturnIdentifierForLogging, "ProcessPrinting - Printer - " + printSettings.PrintObjectSettings.PrintDevice);
                        }
                        else
                        {
                            var extension = this.GetExtension(printDestination.PrintDestination);
                            printSettings.PrintObjectSettings.PrintDestination = printDestination.PrintDestination;
                            printSettings.PrintObjectSettings.TempFile = this.AssignWriterAndGetOutputFile(extension, out liteModelWriterBase);
                            if (printSettings.PrintObjectSettings.IsAutoGen)
                            {
                                printSettings.PrintObjectSettings.PathFileName = Path.Combine(printSettings.PrintObjectSettings.PathFileName, Path.GetFileName(printSettings.PrintObjectSettings.TempFile));
                            }

                            liteModelWriterBase.Init(returnObject, printSettings.PrintObjectSettings.TempFile, printSettings.PrintObjectSettings.PdfPassword);
                        }

                        // K-1 package handling is chosen by an exact match on the print object's
                        // Name.
                        var isK1Package = printSettings.PrintObjectSettings.Name == "K-1 Packages";
                        this.PrintingStatusUpdateHelper.ShowOtherPrintObjectsStatus(printSettings.PrintObjectSettings.CopyTypeName);

                        if (printSettings.PrintObjectSettings.Name == "BlankOrganizer")
                        {
                            liteModelWriterBase.PrintType = PrintType.BlankOrganizer;
                            this.FormDocumentSequenceForBlankOrganizer(formsList, printFormattingOptions, liteModelWriterBase);
                        }
                        else
                        {
                            var copyTypeOption = CopyTypeOptions.None;
                            // A print object named "Federal/States/Cities" with no copy type is
                            // mapped by tax year. A return for 2013 or later uses
                            // FederalStatesCities; a 2012 return uses Prepared. Bookmark settings
                            // are applied only when this mapping happens.
                            if (printSettings.PrintObjectSettings != null && (printSettings.PrintObjectSettings.CopyType == CopyTypeOptions.None && string.CompareOrdinal(printSettings.PrintObjectSettings.CopyTypeName, "Federal/States/Cities") == 0))
                            {
                                if (returnObject.ReturnInfo.TaxSystemInfo.Year >= 2013)
                                {
                                    copyTypeOption = CopyTypeOptions.FederalStatesCities;
                                }
                                else
                                {
                                    copyTypeOption = CopyTypeOptions.Prepared;
                                }
                            }

                            liteModelWriterBase.PrintType = PrintType.ElectronicReturn;
                            if (copyTypeOption != CopyTypeOptions.None)
                            {
                                liteModelWriterBase.CreateBookMarks = printSettings.CreateBookMarks;
                                liteModelWriterBase.SeparateBookMarks = printSettings.CreateSeparateFiles;
                            }

                            this.GetDocumentSequnce(formsList, copyTypeOption, isK1Package, printFormattingOptions, returnObject, liteModelWriterBase);
                        }

                        isK1Package = false;

                        liteModelWriterBase.Commit();
                        this.PrintingStatusUpdateHelper.UpdatePrintingStatus(printSettings.PrintObjectSettings.Name, printSettings.PrintObjectSettings.PrintDestination);
                        // Only file passes that produced forms are dispatched. With several file
                        // passes, the value from the last one is returned.
                        if (liteModelWriterBase.TotalForms > 0 && !isPdfData)
                        {
                            documentSendToExchange = this.DispatchToPrintDestination(printSettings.PrintObjectSettings, null, printTicket);
                        }

                        LoggingHelper.LogTraceMessageOnly(this.ReturnIdentifierForLogging, "ProcessPrinting - " + printDestination.PrintDestination + " - end");
                    }
                    finally
                    {
                        if (liteModelWriterBase != null)
                        {
                            liteModelWriterBase.Dispose();
                        }

                        // Runs even when the pass throws, so a combined destination setting is
                        // back in place for the next pass and for the caller.
                        if (string.CompareOrdinal("Printer and PDF", originalDestination) == 0 || string.CompareOrdinal("Printer and TIFF", originalDestination) == 0)
                        {
                            printSettings.PrintObjectSettings.PrintDestination = originalDestination;
                        }
                    }
                }

                LoggingHelper.LogTraceMessageOnly(this.ReturnIdentifierForLogging, "ProcessPrinting - " + loggingIdentifier + " - end");
            }
            catch (Exception exp)
            {
                // Logged with the dispatch result gathered so far as context. Server printing
                // wraps the error with the target path; other callers get back whatever earlier
                // passes returned.
                exp.Data["FullStackTrace"] = Environment.StackTrace;
                LoggingHelper.LogException(exp, documentSendToExchange);

                if (printSettings.IsServerPrint)
                {
                    throw new ApplicationException("Print failed - " + printSettings.PrintObjectSettings.PathFileName, exp);
                }
            }

            return documentSendToExchange;
        }

        // PrintOnly mode returns a ProcessPrintProcessor; any other mode returns a
        // ProcessPreparePrintProcessor.
        public static ProcessPrintObjectBase GetProcessPrintObjectInstance(PrintObjectWriterMode writerMode, bool isSpecialReturn)
        {
            if (writerMode == PrintObjectWriterMode.PrintOnly)
            {
                return new ProcessPrintProcessor(writerMode, isSpecialReturn);
            }

            return new ProcessPreparePrintProcessor(writerMode, isSpecialReturn);
        }

        // Joins the copy types' short names with single spaces in list order. An empty list gives
        // an empty string.
        protected static string GetJobDecription(List<PrintJobInfo> listJob)
        {
            var description = string.Empty;
            foreach (var item in listJob)
            {
                description = description + (string.IsNullOrEmpty(description) ? string.Empty : " ") + CopyTypeShortName.GetCopyTypeShortname(item.CopyType);
            }

            return description;
        }

        // Only Accountant, Governmental, Client, K1 and Prepared have settings. Any other copy
        // type gives null, which GetCopyTypeDocumentSequence, GetFormattingOptions and
        // ProcessPrintJob dereference, so callers must pass one of these five.
        public static PrintObjectSettings GetCopySettings(EntireReturnPrintSettings entireReturnSettings, CopyTypeOptions CopyType)
        {
            switch (CopyType)
            {
                case CopyTypeOptions.Accountant:
                    return entireReturnSettings.AccountantCopy;
                case CopyTypeOptions.Governmental:
                    return entireReturnSettings.GovernmentCopy;
                case CopyTypeOptions.Client:
                    return entireReturnSettings.ClientCopy;
                case CopyTypeOptions.K1:
                    return entireReturnSettings.K1Copy;
                case CopyTypeOptions.Prepared:
                    return entireReturnSettings.PreparedCopyType;
                default:
                    return null;
            }
        }

        public static List<IPrintForm> ConvertPrintFormListToIPrintFormList(List<InterviewPrintForm> printFormList)
        {
            // Builds a new list that holds the same form objects typed as IPrintForm. A null list
            // throws.
            return printFormList.ConvertAll(new Converter<InterviewPrintForm, IPrintForm>((InterviewPrintForm printForm) => { return printForm; }));
        }

        public static List<IPrintForm> ConvertPrintFormListToIPrintFormList(List<OrganizerPrintForm> printFormList)
        {
            return printFormList.ConvertAll(new Converter<OrganizerPrintForm, IPrintForm>((OrganizerPrintForm printForm) => { return printForm; }));
        }

        public void Dispose()
        {
            // Releases packages and temp files, then suppresses finalization because the cleanup
            // has already run.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Open XPS packages are closed before temp files are deleted, since an open package can
        // still hold its file. Each item's error is ignored so one failure does not stop the rest.
        // A second call tries the deletes again, and the File.Exists check skips files already
        // removed.
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var xpsDocument in this._openXpsDocuments)
                {
                    try
                    {
                        xpsDocument.Dispose();
                    }
                    catch (Exception)
                    {
                        // simpley ignore the error
                    }
                }

                this._openXpsDocuments.Clear();

                foreach (string tempFile in this._tempFiles)
                {
                    try
                    {
                        if (File.Exists(tempFile))
                        {
                            File.Delete(tempFile);
                        }
                    }
                    catch (Exception)
                    {
                        // simpley ignore the error
                    }
                }

                // Drops all subscribers, so a disposed processor raises no server status updates.
                this.NotifyServerPrintingStatusEvent = null;
            }
        }

        // Every branch processes jobs one at a time. The only difference is that a multi-job PDF
        // master copy for a return below the extra-large threshold also clears IsMultiThreaded.
        protected void ProcessCreateSeparateFileOption(EntireReturnPrintSettings entireReturnSettings, IReturn returnObject, PrintDestinationDetails printDestination, List<PrintJobInfo> printJobInfoCollection)
        {
            if (printJobInfoCollection.Count > 1 && printDestination.PrintDestination == "PDF" && entireReturnSettings.PrepareMasterCopy)
            {
                if (IsExtraLargePrint(returnObject))
                {
                    ProcessJobsSequentially(entireReturnSettings, returnObject, printDestination, printJobInfoCollection);
                }
                else
                {
                    IsMultiThreaded = false;
                    ProcessJobsSequentially(entireReturnSettings, returnObject, printDestination, printJobInfoCollection);
                }
            }
            else
            {
                ProcessJobsSequentially(entireReturnSettings, returnObject, printDestination, printJobInfoCollection);
            }
        }

        private void ProcessJobsSequentially(
         EntireReturnPrintSettings entireReturnSettings,
         IReturn returnObject,
         PrintDestinationDetails printDestination,
         List<PrintJobInfo> printJobInfoCollection)
        {
            // Results are gathered in a fresh dictionary sized to the job count. The first result
            // per copy type is kept and later duplicates are skipped.
            BatchResult = new Dictionary<CopyTypeOptions, PrintStatus>(printJobInfoCollection.Count);
            var count = printJobInfoCollection.Count;
            for (int i = 0; i < count; i++)
            {
                bool isLastIteration = (i + 1 == count);

                var statusResult = this.ProcessPrintJob(
                    entireReturnSettings,
                    returnObject,
                    printDestination,
                    printJobInfoCollection[i]);

                // Server status is pushed after every job but the last one, leaving the final
                // status to the caller.
                if (entireReturnSettings.IsServerPrint && !isLastIteration)
                {
                    this.UpdateBatchStatus(statusResult);
                }

                foreach (var stat in statusResult)
                {
                    if (BatchResult.ContainsKey(stat.Key))
                    {
                        continue;
                    }

                    BatchResult.Add(stat.Key, stat.Value);
                }
            }
        }

        // Server printing runs jobs as tasks and waits for them; client printing runs them on
        // dedicated threads.
        protected void ProcessJobsInThreads(
            EntireReturnPrintSettings entireReturnSettings,
            IReturn returnObject,
            PrintDestinationDetails printDestination,
            List<PrintJobInfo> listJob)
        {
            if (entireReturnSettings.IsServerPrint)
            {
                ProcessJobsUsingTaskForServerSide(entireReturnSettings, returnObject, printDestination, listJob);
            }
            else
            {
                ProcessJobsUsingThreadForClient(entireReturnSettings, returnObject, printDestination, listJob);
            }
        }

        // One thread per job, each writing its own temp file and counting itself under the lock.
        // All threads are created before any of them starts.
        private void ProcessJobsUsingThreadForClient(
            EntireReturnPrintSettings entireReturnSettings,
            IReturn returnObject,
            PrintDestinationDetails printDestination,
            List<PrintJobInfo> listJob)
        {
            try
            {
                int len = listJob.Count;
                Thread[] printThreads = new Thread[len];
                for (int i = 0; i < len; i++)
                {
                    // Each lambda captures its own jobInfo copy; capturing i would hand the
                    // threads whatever index the loop had reached.
                    PrintJobInfo jobInfo = listJob[i];
                    printThreads[i] = new Thread(() => { this.ProcessPrintJob(entireReturnSettings, returnObject, printDestination, jobInfo); });
                }

                for (int i = 0; i < len; i++)
                {
                    printThreads[i].Start();
                }

                // Without IsJoin the method returns while the threads are still running, and
                // completion is signalled later from ProcessPrintJob through
                // RaisePrintCompletedEvent.
                if (entireReturnSettings.IsJoin)
                {
                    for (int i = 0; i < len; i++)
                    {
                        printThreads[i].Join();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Data["FullStackTrace"] = Environment.StackTrace;
                LoggingHelper.LogExceptionAndContine(ex, this.ReturnIdentifierForLogging + " ProcessJobsUsingThreadForClient");
            }
        }

        private void ProcessJobsUsingTaskForServerSide(
            EntireReturnPrintSettings entireReturnSettings,
            IReturn returnObject,
            PrintDestinationDetails printDestination,
            List<PrintJobInfo> listJob)
        {
            // Runs every job as a pool task and blocks until all of them finish. BatchResult is
            // then rebuilt from the tasks' results in the finally block.
            var len = listJob.Count;
            var currentTasks = new Task<Dictionary<CopyTypeOptions, PrintStatus>>[len];
            try
            {
                for (int i = 0; i < len; i++)
                {
                    PrintJobInfo jobInfo = listJob[i];
                    currentTasks[i] = Task.Run(() => { return this.ProcessPrintJob(entireReturnSettings, returnObject, printDestination, jobInfo); });
                }

                Task.WaitAll(currentTasks);
            }
            catch (AggregateException ae)
            {
                foreach (var e in ae.InnerExceptions)
                {
                    LoggingHelper.LogExceptionAndContine(e, this.ReturnIdentifierForLogging + " ProcessJobsUsingTaskForServerSide (inner exception)");
                }

                LoggingHelper.LogExceptionAndContine(ae, this.ReturnIdentifierForLogging + " ProcessJobsUsingTaskForServerSide (parent exception)");
            }
            catch (Exception ex)
            {
                ex.Data["FullStackTrace"] = Environment.StackTrace;
                LoggingHelper.LogExceptionAndContine(ex, this.ReturnIdentifierForLogging + " ProcessJobsUsingTaskForServerSide generic exception");
            }
            finally
            {
                // Runs even after a failure. A faulted task or a slot left null throws inside
                // GetBatchStatusFromTaskStatus, which then reports Error and returns the entries
                // gathered so far.
                this.BatchResult = this.GetBatchStatusFromTaskStatus(currentTasks);

                // Dispose task.
                foreach (var task in currentTasks)
                {
                    // The null check covers slots that were never filled because starting a task
                    // failed partway through.
                    task?.Dispose();
                }
            }
        }

        // Reports a single job's result as an in-process update. It takes the first entry, so a
        // result of Client Draft is sent as Client, InProcess, Draft. Null or empty input throws
        // before anything is raised.
        private void UpdateBatchStatus(Dictionary<CopyTypeOptions, PrintStatus> batchResult)
        {
            if (batchResult == null)
            {
                throw new ArgumentNullException("batchResult");
            }

            if (!batchResult.Any())
            {
                throw new ArgumentException("batchResult is empty");
            }

            try
            {
                // hasError only matters for a final status. This call always passes false for
                // isLastStatus, so the batch status stays InProcess.
                var hasError = batchResult.Any(r => r.Value == PrintStatus.Failed);
                var copyType = batchResult.Keys.FirstOrDefault();
                var printStatus = batchResult.Values.FirstOrDefault();
                this.RaiseServerPrintStatusUpdate(copyType, printStatus, false, hasError);
            }
            catch (Exception ex)
            {
                ex.Data["FullStackTrace"] = Environment.StackTrace;
                LoggingHelper.LogExceptionAndContine(ex, this.ReturnIdentifierForLogging);
                // If reporting fails, an error status with no copy type is raised instead.
                this.RaiseServerPrintStatuspdate(CopyTypeOptions.None, BatchItemStatus.Error, PrintStatus.Failed);
            }
        }

        // Maps to a batch status: InProcess when not last; on the last update, Error if any job
        // failed, otherwise Complete.
        private void RaiseServerPrintStatusUpdate(CopyTypeOptions copyType, PrintStatus status, bool isLastStatus, bool hasError)
        {
            var currentBatchStatus = isLastStatus
                ? hasError
                    ? BatchItemStatus.Error
                    : BatchItemStatus.Complete
                : BatchItemStatus.InProcess;
            var printStatus = status;

            this.RaiseServerPrintStatuspdate(copyType, currentBatchStatus, printStatus);
        }

        // Sends one update per task, and the last one carries the final batch status. Reading
        // Result blocks until each task ends and throws for a faulted task, which the catch turns
        // into an Error update.
        private void UpdateBatchTaskStatus(Task<Dictionary<CopyTypeOptions, PrintStatus>>[] tasks)
        {
            if (tasks == null)
            {
                throw new ArgumentNullException("tasks");
            }

            try
            {
                //At least one failed
                var hasError = tasks.Any(r => r.Result.ContainsValue(PrintStatus.Failed));
                for (int i = 0; i < tasks.Length; i++)
                {
                    var copyType = tasks[i].Result.Keys.FirstOrDefault();
                    var printStatus = tasks[i].Result.Values.FirstOrDefault();

                    var isLastStatus = (i == tasks.Length - 1);

                    this.RaiseServerPrintStatusUpdate(copyType, printStatus, isLastStatus, hasError);
                }
            }
            catch (Exception ex)
            {
                ex.Data["FullStackTrace"] = Environment.StackTrace;
                LoggingHelper.LogExceptionAndContine(ex, this.ReturnIdentifierForLogging);
                this.RaiseServerPrintStatuspdate(CopyTypeOptions.None, BatchItemStatus.Error, PrintStatus.Failed);
            }
        }

        // Sends in-process updates for every task but the last and collects each task's first
        // entry. For Client Success, K1 Failed and Accountant Draft it raises updates for Client
        // and K1 and returns all three entries, leaving the final status to the caller.
        private Dictionary<CopyTypeOptions, PrintStatus> GetBatchStatusFromTaskStatus(Task<Dictionary<CopyTypeOptions, PrintStatus>>[] tasks)
        {
            if (tasks == null)
            {
                throw new ArgumentNullException("tasks");
            }

            var batchResult = new Dictionary<CopyTypeOptions, PrintStatus>(tasks.Length);
            try
            {
                //At least one failed
                var hasError = tasks.Any(r => r.Result.ContainsValue(PrintStatus.Failed));
                for (int i = 0; i < tasks.Length; i++)
                {
                    var copyType = tasks[i].Result.Keys.FirstOrDefault();
                    var printStatus = tasks[i].Result.Values.FirstOrDefault();

                    var isLastStatus = (i + 1 == tasks.Length);

                    if (!isLastStatus)
                    {
                        this.RaiseServerPrintStatusUpdate(copyType, printStatus, isLastStatus, hasError);
                    }

                    // A copy type that appears twice keeps its first result.
                    if (!batchResult.ContainsKey(copyType))
                    {
                        batchResult.Add(copyType, printStatus);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Data["FullStackTrace"] = Environment.StackTrace;
                LoggingHelper.LogExceptionAndContine(ex, this.ReturnIdentifierForLogging);
                this.RaiseServerPrintStatuspdate(CopyTypeOptions.None, BatchItemStatus.Error, PrintStatus.Failed);
            }

            return batchResult;
        }

        [SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        protected Dictionary<CopyTypeOptions, PrintStatus> ProcessPrintJob(
            EntireReturnPrintSettings entireReturnSettings,
            IReturn returnObject,
            PrintDestinationDetails printDestination,
            PrintJobInfo printJob)
        {
            // Writes one copy type to its own file. The result starts as Success and is lowered to
            // Draft when no forms were produced, or to Failed when an exception occurs.
            Dictionary<CopyTypeOptions, PrintStatus> result = new Dictionary<CopyTypeOptions, PrintStatus>() { { printJob.CopyType, PrintStatus.Success } };
            ILiteModelWriterBase liteModelWriterBase = null;
            FixedDocumentSequence addedFixDds = null;
            try
            {
                LoggingHelper.LogTraceMessageOnly(this.ReturnIdentifierForLogging, "ProcessPrintJob - " + printJob.CopyType + " - start");
                Stopwatch watch = new Stopwatch();
                watch.Start();

                var extension = this.GetExtension(printDestination.PrintDestination);
                // The temp file is registered for deletion on Dispose; the writer type follows the
                // extension.
                var tempOutputFile = this.AssignWriterAndGetOutputFile(extension, out liteModelWriterBase);

                this.PrintingStatusUpdateHelper.SetEntireReturnObjectStatus(printJob.CopyType);

                // The clone is modified rather than the settings shared by all jobs, so concurrent
                // jobs do not overwrite each other's destination or file name.
                PrintObjectSettings copyTypeSettings = (PrintObjectSettings)GetCopySettings(entireReturnSettings, printJob.CopyType).Clone();
                copyTypeSettings.PrintDestination = printDestination.PrintDestination;

                // With no target path, the "PrintObjectName" placeholder in FileName becomes the
                // copy type's short name, and the result is combined with PathName plus the
                // destination extension.
                if (copyTypeSettings.PathFileName.Length == 0)
                {
                    copyTypeSettings.FileName = copyTypeSettings.FileName.Replace("PrintObjectName", CopyTypeShortName.GetCopyTypeShortname(printJob.CopyType));
                    copyTypeSettings.PathFileName = Path.Combine(copyTypeSettings.PathName, copyTypeSettings.FileName) + FileUtils.GetFileExtn(copyTypeSettings.PrintDestination);
                }

                // A target path given without an extension gets the destination's extension
                // appended.
                if (Path.GetExtension(copyTypeSettings.PathFileName).Length == 0)
                {
                    var fileExtension = FileUtils.GetFileExtn(copyTypeSettings.PrintDestination);
                    copyTypeSettings.PathFileName += fileExtension;
                }

                // Get password based on the copy type                
                var password = GetCopyTypePasswords(entireReturnSettings, printJob);

                // Set up output file and page number list
                liteModelWriterBase.Init(returnObject, tempOutputFile, password);
                liteModelWriterBase.IsMultiLevelOutline = true;
                liteModelWriterBase.CreateBookMarks = entireReturnSettings.CreateBookMarks;
                liteModelWriterBase.SeparateBookMarks = entireReturnSettings.CreateSeparateFiles;
                // Per copy type files nest entries at level "3" when bookmarks are on, one level
                // shallower than the combined file's "4".
                liteModelWriterBase.OutlineLevel = (liteModelWriterBase.IsMultiLevelOutline && liteModelWriterBase.CreateBookMarks) ? "3" : "1";
                liteModelWriterBase.PrintType = PrintType.EntireReturn;

                // Get document sequence 
                this.GetCopyTypeDocumentSequence(entireReturnSettings, printJob.CopyType, returnObject, liteModelWriterBase, printDestination.PrintDestination);

                liteModelWriterBase.Commit();
                copyTypeSettings.TempFile = tempOutputFile;
                this.PrintingStatusUpdateHelper.UpdatePrintingStatus(copyTypeSettings.CopyType, printDestination.PrintDestination);
                // An empty file is not dispatched and is reported as Draft below.
                if (liteModelWriterBase.TotalForms > 0)
                {
                    this.DispatchToPrintDestination(copyTypeSettings, addedFixDds, null);
                }

                watch.Stop();

                LoggingHelper.LogTraceMessageOnly(this.ReturnIdentifierForLogging, "ProcessPrintJob - " + printJob.CopyType + " - end");

                // Counted under the lock because several threads or tasks can finish at the same
                // time.
                lock (this._lockObject)
                {
                    this.ProcessedPrintJobsCount++;
                }

                if (liteModelWriterBase.TotalForms == 0)
                {
                    result[printJob.CopyType] = PrintStatus.Draft;
                }

                // On the client every job tries to raise completion, and only the job that brings
                // the counter up to the total fires it.
                if (!entireReturnSettings.IsServerPrint)
                {
                    this.RaisePrintCompletedEvent();
                }
            }
            catch (Exception exp)
            {
                exp.Data["FullStackTrace"] = Environment.StackTrace;

                // A failed job is still counted, so the processed count can still reach the total.
                result[printJob.CopyType] = PrintStatus.Failed;
                lock (_lockObject)
                {
                    this.ProcessedPrintJobsCount++;
                }

                LoggingHelper.LogException(exp, this.ReturnIdentifierForLogging);
            }
            finally
            {
                // The writer is disposed on every path. Its temp file stays registered until
                // Dispose.
                if (liteModelWriterBase != null)
                {
                    liteModelWriterBase.Dispose();
                    liteModelWriterBase = null;
                }

                if (addedFixDds != null)
                {
                    addedFixDds = null;
                }
            }

            return result;
        }

        // For an unprocessed job, uses the copy type's own PDF password when it is not blank; any
        // other copy type, or a blank password, gives null. For a processed job, uses the
        // return-wide PdfPassword. A Client job with client password "x" gets "x"; a Prepared job
        // gets null.
        private static string GetCopyTypePasswords(EntireReturnPrintSettings entireReturnSettings, PrintJobInfo printJob)
        {
            string password = null;
            if (!printJob.IsCopyTypeProcessed)
            {
                if (printJob.CopyType == CopyTypeOptions.Accountant && !string.IsNullOrWhiteSpace(entireReturnSettings.AccountantCopy.PdfPassword))
                {
                    password = entireReturnSettings.AccountantCopy.PdfPassword;
                }

                if (printJob.CopyType == CopyTypeOptions.Governmental && !string.IsNullOrWhiteSpace(entireReturnSettings.GovernmentCopy.PdfPassword))
                {
                    password = entireReturnSettings.GovernmentCopy.PdfPassword;
                }

                if (printJob.CopyType == CopyTypeOptions.Client && !string.IsNullOrWhiteSpace(entireReturnSettings.ClientCopy.PdfPassword))
                {
                    password = entireReturnSettings.ClientCopy.PdfPassword;
                }

                if (printJob.CopyType == CopyTypeOptions.K1 && !string.IsNullOrWhiteSpace(entireReturnSettings.K1Copy.PdfPassword))
                {
                    password = entireReturnSettings.K1Copy.PdfPassword;
                }
            }
            else
            {
                password = entireReturnSettings.PdfPassword;
            }

            return password;
        }

        // Handlers run inside the lock, so concurrent jobs reach subscribers one at a time.
        protected void RaiseServerPrintStatuspdate(CopyTypeOptions copyType, string status, PrintStatus printStatus)
        {
            lock (_lockObject)
            {
                if (this.NotifyServerPrintingStatusEvent != null)
                {
                    this.NotifyServerPrintingStatusEvent(copyType, status, printStatus);
                }
            }
        }

        // Fires the helper's completed event only when the processed count equals the total. With
        // a total of 3 and 2 processed, nothing happens.
        protected void RaisePrintCompletedEvent()
        {
            lock (_lockObject)
            {
                if (this.ProcessedPrintJobsCount == this.TotalPrintJobsCount)
                {
                    this.PrintingStatusUpdateHelper.RaisePrintCompletedEvent();
                }
            }
        }

        // Destinations outside PDF, XPS and TIFF, such as "Printer", fall back to ".pdf". For
        // ".xps", AssignWriterAndGetOutputFile creates no writer.
        protected string GetExtension(string printDestination)
        {
            var extension = ".pdf";
            switch (printDestination)
            {
                case "PDF":
                    extension = ".pdf";
                    break;
                case "XPS":
                    extension = ".xps";
                    break;
                case "TIFF":
                    extension = ".tiff";
                    break;
            }

            return extension;
        }

        // Builds one copy type's sequence with its own formatting options. User-attached PDFs are
        // removed when the return allows them, this copy type excludes them, and QC printing is
        // off.
        protected void GetCopyTypeDocumentSequence(EntireReturnPrintSettings erPrintSettings, CopyTypeOptions copyTypeOption, IReturn returnObject, ILiteModelWriterBase liteModelWriterBase, string printDestination)
        {
            PrintObjectSettings copySettings = GetCopySettings(erPrintSettings, copyTypeOption);
            var printFormattingOptions = this.GetFormattingOptions(erPrintSettings, copyTypeOption, printDestination);
            this.IsTeqReturn = returnObject.SysVars.IsTEQReturn;

            var copyPrintForms = copySettings.PrintForms;
            if (UserAttachPdfHelper.AllowUserAttachPdfByIReturn(returnObject) &&
                !UserAttachPdfHelper.IncludeUserAttachPdfInEntireReturnByCopyType(erPrintSettings, copyTypeOption) &&
                erPrintSettings?.IsQCPrinting == false && copySettings.PrintForms != null)
            {
                // FindAll builds a new list, so the settings' own form list is unchanged. Null
                // entries, PDF packages and forms named "PDFCOPY" are dropped.
                copyPrintForms = copySettings.PrintForms.FindAll(f => f != null &&
                        f.FormType != PrintFormType.PDFPackage &&
                        string.CompareOrdinal(f.Name, "PDFCOPY") != 0);
            }

            this.GetDocumentSequnce(copyPrintForms, copyTypeOption, false, printFormattingOptions, returnObject, liteModelWriterBase);
        }

        // Labels the element as a bound fixed document with the file name, the description as both
        // menu names, the form type and the watermark from the given settings.
        protected static global::MELRILIX.Print.FxControlLibrary.Lite.Model.FixedDocument GetFixedDocument(PrintObjectSettings printSettings, string fileName, string formDescription, PrintFormType formType, Element element)
        {
            element.Name = fileName;
            var fd = element as global::MELRILIX.Print.FxControlLibrary.Lite.Model.FixedDocument;
            fd.LongMenuName = fd.MenuName = formDescription;

            fd.WaterMark = PrintDocument2.PopulateWaterMark(printSettings.WaterMark);

            fd.BindData = true;
            fd.FormType = formType;

            return fd;
        }

        // Registers a temp path with the given extension and picks the writer: ".pdf" gives a PDF
        // writer and also sets the process-wide PDF flag, ".tiff" gives a TIFF writer, and any
        // other extension leaves the writer null.
        protected string AssignWriterAndGetOutputFile(string extension, out ILiteModelWriterBase liteModelWriterBase)
        {
            var tempOutputFile = this.GetTempFile(extension);

            liteModelWriterBase = null;
            switch (extension)
            {
                case ".pdf":
                    ConstantData.IsPdfPrintDestination = true;
                    liteModelWriterBase = new LiteModelPdfWriter();
                    break;
                case ".tiff":
                    liteModelWriterBase = new LiteModelTiffWriter();
                    break;
            }

            return tempOutputFile;
        }

        // Applies only to forms whose exact type is OrganizerPrintForm; derived types are skipped.
        // Page numbers are switched on only when both the page-number column and row are positive.
        protected void ApplyOrganizerPrintCanvas(IPrintForm iPrintForm, ILiteModelWriterBase liteModelWriterBase, Element processedElement, PrintFormattingOptions printFormattingOptions, ref int orgPageNumber)
        {
            if (iPrintForm.GetType() == typeof(OrganizerPrintForm))
            {
                OrganizerPrintForm organizerForm = iPrintForm as OrganizerPrintForm;
                var fd = processedElement as global::MELRILIX.Print.FxControlLibrary.Lite.Model.FixedDocument;
                if (fd == null)
                {
                    return;
                }

                fd.PageNumber = orgPageNumber;
                fd.HeaderControlLine = organizerForm.HeaderControlLine;
                fd.FooterControlLine = organizerForm.FooterControlLine;
                fd.WaterMark = printFormattingOptions.Watermark;
                if ((organizerForm.PageNumberCol > 0) && (organizerForm.PageNumberRow > 0))
                {
                    fd.ApplyPageNumber = true;
                }

                liteModelWriterBase.ApplyPrintCanvas(organizerForm, fd);
            }
        }

        // The element comes from PrintDocument2.GetLaserFileFixedDoc, with batch QC mode derived
        // from CurrentPrintObjectMode.
        protected Element GetPrintElement(IPrintForm iPrintForm, PageNumberingHelper pageNumberingHelper, ref string previouslySelectedUnit, ref int pageNumber, IReturn returnObject, PrintFormattingOptions printFormattingOptions, string printLiteCachePath)
        {
            var isBatchQcPrint = this.CurrentPrintObjectMode == PrintObjectMode.BatchQC;
            return PrintDocument2.GetLaserFileFixedDoc(returnObject, iPrintForm, printFormattingOptions, printLiteCachePath, isBatchQcPrint);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        protected FixedDocumentSequence ReadFromXps(string tempXpsFile)
        {
            // Returns null for an empty or missing path, and also when the package cannot be
            // opened or read, so callers cannot tell these cases apart.
            FixedDocumentSequence fds = null;
            if (!string.IsNullOrEmpty(tempXpsFile) && File.Exists(tempXpsFile))
            {
                try
                {
                    // The package stays open so the pages of the returned sequence can still be
                    // loaded; it is closed when this object is disposed.
                    System.Windows.Xps.Packaging.XpsDocument doc = new System.Windows.Xps.Packaging.XpsDocument(tempXpsFile, FileAccess.Read);
                    // Tracked before reading, so even a package that fails to produce a sequence
                    // is closed on Dispose.
                    this._openXpsDocuments.Add(doc);
                    {
                        fds = doc.GetFixedDocumentSequence();
                    }
                }
                catch
                {
                    fds = null;
                }
            }

            return fds;
        }

        // Makes a GUID-named path in the user's temp folder and registers it for deletion. The
        // file itself is not created here.
        protected string GetTempFile(string fileExtension)
        {
            var tempFolder = Path.GetTempPath();
            var fileName = Guid.NewGuid().ToString() + fileExtension;
            var fullFileName = Path.Combine(tempFolder, fileName);

            _tempFiles.Add(fullFileName);

            return fullFileName;
        }

        // Only PDF destinations, including "Printer and PDF", get ".pdf". Every other value, such
        // as "TIFF", gets ".xps".
        protected string GetTempFileExtensionForPrintDestination(string printDestination)
        {
            switch (printDestination)
            {
                case "PDF":
                case "Printer and PDF":
                    return ".pdf";
                case "XPS":
                    return ".xps";
            }

            return ".xps";
        }

        // Checks the accountant, government, client and K-1 copies; the prepared copy is not
        // consulted. The two methods below apply the same rule to document and portal publishing.
        protected bool IsEngagmentEnabledInAnyOfTheCopyType(EntireReturnPrintSettings entireReturnSettings)
        {
            return entireReturnSettings.AccountantCopy.PublishPdfToEngagement ||
                   entireReturnSettings.GovernmentCopy.PublishPdfToEngagement ||
                   entireReturnSettings.ClientCopy.PublishPdfToEngagement ||
                   entireReturnSettings.K1Copy.PublishPdfToEngagement;
        }

        protected bool IsDocumentEnabledInAnyOfTheCopyType(EntireReturnPrintSettings entireReturnSettings)
        {
            return entireReturnSettings.AccountantCopy.PublishToDocument ||
                   entireReturnSettings.GovernmentCopy.PublishToDocument ||
                   entireReturnSettings.ClientCopy.PublishToDocument ||
                   entireReturnSettings.K1Copy.PublishToDocument;
        }

        protected bool IsPortalEnabledInAnyOfTheCopyType(EntireReturnPrintSettings entireReturnSettings)
        {
            return entireReturnSettings.AccountantCopy.PublishToPortal ||
                   entireReturnSettings.GovernmentCopy.PublishToPortal ||
                   entireReturnSettings.ClientCopy.PublishToPortal ||
                   entireReturnSettings.K1Copy.PublishToPortal;
        }

        // Sends an existing sequence to a printer as one copy with the given description. Empty or
        // null sequences are ignored, and the temporary settings are disposed even if sending
        // fails.
        protected void PrintFixedDocumentSequence(PrintDestinationDetails printDestination, FixedDocumentSequence fdsToProcess, string jobDescription)
        {
            PrintObjectSettings printSettings = null;
            try
            {
                if (fdsToProcess != null && fdsToProcess.References.Count > 0)
                {
                    printSettings = new PrintObjectSettings();
                    printSettings.PrintDestination = printDestination.PrintDestination;
                    printSettings.PrintDevice = printDestination.PrintDevice;
                    printSettings.Description = jobDescription;
                    printSettings.NumberOfCopies = 1;

                    PrintDocument.DetachParent(fdsToProcess);

                    // The ticket is loaded from the saved print setup of the destination's device.
                    var printTicket = PrinterSetupSerializationHelper.LoadPrintTicket(printDestination.PrintDevice, PrinterSetupType.Print);

                    this.DispatchToPrintDestination(printSettings, fdsToProcess, printTicket);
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

        // One job per copy type, with NumberOfCopies converted to int as the starting copy count.
        protected PrintJobInfo CreateJob(PrintObjectSettings copyTypeSettings)
        {
            return new PrintJobInfo() { CopyType = copyTypeSettings.CopyType, CopyNumberToPrint = Convert.ToInt32(copyTypeSettings.NumberOfCopies) };
        }

        // Adds jobs in a fixed order (Accountant, Government, Client, K-1, Prepared), which
        // becomes the print order within each destination. A copy type needs to be selected and
        // have forms.
        protected void GetJobInfoCollection(EntireReturnPrintSettings entireReturnSettings, ref Dictionary<PrintDestinationDetails, List<PrintJobInfo>> listJobInfo)
        {
            if (entireReturnSettings.AccountantCopy.IsCopyTypeSelected)
            {
                UpdateCopyTypeJobInfo(entireReturnSettings.AccountantCopy, ref listJobInfo);
            }

            if (entireReturnSettings.GovernmentCopy.IsCopyTypeSelected)
            {
                UpdateCopyTypeJobInfo(entireReturnSettings.GovernmentCopy, ref listJobInfo);
            }

            if (entireReturnSettings.ClientCopy.IsCopyTypeSelected)
            {
                UpdateCopyTypeJobInfo(entireReturnSettings.ClientCopy, ref listJobInfo);
            }

            if (entireReturnSettings.K1Copy.IsCopyTypeSelected)
            {
                UpdateCopyTypeJobInfo(entireReturnSettings.K1Copy, ref listJobInfo);
            }

            if (entireReturnSettings.PreparedCopyType.IsCopyTypeSelected)
            {
                UpdateCopyTypeJobInfo(entireReturnSettings.PreparedCopyType, ref listJobInfo);
            }
        }

        protected void UpdateCopyTypeJobInfo(PrintObjectSettings copyTypeSettings, ref Dictionary<PrintDestinationDetails, List<PrintJobInfo>> listPrintJobInfo)
        {
            if (copyTypeSettings.PrintForms != null && copyTypeSettings.PrintForms.Count > 0)
            {
                this.UpdateJobInfo(copyTypeSettings, ref listPrintJobInfo);
            }
        }

        // A combined destination becomes two entries that receive the same job: the printer with
        // its device, and the file type with an empty device. "Printer and PDF" on device D gives
        // ("Printer", D) and ("PDF", ""). Any other destination is used as it is.
        protected void UpdateJobInfo(PrintObjectSettings copyTypeSettings, ref Dictionary<PrintDestinationDetails, List<PrintJobInfo>> listPrintJobInfo)
        {
            PrintJobInfo job = this.CreateJob(copyTypeSettings);

            if (copyTypeSettings.PrintDestination == "Printer and TIFF" || copyTypeSettings.PrintDestination == "Printer and PDF")
            {
                var printDestination = new PrintDestinationDetails();
                // First add printer details to dictionary, then add seperatly either PDF or TIFF data to dictionary
                printDestination.PrintDestination = "Printer";
                printDestination.PrintDevice = copyTypeSettings.PrintDevice;
                this.AddJobDetailsToCollection(printDestination, listPrintJobInfo, job);

                var printDestinationText = copyTypeSettings.PrintDestination;
                printDestination = new PrintDestinationDetails();
                printDestination.PrintDevice = string.Empty;
                switch (printDestinationText)
                {
                    case "Printer and XPS":
                        printDestination.PrintDestination = "XPS";
                        break;
                    case "Printer and TIFF":
                        printDestination.PrintDestination = "TIFF";
                        break;
                    case "Printer and PDF":
                        printDestination.PrintDestination = "PDF";
                        break;
                }

                this.AddJobDetailsToCollection(printDestination, listPrintJobInfo, job);
            }
            else
            {
                var printDestination = new PrintDestinationDetails();
                printDestination.PrintDestination = copyTypeSettings.PrintDestination;
                printDestination.PrintDevice = copyTypeSettings.PrintDevice;
                this.AddJobDetailsToCollection(printDestination, listPrintJobInfo, job);
            }
        }

        // Finds an existing destination by a linear scan rather than a key lookup. Printer and
        // document imager entries must also match the device, while file destinations match by
        // name alone. Each destination receives its own Clone of the job, so copy counts kept per
        // destination do not affect one another.
        protected void AddJobDetailsToCollection(PrintDestinationDetails printDestination, Dictionary<PrintDestinationDetails, List<PrintJobInfo>> listPrintJobInfo, PrintJobInfo job)
        {
            var isFound = false;
            List<PrintJobInfo> printJobCollection = null;

            foreach (var item in listPrintJobInfo)
            {
                var itemPrintDestination = item.Key;
                printJobCollection = item.Value;

                if (itemPrintDestination.PrintDestination == printDestination.PrintDestination)
                {
                    if (printDestination.PrintDestination == "Printer" || printDestination.PrintDestination == "Document Imager")
                    {
                        // A printer entry with a different device does not match, so the search
                        // goes on to the next entry.
                        if (itemPrintDestination.PrintDevice == printDestination.PrintDevice)
                        {
                            isFound = true;
                            break;
                        }

                        continue;
                    }
                    else
                    {
                        isFound = true;
                        break;
                    }
                }
                else
                {
                    isFound = false;
                }
            }

            // No matching entry means this destination, or this printer device, is new and gets
            // its own list.
            if (!isFound)
            {
                var jobCollection = new List<PrintJobInfo>();
                jobCollection.Add(job.Clone() as PrintJobInfo);

                listPrintJobInfo.Add(printDestination, jobCollection);
            }
            else
            {
                printJobCollection.Add(job.Clone() as PrintJobInfo);
            }
        }

        // For an entire return, formatting comes from the copy type's settings, and tick marks
        // plus the entire-return diagnostics filter apply only to the accountant copy. For a
        // single print object, it comes from PrintObjectSettings and its diagnostics filter. Null
        // copy settings throw.
        protected PrintFormattingOptions GetFormattingOptions(PrintSettings printSettings, CopyTypeOptions copyTypeOption, string printDestination)
        {
            PrintFormattingOptions printFormattingOptions = new PrintFormattingOptions() { };

            // Get print settings
            PrintObjectSettings copySettings;
            if (printSettings is EntireReturnPrintSettings)
            {
                copySettings = GetCopySettings((EntireReturnPrintSettings)printSettings, copyTypeOption);

                if (copyTypeOption == CopyTypeOptions.Accountant)
                {
                    printFormattingOptions.IsTickmarkonAccountantCopy = ((EntireReturnPrintSettings)printSettings).IsAccount_Tickmark;
                    printFormattingOptions.DiagnosticsPrintFormatFilter = ((EntireReturnPrintSettings)printSettings).ErDiagnosticsPrintFilter;
                }
            }
            else
            {
                copySettings = printSettings.PrintObjectSettings;
                if (copySettings != null)
                {
                    printFormattingOptions.DiagnosticsPrintFormatFilter = copySettings.OtherDiagnosticsPrintFilter;
                }
            }

            printFormattingOptions.DoNotPrintData = printSettings.DoNotPrintData;
            printFormattingOptions.IsOneStatementperPage = printSettings.PrintOneStatementPerPage;
            printFormattingOptions.Watermark = this.GetWaterMarkDescription(copySettings);
            // Based on the copy settings' configured destination, not the pass being run, so
            // "Printer and PDF" turns caution text on for the printer pass as well.
            printFormattingOptions.IsPrintCautionTextOnPdfCoverSheet = (copySettings.PrintDestination == "PDF" || copySettings.PrintDestination == "Printer and PDF");
            printFormattingOptions.PrintDestination = printDestination;
            printFormattingOptions.IsMasked = copySettings.IsMasked;
            printFormattingOptions.IsESign = printSettings is EntireReturnPrintSettings ? ((EntireReturnPrintSettings)printSettings).IsESignPDF : false;
           
            return printFormattingOptions;
        }

        // An empty description derives the text from the WaterMark value. "No Watermark", in any
        // letter case, gives an empty string. Any other description is used as it is.
        private string GetWaterMarkDescription(PrintObjectSettings settings)
        {
            if (string.IsNullOrEmpty(settings.WatermarkDescription))
            {
                return PrintDocument2.PopulateWaterMark(settings.WaterMark);
            }

            if (string.Compare(settings.WatermarkDescription, "No Watermark", true) == 0)
            {
                return string.Empty;
            }

            return settings.WatermarkDescription;
        }

        // Only destinations that include a printer load a saved ticket; "Document Imager" and file
        // destinations get null.
        protected PrintTicket GetPrintTicket(PrintObjectSettings printSettings)
        {
            PrintTicket printTicket = null;

            if (printSettings.PrintDestination == "Printer" || printSettings.PrintDestination == "Printer and PDF" || printSettings.PrintDestination == "Printer and TIFF")
            {
                printTicket = PrinterSetupSerializationHelper.LoadPrintTicket(printSettings.PrintDevice, PrinterSetupType.Print);
            }

            return printTicket;
        }

        // When the helper asks for dispatching, output runs synchronously on the UI dispatcher at
        // input priority and the result from ApplySettingsToPrint is dropped, so an empty string
        // comes back. Otherwise output runs on the calling thread and its result is returned.
        protected string DispatchToPrintDestination(PrintObjectSettings printSettings, FixedDocumentSequence fds, PrintTicket printTicket)
        {
            var documentSentToExchange = string.Empty;
            if (this.PrintingStatusUpdateHelper.IsPrintDispatch())
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Input, new SendOrPostCallback(delegate (object sc)
                {
                    PrintDestinations.ApplySettingsToPrint(printSettings, fds, printTicket);
                }), null);
            }
            else
            {
                documentSentToExchange = PrintDestinations.ApplySettingsToPrint(printSettings, fds, printTicket);
            }

            return documentSentToExchange;
        }

        // A null return is never extra large. Otherwise the return's PrintSize is compared with
        // the feature threshold, inclusively: a size of 100000 against the default of 100000 gives
        // true.
        public bool IsExtraLargePrint(IReturn currentReturn)
        {
            if (currentReturn == null)
            {
                return false;
            }

            var printSize = currentReturn.PrintSize;
            var sequentialPrintThreshold = GetSequentialPrintThresholdFromFeatureManager();
            if (printSize >= sequentialPrintThreshold)
            {
                return true;
            }

            return false;
        }

        // Parses the feature value as a long: "250000" gives 250000, while a blank value or "abc"
        // falls back to DefaultLargePrintSize.
        private static long GetSequentialPrintThresholdFromFeatureManager()
        {
            var strFeatureValue = GetFeatureValue("EXTRA_LARGE_PRINT_SIZE");
            if (!string.IsNullOrWhiteSpace(strFeatureValue))
            {
                long threshold;
                if (long.TryParse(strFeatureValue, out threshold))
                {
                    return threshold;
                }
            }

            return DefaultLargePrintSize;
        }

        // Returns the first setting whose code matches and whose value is not blank, or an empty
        // string. Once settings are cached, later changes on the service are not seen for the life
        // of the process. Service errors are logged and give an empty string.
        public static string GetFeatureValue(string taxFeatureCode)
        {
            try
            {
                string returnValue = string.Empty;
                if (_featureSettingsCollection == null)
                {
                    _featureSettingsCollection = ServiceClientWrapper.UseService("WSAddress", (CommonService featureService) => featureService.GetAllFeatureSettings(), "CommonService");
                }

                if (_featureSettingsCollection == null || string.IsNullOrWhiteSpace(taxFeatureCode))
                {
                    return returnValue;
                }

                foreach (var item in _featureSettingsCollection)
                {
                    if (item != null && item.FeatureCode == taxFeatureCode && !string.IsNullOrWhiteSpace(item.FeatureValue))
                    {
                        returnValue = item.FeatureValue;
                        break;
                    }
                }

                return returnValue;
            }
            catch (Exception exp)
            {
                exp.Data["FullStackTrace"] = Environment.StackTrace;
                LoggingHelper.LogException(exp, "ProcessPrintObjectBase.GetFeatureValue");
                return string.Empty;
            }
        }

        // Signature for server status updates: the copy type, a BatchItemStatus value as a string,
        // and the copy type's print result.
        public delegate void NotifyServerPrintingStatus(CopyTypeOptions copyType, string batchStatus, PrintStatus printStatus);
    }
}
