/*
 * Turns tax-return print forms into lite-model Element trees and WPF documents for preview, PDF
 * and printer output. A form's FormType decides where its unbound layout comes from: laser or
 * facsimile XAML, statement pages, special reports, correspondence letters, external objects or
 * user-attached PDFs. AssignPrintFormProperities then stamps form identity and options on that
 * layout, and a lite model writer binds return data into it through a view binder. Bound documents
 * are stored through LFOCacheManager under file-path keys from GetPrintLiteCacheKey and reused
 * unless RecreateCache forces a rebuild; laser masks and masked letters get their own keys. Laser
 * forms need the return switched to the form's unit GSet by SetGSet before binding, and ClearGSet
 * removes it afterwards in the FixedDocument preview and PDF paths. Letters are polled from the
 * correspondence service with stepped waits, written as PDF and XPS files and cached, and the
 * static CancelOperation flag can stop that polling.
 */
using Aspose.Words;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.CMIntegration;
using MELRILIX.Print.Common;
using MELRILIX.Print.Core;
using MELRILIX.Print.Entities;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Print.FxControlLibrary.Lite;
using MELRILIX.Print.FxControlLibrary.Lite.IO;
using MELRILIX.Print.FxControlLibrary.Lite.ReportBuilder;
using MELRILIX.Print.FxControlLibrary.Lite.Renderer;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Utils;
using MELRILIX.Print.FxControlLibrary.Lite.LFO;
using MELRILIX.Infrastructure.Utils;
using MELRILIX.Print.PrintSetUtilities.Classes;
using MELRILIX.Print.ShellServices;
using MELRILIX.Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService;
using MELRILIX.Pfx.TaxServices.Integration.Factories;
using MELRILIX.Tax.Library.ReturnStorage.ReturnSource;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.Shared.FeatureManager;
using MELRILIX.Tax.Library.Shared.ReturnSource;
using MELRILIX.Tax.Library.Shared.SheetCalculation;
using MELRILIX.Tax.Library.TaxSysProvider;
using MELRILIX.Tax.UI.Statements;
using MELRILIX.Tax.UI.ViewBinder.Interview;
using MELRILIX.Tax.UI.Return;
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using MELRILIX.Pfx.TaxServices.Common.Helpers;
using System.IO;
using System.Linq;
using System.Configuration;
using MELRILIX.Tax.UI.Shared.Entities;
using MELRILIX.Tax.UI.Shared;
using MELRILIX.Tax.UI.Shared.Entities.Diagnostics;
using MELRILIX.Tax.UI.TickMarks;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using MELRILIX.Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient;
using System.Printing;
using MELRILIX.Tax.UI.Entities;
using MELRILIX.Pfx.PSI.Infrastructure;
using MELRILIX.Print.ExceptionHandle.Exceptions;
using System.Text;
using System.Threading;
using MELRILIX.Tax.UI.Entities.Statements;
using MELRILIX.Pfx.Fam.DataContracts;
using MELRILIX.Pfx.Tax.Entities;
using MELRILIX.Pfx.Tax.Item;
using MELRILIX.Pfx.TaxServices.Integration.Entities;
using Aspose.Words.Saving;
using MELRILIX.Pfx.SheetManager.Entities;
using MELRILIX.Sysvars;
using MELRILIX.Tax.UI.MultiDocPrint;
using MELRILIX.Tax.Library.ServerRuntime;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Every member is static, so the mutable static fields below are shared by all callers in the
    /// process.
    /// </summary>
    public class PrintDocument2
    {
        /// <summary>
        /// Public static slot for a form meta accessor. GetFormMetaAccess declares a local of the
        /// same name, which shadows this field, so that method neither reads nor sets it.
        /// </summary>
        public static IFormMetaAccess FormMetaAccess;
        private const string canvasDecName = "canvasPrint_1";

        /// <summary>
        /// Checked on each pass of the polling loop in GetCachedLetterWithRetry; when true, polling
        /// ends with whatever response was last received. The loop resets it to false on every
        /// exit, so a flag set while no poll is running stops the next poll before its first
        /// request, and that poll returns null.
        /// </summary>
        public static bool CancelOperation; //1251338: Release verification for Connected K-1's with Correspondence Manager messes agency sample returns

        /// <summary>
        /// Builds a WPF FixedDocument for preview. Organizer and interview forms skip the GSet
        /// step. For other forms SetGSet switches the return to the form's unit GSet, which it does
        /// only for a laser PrintForm. ClearGSet then clears all GSets after the build, whether or
        /// not one was set.
        /// </summary>
        public static System.Windows.Documents.FixedDocument GetFixedDocForPreview(IReturn returnObject, IPrintForm printForm, PrintFormattingOptions printFormattingOptions)
        {
            System.Windows.Documents.FixedDocument fixedDocument = null;
            if (printForm is OrganizerPrintForm
                || printForm is InterviewPrintForm)
            {
                fixedDocument = GetFixedDocument(returnObject, printForm, printFormattingOptions);
            }
            else
            {
                SetGSet(returnObject, printForm as PrintForm);
                fixedDocument = GetFixedDocument(returnObject, printForm, printFormattingOptions);
                ClearGSet(returnObject);
            }
            return fixedDocument;
        }

        /// <summary>
        /// Produces the bound Element for a form using the caller's writer, and returns the laser
        /// mask through laserMask. A cached element is reused when one exists under the form's key,
        /// RecreateCache does not demand a rebuild and the form is not an interview. Otherwise the
        /// layout is loaded and bound, and for non-interview forms it is written to the cache and
        /// bundled. The GSet applied for laser forms is still active when this method returns.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static MELRILIX.Print.FxControlLibrary.Lite.Shared.Element GetFixedDocForPreview(ILiteModelWriterBase liteModelWriter, IReturn returnObject, IPrintForm printForm, PrintFormattingOptions printFormattingOptions, out Element laserMask)
        {
            InterviewBinder binder = null;
            MELRILIX.Print.FxControlLibrary.Lite.Shared.Element element = null;
            MELRILIX.Print.FxControlLibrary.Lite.Shared.Element laserMaskElement = null;

            // Both changes are made on the caller's options object, so they persist after the
            // call. The "Printer" destination later makes GetLetter check the cached XPS
            // OutputFile of a correspondence document, not its PDF.
            printFormattingOptions.Watermark = MELRILIX.Print.Printing.Classes.PrintDocument2.PopulateWaterMark(printFormattingOptions.Watermark);
            printFormattingOptions.PrintDestination = "Printer";

            if (printForm is PrintForm)
            {
                SetGSet(returnObject, printForm as PrintForm);
            }

            // The cache path becomes the prefix of the key: GetPrintLiteCacheKey appends the
            // hashed form name and ".lite", so the key is a full file path.
            string printLiteCachePath = PrintCacheManager.GetReturnSpecificPrintLiteCachePath(returnObject);
            string cacheKey = GetPrintLiteCacheKey(printLiteCachePath, printForm, printFormattingOptions, returnObject);

            if (printForm.FormType == PrintFormType.Correspondence)
            {
                // The key gains a "Masked" suffix when masking applies, which keeps masked and
                // unmasked letters in separate entries.
                cacheKey = UpdateCacheKeyForMasking(cacheKey, printFormattingOptions.IsMasked, returnObject);
            }

            // Interview forms never take the cached branch, so they are loaded and bound again on
            // every call.
            if (LFOCacheManager.DocumentExists(returnObject, cacheKey)
                && !RecreateCache(printFormattingOptions, printForm, returnObject)
                && printForm.FormType != PrintFormType.Interview)
            {
                element = GetCachedElement(returnObject, printForm, printFormattingOptions, cacheKey, printLiteCachePath);

                //Laser Masking support added for Print Form Editor
                if (printForm.FormType == PrintFormType.Laser)
                {
                    // The mask key is built with forLaserMask set, which hashes only the form name
                    // (plus the diagnostics filter for DIAGS), so all entities and sheets of a
                    // form share one mask. The true flag on GetCachedElement skips the footer
                    // refresh for the mask.
                    cacheKey = GetPrintLiteCacheKey(printLiteCachePath, printForm, printFormattingOptions, returnObject, true);
                    laserMaskElement = GetCachedElement(returnObject, printForm, printFormattingOptions, cacheKey, printLiteCachePath, true);
                }

            }
            else
            {
                // isQCPrint is false here, so user-attached PDFs take the regular conversion path
                // rather than the QC builder.
                MELRILIX.Print.FxControlLibrary.Lite.Shared.Element fixedDocumentElement = GetLaserFileFixedDoc(returnObject, printForm, printFormattingOptions, printLiteCachePath, false);
                binder = CreateViewBinder(returnObject, liteModelWriter, printForm);
                if (printForm.FormType == PrintFormType.Interview)
                {
                    liteModelWriter.PrintForm = printForm;
                }
                // The boolean is true only for laser forms, and the mask comes back through the
                // ref argument, which starts as null.
                element = liteModelWriter.ProcessFixedDocument(fixedDocumentElement, binder, printForm.FormType == PrintFormType.Laser, ref laserMaskElement);
                if (element != null && printForm.FormType != PrintFormType.Interview)
                {
                    LFOCacheManager.CacheDocument(returnObject, cacheKey, element);
                    string maskCacheKey = null;
                    if (laserMaskElement != null)
                    {
                        maskCacheKey = GetPrintLiteCacheKey(printLiteCachePath, printForm, printFormattingOptions, returnObject, true);
                        // An existing mask entry is kept because the mask key is shared by every
                        // entity and sheet of the form. BundleForm receives a null mask key when
                        // no mask was produced.
                        if (!LFOCacheManager.DocumentExists(returnObject, maskCacheKey))
                        {
                            LFOCacheManager.CacheDocument(returnObject, maskCacheKey, laserMaskElement);
                        }
                    }
                    LFOCacheManager.BundleForm(returnObject, printForm, element, cacheKey, maskCacheKey);
                }
            }
            laserMask = laserMaskElement;
            return element;
        }

        /// <summary>
        /// Removes the cached file for the form only under default options (data printed, all
        /// diagnostics), so entries built with other options, and the mask entry, stay. The key is
        /// itself a file path, which is why File.Exists and File.Delete take it directly. Nothing
        /// is removed from LFOCacheManager here.
        /// </summary>
        public static void DeleteCachedData(IReturn returnObject, PrintForm form)
        {
            string printLiteCachePath = PrintCacheManager.GetReturnSpecificPrintLiteCachePath(returnObject);
            PrintFormattingOptions printFormattingOptions = new PrintFormattingOptions { DoNotPrintData = false, DiagnosticsPrintFormatFilter = DiagnosticsPrintFilter.All };
            string cacheKey = GetPrintLiteCacheKey(printLiteCachePath, form, printFormattingOptions, returnObject);
            if (File.Exists(cacheKey))
            {
                File.Delete(cacheKey);
            }
        }

        /// <summary>
        /// Private build used by the FixedDocument overload of GetFixedDocForPreview. It owns a
        /// LiteModelPrinterWriter for the whole build and disposes it at the end. Unlike the
        /// Element overload, a cached interview document can be reused here, though interview
        /// results are never written to the cache. Returns null when no layout loads or when the
        /// element is not a FixedDocument.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private static System.Windows.Documents.FixedDocument GetFixedDocument(IReturn returnObject, IPrintForm printForm, PrintFormattingOptions printFormattingOptions)
        {
            
            InterviewBinder binder = null;
            Element fdElement = null;
            
            System.Windows.Documents.FixedDocument documentForPreview = null;
            using (ILiteModelWriterBase liteModelWriter = new LiteModelPrinterWriter())
            {
                printFormattingOptions.Watermark = MELRILIX.Print.Printing.Classes.PrintDocument2.PopulateWaterMark(printFormattingOptions.Watermark);
                printFormattingOptions.PrintDestination = "Printer";
                liteModelWriter.Init(returnObject);
                string printLiteCachePath = PrintCacheManager.GetReturnSpecificPrintLiteCachePath(returnObject);
                string documentCacheKey = GetPrintLiteCacheKey(printLiteCachePath, printForm, printFormattingOptions, returnObject);
                // The mask key is computed up front and used for both the lookup and the store.
                // The correspondence masking suffix below applies only to the document key.
                string maskCacheKey = GetPrintLiteCacheKey(printLiteCachePath, printForm, printFormattingOptions, returnObject, true);

                if (printForm.FormType == PrintFormType.Correspondence)
                {
                    documentCacheKey = UpdateCacheKeyForMasking(documentCacheKey, printFormattingOptions.IsMasked, returnObject);
                }

                Element laserMask = null;
                if ((LFOCacheManager.DocumentExists(returnObject, documentCacheKey)
                                 && !RecreateCache(printFormattingOptions, printForm, returnObject)))
                {
                    // An empty cache path makes GetLetterElement fall back to the return's own
                    // print-lite cache path for correspondence.
                    fdElement = GetCachedElement(returnObject, printForm, printFormattingOptions, documentCacheKey, string.Empty);
                    // For Laser - See if Visual depends on any text boxes
                    if ((printForm.FormType == PrintFormType.Laser))
                    {
                        laserMask = GetCachedElement(returnObject, printForm, printFormattingOptions, maskCacheKey, string.Empty, true);
                    }
                }
                else
                {
                    MELRILIX.Print.FxControlLibrary.Lite.Shared.Element fixedDocumentElement = GetLaserFileFixedDoc(returnObject, printForm, printFormattingOptions, string.Empty, false);
                    // A missing layout ends the build early; the using block still disposes the
                    // writer.
                    if (fixedDocumentElement == null)
                    {
                        return null;
                    }
                    binder = CreateViewBinder(returnObject, liteModelWriter, printForm);
                    fdElement = liteModelWriter.ProcessFixedDocument(fixedDocumentElement, binder, printForm.FormType == PrintFormType.Laser, ref laserMask);
                    //Cache the processed file for future use
                    if (fdElement != null && printForm.FormType != PrintFormType.Interview)
                    {
                        LFOCacheManager.CacheDocument(returnObject, documentCacheKey, fdElement);

                        if (laserMask != null && !LFOCacheManager.DocumentExists(returnObject, maskCacheKey))
                        {
                            LFOCacheManager.CacheDocument(returnObject, maskCacheKey, laserMask);
                        }
                        LFOCacheManager.BundleForm(returnObject, printForm, fdElement, documentCacheKey, maskCacheKey);
                    }
                }
                
                // These settings are applied after the cache step, so they override whatever a
                // cached element held and always reflect the current options.
                FixedDocument fixedDocument = fdElement as FixedDocument;

                if (fixedDocument != null)
                {
                    fixedDocument.WaterMark = printFormattingOptions.Watermark;
                    fixedDocument.ApplyTickMarks = printFormattingOptions.IsTickmarkonAccountantCopy;
                    // PrintBorder is true only for organizer forms whose own PrintBorder flag is
                    // set.
                    fixedDocument.PrintBorder = printForm is OrganizerPrintForm && (printForm as OrganizerPrintForm).PrintBorder;
                    //Apply Print Canvas for the current page
                    liteModelWriter.ApplyPrintCanvas(fixedDocument);

                    //Get the fixed document for preview
                    documentForPreview = ((ILiteModelWriterPreview)liteModelWriter).GetDocumentForPreview(fdElement, laserMask);
                }
                    
                return documentForPreview;
            }
        }

        /// <summary>
        /// Writes one form to a PDF at fileName through a LiteModelPdfWriter, with no cache lookup,
        /// so the layout is loaded fresh every time. ConstantData.IsPdfPrintDestination is raised
        /// at the start and lowered inside the using block after Commit. The GSet is set before the
        /// layout loads and cleared after Commit. Writer calls run in this order: Init with the
        /// file name, view binder, print form, output file, Commit.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static void MakePdfPage(IReturn returnObject, IPrintForm printForm, PrintFormattingOptions printFormattingOptions, string fileName)
        {
            ConstantData.IsPdfPrintDestination = true;
            PrintForm pForm = printForm as PrintForm;
            SetGSet(returnObject, pForm);
            printFormattingOptions.Watermark = MELRILIX.Print.Printing.Classes.PrintDocument2.PopulateWaterMark(printFormattingOptions.Watermark);
            MELRILIX.Print.FxControlLibrary.Lite.Shared.Element fixedDocumentElement = GetLaserFileFixedDoc(returnObject, printForm, printFormattingOptions, string.Empty, false);
            InterviewBinder binder = null;
            using (ILiteModelWriterBase modelPdfWriter = new LiteModelPdfWriter())
            {
                modelPdfWriter.Init(returnObject, fileName);
                binder = CreateViewBinder(returnObject, modelPdfWriter, printForm);
                modelPdfWriter.PrintForm = printForm;
                modelPdfWriter.CreateOutputFileForPreview(fixedDocumentElement);
                modelPdfWriter.Commit();
                ClearGSet(returnObject);
                ConstantData.IsPdfPrintDestination = false;
            }
        }

        /// <summary>
        /// This method returns the Lite document for the given form type
        /// </summary>
        /// <param name="returnObject"></param>
        /// <param name="printForm"></param>
        /// <param name="printFormattingOptions"></param>
        /// <param name="printLiteCachePath"></param>
        /// <param name="isQCPrint"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static MELRILIX.Print.FxControlLibrary.Lite.Shared.Element GetLaserFileFixedDoc(IReturn returnObject, IPrintForm printForm, PrintFormattingOptions printFormattingOptions, string printLiteCachePath, bool isQCPrint)
        {
            // Dispatches on FormType to load the unbound layout, then stamps form identity and
            // options on it through AssignPrintFormProperities. A null return or form yields null.
            // Exceptions are logged under the return id plus the form's long menu name and
            // rethrown only when HandleApplicationException says so. Otherwise whatever was built
            // before the failure is returned, still stamped.
            MELRILIX.Print.FxControlLibrary.Lite.Shared.Element fixedDocument = null;
            MELRILIX.Print.Entities.IPrintForm pForm = printForm;
            bool facsimileView = false;
            FixedDocument fD = null;
            try
            {
                if (returnObject == null)
                {
                    return null;
                }
                if (printForm == null)
                {
                    return null;
                }

                switch (printForm.FormType)
                {
                    case PrintFormType.Laser:
                        System.Nullable<bool> separateStaticAndDynamic = new System.Nullable<bool>(false);
                        // A null named property casts to a null nullable, which counts as false in
                        // the test below. A non-null value must be a bool, or the cast throws into
                        // the catch.
                        if (returnObject != null) separateStaticAndDynamic = (System.Nullable<bool>)returnObject.GetNamedProperty("SeparateStaticAndDynamicControls");

                        fD = new FixedDocument();
                        // With SeparateStaticAndDynamicControls true, no XAML is read: an empty
                        // laser document flagged for data binding is returned, and it has no
                        // pages.
                        if (separateStaticAndDynamic.HasValue && (separateStaticAndDynamic == true))
                        {
                            fD.FormType = PrintFormType.Laser;
                            fD.BindData = true;
                            fixedDocument = fD;
                        }
                        else
                        {
                            // Otherwise the laser XAML is read, with a fallback to the facsimile
                            // XAML. When the form names exactly one laser page, every other page
                            // is set to null.
                            fixedDocument = GetLaserFormFixedDocument(returnObject, printForm.Name, printForm, out facsimileView);
                            DisableLaserPageForEstimateForm(printForm, fixedDocument);
                            fD = fixedDocument as FixedDocument;
                        }
                        // Rectangles on the first page are reordered so that a gray fill is drawn
                        // before the lines over it.
                        OrderRetangles(fixedDocument);
                        if (pForm != null && fD != null)
                        {
                            fD.FormUnit = printForm.UnitCode; // Foreach return form, unit codes differentiate forms across units.
                            PrintForm formCheck = pForm as PrintForm;
                            if (formCheck != null && formCheck.StatementInfo != null)
                            {
                                // The statement list is passed as a DeepClone result rather than
                                // as the form's own list object.
                                fD.StatementsCount = formCheck.StatementInfo.StatementCount;
                                fD.StatementNumber = formCheck.StatementNumber;
                                fD.StatementInfo = formCheck.StatementInfo;
                                if (formCheck.StatementNumberList != null && formCheck.StatementNumberList.Count > 0)
                                {
                                    fD.StatementNumberList = formCheck.StatementNumberList.DeepClone();
                                }
                                //assume that all the statemtns are loaded when statment is previewd.
                                IStatementEngine statementEngine = StatementEngineProvider.GetStatementEngine(returnObject);
                                // In this branch the FormType test always passes, because the form
                                // is a laser form. The statement is therefore prepared whenever
                                // data is printed, the form has statements and an engine exists,
                                // and it is skipped once the engine already has it cached.
                                if ((formCheck.FormType == PrintFormType.Laser || formCheck.FormType == PrintFormType.Organizer || formCheck.FormType == PrintFormType.Interview)
                                    && !printFormattingOptions.DoNotPrintData
                                    && formCheck.StatementInfo.StatementCount > 0 && statementEngine != null)
                                {
                                    // The UI statement info carries the form's unit GSet code, so
                                    // both the cache check and the processing run against that
                                    // unit.
                                    IUIStatementInfo uistmtInfo = GetUiStatmentInfo(formCheck.StatementInfo, formCheck.GetUnitGSetCode());
                                    if (!statementEngine.IsStatementCached(uistmtInfo))
                                    {
                                        List<IUIStatementInfo> stmts = new List<IUIStatementInfo>() { uistmtInfo };
                                        statementEngine.ProcessStatementForPrint(stmts, printFormattingOptions.IsOneStatementperPage); 															   
                                    }
                                }
                            }
                        }
                        break;


                    case PrintFormType.Statement:
                        if (pForm != null)
                        {
                            // GetStatementElement always returns a FixedDocument, an empty one for
                            // a null form, so the statement flag below is always set in this
                            // branch.
                            fixedDocument = GetStatementElement(returnObject, pForm as PrintForm, printFormattingOptions);
                        }
                        FixedDocument fDoc = fixedDocument as FixedDocument;
                        if (fDoc != null)
                        {
                            fDoc.IsStatement = true;

                            // The footer control line is filled only when AssignFooterControlLine
                            // accepts the return's _prtCTLLines value together with an empty
                            // second argument.
                            if (ControlLineHelper.AssignFooterControlLine(returnObject.SysVars._prtCTLLines, string.Empty))
                            {
                                fDoc.FooterControlLine = ControlLineHelper.GetFooterControlLine(returnObject);
                            }
                        }
                        break;

                    case PrintFormType.ExternalObject:
                        if (pForm != null)
                        {
                            // The external object is fetched from the print service on every call.
                            // The result points at cached XPS and PDF files rather than holding
                            // pages.
                            fixedDocument = GetExternalObjectElement(returnObject, pForm as PrintForm, printFormattingOptions.Watermark);
                        }
                        break;

                    case PrintFormType.UserAttachedPdf:
                        if (pForm != null)
                        {
                            // isQCPrint selects the QC builder instead of the cached conversion.
                            fixedDocument = GetUserAttachPdfElement(returnObject, pForm as PrintForm, isQCPrint);
                        }
                        break;

                    case PrintFormType.Interview:

                        // An interview form loads its layout by name like a laser form, but
                        // without page pruning, rectangle ordering or statement handling.
                        InterviewPrintForm form = printForm as InterviewPrintForm;
                        if (form != null)
                        {
                            fixedDocument = GetLaserFormFixedDocument(returnObject, form.Name, printForm, out facsimileView);
                            fD = fixedDocument as FixedDocument;
                            if (fD != null)
                            {
                                fD.FormUnit = printForm.UnitCode;
                            }
                        }
                        break;
                    case PrintFormType.Special:
                        if (pForm != null)
                        {
                            fixedDocument = GetSpecialFormFixedDocument(returnObject, pForm as PrintForm, printFormattingOptions);
                            // A form whose menu name is "Invoice Amount" is built and then
                            // dropped, so it yields no document; any side effects of the build
                            // still take place.
                            if (pForm.MenuName == "Invoice Amount")
                            {
                                fixedDocument = null;
                            }
                            if (fixedDocument != null)
                            {
                                fD = fixedDocument as FixedDocument;
                                if (fD != null)
                                {
                                    fD.FormUnit = printForm.UnitCode;
                                }
                            }
                        }
                        break;
                    case PrintFormType.Correspondence:
                        if (pForm != null)
                        {
                            // The cache path falls back to the return's print-lite path when it is
                            // empty, and the key gets the masking suffix. GetLetter then stores
                            // the newly fetched letter under the same key that the preview paths
                            // look up.
                            string lKey = GetPrintLiteCacheKey(string.IsNullOrEmpty(printLiteCachePath) ? PrintCacheManager.GetReturnSpecificPrintLiteCachePath(returnObject) : printLiteCachePath, pForm, printFormattingOptions, returnObject);
                            lKey = UpdateCacheKeyForMasking(lKey, printFormattingOptions.IsMasked, returnObject);
                            fixedDocument = GetLetterElement(returnObject, pForm, printFormattingOptions, lKey, printLiteCachePath, null);
                        }
                        break;
                    case PrintFormType.Organizer:
                        // Organizer layouts come from the organizer tax system's form meta (see
                        // GetFormMetaAccess), not from the return's own tax system.
                        fixedDocument = GetLaserFormFixedDocument(returnObject, printForm.Name, printForm, out facsimileView);
                        break;
                    default:
                        break;
                }
            }
            
            
            catch (Exception ex)
            {
                // For return id R and long menu name M the identifier is "R_M"; with no form it is
                // just R.
                string logIdentifier = ConstantData.GetReturnIDForLogging(returnObject);
                if (printForm != null)
                {
                    logIdentifier = logIdentifier + "_" + printForm.LongMenuName;
                }
                LoggingHelper.LogException(ex, logIdentifier);
                if (PrintExceptionHelper.HandleApplicationException(ex))
                {
                    throw;
                }
            }

            if (fixedDocument != null)
            {              
                // A non-FixedDocument element becomes null in the cast, and
                // AssignPrintFormProperities then does nothing. The tax year is used for partner
                // identifiers on statement pages.
                int returnYear = returnObject.GetTaxSystem().TaxSystemInfo.Year;
                AssignPrintFormProperities(fixedDocument as FixedDocument, printForm, printFormattingOptions, facsimileView, returnYear, returnObject);
            }
            return fixedDocument;
        }

        /// <remarks>
        /// Order the rectangles, so that the gray background is drawn before the lines are drawn. 
        /// It puts the Rectangles starting with the Last one in the List, so now the first in the 
        /// list is the last rectangle.  So we simply Copy this rectangle one, and place this before 
        /// all the other rectangles at the correct location. 
        /// </remarks> 
        public static void OrderRetangles(Element printElement)
        {
            // Works only on the first page of the document, and only when that page contains a
            // LightGray-filled rectangle.
            if (printElement != null)
            {
                if (printElement.HasChildren)
                {
                    FixedPage page = printElement.Children[0] as FixedPage;
                    if (page != null)
                    {
                        if (page.HasChildren)
                        {
                            List<Element> children = page.Children;
                            IEnumerable<Element> rectangles = (from element in children
                                                                   where element is Rectangle
                                                                   select element);
                            if (rectangles.Any())
                            {
                                // With no LightGray rectangle the page is left exactly as it was.
                                int indexOfGrayRectangle = children.FindIndex(e => e is Rectangle && ((Rectangle)e).FillColor == System.Drawing.Color.LightGray);
                                if (indexOfGrayRectangle >= 0)
                                {
                                    // The insert point is taken before removal. Every rectangle
                                    // sits at or after this index and none before it, so the index
                                    // is still valid after RemoveAll.
                                    int indexOfFirstRect = children.FindIndex(e => e is Rectangle);
                                    IEnumerable<Element> reversedOrder = rectangles.Reverse();
                                    List<Element> newList = new List<Element>();
                                    foreach (Element e in reversedOrder)
                                    {
                                        // Each rectangle is replaced by a fresh Rectangle that
                                        // copies only Name, Left, Top, Width, Height and
                                        // FillColor. Other properties of the original are not
                                        // carried over.
                                        Element newelement = new Rectangle();
                                        newelement.Name = e.Name;
                                        ((Rectangle)newelement).Left = ((Rectangle)e).Left;
                                        ((Rectangle)newelement).Top = ((Rectangle)e).Top;
                                        ((Rectangle)newelement).Width = ((Rectangle)e).Width;
                                        ((Rectangle)newelement).Height = ((Rectangle)e).Height;
                                        ((Rectangle)newelement).FillColor = ((Rectangle)e).FillColor;
                                        newList.Add(newelement);
                                    }
                                    //Before removing old rectangles, get the index. 
                                    children.RemoveAll(e => e is Rectangle);
                                    // Example: [Text, R1, Line, R2 gray] gives a first index of 1.
                                    // Removal leaves [Text, Line], and inserting [R2, R1] at 1
                                    // yields [Text, R2, R1, Line]. Non-rectangles that sat between
                                    // rectangles end up after all of them.
                                    children.InsertRange(indexOfFirstRect, newList);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 1893493:Queue Controlled Prep and Send Mod Expendables with E-file problems
        /// In ModForte using duplicate elections and does not respect the only one printed per frequency selection. 
        /// This method changes fixedDocument to have only the page that the print form is referring to in its laserpages collection.
        /// </summary>
        /// <param name="printForm"></param>
        /// <param name="printElement"></param>
        private static void DisableLaserPageForEstimateForm(IPrintForm printForm, Element printElement)
        {
            // Runs only when the form is a PrintForm with exactly one laser page. Pages are
            // matched by substring, so a child whose name contains the laser page name is kept.
            if (printElement != null && printForm != null && (printForm as PrintForm).LaserPages != null && 1 == (printForm as PrintForm).LaserPages.Count)
            {
                for (int i = 0; i < printElement.Children.Count; i++)
                {
                    if (!printElement.Children[i].Name.Contains((printForm as PrintForm).LaserPages[0].Name))
                    {
                        // Pages are set to null rather than removed, so the child count and
                        // indexes stay the same, and code that reads Children afterwards must
                        // allow null entries. Example: pages P1, P2, P3 with laser page P2 become
                        // null, P2, null.
                        printElement.Children[i] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the key unchanged for a blank key or for missing tax-system info. For short code
        /// K (any case) with masking in effect, "Masked" is inserted before the extension, so
        /// C:\cache\abc.lite becomes C:\cache\abcMasked.lite. Masking is in effect only when
        /// isMasked and GetLetterMaskingForPrepare both hold.
        /// </summary>
        public static string UpdateCacheKeyForMasking(string cacheKey, bool isMasked, IReturn taxReturn)
        {

            if (string.IsNullOrWhiteSpace(cacheKey))
            {
                return cacheKey;
            }

            if (taxReturn == null || taxReturn.GetTaxSystem() == null)
            {
                return cacheKey;
            }

            ITaxSystemInfo taxSystem = taxReturn.GetTaxSystem().TaxSystemInfo;
            if (taxSystem == null)
            {
                return cacheKey;
            }

            isMasked = isMasked && GetLetterMaskingForPrepare(taxSystem.Year, taxReturn.SysVars.PrintControl_Masking_EIN);

            if (string.Compare(taxSystem.ShortCode, "K", true) == 0
                && isMasked)
            {
                return Path.Combine(Path.GetDirectoryName(cacheKey),
                    Path.GetFileNameWithoutExtension(cacheKey) + "Masked" + Path.GetExtension(cacheKey));
            }
            return cacheKey;
        }

        /// <summary>
        /// Years before 2011 never mask, 2011 always masks, and later years follow the EIN masking
        /// flag. So (2010, true) gives false, (2011, false) gives true and (2015, false) gives
        /// false.
        /// </summary>
        public static bool GetLetterMaskingForPrepare(int taxYear, bool isEinSelectedForMasking)
        {
            bool isMaskedLetter = false;
            if (taxYear == 2011)
            {
                isMaskedLetter = true;
            }
            else if (taxYear > 2011)
            {
                isMaskedLetter = isEinSelectedForMasking;
            }
            return isMaskedLetter;
        }


        /// <summary>
        /// Any non-empty value other than the exact, case-sensitive strings PDF, XPS and TIFF
        /// counts as a printer. "Document Imager" and "pdf" both return true, while null and empty
        /// return false.
        /// </summary>
        public static bool IsPrinterDestination(string printDestination)
        {
            if (!string.IsNullOrEmpty(printDestination) && printDestination != "PDF" && printDestination != "XPS" && printDestination != "TIFF")
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Laser forms bind as PrintForm, non-correspondence organizer forms as OrganizerPrintForm,
        /// and interview forms as InterviewPrintForm; every other form, statements and specials
        /// included, gets null. Failures, including a null form, are logged and rethrown only when
        /// HandleApplicationException asks for it; otherwise null is returned.
        /// </summary>
        public static InterviewBinder CreateViewBinder(IReturn returnObject, ILiteModelWriterBase writer, IPrintForm printForm)
        {
            InterviewBinder viewBinder = null;
            try
            {
                if (printForm.FormType == PrintFormType.Laser)
                {
                    viewBinder = writer.CreateViewBinder(printForm as PrintForm);
                }
                else if (printForm is OrganizerPrintForm && printForm.FormType != PrintFormType.Correspondence)
                {
                    viewBinder = writer.CreateViewBinder(printForm as OrganizerPrintForm);
                }
                else if (printForm.FormType == PrintFormType.Interview)
                {
                    viewBinder = writer.CreateViewBinder(printForm as InterviewPrintForm);
                }
            }
            catch (Exception exception)
            {
                string logIdentifier = ConstantData.GetReturnIDForLogging(returnObject);
                if (printForm != null)
                {
                    logIdentifier = logIdentifier + "_" + printForm.LongMenuName;
                }
                LoggingHelper.LogException(exception, logIdentifier);
                if (PrintExceptionHelper.HandleApplicationException(exception))
                {
                    throw;
                }
            }
            return viewBinder;
        }

        /// <summary>
        /// IublBrm177265 - TWE 24.20 : Network time out and beyond error encountered when printing modgentax returns.
        /// When Return Mod calculations are done on server and MainDBAccess is died with TaskWorker. 
        /// On the Network Printing, we should go to Local Database to get the Return Info.
        /// </summary>
        /// <param name="printForm"></param>
        /// <param name="binder"></param>
        private static void SetPrintFormEntityNumberForEntityPanelEntity(IPrintForm printForm, InterviewBinder binder)
        {
            if(binder == null || printForm == null)
            {
                return;
            }
            //Check whether the current mod is runnig on TaskWorker Proccess
            if (Process.GetCurrentProcess().ProcessName.Contains("TaskWorker"))
            {
                // This happens only when both arguments are set and the current process name
                // contains "TaskWorker". The form's CurrentEntity is then replaced by the entity
                // number the binder maps it to.
                printForm.CurrentEntity = binder.GetEntityPanelPrintFormEntityNumber(printForm.CurrentEntity);
            }
        }

        /// <summary>
        /// Only laser forms switch GSet; null inputs and other form types return null without
        /// touching the return. The form's unit GSet code chooses which GSet is applied.
        /// </summary>
        public static GSetPackage SetGSet(IReturn returnObject, PrintForm printForm)
        {
            #region Return Contracts
            if (returnObject == null || printForm == null)
            {
                return null;
            }
            if (printForm.FormType != PrintFormType.Laser)
            {
                return null;
            }
            #endregion Return Contracts
            string gsetUnit = printForm.GetUnitGSetCode();
            return SetGSet(returnObject, gsetUnit);

        }

        /// <summary>
        /// Applies the standard GSets for unitCode and records the code in the ACTIVEGSET named
        /// property. A null return or a blank code leaves the return unchanged and returns null.
        /// </summary>
        public static GSetPackage SetGSet(IReturn returnObject, string unitCode)
        {
            #region Return Contracts
            if (returnObject == null)
            {
                return null;
            }
            if (string.IsNullOrWhiteSpace(unitCode))
            {
                return null;
            }
            #endregion Return Contracts
            GSetPackage gSetPackage = new GSetHelper().SetStandardGSets(returnObject, unitCode);
            returnObject.SetNamedProperty("ACTIVEGSET", unitCode);
            return gSetPackage;
        }


        /// <summary>
        /// Clears every GSet on the return, not only one set by a matching SetGSet call.
        /// </summary>
        public static void ClearGSet(IReturn returnObject)
        {
            if (returnObject == null)
            {
                return;
            }
            new GSetHelper().ClearAllGSets(returnObject);
        }

        /// <summary>
        /// Clears only for laser forms, matching the PrintForm overload of SetGSet, which acts only
        /// on laser forms.
        /// </summary>
        public static void ClearGSet(IReturn returnObject, PrintForm printForm)
        {
            if (printForm == null || printForm.FormType != PrintFormType.Laser)
            {
                return;
            }
            ClearGSet(returnObject);
        }

        /// <summary>
        /// Fetches the external object as XPS, converts it to PDF and returns a document that
        /// points at both files. The PDF bytes go into the LFO cache under the PDF path, so later
        /// readers can use the cached copy. Returns null when the XPS did not reach the cache.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private static MELRILIX.Print.FxControlLibrary.Lite.Shared.Element GetExternalObjectElement(IReturn iReturn, PrintForm form, string watermark)
        {
            string fileName = GetExternalObjectFixedDocument(iReturn, form);
            if (string.IsNullOrEmpty(fileName) || !LFOCacheManager.DocumentExists(iReturn, fileName))
            {
                return null;
            }

            FixedDocument fixedDoc = new FixedDocument();
            fixedDoc.FormType = PrintFormType.ExternalObject;
            fixedDoc.OutputFile = fileName;
            fixedDoc.OutputPDFFile = AsposeHelper.ConvertXps2Pdf(fixedDoc, iReturn);

            using (FileStream fileStream = File.OpenRead(fixedDoc.OutputPDFFile))
            {
                byte[] bytes = new byte[fileStream.Length];
                fileStream.Read(bytes, 0, bytes.Length);
                fileStream.Close();
                //Cache the Pdf so that we can retrieve it later and get rid of temperory file            
                LFOCacheManager.CacheData(iReturn, fixedDoc.OutputPDFFile, bytes);
            }

            return fixedDoc;
        }

        /// <summary>
        /// Creates the return's cache folder if needed, then always calls the print service and
        /// stores its bytes under &lt;cache&gt;\&lt;trimmed form name&gt;.xps. Path.ChangeExtension
        /// replaces any text after a final dot, so a name "A.B" is stored as "A.xps". new Guid
        /// throws FormatException when ExternalObjectId is not GUID text.
        /// </summary>
        private static string GetExternalObjectFixedDocument(IReturn iReturn, PrintForm printForm)
        {
            string lpCacheDir = PrintCacheManager.GetReturnSpecificPrintLiteCachePath(iReturn);
            if (!Directory.Exists(lpCacheDir))
                Directory.CreateDirectory(lpCacheDir);

            string cacheName = Path.ChangeExtension(Path.Combine(lpCacheDir, printForm.Name.Trim()), "xps");

            byte[] result = TaxPrintServiceFactory.GetProxy().GetExternalObject(new Guid(printForm.ExternalObjectId));
            LFOCacheManager.CacheData(iReturn, cacheName, result);

            return cacheName;
        }

        /// <summary>
        /// Returns a document that refers to the cached XPS and PDF of a user-attached PDF. It
        /// returns null when either file is not in the LFO cache, or when anything throws, since
        /// exceptions are logged and swallowed. In QC print mode QcUserAttachPdfBuilder builds the
        /// element and the cache is not consulted.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private static MELRILIX.Print.FxControlLibrary.Lite.Shared.Element GetUserAttachPdfElement(IReturn iReturn, PrintForm form, bool isQcPrint)
        {
            FixedDocument fixedDoc = null;
            try
            {
                string returnIdentifier = UserAttachPdfHelper.GetReturnIdentifier(iReturn);
                if (isQcPrint)
                {
                    QcUserAttachPdfBuilder builder = new QcUserAttachPdfBuilder(form);
                    return builder.GenerateQCUserAttachPdfForm(iReturn);
                }

                string pdfFilePath;
                string fileName = GetUserAttachPdfFixedDocument(iReturn, form, out pdfFilePath);

                if (string.IsNullOrEmpty(fileName) || !LFOCacheManager.DocumentExists(iReturn, fileName))
                {
                    LoggingHelper.LogTraceMessageOnly(returnIdentifier, "GetUserAttachPdfElement - outputFile not exist");
                    return null;
                }

                if (string.IsNullOrEmpty(pdfFilePath) || !LFOCacheManager.DocumentExists(iReturn, pdfFilePath))
                {
                    LoggingHelper.LogTraceMessageOnly(returnIdentifier, "GetUserAttachPdfElement - pdfFilePath not exist");
                    return null;
                }

                fixedDoc = new FixedDocument();
                fixedDoc.FormType = PrintFormType.UserAttachedPdf;
                fixedDoc.OutputFile = fileName;
                //PDF could be path of PDF or the actual PDf file.
                fixedDoc.OutputPDFFile = pdfFilePath;
            }
            catch (Exception exp)
            {
                LoggingHelper.LogExceptionAndContine(exp, "GetUserAttachPdfElement");
            }
            finally
            {
                // Once both files are known to be in the LFO cache, the converted PDF left on disk
                // by GetUserAttachPdfFixedDocument is deleted. The document keeps the path because
                // the cache is keyed by it.
                if (fixedDoc != null && File.Exists(fixedDoc.OutputPDFFile))
                {
                    File.Delete(fixedDoc.OutputPDFFile);
                }
            }
            return fixedDoc;
        }

        /// <summary>
        /// Looks the return up by GUID in the default return source. The return store type,
        /// sub-path and the year taken from the return URI give the root folder. The URI is then
        /// appended with each pair of backslashes collapsed to one.
        /// </summary>
        public static string GetReturnPath(string returnGuid)
        {
            TaxReturnInfo rtnInfo = ReturnSourceFactory.GetDefaultReturnSource().ReturnSource.GetReturn(returnGuid);
            string subRtnStorePath = null;
            string returnStoreName = ReturnStoreHelper.GetReturnStoreType(out subRtnStorePath);
            string year = ReturnStoreHelper.TryGetYear(rtnInfo.ReturnURI);

            String rootDirectory = RTNStoreHelper.GetReturnStorePathEx(returnStoreName, year, subRtnStorePath, "ReturnStore");
            return Path.Combine(rootDirectory, rtnInfo.ReturnURI.Replace("\\\\", "\\"));
        }

        /// <summary>
        /// Builds &lt;return path&gt;\&lt;PRINTLITE_CACHE_FILE_PATH&gt;\&lt;guid&gt;\. The trailing
        /// separator lets GetPrintLiteCacheKey append a hashed file name directly.
        /// </summary>
        public static String GetPrintLiteCachePath(String returnGuid)
        {
            return Path.Combine(Path.Combine(GetReturnPath(returnGuid), ConstantData.PRINTLITE_CACHE_FILE_PATH)
                                     , string.Format(@"{0}\", returnGuid));
        }

        /// <summary>
        /// Prepares a user-attached PDF and returns its XPS cache key; the converted PDF path comes
        /// back through pdfFilePath. Conversion runs only when the XPS is not yet in the LFO cache
        /// and the source PDF exists on disk. The source is rewritten as PDF 1.4 and cached, then
        /// converted to XPS and cached too. Exceptions are logged and swallowed, so callers get
        /// paths and must check the cache themselves.
        /// </summary>
        private static string GetUserAttachPdfFixedDocument(IReturn returnObject, PrintForm printForm, out string pdfFilePath)
        {
            string fileName = string.Empty;
            string userPdfFilePath = string.Empty;
            pdfFilePath = string.Empty;
           

            try
            {
                string returnIdentifier = UserAttachPdfHelper.GetReturnIdentifier(returnObject);
                string lpCacheDir = string.Empty;
                // On the server the folder comes from the return's store path; on the client it
                // comes from PrintCacheManager.
                if (Util.IsServerSide())
                {
                    lpCacheDir = GetPrintLiteCachePath(returnObject.ReturnGUID);
                }
                else
                {
                    lpCacheDir = PrintCacheManager.GetReturnSpecificPrintLiteCachePath(returnObject);
                }
                if (!Directory.Exists(lpCacheDir))
                {
                    Directory.CreateDirectory(lpCacheDir);
                }

                if (string.IsNullOrWhiteSpace(printForm.LiteFileName))
                {
                    // LiteFileName defaults to "<AttachId>;<PdfFileName>", for example
                    // "A7;scan.pdf", and that value then determines the XPS name.
                    printForm.LiteFileName = string.Format("{0};{1}", printForm.UserAttachedPdfInfo.AttachId, printForm.UserAttachedPdfInfo.PdfFileName);
                }

                //Xps file format path for Lite Cache.
                fileName = Path.ChangeExtension(UserAttachPdfHelper.TryShortenLongFileName(Path.Combine(lpCacheDir, UserAttachPdfHelper.SanitzeAttachId(printForm.LiteFileName))), "xps");

                //Create file path for temp Pdf file.
                userPdfFilePath = Path.Combine(lpCacheDir, string.Format("{0}-{1}", UserAttachPdfHelper.SanitzeAttachId(printForm.UserAttachedPdfInfo.AttachId), Path.GetFileName(printForm.UserAttachedPdfInfo.PdfFileName)));
                // For a sanitized id S and the file scan.pdf, the source path is <dir>\S-scan.pdf,
                // possibly shortened here, and the converted copy is that path with ".pdf"
                // appended.
                userPdfFilePath = UserAttachPdfHelper.TryShortenLongFileName(userPdfFilePath);
                // The converted copy is saved at the temporary path with ".pdf" added and converted
                // to PDF 1.4 before being turned into XPS; a cached XPS comes with its cached PDF.
                pdfFilePath = userPdfFilePath + ".pdf";

                // When the XPS is already cached nothing is converted, but pdfFilePath is still
                // returned, and GetUserAttachPdfElement then requires that PDF to be cached as
                // well.
                if (!LFOCacheManager.DocumentExists(returnObject, fileName))
                {
                    if (File.Exists(userPdfFilePath))
                    {
                        LoggingHelper.LogTraceMessageOnly(returnIdentifier, "GetUserAttachPdfFixedDocument - litePdfPath exist");

                        LoggingHelper.LogTraceMessageOnly(returnIdentifier, "GetUserAttachPdfFixedDocument - converting PDF to v1.4");
                        AsposeHelper.ConvertToPdf(userPdfFilePath, pdfFilePath, Aspose.Pdf.PdfFormat.v_1_4);

                        //Cache Pdf file loaded as Byte array to LFO - so we can delete temp file during duration of the print
                        using (FileStream stream = File.OpenRead(pdfFilePath))
                        {
                            byte[] bytes = new byte[stream.Length];
                            stream.Read(bytes, 0, bytes.Length);
                            LoggingHelper.LogTraceMessageOnly(returnIdentifier, "GetUserAttachPdfFixedDocument - Load PDF to LFO");
                            LFOCacheManager.CacheData(returnObject, pdfFilePath, bytes);
                        }

                        LoggingHelper.LogTraceMessageOnly(returnIdentifier, "GetUserAttachPdfFixedDocument - converting PDF to XPS");
                        // The XPS is produced from the PDF 1.4 copy, not from the source file.
                        AsposeHelper.ConvertPdf2Xps(fileName, pdfFilePath);

                        if (File.Exists(fileName))
                        {
                            LoggingHelper.LogTraceMessageOnly(returnIdentifier, "GetUserAttachPdfFixedDocument - liteXpsFilePath exist");

                            //Cache Xps file loaded as Byte array to LFO - so we can delete temp file during duration of the print
                            using (FileStream stream = File.OpenRead(fileName))
                            {
                                byte[] bytes = new byte[stream.Length];
                                stream.Read(bytes, 0, bytes.Length);
                                LoggingHelper.LogTraceMessageOnly(returnIdentifier, "GetUserAttachPdfFixedDocument - Load XPS to LFO");
                                LFOCacheManager.CacheData(returnObject, fileName, bytes);
                            }
                        }
                        else
                        {
                            LoggingHelper.LogTraceMessageOnly(returnIdentifier, "GetUserAttachPdfFixedDocument - liteXpsFilepath not exist");
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.LogExceptionAndContine(exp, "GetUserAttachPdfFixedDocument");
            }
            finally
            {
                // The source PDF and the XPS on disk are deleted even after a failure, because
                // their bytes live in the LFO cache. The converted PDF stays on disk for
                // GetUserAttachPdfElement, which deletes it once both files are found in the
                // cache.
                if (File.Exists(userPdfFilePath))
                {
                    File.Delete(userPdfFilePath);
                }

                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            return fileName;
        }

        /// <summary>
        /// Builds a document whose pages are the statement engine's output for every StatementInfo
        /// on the form, each tagged with the form's unit GSet code, in the order the engine returns
        /// them. A null form gives an empty document.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static Element GetStatementElement(IReturn iReturn, PrintForm pForm, PrintFormattingOptions printFormattingOptions)
        {
            FixedDocument fixedDoc = new FixedDocument();
            if (pForm == null)
            {
                return fixedDoc;
            }

            // preparing only current statement numer.
            IList<IUIStatementInfo> statements = new List<IUIStatementInfo>();
            string gSetCode = pForm.GetUnitGSetCode();
            foreach (StatementInfo printStatmentInfo in pForm.ListStatementInfo)
            {
                IUIStatementInfo uiInfo = GetUiStatmentInfo(printStatmentInfo, gSetCode);
                statements.Add(uiInfo);
            }

            List<Element> elements = StatementEngineProvider.GetStatementEngine(iReturn).ProcessStatementForPrint(statements, printFormattingOptions.IsOneStatementperPage);
            fixedDoc.Children.AddRange(elements);
            return fixedDoc;
        }

        /// <summary>
        /// Copies the statement fields into a new UI statement info and sets SetEntity. A null
        /// input returns a fresh info with every field, SetEntity included, left at its default.
        /// </summary>
        private static IUIStatementInfo GetUiStatmentInfo(StatementInfo printStatmentInfo, string gSetCode)
        {
            IUIStatementInfo uiInfo = new UIStatementInfo();
            if (printStatmentInfo == null)
            {
                return uiInfo;
            }
            uiInfo.FormNumber = printStatmentInfo.FormNumber;
            uiInfo.Entity = printStatmentInfo.Entity;
            uiInfo.Sheet = printStatmentInfo.Sheet;
            uiInfo.IsK1Form = printStatmentInfo.IsK1Form;
            uiInfo.SetEntity = true;
            uiInfo.FormName = printStatmentInfo.FormName;
            uiInfo.IsAOverFlowform = printStatmentInfo.IsAOverFlow;
            uiInfo.StartStatementNumber = printStatmentInfo.StartStatementNumber;
            uiInfo.unitGSetName = gSetCode;
            uiInfo.OverflowInfoFieldName = printStatmentInfo.OverflowInfoFieldName;
            uiInfo.PartnerId = printStatmentInfo.K1PartnerId;
            return uiInfo;
        }


        /// <summary>
        /// Reads the element stored under cacheKey and refreshes what may have changed since it was
        /// stored. Correspondence goes through GetLetterElement, which fetches the letter again
        /// when its files are missing for the current destination. Laser forms are pruned to their
        /// single laser page when that applies. bSkipDynamicUpdates, set for laser masks, skips the
        /// footer refresh.
        /// </summary>
        public static Element GetCachedElement(IReturn returnObject, IPrintForm printForm, PrintFormattingOptions printFormattingOptions, string cacheKey, string printLiteCachePath, bool bSkipDynamicUpdates = false)
        {
            MELRILIX.Print.FxControlLibrary.Lite.Shared.Element element = LFOCacheManager.GetDocument<Element>(returnObject, cacheKey);
            // For correspondence, the mask is on the element itself since fonts embedded and passwords are applicable
            if (printForm.FormType == PrintFormType.Correspondence)
            {
                element = GetLetterElement(returnObject, printForm, printFormattingOptions, cacheKey, printLiteCachePath, element);
            }
            else if (printForm.FormType == PrintFormType.Laser)
            {
                //Medium bug fix #1893493:Queue Controlled Prep and Send Mod Expendables with E-file problems
                DisableLaserPageForEstimateForm(printForm, element);
            }
            if (element != null && !bSkipDynamicUpdates)
            {
                var pForm = printForm as PrintForm;
                // Solution to fix the issue related to dynamic update of footer is to 
                // always look up the value set in GSet and update the Footer Line.
                // Updating the FooterControl Line should only if it is currently empty.
                // Fix for Bug #1473082
                if (pForm != null
                   && ControlLineHelper.AssignFooterControlLine(returnObject.SysVars._prtCTLLines, pForm.TopBottomBothLine)
                   && string.IsNullOrEmpty((element as FixedDocument).FooterControlLine)
                   && element.Name != "CINVOICE" && element.Name != "MEMOBILL")
                {
                    (element as FixedDocument).FooterControlLine = ControlLineHelper.GetFooterControlLine(returnObject);
                }
            }
            return element;
        }

        /// <summary>
        /// Get MELRILIX.Print.FxControlLibrary.Lite.Shared.Element element of type Correspondence.
        /// </summary>
        /// <param name="returnObject"></param>
        /// <param name="printForm"></param>
        /// <param name="printFormattingOptions"></param>
        /// <param name="cacheKey"></param>
        /// <param name="printLiteCachePath"></param>
        /// <param name="processedElement"></param>
        /// <returns></returns>
        private static Element GetLetterElement(IReturn returnObject, IPrintForm printForm, PrintFormattingOptions printFormattingOptions, string cacheKey, string printLiteCachePath, Element processedElement)
        {
            // An empty cache path falls back to the return's own print-lite path, which is also
            // where the letter files are written.
            printLiteCachePath = string.IsNullOrEmpty(printLiteCachePath) ? PrintCacheManager.GetReturnSpecificPrintLiteCachePath(returnObject) : printLiteCachePath;
            ITaxSystem taxSystem = returnObject.GetTaxSystem();
            CorrespondenceReturnOptions correspondenceReturnOptions = new CorrespondenceReturnOptions();
            // PrintForm letters use the return's ReturnGuid, and other form kinds use
            // SourceReturnGuid. Either property must hold GUID text, or new Guid throws.
            if (printForm is PrintForm)
            {
                correspondenceReturnOptions.returnID = new Guid(returnObject.GetNamedProperty("ReturnGuid").ToString());
            }
            else
            {
                correspondenceReturnOptions.returnID = new Guid(returnObject.GetNamedProperty("SourceReturnGuid").ToString());
            }
            correspondenceReturnOptions.SysVarsIsInternalMode = returnObject.SysVars._isInternalMode;
            // The masking rule is the same as in UpdateCacheKeyForMasking, and together with the K
            // short-code test in the file naming it keeps the "Masked" file names in step with the
            // "Masked" cache keys.
            correspondenceReturnOptions.IsLetterMasked = printFormattingOptions.IsMasked && GetLetterMaskingForPrepare(taxSystem.TaxSystemInfo.Year, returnObject.SysVars.PrintControl_Masking_EIN);
            processedElement = GetLetter(correspondenceReturnOptions, processedElement as FixedDocument, printForm, taxSystem, returnObject, printFormattingOptions, cacheKey, printLiteCachePath);
            return processedElement;
        }

        /// <summary>
        /// When a letter had to be fetched, the result is stored under cacheKey in both the LFO
        /// cache and PrintCacheManager. A reused letter is returned without storing it again.
        /// isLetterCached is true exactly when the inner overload fetched a new letter.
        /// </summary>
        public static Element GetLetter(CorrespondenceReturnOptions correspondenceReturnOptions, FixedDocument fixedDocument, IPrintForm printForm, ITaxSystem taxSystem, IReturn returnObj, PrintFormattingOptions printFormattingOptions, string cacheKey, string printLiteCachePath)
        {
            bool isLetterCached;
            Element element = GetLetter(correspondenceReturnOptions, fixedDocument, printForm, taxSystem, returnObj, printFormattingOptions, printLiteCachePath, out isLetterCached);
            if (isLetterCached)
            {
                LFOCacheManager.CacheDocument(returnObj, cacheKey, element);
                PrintCacheManager.CacheFixedDocument(element, cacheKey);
            }
            return element;
        }

        /// <summary>
        /// With no document the letter must be fetched. Otherwise the destination decides which
        /// file to check: PDF needs OutputPDFFile in the LFO cache, while TIFF, Printer and
        /// Document Imager need OutputFile. Any other destination reuses the document unchecked.
        /// Example: "Printer" with OutputFile missing from the cache sets getLetter to true and
        /// rebuilds.
        /// </summary>
        public static Element GetLetter(CorrespondenceReturnOptions correspondenceReturnOptions, FixedDocument fixedDocument, IPrintForm pForm, ITaxSystem taxSystem, IReturn returnObj, PrintFormattingOptions printFormattingOptions, string printLiteCachePath, out bool getLetter)
        {
            getLetter = true;
            if (fixedDocument != null)
            {
                getLetter = false;
                //Check if the file exists
                switch (printFormattingOptions.PrintDestination)
                {
                    case "PDF":
                        if (string.IsNullOrEmpty(fixedDocument.OutputPDFFile) || !LFOCacheManager.DocumentExists(returnObj, fixedDocument.OutputPDFFile))
                        {
                            getLetter = true;
                        }
                        break;
                    case "TIFF":
                    case "Printer":
                    case "Document Imager":
                        if (string.IsNullOrEmpty(fixedDocument.OutputFile) || !LFOCacheManager.DocumentExists(returnObj, fixedDocument.OutputFile))
                        {
                            getLetter = true;
                        }
                        break;
                    default:
                        break;
                }
            }

            if (!getLetter)
            {
                return fixedDocument;
            }
            return GetLetterElement(correspondenceReturnOptions, fixedDocument, pForm, taxSystem, returnObj, printFormattingOptions, printLiteCachePath);
        }

        /// <summary>
        /// Fetches the letter from the correspondence service and writes it twice, as PDF and then
        /// as XPS, into printLiteCachePath. The paths are recorded on the document and each file's
        /// bytes are cached in the LFO cache. Returns null when the service gives no response or no
        /// document. A new correspondence document is created when efd is null; otherwise efd's
        /// paths are overwritten.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private static Element GetLetterElement(CorrespondenceReturnOptions correspondenceReturnOptions, FixedDocument efd, IPrintForm pForm, ITaxSystem taxSystem, IReturn returnObj, PrintFormattingOptions printFormattingOptions, string printLiteCachePath)
        {
            bool performanceLogEnabled = ConstantData.LogCorrespondceContentGenerationDurationEnabled();
            string returnIdentifierForLogging = "";

            // The large-print decision comes from the return's PrintSize and is passed on with the
            // service request.
            bool isLargePrint = FeatureSettingsManager.Instance.IsLargePrint(returnObj.PrintSize);
            Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.PrintNotificationResponse printNotificationResponse = GetLetterResponse(correspondenceReturnOptions, pForm, taxSystem, isLargePrint);
            // Share the letter guid with the statement print form
            if (printNotificationResponse == null || printNotificationResponse.Document == null)
            {
                return null;
            }
            pForm.LetterGUID = printNotificationResponse.LetterGUID;
            // Create a Temp directory for saving files
            if (!Directory.Exists(printLiteCachePath))
            {
                Directory.CreateDirectory(printLiteCachePath);
            }
            if (efd == null)
            {
                efd = new FixedDocument();
                efd.FormType = PrintFormType.Correspondence;
            }

            string cacheName = string.Empty;

            if (performanceLogEnabled)
            {
                LoggingHelper.LogTraceMessageOnly(returnIdentifierForLogging, "Before Aspose Current Memory Usage :- " + ConstantData.GetMemoryUsedByCurrentProcess());
            }

            List<SaveFormat> formats = new List<SaveFormat>();
            formats.Add(SaveFormat.Pdf);
            formats.Add(SaveFormat.Xps);
            foreach (SaveFormat saveFormat in formats)
            {
                string postfix = string.Empty;
                if (taxSystem.TaxSystemInfo.ShortCode == "K" && correspondenceReturnOptions.IsLetterMasked)
                {
                    postfix = "Masked";
                }
                // For correspondence key L in folder D on a masked K return, the files are
                // D\LMasked.Pdf and D\LMasked.Xps; the extension text comes from
                // SaveFormat.ToString.
                cacheName = Path.ChangeExtension(Path.Combine(printLiteCachePath, CacheHelper.GetCorrespondenceCacheKey(pForm)) + postfix, saveFormat.ToString());
                // An earlier file under the same name is deleted first, so the converter starts
                // from nothing.
                if (File.Exists(cacheName))
                {
                    File.Delete(cacheName);
                }
                AsposeHelper.ConvertToFormat(cacheName, printNotificationResponse.Document, saveFormat);
                switch (saveFormat)
                {
                    case SaveFormat.Pdf:
                        efd.OutputPDFFile = cacheName;
                        break;
                    case SaveFormat.Xps:
                        efd.OutputFile = cacheName;
                        break;
                    default:
                        break;
                }
                // The bytes are cached under the file's own path, which is what GetLetter later
                // checks through OutputPDFFile and OutputFile.
                using (FileStream stream = File.OpenRead(cacheName))
                {
                    byte[] bytes = new byte[stream.Length];
                    stream.Read(bytes, 0, bytes.Length);
                    stream.Close();
                    LFOCacheManager.CacheData(returnObj, cacheName, bytes);
                }
            }

            if (performanceLogEnabled)
            {
                LoggingHelper.LogTraceMessageOnly(returnIdentifierForLogging, "After Aspose  Current Memory Usage :- " + ConstantData.GetMemoryUsedByCurrentProcess());
            }
            return efd;
        }

        /// <summary>
        /// Copies form identity and formatting options onto the document; a null document or one
        /// without a Children list is left alone. Laser and statement forms also get the unit GSet,
        /// the footer control line and the overflow parent name. Statement pages are renamed with
        /// the unit prefix and given a LongMenuName, and organizer forms get their header control
        /// line.
        /// </summary>
        public static void AssignPrintFormProperities(FixedDocument fixedDoc, IPrintForm printForm,
                                                      PrintFormattingOptions printFormattingOptions,
                                                      bool facsimileView, int taxYear, IReturn ret)
        {
            if (fixedDoc != null && fixedDoc.Children != null)
            {
                fixedDoc.FormType = printForm.FormType;
                fixedDoc.FormNumber = (int)printForm.FormNumber;
                fixedDoc.Name = printForm.Name;
                fixedDoc.MenuName = printForm.MenuName;
                fixedDoc.LongMenuName = printForm.LongMenuName;
                fixedDoc.CurrentEntity = printForm.CurrentEntity;
                fixedDoc.CurrentSheet = printForm.CurrentSheet;
                //Fix for Issue 1805092
                //We are getting the Fixed Document with the Same Name , Hence changed to get the Distinct names
                fixedDoc.LaserDocumentName = GetFixedDocumentName(printForm, facsimileView);
                fixedDoc.ApplyTickMarks = printFormattingOptions.IsTickmarkonAccountantCopy;
                // BindData is the inverse of DoNotPrintData.
                fixedDoc.BindData = printFormattingOptions.DoNotPrintData ? false : true;
                fixedDoc.FacsimileForm = facsimileView;
                PrintForm tmpForm = printForm as PrintForm;
                if (tmpForm != null)
                {
                    fixedDoc.IsWPFlagreset = tmpForm.IsWPFlagResetByModForte;
                }
                // User-attached PDFs never carry a watermark.
                fixedDoc.WaterMark = printForm.FormType == PrintFormType.UserAttachedPdf ? string.Empty : printFormattingOptions.Watermark;
                if (printForm.FormType == PrintFormType.Laser || printForm.FormType == PrintFormType.Statement)
                {
                    PrintForm pForm = printForm as PrintForm;
                    fixedDoc.UnitGSet = pForm.GetUnitGSetCode();
                    if (pForm != null)
                    {
                        if (!(printFormattingOptions.DoNotPrintData)
                            && ControlLineHelper.AssignFooterControlLine(ret.SysVars._prtCTLLines, pForm.TopBottomBothLine))
                        {
                            //This takes the values from the GSet Control Line. Statements have GSet unit codes and are not in the list.
                            fixedDoc.FooterControlLine = ControlLineHelper.GetFooterControlLine(ret);
                        }
                        fixedDoc.OverflowParentFormName = pForm.OverflowParentFormName;
                        if (pForm.FormType == PrintFormType.Statement)
                        {
                            foreach (FixedPage page in fixedDoc.Children)
                            {
                                // Short unit codes get a space before the page name, longer ones
                                // none: unit "01" with page "Stmt 3" gives "01 Stmt 3", and unit
                                // "ABC" gives "ABCStmt 3".
                                string seperator = printForm.UnitCode.Length > 2 ? "" : " ";
                                page.Name = printForm.UnitCode + seperator + page.Name;
                                // The partner identifier prefix applies to K-3 forms and to forms
                                // with any K-1 statement info, and only when the parent form has a
                                // PrepareCopyOrderNumber or IsFedAttachmentForm set. Every other
                                // case sets LongMenuName to the page name alone.
                                if (pForm.IsK3Form
                                    || pForm.ListStatementInfo != null && pForm.ListStatementInfo.FindAll(si => si.IsK1Form).Count > 0)
                                {
                                    if (pForm.ParentForm != null)
                                    {
                                        //Added IsFedAttachmentForm check to get the correctfixedDoc.longmenu name for K-1 Attachments
                                        //1781559 - ModPrint V7.X reprint does not allow for K-1 Beneficiary copy selection, though preview works fine. 
                                        if (pForm.ParentForm.PrepareCopyOrderNumber > 0 || pForm.ParentForm.IsFedAttachmentForm)
                                        {
                                            if (pForm.ParentForm.PrepareCopyOrderNumber > 0 && PrintFormType.Statement == pForm.FormType
                                                && !String.IsNullOrWhiteSpace(page.Name))
                                            {
                                                // For a statement form with PrepareCopyOrderNumber
                                                // set, the number at the end of the page name picks
                                                // the matching StatementInfo index, so each page
                                                // gets the identifier of its own statement; the
                                                // index is -1 when no range matches.
                                                int statementInfoIndex = GetStatementInfoListIndex(page, pForm);
                                                page.LongMenuName = PrintFormHelper.GetPartnerIdentifier(pForm, taxYear, statementInfoIndex) + page.Name;
                                                continue;
                                            }


                                            page.LongMenuName = PrintFormHelper.GetPartnerIdentifier(pForm, taxYear) + page.Name;
                                            continue;
                                        }
                                    }
                                    page.LongMenuName = page.Name;
                                    continue;
                                }
                                page.LongMenuName = page.Name;
                            }
                        }
                    }
                }
                if (printForm.FormType == PrintFormType.Organizer)
                {
                    OrganizerPrintForm orgForm = printForm as OrganizerPrintForm;
                    if (orgForm != null)
                    {
                        fixedDoc.HeaderControlLine = orgForm.HeaderControlLine;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the StatementInfo whose range covers the number at the end of the page name. The
        /// name is split on spaces and commas, and the last token must parse as an integer: "01
        /// Stmt 7" gives 7, and with ranges 1-5 and 6-10 the result is index 1. Returns -1 for null
        /// inputs, single-token names, a non-numeric last token or no covering range.
        /// </summary>
        public static int GetStatementInfoListIndex(FixedPage fixedPage, PrintForm form)
        {
            int pageIndex = -1;
            if (fixedPage == null)
            {
                return pageIndex;
            }
            if (form == null)
            {
                return pageIndex;
            }
            if (fixedPage.Name == null)
            {
                return pageIndex;
            }

            // Split by space or comma.
            List<string> splittedName = fixedPage.Name.Split(' ', ',').ToList();
            if (splittedName.Count > 1)
            {
                int statementNum;
                if (Int32.TryParse(splittedName.Last(), out statementNum))
                {
                    pageIndex = form.ListStatementInfo.FindIndex(s => s.EndStatementNumber >= statementNum && !(s.StartStatementNumber > statementNum));
                }
            }
            return pageIndex;
        }

        /// <summary>
        /// Uses MenuName, else LongMenuName, else Name; external objects always get an empty name.
        /// Facsimile views wrap the name with the unit code and current entity, so unit "02", menu
        /// "SCH A" and entity 3 give "02SCH A3".
        /// </summary>
        public static string GetFixedDocumentName(IPrintForm pForm, bool facsimileView)
        {
            string FixedDocName = string.Empty;
            if (pForm.FormType != PrintFormType.ExternalObject)
            {
                if (!string.IsNullOrEmpty(pForm.MenuName))
                {
                    FixedDocName = pForm.MenuName;
                }
                else if (!string.IsNullOrEmpty(pForm.LongMenuName))
                {
                    FixedDocName = pForm.LongMenuName;
                }
                else
                {
                    FixedDocName = pForm.Name;
                }

                if (facsimileView)
                {
                    FixedDocName = pForm.UnitCode + FixedDocName + pForm.CurrentEntity.ToString();
                }
            }

            return FixedDocName;
        }

        private static MELRILIX.Print.FxControlLibrary.Lite.Shared.Element GetLaserFormFixedDocument(IReturn returnObject, string fileName, IPrintForm printForm, out bool facsimileView)
        {
            // The accessor depends on the form kind, so organizer forms read a different tax
            // system's meta than the return's own.
            IFormMetaAccess formMetaAccess = GetFormMetaAccess(printForm, returnObject);
            //2062369: Teamworks 24.3: TWE: Exception when previewing/Printing Mod with generic form in Mod.
            //It should go to facsimile. The printForm.UnitCode has been used in so many places, hence implemented 
            //printForm.UnitCode in GetFormMetaAccess() for further use.            
            return GetLaserFormFixedDocument(fileName, formMetaAccess, out facsimileView);
        }

        /// <summary>
        /// Loads unbound layouts from the tax system's FormMeta, with no return involved. Laser
        /// forms load their XAML with the facsimile fallback. A special DIAGS form gets a document
        /// holding only the diagnostics background page, and other special forms get an empty
        /// document. Correspondence and all other types return null.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static MELRILIX.Print.FxControlLibrary.Lite.Shared.Element GetLaserFormFixedDocumentForLiteFileDownload(IPrintForm printForm, ITaxSystem taxSystem, out bool facsimileView)
        {
            MELRILIX.Print.FxControlLibrary.Lite.Shared.Element element = null;
            facsimileView = false;
            //Medium 1732712: Source Files Corrupt While Filing From Preparation to Efile Status of Rejected.
            //Since this was the cause of missing PDF files on Reprint, continue to use this. GetFormMetaAccess
            //uses ReturnInfoGUID which seems to be another issue with Reprint, that the wrong Return is looked up.
            IFormMetaAccess formMetaAccess = (IFormMetaAccess)taxSystem.TaxSystemInfo.GetNamedProperty("FormMeta");
            switch (printForm.FormType)
            {
                case PrintFormType.Laser:
                    element = GetLaserFormFixedDocument(printForm.Name, formMetaAccess, out facsimileView);
                    break;
                case PrintFormType.Special:
                    FixedDocument specialFixedDocument = new FixedDocument();
                    FixedPage diagsPage = null;
                    if (printForm.Name.ToUpper().Equals("DIAGS"))
                    {
                        //These Pages contains the portion for Background of Diagnostic Messages.
                        diagsPage = ReportingHelper.GetFixedPage("SPL_000095.XAML", formMetaAccess);
                        specialFixedDocument.Children.Add(diagsPage);
                    }
                    element = specialFixedDocument;
                    break;
                case PrintFormType.Correspondence:
                    break;
                default:
                    break;
            }
            return element;
        }


        /// <summary>
        /// Reads &lt;name&gt;.xaml from the laser meta and converts it to a lite Element. Only an
        /// exception triggers the fallback to F&lt;name&gt;.xaml from the facsimile meta, which
        /// also sets facsimileView; a null laser stream returns null without trying the facsimile.
        /// Example: "ABC" tries ABC.xaml and then FABC.xaml.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        public static MELRILIX.Print.FxControlLibrary.Lite.Shared.Element GetLaserFormFixedDocument(String fileName, IFormMetaAccess formMetaAccess, out bool facsimileView)
        {
            facsimileView = false;
            MELRILIX.Print.FxControlLibrary.Lite.Shared.Element fixedDoc = null;
            Stream fileReader;
            try
            {
                fileReader = formMetaAccess.GetMeta(Path.ChangeExtension(fileName, "xaml"), FormMetaTypeEnum.Laser);
                if (fileReader != null)
                {
                    XamlToLiteModelExtractor extractor = new XamlToLiteModelExtractor(fileReader);
                    fixedDoc = extractor.Read();
                    extractor.Dispose();
                }
            }
            catch (Exception e)
            {
                Tax.Library.Shared.LogHelper.LogWarning("GetLaserFormFixedDocument Laser exception for " + fileName, e);

                try
                {
                    fileReader = formMetaAccess.GetMeta(Path.ChangeExtension("F" + fileName, "xaml"), FormMetaTypeEnum.Facsimile);
                    if (fileReader != null)
                    {
                        facsimileView = true;
                        XamlToLiteModelExtractor extractor = new XamlToLiteModelExtractor(fileReader);
                        fixedDoc = extractor.Read();
                        extractor.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // A second failure is logged and the result is null, so failures here end as a
                    // null document rather than an exception.
                    Tax.Library.Shared.LogHelper.LogWarning("GetLaserFormFixedDocument Facsimile exception for " + fileName, ex);
                    fixedDoc = null;
                }
            }
            return fixedDoc;
        }

        /// <summary>
        /// Organizer forms read their meta from a separate organizer tax system that has the same
        /// country, the return type from GetOrganizerReturnType and the year from GetTaxYearRight.
        /// Other forms use the FormMeta of the return's own tax system. A null return gives null.
        /// </summary>
        private static IFormMetaAccess GetFormMetaAccess(IPrintForm pForm, IReturn taxReturn)
        {
            IFormMetaAccess FormMetaAccess = null;
            if (taxReturn != null)
            {
                if (pForm is OrganizerPrintForm)
                {
                    string orgRetType = GetOrganizerReturnType(taxReturn.ReturnInfo.TaxSystemInfo.ShortCode);
                    //2062369: Teamworks 24.3: TWE: Exception when previewing/Printing Mod with generic form in Mod.
                    //While generic form is there the taxSystem uses the reutrnInfoGUID from the return object to get the 
                    //TaxSystemInfo. This is to resove the above exception XLF has been used instead of ModGentax. (Done 
                    //later by calling  GetFromMeta() which changes all Organizer wont be hiting exception.)
                    FormMetaAccess = (IFormMetaAccess)TaxSysProvider.GetTaxSystem(GetTaxYearRight(taxReturn.GetTaxSystem()), taxReturn.ReturnInfo.TaxSystemInfo.Country, orgRetType).TaxSystemInfo.GetNamedProperty("FormMeta");
                }
                else
                {
                    FormMetaAccess = (IFormMetaAccess)taxReturn.ReturnInfo.TaxSystemInfo.GetNamedProperty("FormMeta");
                }
            }
            return FormMetaAccess;
        }

        private static string GetOrganizerReturnType(string returnType)
        {
            string orgType = returnType;
            switch (returnType)
            {
                case "I":
                    orgType = "O";
                    break;
                case "F":
                    orgType = "G";
                    break;
                default:
                    break;
            }
            return orgType;
        }

        /// <summary>
        /// True only for O and G, the two codes GetOrganizerReturnType produces.
        /// </summary>
        private static bool IsOrganizerReturnType(string returnType)
        {
            switch (returnType)
            {
                case "O":
                case "G":
                    return true;
                default:
                    return false;
            }
        }

        private static int GetTaxYearRight(ITaxSystem taxSystem)
        {
            return IsOrganizerReturnType(taxSystem.TaxSystemInfo.ShortCode) ? taxSystem.TaxSystemInfo.Year : taxSystem.TaxSystemInfo.Year + 1;
        }

        /// <summary>
        /// Loads a layout by name with no print form, so the return's own FormMeta is used. It
        /// keeps only page pageNo, counted from 1, and nulls the others without changing the count:
        /// three pages with pageNo 2 give null, page 2, null. A pageNo above the page count returns
        /// every page, and a pageNo of 0 or less nulls them all.
        /// </summary>
        public static FxControlLibrary.Lite.Shared.Element GetPageFromFixedDoc(IReturn iReturn, String fileName, string formUnit, int pageNo, bool IsPreview)
        {
            bool facsimileView;
            FixedDocument fixedDocument = GetLaserFormFixedDocument(iReturn, fileName, null, out facsimileView) as FixedDocument;
            if (fixedDocument != null)
            {
                fixedDocument.FormUnit = formUnit;
            }
            if (fixedDocument != null && fixedDocument.Children.Count >= pageNo)
            {
                for (int i = 0; i < fixedDocument.Children.Count; i++)
                {
                    if (i != pageNo - 1)
                    {
                        fixedDocument.Children[i] = null;
                    }
                }
            }

            return fixedDocument;
        }

        /// <summary>
        /// Builds the report behind a special form, chosen by the form's name; an unmatched name
        /// returns null. Most name checks ignore case, but TRANS, the ALTFILE prefix and PDFCOPY
        /// are matched case-sensitively. Most builders are disposed once their element has been
        /// taken.
        /// </summary>
        private static Element GetSpecialFormFixedDocument(IReturn returnObject, PrintForm printForm, PrintFormattingOptions printFormattingOptions)
        {
            Element element = null;
            if (printForm.Name.ToUpper().Equals("DIAGS"))
            {
                DiagTableEntryCollection diagCollection = DiagnosticHelper.GetDiagCollection(returnObject);
                //If IUI has diagnostics then only create the fixedDocument
                if (diagCollection != null && diagCollection.Count > 0)
                {
                    using (DiagnosticBuilder diagsBuilder = new DiagnosticBuilder(returnObject.ReturnInfo.TaxSystemInfo.Year, returnObject.ReturnInfo.TaxSystemInfo.Country, returnObject.ReturnInfo.TaxSystemInfo.ShortCode, returnObject, printFormattingOptions.DiagnosticsPrintFormatFilter))
                    {
                        if (returnObject.SysVars._wsViewActive > 0)
                        {
                            diagsBuilder.PrepareParagraphs(diagCollection, 3, DiagViewReferenceType.Webpage, printFormattingOptions.IsMasked);
                        }
                        else
                        {
                            diagsBuilder.PrepareParagraphs(diagCollection, 3, DiagViewReferenceType.Form, printFormattingOptions.IsMasked);
                        }
                        element = diagsBuilder.GetFxFixedDocument();
                    }
                }
            }
            else if (printForm.Name.Equals("TRANS"))
            {
                TransmittalMap tmCollection = TransmittalHelper.GetTransmittalCollection(returnObject);
                ITaxSystemInfo taxSystemInfo = returnObject.ReturnInfo.TaxSystemInfo;
                DocumentBuilder transmitalBuilder = null;
                try
                {
                    if (tmCollection != null && tmCollection.Count > 0)
                    {
                        TransmittalData data;
                        // The transmittal map is keyed by the form's SpecialFormType, and each
                        // type has its own builder. A type with no entry or no builder case yields
                        // null, and the finally disposes whichever builder was created.
                        if (tmCollection.TryGetValue(printForm.SpecialFormType, out data))
                        {
                            switch (printForm.SpecialFormType)
                            {
                                case SpecialFormType.ExtraReport:
                                    transmitalBuilder = new ExtraReportBuilder(taxSystemInfo.Year, taxSystemInfo.Country, taxSystemInfo.ShortCode, data.Entries);
                                    transmitalBuilder.PrepareReport(returnObject);
                                    element = transmitalBuilder.GetFxFixedDocument();
                                    break;
                                case SpecialFormType.FederalElectionTransmittal:
                                    transmitalBuilder = new FederalElectionTransmitalBuilder(taxSystemInfo.Year, taxSystemInfo.Country, taxSystemInfo.ShortCode, data.Entries, printFormattingOptions.IsMasked);
                                    transmitalBuilder.PrepareReport(returnObject);
                                    element = transmitalBuilder.GetFxFixedDocument();
                                    break;
                                case SpecialFormType.IncomeReportTransmittal:
                                    transmitalBuilder = new IncomeReportTransmitalBuilder(taxSystemInfo.Year, taxSystemInfo.Country, taxSystemInfo.ShortCode, data.Entries);
                                    transmitalBuilder.PrepareReport(returnObject);
                                    element = transmitalBuilder.GetFxFixedDocument();
                                    break;
                                case SpecialFormType.TransmittalInstructions:
                                    transmitalBuilder = new StdFilingInstructionsBuilder(taxSystemInfo.Year, taxSystemInfo.Country, taxSystemInfo.ShortCode, data.Entries);
                                    transmitalBuilder.PrepareReport(returnObject);
                                    element = transmitalBuilder.GetFxFixedDocument();
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                finally
                {
                    if (transmitalBuilder != null)
                    {
                        transmitalBuilder.Dispose();
                    }
                }
            }
            else if (printForm.Name.ToUpper().Equals("DEDPRINT"))
            {
                using (DataEntryDocument ededPrint = new DataEntryDocument(returnObject, printFormattingOptions.IsMasked))
                {
                    element = ededPrint.GetFxDataEntryDocument();
                }
            }
            else if (printForm.Name.ToUpper().StartsWith("COPY") || printForm.Name.StartsWith("ALTFILE") || string.CompareOrdinal(printForm.Name, "PDFCOPY") == 0)
            {
                // Names starting with COPY in any case, names starting with ALTFILE, and exactly
                // PDFCOPY all produce a cover sheet titled with the form's menu name.
                element = PrepareCoverSheet(returnObject, printForm.MenuName);
            }
            else if (printForm.Name.ToUpper().Equals("OVRIDE"))
            {
                using (OverridesBuilder overridesBuilder = new OverridesBuilder(returnObject))
                {
                    element = overridesBuilder.GetOverrideFxSummaryReport();
                }
            }
            else if (printForm.Name.ToUpper().Equals("WINPDIAG"))
            {
                using (WorkSheetInputOverridesBuilder wsBuilder = new WorkSheetInputOverridesBuilder(returnObject))
                {
                    element = wsBuilder.GetInteractiveInputOverrideReport();
                }
            }
            else if (printForm.Name.ToUpper().Equals("ESTIMATE"))
            {
                using (EstimateReportBuilder estimationReportBuilder = new EstimateReportBuilder(returnObject))
                {
                    element = estimationReportBuilder.GetFieldEstimateReportFxDocument();
                }
            }
            else if (printForm.Name.ToUpper().Equals("LISTNOTE"))
            {
                ListNoteReportManager noteReport = new ListNoteReportManager(returnObject);
                element = noteReport.GetListNoteReport(); 
            }
            else if (printForm.Name.ToUpper().Equals("CTOTALS"))
            {
                using (HashTotalsBuilder hashTotalBuilder = new HashTotalsBuilder(returnObject))
                {
                    element = hashTotalBuilder.GetFxHashTotalReport();
                }
            }
            else if (printForm.Name.ToUpper().Equals("CINVOICE"))
            {
                using (BillingManager invoiceBuilder = new BillingManager(returnObject, false))
                {
                    element = invoiceBuilder.GetFxBillingReport();
                    // Setting TopBottomBothLine to "N" on the form changes what GetCachedElement
                    // later passes to AssignFooterControlLine for this form.
                    printForm.TopBottomBothLine = "N";
                }
            }
            else if (printForm.Name.ToUpper().Equals("MEMOBILL"))
            {
                using (BillingManager memoBillBuilder = new BillingManager(returnObject, true))
                {
                    element = memoBillBuilder.GetFxMemoBillReport();
                    printForm.TopBottomBothLine = "N";
                }
            }
            else if (printForm.Name.ToUpper().Equals("REVTICKM"))
            {
                using (ReversedTickMarksBuilder reverseTickMarBuilder = new ReversedTickMarksBuilder(returnObject))
                {
                    element = reverseTickMarBuilder.GetFxReversedTickMarksReport();
                }
            }
            return element;
        }

        /// <summary>
        /// Resolves a watermark setting to its display text. The empty GUID string, in any case,
        /// means none. Otherwise the upper-cased value is looked up in the cached watermark table
        /// and replaced by its text when found; an unknown value is used as the text itself. A
        /// result of exactly "No Watermark" also means none, so null, empty, the empty GUID and "No
        /// Watermark" all return an empty string.
        /// </summary>
        public static string PopulateWaterMark(string waterMark)
        {
            string waterMarkText = string.Empty;
            // 1915379: Goldmember: 23.10 | Cannot correct the error caused by: Cannot locate resource 'df7a52e7-d151-4add-9f16-3acde4b2e82b'. Mod forte cannot be used to print return.
            if (string.Compare(waterMark, Guid.Empty.ToString(), true) == 0)
            {
                return waterMarkText;
            }
            if (!string.IsNullOrEmpty(waterMark))
            {
                IDictionary<string, string> watermarks = WatermarkHelper.GetWaterMarksFromCache();
                if (watermarks.ContainsKey(waterMark.ToUpper()))
                {
                    waterMarkText = watermarks[waterMark.ToUpper()];
                }
                else
                {
                    waterMarkText = waterMark;
                }
            }
            if (!string.IsNullOrEmpty(waterMarkText) && waterMarkText == "No Watermark")
            {
                waterMarkText = "";
            }
            return waterMarkText;
        }

        /// <summary>
        /// This function returns the cover sheet that needs to be placed before the container.
        /// </summary>
        /// <param name="returnObject">Return being printed.</param>
        /// <param name="coverSheetTitle">Cover sheet title.</param>
        /// <returns>FixedDocument for the cover sheet.</returns>
        public static FixedDocument PrepareCoverSheet(IReturn returnObject, string coverSheetTitle)
        {
            // Builds a one-page document from the SPL_000481.XAML laser mask page and centers the
            // title across the full page width. The font entry is added only if it is missing, so
            // an already registered entry is kept. On any failure the partial document is disposed
            // and the exception is rethrown.
            FixedDocument fixedDocument = null;

            try
            {
                fixedDocument = new FixedDocument();
                FixedPage fixedPage = ReportingHelper.GetFxLaserMaskXAML(returnObject, "SPL_000481.XAML");
                fixedPage.Width = FixedPageSettings.PageWidth;
                fixedPage.Height = FixedPageSettings.PageHeight;
                TextBlock textBlock = new TextBlock();
                textBlock.Text = coverSheetTitle;
                textBlock.HorizontalAlignment = "Center";
                textBlock.Width = FixedPageSettings.PageWidth;
                textBlock.Height = 352;
                textBlock.FontType = "MELRILIXCourier10";
                textBlock.CustomFontSize = 13;
                textBlock.Top = 352;

                //2131383: 22.40: E-Billing: Coverletter:  Print extension is not printing.
                //Removed the suffix of the fontType as it is causing the E-Billing coverletter cannot be printed.
                if (!fixedPage.Fonts.ContainsKey("MELRILIXCourier10"))
                {
                    fixedPage.Fonts.Add("MELRILIXCourier10", "");
                }

                fixedPage.Children.Add(textBlock);
                fixedDocument.Children.Add(fixedPage);
            }
            catch (Exception)
            {
                if (fixedDocument != null)
                {
                    fixedDocument.Dispose();
                }
                throw;
            }

            return fixedDocument;
        }

        /// <summary>
        /// Writes the caution text on every page through the writer; a null document or one with no
        /// pages is skipped.
        /// </summary>
        public static void AddCautionMessage(ILiteModelWriterBase liteModelWriterBase, FixedDocument fd, string coverSheetCautionMessage)
        {
            if (fd != null && fd.Children.Count > 0)
            {
                foreach (Element element in fd.Children)
                {
                    FixedPage fixedPage = element as FixedPage;
                    CreateCautionMessageCanvas(liteModelWriterBase, fixedPage, coverSheetCautionMessage);
                }
            }
        }

        /// <summary>
        /// Splits the message on line feeds and writes each line as its own left-aligned text
        /// block, 100 units narrower than the page. Lines start at top 50 and step down by 10.5, so
        /// three lines land at 50, 60.5 and 71. A "\r\n" break leaves the "\r" at the end of the
        /// preceding line's text.
        /// </summary>
        private static void CreateCautionMessageCanvas(ILiteModelWriterBase liteModelWriterBase, FixedPage fixedPage, string cautionMessage)
        {
            string[] cautionMessages = cautionMessage.Split('\n');
            double dispLine = 10.5;
            double dispPoint = 50;
            foreach (string messages in cautionMessages)
            {
                MELRILIX.Print.FxControlLibrary.Lite.Model.TextBlock textblock = new MELRILIX.Print.FxControlLibrary.Lite.Model.TextBlock();
                textblock.CustomFontSize = 10;
                textblock.FontType = "MELRILIXCourier10";
                textblock.Width = fixedPage.Width - 100d;
                textblock.Text = messages;
                textblock.HorizontalAlignment = "Left";
                textblock.Left = 0;
                textblock.Top = dispPoint;
                liteModelWriterBase.ProcessTextBlock(null, textblock, fixedPage.ProcessedElements);
                dispPoint = dispLine + dispPoint;
            }
        }

        /// <summary>
        /// Never throws: a failure is logged under "_" plus the form's long menu name and null is
        /// returned, which GetLetterElement treats as no letter.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        private static Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.PrintNotificationResponse GetLetterResponse(CorrespondenceReturnOptions correspondenceReturnOptions, IPrintForm pForm, ITaxSystem taxSystem, bool isLargePrint)
        {
            bool useAspose = Util.UseAspose();
            Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.PrintNotificationResponse printNotificationResponse = null;
            try
            {
                printNotificationResponse = GetCMResponse(correspondenceReturnOptions, taxSystem, pForm, useAspose, isLargePrint);
            }
            catch (Exception exp)
            {
                string logIdentifier = string.Empty;
                if (pForm != null)
                {
                    logIdentifier = logIdentifier + "_" + pForm.LongMenuName;
                }
                LoggingHelper.LogException(exp, logIdentifier);
            }            
            return printNotificationResponse;
        }

        /// <summary>
        /// Builds the service request. PrintForm letters go as Mod_Form, with the short code
        /// translated by CorrespondenceHelper.GetTaxSystemNumber and the tax year unchanged. Other
        /// forms go as Mod_Organizer, with O sent as "1040", G as "1041" and other codes unchanged,
        /// and the year reduced by one, so 2025 is sent as 2024. The long menu name becomes the
        /// logging identifier used while polling.
        /// </summary>
        private static Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.PrintNotificationResponse GetCMResponse(CorrespondenceReturnOptions correspondenceReturnOptions, ITaxSystem taxSystem, IPrintForm pForm, bool useAspose, bool isLargePrint)
        {
            string longMenuName = pForm.LongMenuName;
            int taxYear = taxSystem.TaxSystemInfo.Year;
            string taxsytemShortCode = taxSystem.TaxSystemInfo.ShortCode;
            Guid returnID = correspondenceReturnOptions.returnID;
            Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.CallerType callerType;
            if (pForm is PrintForm)
            {
                callerType = Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.CallerType.Mod_Form;
                taxsytemShortCode = CorrespondenceHelper.GetTaxSystemNumber(taxsytemShortCode);
            }
            else
            {
                callerType = Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.CallerType.Mod_Organizer;
                if (taxsytemShortCode == "O")
                {
                    taxsytemShortCode = "1040";
                }
                else if (taxsytemShortCode == "G")
                {
                    taxsytemShortCode = "1041";
                }
                taxYear -= 1;
            }
            Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.ReturnInfo returnInfo = new Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.ReturnInfo()
            {
                ReturnIdentifier = returnID,
                CallerType = callerType,
                TaxYear = taxYear,
                TaxSystem = taxsytemShortCode,
                UseAspose = useAspose,
                IsInternalMenuEnabled = correspondenceReturnOptions.SysVarsIsInternalMode,
                IsMaskedLetter = correspondenceReturnOptions.IsLetterMasked
            };
            return GetCachedLetterWithRetry(pForm, returnInfo, Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.LetterFormat.Xaml, longMenuName, isLargePrint);
        }

        /// <summary>
        /// Polls the service until the letter is Printed, an ErrorDocument arrives, the timeout
        /// passes, CancelOperation is set or a request throws. The defaults are three tries per
        /// interval, intervals of 100, 1000 and 60000 ms and a 45-minute timeout, each overridable
        /// from appSettings. The last response is returned: null after an early cancel or a failed
        /// first request, or still Pending after a timeout.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        private static Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.PrintNotificationResponse GetCachedLetterWithRetry(IPrintForm pForm, Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.ReturnInfo returnInfo, Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.LetterFormat letterFormat, string returnIdentifierForLogging, bool isLargePrint)
        {
            Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.PrintNotificationResponse printNotificationResponse = null;
            bool logCorrespondenceContentGenerationDurationEnabled = ConstantData.LogCorrespondceContentGenerationDurationEnabled();
            Stopwatch sw = null;
            if (logCorrespondenceContentGenerationDurationEnabled)
            {
                sw = new Stopwatch();
                sw.Start();
                LoggingHelper.LogTraceMessageOnly(returnIdentifierForLogging, "GetCMResponse Start - Current Memory Usage :- " + ConstantData.GetMemoryUsedByCurrentProcess());
            }
            
            int maxRetriesPerRequest = 3;
            string[] pollingInterval = new string[] { "100", "1000", "60000" };
            int timeOutMins = 45;
            if(ConfigurationManager.AppSettings["CorrespondencePollingInterval"]!=null)
            {
                // CorrespondencePollingInterval is a semicolon-separated list of milliseconds, so
                // "200;2000" gives two steps. The first entry is parsed before polling and later
                // entries when polling reaches them. Entries, retry count and timeout must all
                // parse as integers, or Convert throws.
                pollingInterval = ConfigurationManager.AppSettings["CorrespondencePollingInterval"].Split(';');
            }
            
            if(ConfigurationManager.AppSettings["CorrespondenceMaxRetry"]!= null)
            {
                maxRetriesPerRequest = Convert.ToInt32(ConfigurationManager.AppSettings["CorrespondenceMaxRetry"]);
            }

            if (ConfigurationManager.AppSettings["CorrespondenceRetryTimeOutInMins"] != null)
            {
                timeOutMins = Convert.ToInt32(ConfigurationManager.AppSettings["CorrespondenceRetryTimeOutInMins"]);
            }

            int intervalsCount = pollingInterval.Length;

            int pollingIntervalIndex = 0;

            int retriesPerInterval = 0;

            int pollingIntervalInMs = Convert.ToInt32(pollingInterval[0]);

            bool pollingStatus = true;

            // The timeout clock starts before the first request and covers all intervals together.
            DateTime dtPollingInterval = DateTime.Now;

            do
            {
                try
                {
                    if (CancelOperation) // 1251338: Release verification for Connected K-1's with Correspondence Manager messes agency sample returns
                    {
                        pollingStatus = false;
                        break;
                    }
                    retriesPerInterval++;
                    if (logCorrespondenceContentGenerationDurationEnabled)
                    {
                        LoggingHelper.LogTraceMessageOnly(returnIdentifierForLogging, "Get Letter <" + pollingIntervalIndex + "> time Retry Count:<" + retriesPerInterval + "> Interval:<" + pollingIntervalInMs + ">");
                    }
                    if (pForm is PrintForm)
                    {
                        printNotificationResponse = CorrespondenceHelper.GetCachedLetterForPrint(returnInfo, pForm.LetterTemplateGUID,
                            (pForm as PrintForm).TaxUnit, letterFormat, pForm.Name, isLargePrint);
                    }
                    else if (pForm is OrganizerPrintForm)
                    {
                        printNotificationResponse = CorrespondenceHelper.GetCachedLetterForPrint(returnInfo, pForm.LetterTemplateGUID,
                           (pForm as OrganizerPrintForm).TaxUnit, letterFormat, pForm.Name, isLargePrint);
                    }
                    else
                    {
                        printNotificationResponse = CorrespondenceHelper.GetCachedLetterForPrint(returnInfo, pForm.LetterTemplateGUID,
                          pForm.UnitCode, letterFormat, pForm.Name, isLargePrint);
                    }
                }
                catch (Exception exp)
                {
                    LoggingHelper.LogException(exp, returnIdentifierForLogging);
                    break;
                }
                // The timeout test comes before the Pending test, so a letter still pending past
                // the limit ends polling and is returned as it is. A response of any other type
                // within the limit leaves pollingStatus true and is requested again at once,
                // without sleeping.
                if (printNotificationResponse.DocumentType == Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.DocumentTypes.Printed)
                {
                    pollingStatus = false;
                }
                else if (Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.DocumentTypes.ErrorDocument == printNotificationResponse.DocumentType)
                {
                    pollingStatus = false;
                    LoggingHelper.LogException(new Exception("Error Document"), returnIdentifierForLogging);
                }
                else if (DateTime.Now.Subtract(dtPollingInterval).TotalMinutes > timeOutMins)
                {
                    pollingStatus = false;
                }
                else if (Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.DocumentTypes.Pending == printNotificationResponse.DocumentType)
                {
                    // With the defaults the waits are 100 ms three times, then 1000 ms three
                    // times, then 60000 ms on every later pass. Once the index passes the last
                    // interval, neither the wait nor the retry count is reset, so the last value
                    // stays in use until the timeout.
                    Thread.Sleep(pollingIntervalInMs);
                    if (retriesPerInterval >= maxRetriesPerRequest)
                    {
                        pollingIntervalIndex++;
                        if (pollingIntervalIndex < intervalsCount)
                        {
                            pollingIntervalInMs = Convert.ToInt32(pollingInterval[pollingIntervalIndex]);
                            retriesPerInterval = 0;
                        }

                    }
                    pollingStatus = true;
                }
            } while (pollingStatus);

            // Every exit from the loop resets the flag, so a cancel request affects only the
            // polling that sees it.
            CancelOperation = false; // 1251338: Release verification for Connected K-1's with Correspondence Manager messes agency sample returns

            if (logCorrespondenceContentGenerationDurationEnabled)
            {
                sw.Stop();
                LoggingHelper.LogTraceMessageOnly(returnIdentifierForLogging, "Time taken to get the letter :- " + (sw.ElapsedMilliseconds / 1000.0).ToString() + " Seconds");
                LoggingHelper.LogTraceMessageOnly(returnIdentifierForLogging, "GetCMResponse End - Current Memory Usage :- " + ConstantData.GetMemoryUsedByCurrentProcess());
            }
            return printNotificationResponse;
        }

        /// <summary>
        /// Lays out a WPF FixedPage at its own size, or at the default page size for any dimension
        /// that is not positive, and wraps it in a ContainerVisual. Landscape pages rendered as
        /// bitmaps are turned upright. Vector output instead sets the print ticket's orientation,
        /// and for XPS also its media size.
        /// </summary>
        public static ContainerVisual CreateVisual(System.Windows.Documents.FixedPage fixedPage, System.Printing.PrintTicket printTicket, bool isXpsDocument, bool renderAsBitmap)
        {
            double pageWidth = FixedPageSettings.PageWidth;
            double pageHeight = FixedPageSettings.PageHeight;
            if (fixedPage.Width > 0)
            {
                pageWidth = fixedPage.Width;
            }
            if (fixedPage.Height > 0)
            {
                pageHeight = fixedPage.Height;
            }

            // Set the size of the FixedPage to a fixed size
            Size printPageSize = new Size(pageWidth, pageHeight);
            fixedPage.Measure(printPageSize);

            // If the page is landscape and rendered as bitmap, shift the position before rotating
            Point positionPage = (renderAsBitmap && (pageWidth > pageHeight)) ? new Point((pageWidth * -1), 0) : new Point(0, 0);

            fixedPage.Arrange(new Rect(positionPage, printPageSize));
            fixedPage.UpdateLayout();

            ContainerVisual page = new ContainerVisual();
            page.Children.Add(fixedPage);

            if (renderAsBitmap && pageWidth > pageHeight)
            {
                page.Transform = new RotateTransform(-90);
            }

            if (!renderAsBitmap)
            {
                if (printTicket != null)
                {
                    // Orientation follows the page's own proportions, and a square page counts as
                    // portrait.
                    printTicket.PageOrientation = pageWidth > pageHeight ? PageOrientation.Landscape : PageOrientation.Portrait;
                    if (isXpsDocument)
                    {
                        printTicket.PageMediaSize = new PageMediaSize(pageWidth, pageHeight);
                    }
                }
            }

            return page;
        }

        //Remove all the duplicates as Preparer copy will be used
        public static List<IPrintForm> GetUniquePreparerCopyPrintFormsList(List<IPrintForm> printFormsList)
        {
            // Every entry is cast to PrintForm, so any other IPrintForm type throws
            // InvalidCastException. A form is kept when its issue statement type is neither Review
            // nor Organizer and at least one of its accountant, government, client or K1 copy
            // order numbers is above zero. Order is preserved and equal entries are not merged.
            return printFormsList.ConvertAll(printForm => (PrintForm)printForm)
                                 .FindAll(printForm => printForm.FormIssueStmtType != IssueStatementType.Review
                                                       && printForm.FormIssueStmtType != IssueStatementType.Organizer
                                                       && (printForm.AccountantCopyOrderNumber > 0
                                                            || printForm.GovernmentCopyOrderNumber > 0
                                                            || printForm.ClientCopyOrderNumber > 0
                                                            || printForm.K1CopyOrderNumber > 0)
                                 ).ConvertAll(printForm => (IPrintForm)printForm);
        }

        /// <summary>
        /// Each named copy type maps to its text; any other CopyTypeOptions value returns an empty
        /// string.
        /// </summary>
        public static string GetCopyTypeName(CopyTypeOptions copyType)
        {

            switch (copyType)
            {
                case CopyTypeOptions.Accountant:
                    return "Accountant";
                case CopyTypeOptions.Government:
                    return "Government";
                case CopyTypeOptions.Client:
                    return "Client";
                //Case #11643187 - Deselected Schedule B print form is added to Print options 
                case CopyTypeOptions.K1P:
                    return "K1P";
                //1352149: Goldfinger 22.30 - ASACTUAL: System stops responding when clicking on “Print Settings” when new copy types are added on “Set Standard Copies”
                case CopyTypeOptions.Prepared:
                    return "Prepared";
                default:
                    return string.Empty;

            }
        }

        /// <summary>
        /// Builds a cache file path as basePath plus the hashed form name plus ".lite". basePath is
        /// joined without a separator, so it must already end with one. The name depends on the
        /// diagnostics filter, DoNotPrintData, whether the short code is F, and the mask, tick-mark
        /// and K1 copy flags. The K1 flag comes from IsK1CopyType when set, else from CopyType
        /// being K1P. A null return throws ArgumentNullException.
        /// </summary>
        public static string GetPrintLiteCacheKey(string basePath, IPrintForm printForm, PrintFormattingOptions formatOpt, IReturn iReturn, bool forLaserMask = false, bool isTickMark = false, bool IsK1CopyType = false)
        {
            if (iReturn == null)
            {
                throw new ArgumentNullException("iReturn");
            }
            ITaxSystemInfo tsInfo = iReturn.GetTaxSystem().TaxSystemInfo;
            bool checkK1 = tsInfo != null && tsInfo.ShortCode != null && tsInfo.ShortCode.Equals("F");
            string sgnOffOptString = formatOpt.DiagnosticsPrintFormatFilter.ToString();
            //1352149: Goldfinger 22.30 - ASACTUAL: System stops responding when clicking on “Print Settings” when new copy types are added on “Set Standard Copies”
            //The K1 types are handled at GetUniquePrintFormName().
            string tmpFormName = GetUniquePrintFormName(printForm, formatOpt.DoNotPrintData, checkK1, sgnOffOptString, forLaserMask, isTickMark, IsK1CopyType ? IsK1CopyType : formatOpt.CopyType == CopyTypeOptions.K1P);
            return basePath + tmpFormName + ".lite";
        }

        /// <summary>
        /// Correspondence forms, and user-attached PDFs with full attach info, return unhashed
        /// names. Everything else is joined into one string and hashed: a laser form F1 at entity
        /// 2, sheet 0, unit GSet G and unit 05 gives "F1_2_0_G_05". hasData receives the caller's
        /// DoNotPrintData, so "NoData" is appended when that flag is false; "TickMark" is appended
        /// when isTickMark is set.
        /// </summary>
        private static string GetUniquePrintFormName(IPrintForm printForm, bool hasData, bool checkK1, string sgnOffOptString, bool forLaserMask = false, bool isTickMark = false, bool isK1CopyType = false)
        {
            if (printForm.FormType == PrintFormType.Correspondence)
            {
                return CacheHelper.GetCorrespondenceCacheKey(printForm);
            }

            if (printForm.FormType == PrintFormType.UserAttachedPdf)
            {
                PrintForm pForm = printForm as PrintForm;
                if (pForm != null && pForm.UserAttachedPdfInfo != null
                    && !string.IsNullOrWhiteSpace(pForm.UserAttachedPdfInfo.AttachId)
                    && !string.IsNullOrWhiteSpace(pForm.UserAttachedPdfInfo.PdfFileName))
                {
                    return UserAttachPdfHelper.SanitzeAttachId(pForm.UserAttachedPdfInfo.AttachId) + pForm.UserAttachedPdfInfo.PdfFileName;
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(printForm.Name);

            //Applies only to Diags for Sgn Off be Accountant preferrence
            if (string.CompareOrdinal(printForm.Name, "DIAGS") == 0)
            {
                sb.Append(sgnOffOptString);
            }

            // Laser masks hash only the name, plus the diagnostics filter for DIAGS, so one mask
            // entry serves every entity, sheet and unit of the form.
            if (forLaserMask && printForm.FormType == PrintFormType.Laser)
            {
                return HashUtility.CreateHash(sb.ToString());
            }

            sb.Append("_");
            sb.Append(printForm.CurrentEntity);
            sb.Append("_");
            sb.Append(printForm.CurrentSheet);

            //Special and user attached PDF forms have additional info to distinguish the form
            if (printForm.FormType == PrintFormType.Special || printForm.FormType == PrintFormType.UserAttachedPdf)
            {
                //Append Long Menu Name
                sb.Append("_");
                sb.Append(printForm.LongMenuName);
            }

            PrintForm pf = printForm as PrintForm;

            if (pf != null)
            {
                //If the form is K-3 show info in the printform name.
                if (!string.IsNullOrEmpty(pf.OverflowParentFormName))
                {
                    sb.Append("_");
                    sb.Append(pf.OverflowParentFormName);
                }

                //Add Unit and Unit GSet
                if (!string.IsNullOrEmpty(pf.UnitGSet))
                {
                    sb.Append("_");
                    sb.Append(pf.UnitGSet);
                }

                if (!string.IsNullOrEmpty(pf.UnitCode))
                {
                    sb.Append("_");
                    sb.Append(pf.UnitCode);
                }

                //K3Forms and 1040 returns K-1s retain the Partner Id. Only for these two, we add the Partner Id
                if (checkK1 || pf.IsK3Form)
                {
                    if (!string.IsNullOrEmpty(pf.PartnerID))
                    {
                        sb.Append("_");
                        sb.Append(pf.PartnerID);
                    }
                }
                if (checkK1)
                {
                    if (!string.IsNullOrEmpty(pf.LongMenuName))
                    {
                        sb.Append("_");
                        sb.Append(pf.LongMenuName);
                    }
                }

                //Estimate diary sheets are to be printed per schedule. As long as only one schedule code is selected amongst the 
                //collections of schedules ScheduleCodes, PartnerIDs, LaserPages the code is as below.
                if (pf.LaserPages != null && pf.LaserPages.Count == 1 && pf.PrintCategories.Contains("EST"))
                {
                    // Estimate-category forms with exactly one laser page add that page's voucher,
                    // giving one cache entry per voucher.
                    sb.Append("_");
                    sb.Append(pf.LaserPages[0].Voucher);
                }

                //1352149: Goldfinger 22.30 - ASACTUAL: System stops responding when clicking on “Print Settings” when new copy types are added on “Set Standard Copies”
                //Since there oei form/sheet with multiple copy types, appending the copy types has no effect.
                if (!isTickMark && isK1CopyType && pf.K1CopyOrderNumber > 0)
                {
                    // The K1 copy order number is added only to keys that are not tick-mark keys.
                    sb.Append("_");
                    sb.Append(pf.K1CopyOrderNumber);
                }
            }

            if (!hasData)
            {
                sb.Append("NoData");
            }

            if (isTickMark)
            {
                sb.Append("TickMark");
            }

            return HashUtility.CreateHash(sb.ToString());
        }


        /// <summary>
        /// Forces a rebuild instead of a cache hit for laser forms and the REVTICKM special when
        /// tick marks are on the accountant copy, and for DIAGS in every case. Any other form may
        /// reuse its cached element. The DIAGS test ignores case and does not depend on form type.
        /// </summary>
        public static bool RecreateCache(PrintFormattingOptions formattingOptions, IPrintForm printForm, IReturn iReturn)
        {
            if (formattingOptions.IsTickmarkonAccountantCopy)
            {
                if (printForm.FormType == PrintFormType.Laser ||
                    (printForm.FormType == PrintFormType.Special && printForm.Name.ToUpper().Equals("REVTICKM")))
                {
                    return true;
                }
            }
            //medium bug 1435052 - Diags size are different from preview and print
            if (printForm.Name.ToUpper().Equals("DIAGS"))
            {
                return true;
            }

            return false;
        }

    }
}
