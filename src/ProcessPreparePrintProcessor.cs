using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Printing;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Documents;

using Melrilix.ProSystemFx.Security.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.XC.XAMLModel;
using MELRILIX.Print.Common;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Common.TPLPrint;
using MELRILIX.Print.FxControlLibrary.Lite.IO;
using MELRILIX.Print.FxControlLibrary.Lite.Interface;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Print.PrintSetUtilities;
using MELRILIX.Print.PrintPrepare;
using MELRILIX.Print.Printing.ExceptionHandle;
using MELRILIX.Print.Printing.TPLPrint.ProcessElements;
using MELRILIX.Print.Printing.Interfaces;
using MELRILIX.Print.Settings.Classes;
using MELRILIX.Print.ShellServices;
using MELRILIX.Tax;
using MELRILIX.Tax.UI.ViewBinder.Interview;
using MELRILIX.Tax.UI.Entities;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Tax.Library;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Print.FxControlLibrary.Lite.LFO;
using FixedDocument = MELRILIX.Print.FxControlLibrary.Lite.Model.FixedDocument;
#if !CORRESPONDENCEPRINT
using System.Windows.Xps.Packaging;
using MessageBox = System.Windows.MessageBox;
using System.Drawing;
using MELRILIX.Print.PrintTaxIntegration;
using MELRILIX.Print.CMIntegration;
using System.Diagnostics.CodeAnalysis;


using SizeF = System.Drawing.SizeF;
#endif

namespace MELRILIX.Print.Printing.Classes
{
    public class ProcessPreparePrintProcessor : ProcessPrintObjectBase
    {
        private bool m_CancelPrint;
        public List<int> statementFormNumbersList= new List<int>();

        public MELRILIX.Print.Common.Classes.PrintType printType = PrintType.TC;
      

        public ProcessPreparePrintProcessor(PrintObjectWriterMode writerMode, bool isSpecialReturn)
            : base(writerMode, isSpecialReturn) { }

        public override void PrepareMasterCopy(EntireReturnPrintSettings entireReturnSettings, IReturn returnObject, List<IPrintForm> printForms)
        {
            LoggingHelper.LogTraceMessageOnly(ReturnIdentifierForLogging, "PrepareMasterCopy Start");
            this.PrintingStatusUpdateHelper.SetEntireReturnObjectStatus(CopyTypeOptions.MasterCopy);
            PrintFormattingOptions printFormattingOptions = new PrintFormattingOptions();
            if (entireReturnSettings.AccountantCopy.IsCopyTypeSelected)
                printFormattingOptions.IsTickmarkonAccountantCopy = entireReturnSettings.IsAccount_Tickmark;
            printFormattingOptions.IsOneStatementperPage = entireReturnSettings.PrintOneStatementPerPage;
            printFormattingOptions.PrintDestination = "PDF";

            using (ILiteModelWriterBase liteModelWriterBase = new LiteModelPdfWriter())
            {
                liteModelWriterBase.Init(returnObject, "", entireReturnSettings.PdfPassword);
                FormDocumentSequence(printForms, CopyTypeOptions.MasterCopy, false, printFormattingOptions, returnObject, false, false, liteModelWriterBase);
            }
            MasterCopyPrepared = true;
            LoggingHelper.LogTraceMessageOnly(ReturnIdentifierForLogging, "PrepareMasterCopy End");
        }

        public override void ProcessEntireReturn(EntireReturnPrintSettings entireReturnSettings, IReturn returnObject)
        {
            string fileName = FileUtils.GetFileName(returnObject, "<CopyTypes>");
            if (string.IsNullOrEmpty(PrintLiteCachePath))
                PrintLiteCachePath = PrintCacheManager.GetReturnSpecificPrintLiteCachePath(returnObject);

            this.IsSpecialReturn = returnObject.ReturnFile.RetrunFileInfo.IsSpecialReturn;
            this.PerformEntireReturnProcessing(entireReturnSettings, returnObject, fileName);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public override void PrintThisPage(PrintObjectSettings printSettings, IReturn returnObject,
                                            string fileName, string formDescription,
                                            PrintFormType formType, string formUnit, int pageNo,
                                            InterviewBinder viewBinder, StatementInfo stmtInfo)
        {
            Dictionary<PrintDestinationDetails, List<PrintJobInfo>> printDestinations = new Dictionary<PrintDestinationDetails, List<PrintJobInfo>>();
            UpdateJobInfo(printSettings, ref printDestinations);

            CurrentStatementName = printSettings.CurrentStatementName;

            foreach (KeyValuePair<PrintDestinationDetails, List<PrintJobInfo>> destKvp in printDestinations)
            {
                Element rootFixedDocument = PrintDocument2.GetPageFromFixedDoc(returnObject, fileName, formUnit, pageNo, false);
                ILiteModelWriterBase liteModelWriter = null;

                List<PrintJobInfo> jobInfo = destKvp.Value;
                PrintTicket printTicket = null;
                bool didWePrintDocsImager = false;

                PrintDestinationDetails printDestination = destKvp.Key;

                if (rootFixedDocument != null && rootFixedDocument.Children.Count > 0)
                {
                    rootFixedDocument = GetFixedDocument(printSettings, fileName, formDescription, formType, rootFixedDocument);

                    if (printDestination.PrintDestination == "Printer" || printDestination.PrintDestination == "Document Imager")
                    {
                        // To decouple other code relying on return name
                        string tempFileName = FileUtils.GetFileName(returnObject, "<CopyTypes>").Replace("<CopyTypes>", printSettings.CopyTypeName);
                        tempFileName = FileUtils.GetCleansedClientIDForFileName(tempFileName);
                        didWePrintDocsImager = true;
                        printTicket = GetPrintTicket(printSettings);
                        liteModelWriter = new LiteModelPrinterWriter();
                        liteModelWriter.Init(returnObject, printSettings, printSettings.PrintDevice, tempFileName);
                    }
                    else
                    {
                        string extension = GetExtension(printDestination.PrintDestination);
                        printSettings.PrintDestination = printDestination.PrintDestination;
                        printSettings.TempFile = AssignWriterAndGetOutputFile(extension, out liteModelWriter);
                        liteModelWriter.Init(returnObject, printSettings.TempFile, printSettings.PdfPassword);
                    }
                    PrintingStatusUpdateHelper.ShowOtherPrintObjectsStatus(printSettings.CopyTypeName);

                    #region Statement for PRINTSTMT

                    liteModelWriter.SuppressStatementRef = true;
                    FixedDocument newFixedDocument = rootFixedDocument as FixedDocument;
                    if (stmtInfo != null)
                    {
                        newFixedDocument.StatementInfo = new StatementInfo(stmtInfo);
                        newFixedDocument.StatementsCount = stmtInfo.StatementCount;
                        newFixedDocument.StatementNumberList = new List<int>();
                        newFixedDocument.StatementNumberList.Add(1);
                        newFixedDocument.FormNumber = stmtInfo.FormNumber;
                    }

                    #endregion


                    Element document = liteModelWriter.ProcessFixedDocument(rootFixedDocument, viewBinder);
                    FixedDocument fxdoc = document as FixedDocument;
                    if (returnObject.SysVars.IsTEQReturn)
                        fxdoc.WaterMark = "DO NOT FILE";
                    else
                        fxdoc.WaterMark = PrintDocument2.PopulateWaterMark(printSettings.WaterMark);
                    liteModelWriter.ApplyPrintCanvas(fxdoc);
                    liteModelWriter.WriteFixedDocument(document, null, 0);
                    liteModelWriter.Commit();
                    if (liteModelWriter.TotalForms > 0 && !didWePrintDocsImager)
                        DispatchToPrintDestination(printSettings, null, printTicket);
                }
            }
        }

        public override void GenerateLiteFiles(List<IPrintForm> printForms, IReturn returnObject, DiagnosticsPrintFilter diagPrintFilter, MELRILIX.Print.Common.Classes.PrintType printType)
        {
            if (printForms == null)
                return;

            if (returnObject == null)
                return;

            this.printType = printType;

            PrintFormattingOptions printFormattingOptions = new PrintFormattingOptions()
            {
                EnableStatementCache = false,
                IsOneStatementperPage = false,
                PrintDestination = "PDF",
                IsTickmarkonAccountantCopy = returnObject.CDSData.TaxPreparerInfo.POFPOPrntTickAccCpy == "T" ? true : false,
                DiagnosticsPrintFormatFilter = diagPrintFilter,
                PrintType = printType
            };

            ITaxSystemInfo taxSystemInfo = returnObject.ReturnInfo.TaxSystemInfo;
            Dictionary<string, List<LaserPage>> laserPages = LaserPageHelper.GetLaserPageValues(taxSystemInfo.Year, taxSystemInfo.Country, taxSystemInfo.ShortCode);

            using (ILiteModelWriterBase liteModelWriter = new GenericLiteModelWriter())
            {
                liteModelWriter.Init(returnObject, "", null);
                liteModelWriter.LaserPages = laserPages;
                if (printType != PrintType.TC)
                    liteModelWriter.PrintType = printType;

                FormDocumentSequence(printForms, 0, false,
                                        printFormattingOptions, returnObject, false, false,
                                        liteModelWriter);
            }
        }

        protected override void GetDocumentSequnce(List<IPrintForm> listPrintForm, CopyTypeOptions copyTypeOption, bool isK1Package
                                                , PrintFormattingOptions printFormattingOptions, IReturn returnObject, ILiteModelWriterBase liteModelWriterBase)
        {
            if (returnObject.SysVars.IsTEQReturn)
                printFormattingOptions.Watermark = "DO NOT FILE";
            FormDocumentSequence(listPrintForm, copyTypeOption, isK1Package, printFormattingOptions, returnObject, false, true, liteModelWriterBase);
        }

        public override string ProcessPrinting(List<IPrintForm> formsList, PrintSettings printSettings, IReturn returnObject)
        {
            if ((formsList == null || formsList.Count == 0) && (printSettings.PrintObjectSettings == null
                || printSettings.PrintObjectSettings.InterviewPrintForms == null || printSettings.PrintObjectSettings.InterviewPrintForms.Count == 0))
                return string.Empty;

            string copyTypeName = string.Empty;

            if (returnObject != null)
            {
                copyTypeName = FileUtils.GetFileName(returnObject, "<CopyTypes>");

                if (string.IsNullOrEmpty(PrintLiteCachePath))
                    PrintLiteCachePath = PrintCacheManager.GetReturnSpecificPrintLiteCachePath(returnObject);

                IsSpecialReturn = false;
                if ((formsList != null && formsList.Count > 0 && formsList.First().FormType == PrintFormType.ORGANIZER) || IsOrganizerReturn(returnObject.ReturnInfo.TaxSystemInfo.ShortCode))
                    IsSpecialReturn = true;
            }

            return PrintFormList(formsList, printSettings, returnObject, copyTypeName);
        }

        private void FormDocumentSequence(List<IPrintForm> listPrintForm, CopyTypeOptions copyTypeOption, bool isK1Package,
                                       PrintFormattingOptions printFormattingOptions, IReturn returnObject, bool useCorrXpsWriter,
                                        bool commitFixedDocument, ILiteModelWriterBase liteModelWriterBase) /* Added as part of Lite Viewer */
        {

            if (null == listPrintForm || listPrintForm.Count == 0) return;

            if (string.IsNullOrEmpty(PrintLiteCachePath))
            {
                PrintLiteCachePath = PrintCacheManager.GetReturnSpecificPrintLiteCachePath(returnObject);
            }

            PageNumberingHelper pageNumberingHelper = new PageNumberingHelper();

            if (IsSpecialReturn)
            {
                liteModelWriterBase.OrganizerReturn = true;
                FormDocumentSequenceForSpecialIReturn(returnObject, listPrintForm, copyTypeOption, pageNumberingHelper,
                                                        "", 1, printFormattingOptions, liteModelWriterBase, commitFixedDocument);
                liteModelWriterBase.OrganizerReturn = false;
                return;
            }

            FormDocumentSequenceForIReturn(returnObject, listPrintForm, copyTypeOption, isK1Package,
                                      printFormattingOptions, liteModelWriterBase, commitFixedDocument);
        }

        private bool IsOrganizerReturn(string shortCode)
        {
            if (String.IsNullOrEmpty(shortCode))
                return false;

            if (String.Compare(shortCode, "O", true) == 0 || String.Compare(shortCode, "G", true) == 0)
                return true;

            return false;
        }

        public override void CancelPrinting()
        {
            m_CancelPrint = true;
        }

        private TPLParallelPrint<IList<TPLExtractPageTaskInfo>, TPLExtractPageTaskInfo> FormDocumentSequenceForIReturn(IReturn returnObject, List<IPrintForm> listPrintForm, CopyTypeOptions copyTypeOption, bool isK1Package,
                                           PrintFormattingOptions printFormattingOptions, ILiteModelWriterBase liteModelWriterBase, bool commitFixedDocument) /* Added as part of Lite Viewer */
        {
            IParallelProcessor<IList<TPLExtractPageTaskInfo>> producer = null;
            ExtractPageParallelFactory extractPageParallelFactory = new ExtractPageParallelFactory();
            extractPageParallelFactory.ReturnObject = returnObject;
            extractPageParallelFactory.LiteModelWriterBase = liteModelWriterBase;
            extractPageParallelFactory.PrintFormattingOptions = printFormattingOptions;
            extractPageParallelFactory.CommitFixedDocument = commitFixedDocument;
            extractPageParallelFactory.CopyTypeOption = copyTypeOption;
            extractPageParallelFactory.EntireReturnCreateSingleFile = EntireReturnCreateSingleFile;
            extractPageParallelFactory.IsK1Package = isK1Package;
            extractPageParallelFactory.PrintingStatusUpdateHelper = this.PrintingStatusUpdateHelper;
            extractPageParallelFactory.WriterMode = WriterMode;
            extractPageParallelFactory.CorrespondenceReturnOptions = CorrespondenceReturnOptions;
            extractPageParallelFactory.LiteFileReturnInfo = LiteFileReturnInfo;

            if (string.IsNullOrEmpty(PrintLiteCachePath))
                PrintLiteCachePath = PrintCacheManager.GetReturnSpecificPrintLiteCachePath(returnObject);

            liteModelWriterBase.PrintLiteCachePath = PrintLiteCachePath;


            liteModelWriterBase.IsMasked = printFormattingOptions.IsMasked;
            liteModelWriterBase.CopyType = copyTypeOption;
            if (printType != PrintType.TC)
                liteModelWriterBase.PrintType = printType;
            extractPageParallelFactory.PrintLiteCachePath = PrintLiteCachePath;
            extractPageParallelFactory.MasterCopyPrepared = MasterCopyPrepared;
            producer = extractPageParallelFactory.Get();
            var tplPrintDocumentOcx = new TPLParallelPrint<IList<TPLExtractPageTaskInfo>, TPLExtractPageTaskInfo>(extractPageParallelFactory, 1);
            IList<TPLExtractPageTaskInfo> extractPageTaskInfos = new List<TPLExtractPageTaskInfo>();
            ushort currentFormNumber = 0;

            if (!commitFixedDocument)
            {
                tplPrintDocumentOcx = new TPLParallelPrint<IList<TPLExtractPageTaskInfo>, TPLExtractPageTaskInfo>(extractPageParallelFactory, 1);
                listPrintForm.Sort(new PrintFormSorter()); // <- sorting here will make the output sorted (required for tc/fd)
            }

            // add invoice amount if needed
            if (!listPrintForm.Any(t => t.Name == "CINVOICE") && InvoiceData.IsSendInvoiceAmountEnabled(returnObject))
                listPrintForm.Insert(0, new PrintForm() { FormType = PrintFormType.INVOICEAMT, Name = "CINVOICE", MenuName = "Invoice Amount" });

            for (int count = 0; count < listPrintForm.Count; count++)
            {
                if (m_CancelPrint)
                    break;

                var extractPageTaskInfo = new TPLExtractPageTaskInfo
                {
                    PrintForm = listPrintForm[count]
                };

                if (extractPageTaskInfo.PrintForm is PrintForm)
                {
                    PrintForm printformInfo = ((PrintForm)extractPageTaskInfo.PrintForm);


                    if (printformInfo.FormType == PrintFormType.ISSUESTMT && printformInfo.UnitCode == "FD" && printformInfo.FormIssueStmtType == IssueStatementType.STMT)
                    {
                        List<int> issuestmt_statementnumber = printformInfo.StatementNumberList;

                        bool does_printform_contain_repeated_statement = issuestmt_statementnumber.Any(x => statementFormNumbersList.Contains(x));

                        if (does_printform_contain_repeated_statement)
                        {
                            continue;
                        }
                        statementFormNumbersList.AddRange(issuestmt_statementnumber);
                    }
                }
               

                if (commitFixedDocument)
                {
                    if (liteModelWriterBase.IsCancelled)
                        break;
                    extractPageTaskInfos = new List<TPLExtractPageTaskInfo>();
                    extractPageTaskInfos.Add(extractPageTaskInfo);
                    producer.Process(extractPageTaskInfos, CurrentStatementName);
                }
                else
                {
                    // BUG: 483324078 - do not add the form if the associated copy type is disabled.                    
                    PrintForm printForm = null;
                    if (CurrentPrintObjectMode != PrintObjectMode.BatchQC)
                    {
                        printForm = extractPageTaskInfo.PrintForm as PrintForm;
                        if (printForm != null && printForm.AccountantCopyOrderNumber == 0
                            && printForm.GovernmentCopyOrderNumber == 0
                            && printForm.ClientCopyOrderNumber == 0
                            && printForm.K1CopyOrderNumber == 0)
                            continue;
                    }
                    // BUG: 482038259 - dispatch only in cases where we are adding forms to a task for the same form number
                    if (currentFormNumber == extractPageTaskInfo.PrintForm.FormNumber && extractPageTaskInfo.PrintForm.FormType != PrintFormType.MULTIBARCODE)
                    {
                        extractPageTaskInfos.Add(extractPageTaskInfo);
                    }
                    else
                    {
                        if (0 < extractPageTaskInfos.Count)
                            tplPrintDocumentOcx.Add(extractPageTaskInfos);
                        extractPageTaskInfos = new List<TPLExtractPageTaskInfo>();
                        extractPageTaskInfos.Add(extractPageTaskInfo);
                        currentFormNumber = extractPageTaskInfo.PrintForm.FormNumber;
                    }

                }
            }

            if (!commitFixedDocument)
            {
                tplPrintDocumentOcx.Add(extractPageTaskInfos);
                tplPrintDocumentOcx.Process();
            }

            statementFormNumbersList.Clear();
            return tplPrintDocumentOcx;
        }

        private void FormDocumentSequenceForSpecialIReturn(IReturn returnObject, List<IPrintForm> listPrintForm, CopyTypeOptions copyTypeOption,
                                                               PageNumberingHelper pageNumberingHelper,
                                                               string previouslySelectedUnit, int pageNumber,
                                                               PrintFormattingOptions printFormattingOptions, ILiteModelWriterBase liteModelWriterBase,
                                                               bool commitFixedDocument)
        {
            int pagenum = 1;

            for (int count = 0; count < listPrintForm.Count; count++)
            {
                if (liteModelWriterBase.IsCancelled)
                    break;

                IPrintForm printForm = listPrintForm[count];
                Element document = null;
                string key = PrintDocument2.GetPrintLiteCacheKey(PrintLiteCachePath, printForm, printFormattingOptions, returnObject, false, false, false);

                Element element = null;

                if (copyTypeOption == 0)
                    PrintingStatusUpdateHelper.SetCurrentlyProcessingObjectStatus(printForm);
                else
                    PrintingStatusUpdateHelper.SetCurrentlyProcessingUnitAndObjectStatus(copyTypeOption, printForm);

                if (!LFOCacheManager.DocumentExists(returnObject, key))
                {
                    document = GetPrintElement(printForm, pageNumberingHelper, ref previouslySelectedUnit, ref pageNumber, returnObject, printFormattingOptions, PrintLiteCachePath);

                    if (document == null)
                        continue;

                    element = liteModelWriterBase.ProcessFixedDocument(document, null);

                    LFOCacheManager.CacheDocument(returnObject, key, element);
                    LFOCacheManager.BundleForm(returnObject, printForm, element, key);

                    if (!commitFixedDocument)
                        continue;
                }
                else
                {
                    element = PrintDocument2.GetCachedElement(returnObject, printForm, printFormattingOptions, key, PrintLiteCachePath);
                }

                if (WriterMode != PrintObjectWriterMode.PrepareOnly)
                {
                    ApplyOrganizerPrintCanvas(printForm, liteModelWriterBase, element, printFormattingOptions, ref pagenum);
                    FixedDocument fixedDocument = element as FixedDocument;
                    if (fixedDocument != null)
                    {
                        fixedDocument.PrintBorder = printForm is OrganizerPrintForm ? ((OrganizerPrintForm)printForm).PrintBorder : false;
                        liteModelWriterBase.PrintForm = printForm;
                        liteModelWriterBase.WriteFixedDocument(fixedDocument, null, copyTypeOption);
                        if(printForm.FormType == PrintFormType.MULTIBARCODE)
                        {
                            pagenum += fixedDocument.TotalPagesCount;
                        }
                        else { 
                                pagenum += fixedDocument.ChildrenCount;
                        }
                        fixedDocument.Dispose();
                    }
                }
            }
        }

        protected override void FormDocumentSequenceForBlankOrganizer(List<IPrintForm> listPrintForm, PrintFormattingOptions printFormattingOptions, ILiteModelWriterBase liteModelWriterBase)
        {
            IFormMetaAccess formMetaAccess = (IFormMetaAccess)LiteFileReturnInfo.TaxSystem.TaxSystemInfo.GetNamedProperty("FormMeta");

            for (int count = 0; count < listPrintForm.Count; count++)
            {
                if (liteModelWriterBase.IsCancelled)
                    break;

                IPrintForm printForm = listPrintForm[count];
                Element document = null;
                bool isUnlicensedform;

                PrintingStatusUpdateHelper.SetCurrentlyProcessingObjectStatus(printForm);
                document = PrintDocument2.GetLaserFormFixedDocument(printForm.Name, formMetaAccess, out isUnlicensedform);

                FixedDocument fixedDocument = document as FixedDocument;
                if (fixedDocument != null)
                {
                    fixedDocument.BindData = false;
                    document = liteModelWriterBase.ProcessFixedDocument(document, null);

                    fixedDocument = document as FixedDocument;
                    if (fixedDocument != null)
                    {
                        fixedDocument.WaterMark = printFormattingOptions.Watermark;
                        liteModelWriterBase.ApplyPrintCanvas(fixedDocument);
                        fixedDocument.Name = printForm.Name;
                        fixedDocument.LongMenuName = printForm.LongMenuName;
                        liteModelWriterBase.WriteFixedDocument(fixedDocument, null, 0);
                        fixedDocument.Dispose();
                    }
                }
            }
        }
    }
}
