/*
 * Turns a list of print tasks into written lite documents, in two passes that share instance
 * state. Process walks each form and skips suppressed or filtered ones. It builds a main and a
 * laser cache key, reuses documents already cached under them or builds and caches new ones
 * through GetProcessedElement, and records the cached file name on the form. When committing, it
 * decorates and writes the document and adds partner bookmarks. Print later reopens the file named
 * on each form, merges any laser mask pages into it and writes it the same way. The page counter
 * and the last-unit and last-partner fields carry over between forms and calls, so forms must go
 * through one instance in output order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Printing;
using MELRILIX.Infrastructure;
using MELRILIX.Infrastructure.Library.Entities;
using MELRILIX.Print.Common;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Common.TPLPrint;
using MELRILIX.Print.Core;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Print.FxControlLibrary.Lite.IO;
using MELRILIX.Print.FxControlLibrary.Lite.LFO;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.NIXPS;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Print.Settings;
using Melrilix.ProSystemFx.Common;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Shared;
using MELRILIX.Tax.UI.Shared.Entities;

using MELRILIX.Print.Entities;
using MELRILIX.Tax.UI.ViewBinder;
using MELRILIX.Tax.UI.ViewBinder.Entities;
using MELRILIX.Tax.UI.ViewBinder.Interview;
using System.Diagnostics.CodeAnalysis;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Holds the per-run settings and the running page and bookmark state used by both passes. One
    /// instance should see the forms of a run in order, because page numbers and partner bookmarks
    /// depend on the forms before.
    /// </summary>
    public class TPLExtractPage :
        IParallelProcessor<IList<TPLExtractPageTaskInfo>>,
        IExtractPageConsumerProcessorEntities
    {
        /// <summary>
        /// Shared by every form in the run. It is also the lock object when masked letters are
        /// created, so processors sharing a return serialize on it.
        /// </summary>
        private IReturn m_returnObject;
        private ILiteModelWriterBase m_liteModelWriterBase;

        //PrintSetting
        private PrintFormattingOptions m_printFormattingOptions;
        string m_printLiteCachePath;
        bool m_commitFixedDocument;
        CopyTypeOptions m_copyTypeOption;
        bool m_entireReturnCreateSingleFile;
        bool m_isK1Package = false;
        /// <summary>
        /// Next page number to hand out. It starts at 1 and ApplyPageNumber advances it by each
        /// document's page count, whether or not that document shows a number.
        /// </summary>
        int m_pageNumber;
        /// <summary>
        /// Passed by ref to PageNumberingHelper.AssignPageNumber, which keeps it between forms to
        /// decide when a numbering sequence starts.
        /// </summary>
        string m_previouslySelectedUnit;
        /// <summary>
        /// Partner of the last bookmark added. A new partner bookmark is added only when a form's
        /// PartnerID differs from it.
        /// </summary>
        string m_previousPartnerID;
        /// <summary>
        /// Partner of the last K1 package cover sheet bookmarked. It stops a second cover sheet
        /// bookmark for the same partner.
        /// </summary>
        string m_previousK1CoverSheetPartnerId;
        PageNumberingHelper m_pageNumberingHelper;
        PrintingStatusUpdateHelper m_printingStatusUpdateHelper;
        /// <summary>
        /// While false, Process asks PrintDocument2.RecreateCache for BinderDistribution and
        /// WorkpaperSet copies whether an entity break is needed, which bypasses any cached
        /// document.
        /// </summary>
        bool m_masterCopyPrepared;
        LiteFileReturnInfo m_liteFileReturnInfo;
        /// <summary>
        /// Taken from the return's named property and pushed to the writer before each form. When
        /// true, GetProcessedElement runs even if the extracted document has no children.
        /// </summary>
        private bool m_separateStaticAndDynamicControls;
        CorrespondenceReturnOptions m_correspondenceReturnOptions;

        public CorrespondenceReturnOptions CorrespondenceReturnOptions
        {
            get { return m_correspondenceReturnOptions; }
            set { m_correspondenceReturnOptions = value; }
        }

        public LiteFileReturnInfo LiteFileReturnInfo
        {
            get { return m_liteFileReturnInfo; }
            set { m_liteFileReturnInfo = value; }
        }
        public PrintObjectWriterMode WriterMode { get; set; }
        public IReturn ReturnObject
        {
            get { return m_returnObject; }
            set
            {
                m_returnObject = value;
                if (m_returnObject != null)
                {
                    // The named property must be null or a boolean for this cast. A missing
                    // property leaves the flag false.
                    bool? SeparateStaticAndDynamicControls = (bool?)m_returnObject.GetNamedProperty("SeparateStaticAndDynamicControls");
                    m_separateStaticAndDynamicControls = (SeparateStaticAndDynamicControls != null && SeparateStaticAndDynamicControls == true);
                }
            }
        }

        public ILiteModelWriterBase LiteModelWriterBase
        {
            get { return m_liteModelWriterBase; }
            set { m_liteModelWriterBase = value; }
        }

        
        public PrintFormattingOptions PrintFormattingOptions
        {
            get { return m_printFormattingOptions; }
            set { m_printFormattingOptions = value; }
        }
        public bool CommitFixedDocument
        {
            get { return m_commitFixedDocument; }
            set { m_commitFixedDocument = value; }
        }
        public CopyTypeOptions CopyTypeOption
        {
            get { return m_copyTypeOption; }
            set { m_copyTypeOption = value; }
        }

        public bool EntireReturnCreateSingleFile
        {
            get { return m_entireReturnCreateSingleFile; }
            set { m_entireReturnCreateSingleFile = value; }
        }

        public bool IsK1Package
        {
            get { return m_isK1Package; }
            set { m_isK1Package = value; }
        }

        public PrintingStatusUpdateHelper PrintingStatusUpdateHelper
        {
            get { return m_printingStatusUpdateHelper; }
            set { m_printingStatusUpdateHelper = value; }
        }

        public string PrintLiteCachePath
        {
            get { return m_printLiteCachePath; }
            set { m_printLiteCachePath = value; }
        }

        public bool MasterCopyPrepared
        {
            get { return m_masterCopyPrepared; }
            set { m_masterCopyPrepared = value; }
        }



        /// <summary>
        /// Numbering starts at page 1 for a new instance. Reuse the instance across calls only if
        /// numbering should continue.
        /// </summary>
        public TPLExtractPage()
        {
            m_pageNumberingHelper = new PageNumberingHelper();
            m_pageNumber = 1;
        }

        /// <summary>
        /// First pass: for each task it prepares the form's lite document in the cache and, when
        /// committing outside prepare-only mode, writes it. An optional statement name limits the
        /// written pages to the children with that name.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        public void Process(IList<TPLExtractPageTaskInfo> eptList, string currentStatementName = "")
        {
            //Bookmarking variables.
            bool displayK1CoverSheetBookmark = !PrepareSupportingData.IsFidGrantorOrCustodial(m_returnObject);
            // Catches anything outside the per-form handler, such as a null task list, and only
            // logs it.
            try
            {
                for (int ePTCounter = 0; ePTCounter < eptList.Count; ePTCounter++)
                {
                    TPLExtractPageTaskInfo eptInfo = eptList[ePTCounter];
                    IPrintForm iPrintForm = eptInfo.PrintForm;
                    PrintForm pForm = iPrintForm as PrintForm;
                    try
                    {
                        // PDF-only forms are skipped on the client when the document is not being
                        // committed.
                        if (!m_commitFixedDocument && !Util.IsServerSide() && iPrintForm.FormType == PrintFormType.PdfOnlyForm)
                        {
                            continue;
                        }

                        // Correspondence is skipped whenever the return carries any
                        // ExportWithoutESign value.
                        if (pForm != null && (PrintFormType.Correspondence == pForm.FormType) && m_returnObject.GetNamedProperty("ExportWithoutESign") != null)
                        {
                            continue;
                        }

                        if (!PrintFormHelper.IsFormTobeSuppressed(iPrintForm, m_copyTypeOption))
                        {
                            // Set on the shared writer for every form, because the writer is
                            // reused for each form in the loop.
                            m_liteModelWriterBase.SeparateStaticAndDynamicControls = m_separateStaticAndDynamicControls;

                            if (pForm != null && pForm.FormType != PrintFormType.PdfOnlyForm)
                            {
                                if (m_copyTypeOption == CopyTypeOptions.CompleteReturn || m_isK1Package)
                                {
                                    // For complete returns and K1 packages, the outline level is 4
                                    // when the whole return goes into one file and 3 otherwise.
                                    m_liteModelWriterBase.OutlineLevel = m_entireReturnCreateSingleFile ? "4" : "3";
                                }
                            }
                            // Update the current unit and object status
                            if (m_copyTypeOption == CopyTypeOptions.BinderKeep)
                            {
                                // Binder keep copies update only the object status. Other copy
                                // types also update the unit for the current copy type.
                                m_printingStatusUpdateHelper.SetCurrentlyProcessingObjectStatus(GetFormNameToDisplay(iPrintForm));
                            }
                            else
                            {
                                m_printingStatusUpdateHelper.SetCurrentlyProcessingUnitAndObjectStatus(m_copyTypeOption,
                                    GetFormNameToDisplay(iPrintForm));
                            }

                            Element fixedDoc = null;
                            Element bwDoc = null;
                            bool isEntityBreakNeeded = false;
                            if (!m_masterCopyPrepared)//only for local mode print now.
                            {
                                if (m_copyTypeOption == CopyTypeOptions.BinderDistribution || m_copyTypeOption == CopyTypeOptions.WorkpaperSet)
                                {
                                    // A true result forces the form to be rebuilt below, even if a
                                    // cached document exists.
                                    isEntityBreakNeeded = PrintDocument2.RecreateCache(PrintFormattingOptions, iPrintForm, m_returnObject);
                                }
                            }

                            // Set on the shared options before both keys are built, since the
                            // options are part of the key inputs.
                            PrintFormattingOptions.CopyType = m_copyTypeOption;
                            // Main key. The last argument is true only for a K1 PrintForm when the
                            // copy is binder keep, or when a K1 package is printed as PDF.
                            string cacheKey = PrintDocument2.GetPrintLiteCacheKey(m_printLiteCachePath, iPrintForm,
                                PrintFormattingOptions, m_returnObject, isEntityBreakNeeded, false,
                                ((m_copyTypeOption == CopyTypeOptions.BinderKeep || (m_isK1Package && (m_liteModelWriterBase.PrintType == Common.Classes.PrintType.PDF)))
                                && (iPrintForm as PrintForm) != null && ((iPrintForm as PrintForm).IsK1Form)));
                            // Laser key. It differs from the main key only in passing false for
                            // the entity-break flag and true for the sixth argument. Mask
                            // documents are cached and read under it.
                            string laserCacheKey = PrintDocument2.GetPrintLiteCacheKey(m_printLiteCachePath, iPrintForm,
                                PrintFormattingOptions, m_returnObject, false, true,
                               ((m_copyTypeOption == CopyTypeOptions.BinderKeep || (m_isK1Package && (m_liteModelWriterBase.PrintType == Common.Classes.PrintType.PDF)))
                               && (iPrintForm as PrintForm) != null && ((iPrintForm as PrintForm).IsK1Form)));

                            // Letters on tax systems with short code "K" (any case) get a
                            // masking-specific cache key.
                            if(iPrintForm.FormType == PrintFormType.Letter && string.Compare(m_returnObject.GetTaxSystem().TaxSystemInfo.ShortCode, "K", true)==0)
                            {
                                cacheKey = PrintDocument2.UpdateCacheKeyForMasking(cacheKey, PrintFormattingOptions.IsMasked, m_returnObject);
                                // When masking applies for this year and EIN setting, the masked
                                // letter is built now, so the existence check below finds it.
                                if (PrintFormattingOptions.IsMasked && PrintDocument2.GetLetterMaskingForPrepare(m_returnObject.GetTaxSystem().TaxSystemInfo.Year, m_returnObject.SysVars.PrintControl_Masking_EIN))
                                {
                                    // The check and the build run under the return's lock, so
                                    // processors sharing the return build the masked letter only
                                    // once.
                                    lock (m_returnObject)
                                    {
                                        if (!LFOCacheManager.DocumentExists(m_returnObject, cacheKey))
                                        {
                                            GetProcessedElement(iPrintForm, cacheKey, laserCacheKey);
                                        }
                                    }
                                }

                            }

                            bool documentExists = LFOCacheManager.DocumentExists(m_returnObject, cacheKey);
                            if (!string.IsNullOrEmpty(cacheKey))
                            {
                                // Print later rebuilds the path from this file name and
                                // PrintLiteCachePath, so the name must be recorded even when
                                // nothing is written now.
                                iPrintForm.LiteFileName = Path.GetFileName(cacheKey);
                            }
                            // In prepare-only or non-commit runs, an already cached document needs
                            // no work unless an entity break forces a rebuild.
                            if (WriterMode == PrintObjectWriterMode.PrepareOnly || !CommitFixedDocument)
                            {
                                if (documentExists && !isEntityBreakNeeded)
                                {
                                    continue;
                                }
                            }

                            // Cached documents are reused unless an entity break is needed.
                            // PDF-only forms always go through GetProcessedElement.
                            if (documentExists && !isEntityBreakNeeded && iPrintForm.FormType != PrintFormType.PdfOnlyForm)
                            {
                                if (iPrintForm.FormType == PrintFormType.LaserForm)
                                {
                                    // For laser forms, the mask is loaded first. If it is missing,
                                    // GetLaserFormElement rebuilds both documents and fills bwDoc.
                                    bwDoc = PrintDocument2.GetCachedElement(m_returnObject, iPrintForm, m_printFormattingOptions, laserCacheKey, m_printLiteCachePath, true);
                                    fixedDoc = GetLaserFormElement(iPrintForm, cacheKey, laserCacheKey, ref bwDoc);
                                }
                                else
                                {
                                    fixedDoc = PrintDocument2.GetCachedElement(m_returnObject, iPrintForm,
                                        m_printFormattingOptions, cacheKey, m_printLiteCachePath);
                                }
                            }
                            else
                            {
                                fixedDoc = GetProcessedElement(iPrintForm, cacheKey, laserCacheKey, out bwDoc);
                            }

                            // With a statement name, only children with that name are kept. If
                            // none match, the document stays whole.
                            if (!string.IsNullOrEmpty(currentStatementName))
                            {
                                var tempList = fixedDoc.Children.Where(x => x.Name == currentStatementName).ToList();
                                if (tempList != null && tempList.Count > 0)
                                {
                                    fixedDoc.Children.Clear();
                                    fixedDoc.Children = tempList;
                                }

                            }

                            // Only fixed documents are written, and only in a committing run that
                            // is not prepare-only. Otherwise the cached document is simply left
                            // for Print.
                            if (fixedDoc is FixedDocument && m_commitFixedDocument && WriterMode != PrintObjectWriterMode.PrepareOnly)
                            {
                                FixedDocument fd = fixedDoc as FixedDocument;
                                fd.ApplyTickMarks = m_printFormattingOptions.IsTickmarkonAccountantCopy;
                                ApplyPrintCautionTextOnPdfCoversheet(this.m_liteModelWriterBase, iPrintForm, m_printFormattingOptions, fd);
                                // Correspondence never gets the watermark.
                                fd.WaterMark = (iPrintForm.FormType == PrintFormType.Correspondence) ? string.Empty : m_printFormattingOptions.Watermark;
                                if (((PrintForm)iPrintForm).SuppressLn65NPageNumber && m_printFormattingOptions.IsESign == true)
                                {
                                    fd.FooterControlLine = string.Empty;
                                }
                                else
                                {
                                    // Complete returns pass false, which keeps visible numbering
                                    // off but still advances the counter inside ApplyPageNumber.
                                    ApplyPageNumber(iPrintForm, fd, (m_copyTypeOption != CopyTypeOptions.CompleteReturn));
                                }
                                // The writer must know the current form before the canvas is
                                // applied and the document is written.
                                m_liteModelWriterBase.PrintForm = iPrintForm;
                                m_liteModelWriterBase.ApplyPrintCanvas(fd);
                                m_liteModelWriterBase.WriteFixedDocument(fixedDoc, bwDoc, CopyTypeOption);
                                fd.Dispose();

                                //---BookMarking--- : Creating BM for K1 Package Coversheet
                                string LogMsg = "---BookMarking--- : PID:" + pForm.PartnerID + " Unit:" + pForm.UnitCode + " LMenu:" + pForm.LongMenuName;
                                bool isK1CoverSheetBookMarkNeeded = false;
                                if (displayK1CoverSheetBookmark)
                                {
                                    // A cover sheet gets its own bookmark only when its partner
                                    // differs from the last bookmarked cover sheet, even if
                                    // m_previousPartnerID already matches.
                                    isK1CoverSheetBookMarkNeeded = (pForm.LongMenuName.Equals("K1 Package Cover Sheet") && pForm.PartnerID != m_previousK1CoverSheetPartnerId);
                                }

                                if (m_copyTypeOption == CopyTypeOptions.CompleteReturn || m_isK1Package)
                                {                                                                                                                                         
                                    if (!string.IsNullOrEmpty(pForm.PartnerID))
                                    {
                                        if ((isK1CoverSheetBookMarkNeeded) || (pForm.PartnerID != m_previousPartnerID))
                                        {
                                            string K1CoverMsg = "---BookMarking--- :         PID:" + pForm.PartnerID + " Unit:" + pForm.UnitCode + " LMenu:" + pForm.LongMenuName;
                                            if (m_liteModelWriterBase.OutlineEntries != null)
                                            {
                                                // Partner bookmarks use level 4 in a single-file
                                                // return and level 1 otherwise.
                                                string sOutlineLevel = m_entireReturnCreateSingleFile ? "4" : "1";
                                                int iPageIndex = 1;
                                                // The bookmark index steps back by the document's
                                                // page count, with a minimum of 1. For example, 12
                                                // outline entries and a 3-page document give index
                                                // 9; a 1-page document gives 11.
                                                if (((FixedDocument)fixedDoc)?.TotalPagesCount > 1)
                                                {
                                                    iPageIndex = ((FixedDocument)fixedDoc).TotalPagesCount;
                                                }
                                                m_liteModelWriterBase.AddDocumentStructureOutlineEntry(sOutlineLevel, pForm.PartnerID + " " + pForm.PartnerName,
                                                       m_liteModelWriterBase.OutlineEntries.Count - iPageIndex, m_copyTypeOption,
                                                        true);
                                            }

                                            //Since we will get extra breaks  during entity eg: President would result to K1 Form Volume 1(First) and K1 Form Volume 2(second)..and breaks.
                                            m_previousPartnerID = pForm.PartnerID;
                                            // Both trackers move together, so later forms of the
                                            // same partner add no more bookmarks.
                                            m_previousK1CoverSheetPartnerId = pForm.PartnerID;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing form is logged with its name, entity and sheet, and the loop
                        // goes on to the next task.
                        LoggingHelper.LogWarning(ex, string.Format("Name:{0} Entity:{1} Sheet:{2}", iPrintForm.LongMenuName, iPrintForm.CurrentEntity, iPrintForm.CurrentSheet));
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the failure; no exception leaves Process.
                LoggingHelper.LogWarning(ex, string.Format("Exception in Process method.{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Returns the main document for a laser form. A non-null mask means both are cached, so
        /// the main document is read from cacheKey. Otherwise both are rebuilt, and the mask comes
        /// back through the ref argument.
        /// </summary>
        private Element GetLaserFormElement(IPrintForm iPrintForm, string cacheKey, string laserCacheKey, ref Element laserMaskElement)
        {
            //Already laser-file have generated and that contains data.
            if (laserMaskElement != null)
            {
                return PrintDocument2.GetCachedElement(m_returnObject, iPrintForm, m_printFormattingOptions, cacheKey, m_printLiteCachePath);
            }
            else
            {
                return GetProcessedElement(iPrintForm, cacheKey, laserCacheKey, out laserMaskElement);
            }
        }

        /// <summary>
        /// Second pass: reopens the lite file named on each form by Process, merges laser or
        /// proforma static content into it and writes it. Forms without a cached file are skipped.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        public void Print(IList<TPLExtractPageTaskInfo> eptList)
        {
            for (int ePTCounter = 0; ePTCounter < eptList.Count; ePTCounter++)
            {
                TPLExtractPageTaskInfo eptInfo = eptList[ePTCounter];
                IPrintForm iPrintForm = eptInfo.PrintForm;
                PrintForm pForm = iPrintForm as PrintForm;                    
                try
                {
                    // In prepare-only mode PDF-only forms are skipped before any other work.
                    if (WriterMode == PrintObjectWriterMode.PrepareOnly && iPrintForm.FormType == PrintFormType.PdfOnlyForm)
                    {
                        continue;
                    }

                    if (!PrintFormHelper.IsFormTobeSuppressed(iPrintForm, m_copyTypeOption))
                    {
                        if (pForm != null && pForm.FormType != PrintFormType.PdfOnlyForm)
                        {
                            if (m_copyTypeOption == CopyTypeOptions.CompleteReturn || m_isK1Package)
                            {
                                // Nested choice of outline level: in one file, 3 with a partner
                                // and 2 without; otherwise 2 with a partner and 1 without.
                                m_liteModelWriterBase.OutlineLevel = m_entireReturnCreateSingleFile ? string.IsNullOrEmpty(pForm.PartnerID) ? "2" : "3" : string.IsNullOrEmpty(pForm.PartnerID) ? "1" : "2";
                            }
                        }
                        Element fixedDoc = null;
                        Element bwDoc = null;
                        string liteFilePath = string.Empty;
                        if (!string.IsNullOrEmpty(iPrintForm.LiteFileName))
                        {
                            liteFilePath = Path.Combine(m_printLiteCachePath, iPrintForm.LiteFileName);
                        }

                        // With no LiteFileName the path stays empty. The form is skipped unless
                        // the cache reports a document at that path.
                        if (!LFOCacheManager.DocumentExists(ReturnObject, liteFilePath))
                        {
                            continue;
                        }
                        fixedDoc = LFOCacheManager.GetDocument<Element>(m_returnObject, liteFilePath);
                        var liteDocument = fixedDoc as FixedDocument;

                        // Prepare-only runs end here for each form, so nothing is written in that
                        // mode.
                        if (liteDocument == null || WriterMode == PrintObjectWriterMode.PrepareOnly)
                        {
                            continue;
                        }
                        if (iPrintForm.FormType == PrintFormType.ProformaForm || iPrintForm.FormType == PrintFormType.LaserForm)
                        {
                            var isHomeOfficeMasking = false;
                            // isHomeOfficeMasking is only used below to choose the laser document
                            // name.
                            var laserMaskFixDocument = PrintDocument2.GetLaserFormFixedDocumentForLiteFileDownload(iPrintForm, LiteFileReturnInfo.TaxSystem, out isHomeOfficeMasking);

                            //Only laser form can contain both proforma and laser controls
                            if(laserMaskFixDocument != null && laserMaskFixDocument.Children != null && laserMaskFixDocument.Children.Count > 0)
                            {
                                // The mask document goes through the writer without a view binder
                                // before it is merged or used on its own.
                                laserMaskFixDocument = m_liteModelWriterBase.ProcessFixedDocument(laserMaskFixDocument, null);
                                if (fixedDoc == null || fixedDoc.Children == null || fixedDoc.Children.Count == 0)
                                {
                                    //Dynamic controls do not exists or are empty..
                                    fixedDoc = laserMaskFixDocument;
                                    liteDocument = fixedDoc as FixedDocument;
                                    liteDocument.Name = iPrintForm.Name;
                                    liteDocument.MenuName = iPrintForm.MenuName;
                                    liteDocument.LongMenuName = iPrintForm.LongMenuName;
                                    liteDocument.LaserDocumentName = PrintDocument2.GetFixedDocumentName(iPrintForm, isHomeOfficeMasking);
                                    foreach (FixedPage fPage in fixedDoc.Children)
                                    {
                                        if (fPage.Name == null)
                                        {
                                            fPage.Name = string.Empty;
                                        }
                                        m_liteModelWriterBase.AssignNameToFixedPageForQC(fPage, fixedDoc as FixedDocument);
                                    }
                                }
                                else
                                {
                                    // Dynamic pages take on the static content of their matching
                                    // mask page. The loop uses the dynamic page count.
                                    for (int counter = 0; counter < fixedDoc.Children.Count; counter++)
                                    {
                                        if (counter >= fixedDoc.Children.Count)
                                            break;

                                        FixedPage fp = fixedDoc.Children[counter] as FixedPage;
                                        FixedPage fpLaser = null;

                                        if (iPrintForm.FormType == PrintFormType.ProformaForm)
                                        {
                                            //*Whenever dynamic controls reference to Static controls with pct, we clone fixedpage.
                                            fpLaser = laserMaskFixDocument.Children[0] as FixedPage;
                                            fpLaser = PrintSerializeHelper.DeepClone(fpLaser);
                                        }
                                        else
                                        {
                                            // Laser pages pair by index, so the mask document
                                            // needs at least as many pages as the dynamic one.
                                            fpLaser = laserMaskFixDocument.Children[counter] as FixedPage;
                                        }

                                        // The mask page name wins only when it is non-empty, and
                                        // the QC name is then reassigned.
                                        if (!string.IsNullOrEmpty(fpLaser.Name))
                                        {
                                            fp.Name = fpLaser.Name;
                                            m_liteModelWriterBase.AssignNameToFixedPageForQC(fp, fixedDoc as FixedDocument);
                                        }
                                        if (fpLaser.ProcessedElements != null && fpLaser.ProcessedElements.Count > 0)
                                        {
                                            if (fp.ProcessedElements == null)
                                            {
                                                fp.ProcessedElements = new List<Element>();
                                            }

                                            ((List<Element>)fp.ProcessedElements).AddRange(fpLaser.ProcessedElements);
                                        }
                                        // Fonts merge by key. A key already on the dynamic page
                                        // keeps its own value.
                                        if (fpLaser.Fonts != null)
                                        {
                                            if (fp.Fonts == null)
                                                fp.Fonts = new Dictionary<string, string>();
                                            foreach (var font in fpLaser.Fonts)
                                            {
                                                if (!fp.Fonts.ContainsKey(font.Key))
                                                {
                                                    fp.Fonts.Add(font.Key, font.Value);
                                                }
                                            }
                                        }

                                        // Images are appended with no duplicate check.
                                        if (fpLaser.Images != null)
                                        {
                                            if (fp.Images == null)
                                                fp.Images = new List<MELRILIX.Print.FxControlLibrary.Lite.Model.Image>();
                                            foreach (var image in fpLaser.Images)
                                            {
                                                fp.Images.Add(image);
                                            }
                                        }

                                        // Drawing images are added by key. A key already present
                                        // throws, and the per-form catch logs it, so the form is
                                        // not written.
                                        if (fpLaser.DrawingImages != null)
                                        {
                                            if (fp.DrawingImages == null)
                                                fp.DrawingImages = new Dictionary<string, System.IO.Stream>();
                                            foreach (var drawingImage in fpLaser.DrawingImages)
                                            {
                                                fp.DrawingImages.Add(drawingImage.Key, drawingImage.Value);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Unlike Process, the watermark here is applied to every form type, and
                        // bwDoc stays null because mask content was merged into the pages above.
                        FixedDocument borderedFd = fixedDoc as FixedDocument;

                        borderedFd.ApplyTickMarks = m_printFormattingOptions.IsTickmarkonAccountantCopy;
                        ApplyPrintCautionTextOnPdfCoversheet(this.m_liteModelWriterBase, iPrintForm, m_printFormattingOptions, borderedFd);
                        borderedFd.WaterMark = m_printFormattingOptions.Watermark;

                        // Complete returns pass false, so their documents get page number 0 while
                        // the counter still advances.
                        ApplyPageNumber(iPrintForm, borderedFd, (m_copyTypeOption != CopyTypeOptions.CompleteReturn));

                        m_liteModelWriterBase.ApplyPrintCanvas(borderedFd);
                        m_liteModelWriterBase.WriteFixedDocument(fixedDoc, bwDoc, CopyTypeOption);

                        fixedDoc.Dispose();

                        if (m_copyTypeOption == CopyTypeOptions.CompleteReturn || m_isK1Package)
                        {
                            // Bookmark index is the last outline entry, one less than the count.
                            // There is no cover sheet check in this pass.
                            if (!string.IsNullOrEmpty(pForm.PartnerID) && pForm.PartnerID != m_previousPartnerID)
                            {
                                if (m_liteModelWriterBase.OutlineEntries != null)
                                {
                                    string sOutlineLevel = m_entireReturnCreateSingleFile ? "4" : "1";

                                    m_liteModelWriterBase.AddDocumentStructureOutlineEntry(sOutlineLevel, pForm.PartnerID + " " + pForm.PartnerName, 
                                        m_liteModelWriterBase.OutlineEntries.Count - 1, m_copyTypeOption,
                                        true);
                                }
                                //Since we will get extra breaks  during entity eg: President would result to K1 Form Volume 1(First) and K1 Form Volume 2(second)..and breaks.
                                m_previousPartnerID = pForm.PartnerID;
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Logs and continues with the next task, so one bad form does not stop the
                    // rest.
                    LoggingHelper.LogWarning(ex, string.Format("Name:{0} Entity:{1} Sheet:{2}", iPrintForm.LongMenuName, iPrintForm.CurrentEntity, iPrintForm.CurrentSheet));
                }
            }
        }

        /// <summary>
        /// Raises the master-copy-completed event only if the shared helper's flag is not yet set,
        /// setting the flag first. The check and set happen under the helper's lock, so processors
        /// sharing one helper cannot both raise it.
        /// </summary>
        public void NotifyExitThreadEvent()
        {
            lock (m_printingStatusUpdateHelper.LockObject)
            {
                if (!m_printingStatusUpdateHelper.MasterCopyCompletedEventRaised)
                {
                    m_printingStatusUpdateHelper.MasterCopyCompletedEventRaised = true;
                    m_printingStatusUpdateHelper.RaiseMasterCopyCompletedEvent();
                }
            }
        }

        #region --

        /// <summary>
        /// Builds and caches the form's documents when only the main document is needed; the mask
        /// is discarded.
        /// </summary>
        private Element GetProcessedElement(IPrintForm iPrintForm, string cacheKey, string laserCachekey)
        {
            Element mask;
            return GetProcessedElement(iPrintForm, cacheKey, laserCachekey, out mask);
        }
        /// <summary>
        /// Builds the form's documents from the extracted print element and stores them in the
        /// cache. The main document is cached under cacheKey every time, while the mask is cached
        /// only if nothing exists under laserCachekey. The form is then bundled with the laser key,
        /// or with null when there is no mask. When the extracted element has no children
        /// collection and separation is off, nothing is built and null is returned.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private Element GetProcessedElement(IPrintForm iPrintForm, string cacheKey,
            string laserCachekey, out Element laserMaskElement)
        {
            laserMaskElement = null;
            Element fixedDoc = null;
            Element extractDataDoc = null;

            PrintForm pForm = iPrintForm as PrintForm;
            bool isLaserForm = (iPrintForm.FormType == PrintFormType.LaserForm);
            if (isLaserForm)
            {
                // Laser forms need the GSet state while they are processed; ClearGSet is called
                // before returning.
                PrintDocument2.SetGSet(m_returnObject, pForm);
            }

            extractDataDoc = GetPrintElement(iPrintForm);
            if (m_separateStaticAndDynamicControls || (extractDataDoc != null && extractDataDoc.Children != null)) // Would have laser-controls
            {


                InterviewBinder viewBinder = null;
                // Only laser and voucher forms get a view binder. Other forms are processed with a
                // null binder.
                if (iPrintForm.FormType == PrintFormType.LaserForm || iPrintForm.FormType == PrintFormType.VoucherForm)
                {
                    viewBinder = PrintDocument2.CreateViewBinder(m_returnObject, m_liteModelWriterBase, iPrintForm);
                    if (viewBinder != null && (iPrintForm as PrintForm) != null)
                    {
                        // True only when the binder has form info and its WatermarkVoucher is
                        // true.
                        iPrintForm.WaterMarkVoucher = (viewBinder.FormInfo?.WatermarkVoucher == true) ? true : false;
                    }
                }

                m_liteModelWriterBase.PrintForm = iPrintForm;
                // The laser flag tells the writer to split mask content into laserMaskElement.
                // Otherwise the mask stays null.
                fixedDoc = m_liteModelWriterBase.ProcessFixedDocument(extractDataDoc, viewBinder,
                    ((iPrintForm.FormType == PrintFormType.LaserForm)), ref laserMaskElement);

                LFOCacheManager.CacheDocument(m_returnObject, cacheKey, fixedDoc);
                if (laserMaskElement != null)
                {
                    if (!LFOCacheManager.DocumentExists(m_returnObject, laserCachekey))
                    {
                        LFOCacheManager.CacheDocument(m_returnObject, laserCachekey, laserMaskElement);
                    }
                }

                string laserFile = null;
                if (laserMaskElement != null)
                {
                    laserFile = laserCachekey;
                }
                LFOCacheManager.BundleForm(m_returnObject, iPrintForm, fixedDoc, cacheKey, laserFile);
            }
            PrintDocument2.ClearGSet(m_returnObject, pForm);
            return fixedDoc;
        }


        /// <summary>
        /// Adds the PDF caution message when the option is on and the form name starts with "COPY"
        /// in any case, or with "ALTFILE" in exact case.
        /// </summary>
        private void ApplyPrintCautionTextOnPdfCoversheet(ILiteModelWriterBase liteModelWriterBase, IPrintForm printForm, PrintFormattingOptions printFormattingOptions, FixedDocument fixedDoc)
        {
            if (printFormattingOptions.IsPrintCautionTextOnPdfCoverSheet)
            {
                if (printForm.Name.ToUpper().StartsWith("COPY") || printForm.Name.StartsWith("ALTFILE"))
                {
                    PrintDocument2.AddCautionMessage(liteModelWriterBase, fixedDoc, ConstantData.CautionMessagePdf);
                }
            }
        }
        /// <summary>
        /// QC printing counts only when a writer is set and reports QCPrint.
        /// </summary>
        private Element GetPrintElement(IPrintForm iPrintForm)
        {
            bool QCPrint = (m_liteModelWriterBase != null && m_liteModelWriterBase.QCPrint);
            return PrintDocument2.GetLaserFileFixedDoc(m_returnObject, iPrintForm, m_printFormattingOptions, m_printLiteCachePath, QCPrint);
        }

        /// <summary>
        /// Numbers the document from the running counter and then advances the counter by its page
        /// count. For example, with the counter at 5 and a 3-page document that starts a sequence,
        /// PageNumber becomes 5 and the counter 8. Without a sequence, PageNumber is 0 and the
        /// counter is still 8.
        /// </summary>
        private void ApplyPageNumber(IPrintForm iPrintForm,
            FixedDocument fixedDocument,  bool bApplyPageNumber)
        {
            PrintForm pForm = iPrintForm as PrintForm;
            if (pForm != null && fixedDocument != null && fixedDocument.ChildrenCount > 0)
            {
                double ctlLines = 0;
                // Control line settings come from the live return when it has system variables,
                // otherwise from the lite file return info. With neither, the value is 0.
                if (m_returnObject != null && m_returnObject.SysVars != null)
                {
                    ctlLines = m_returnObject.SysVars._prtCTLLines;
                }
                else if (m_liteFileReturnInfo != null)
                {
                    ctlLines = m_liteFileReturnInfo._prtCTLLines;
                }
                string footerLine = string.Empty;
                // The footer line is filled only when the control line setting and the form's
                // top/bottom choice call for it. Otherwise it stays empty.
                if (ControlLineHelper.AssignFooterControlLine(ctlLines, pForm.TopBottomBothLine))
                {
                    if (m_returnObject != null)
                    {
                        footerLine = ControlLineHelper.GetFooterControlLine(m_returnObject);
                    }
                    else if (m_liteFileReturnInfo != null)
                    {
                        footerLine = m_liteFileReturnInfo.FooterLine;
                    }
                }                
                // When bApplyPageNumber is false, AssignPageNumber is not called, so neither the
                // last unit nor the counter is reset by it. When it is called, it may change
                // m_pageNumber by ref, and the document takes the changed value.
                bool sequenceStarted =
                    bApplyPageNumber &&
                    m_pageNumberingHelper.AssignPageNumber(
                        ref m_previouslySelectedUnit,
                        ref m_pageNumber,
                        pForm,
                        footerLine);
                
                fixedDocument.PageNumber =
                    sequenceStarted ?
                    m_pageNumber : 0;

                m_pageNumber += fixedDocument.ChildrenCount;
            }
        }
        /// <summary>
        /// Display name falls back from LongMenuName to MenuName to Name, skipping null or empty
        /// values.
        /// </summary>
        private string GetFormNameToDisplay(IPrintForm pForm)
        {
            if (!(string.IsNullOrEmpty(pForm.LongMenuName)))
            {
                return pForm.LongMenuName;
            }
            else
                if (!(string.IsNullOrEmpty(pForm.MenuName)))
            {
                return pForm.MenuName;
            }
            else
            {
                return pForm.Name;
            }
        }
        #endregion
    }
}
