/*
 * Builds WPF FixedDocument print output for a tax return's printable items, then adds data,
 * watermarks, control lines, page numbers and tick marks to the pages. The four-argument
 * GetLaserFileFixedDoc is the main path. It chooses a loader by form type: a XAML layout read from
 * form metadata with a facsimile fallback, or an XPS package fetched from a service for external
 * objects and letters. It then names the pages and either sets a view binder's formatted data set
 * as DataContext or draws watermark and control-line canvases straight onto each page. Pages whose
 * content is not yet loaded are loaded through GetPageRoot before editing, and documents taken
 * from another tree are detached by reflection before reuse. The static xout formatter is created
 * by the main path and read by AddData, so that order of calls matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ccb = MELRILIX.Tax.UI.Statements;
using System.IO.Packaging;
using System.Printing;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Xps.Packaging;
using MELRILIX.Print.Entities;
using MELRILIX.Print.PrintTaxIntegration;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Entities.Printing;
using MELRILIX.Tax.UI.Shared.Annotate;
using MELRILIX.Tax.UI.Statements;
using MELRILIX.Tax.UI.TickMarks;
using MELRILIX.Tax.UI.ViewBinder;
using MELRILIX.Tax.UI.ViewBinder.Interview;
using MELRILIX.Tax.UI.Entities;
using MELRILIX.Tax.UI.Entities.FormDef;
using System.Text.RegularExpressions;
using MELRILIX.Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Infrastructure.Utils;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Tax.Library.TaxSysProvider;
using MELRILIX.Print.DataAccess;
using MELRILIX.Print.Common;
using MELRILIX.Print.CMIntegration;
using MELRILIX.Print.FxControlLibrary.Lite.LFO;
using MELRILIX.Print.Core;
using MELRILIX.Print.ShellServices;
using MELRILIX.Pfx.TaxServices.Integration.Factories;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Every member is static, so the fields below hold state shared by all callers and all printed
    /// forms.
    /// </summary>
    public class PrintDocument
    {
        public static Package SpecialFormPackage = null;
        public static Dictionary<string, FixedDocument> printFormDocs = new Dictionary<string, FixedDocument>();
        public static Guid returnGuid = Guid.Empty;
        public static int ExternalObjCount = 0;
        public static int OverflowCount = 0;

        /// <summary>
        /// Replaced with a new instance on each main-path call when xout is selected. The xout
        /// branch of AddData reads this field, so that branch depends on the main path having
        /// assigned it first.
        /// </summary>
        private static XoutFormatter xoutFormatter = null;

        /// <summary>
        /// Name given to watermark canvases by CreateWaterMark. AddWaterMark and
        /// AddHeaderAndFooterControlLines look canvases up by this name, while ApplyPageNumbers
        /// passes the shorter string "canvasPrint_" to the same lookup helper.
        /// </summary>
        private const string canvasDecName = "canvasPrint_1";

        /// <summary>
        /// Produces one printable document for a print form. It returns null when the chosen loader
        /// returns null, or when an exception is caught and
        /// PrintExceptionHelper.HandleApplicationException returns false. If that helper returns
        /// true, the exception is rethrown with its original stack. The resolved watermark is
        /// written back into the options object, so the caller sees the resolved text after the
        /// call.
        /// </summary>
        public static FixedDocument GetLaserFileFixedDoc(IReturn returnObject, IReturn organizerReturn, IPrintForm printForm, PrintFormattingOptions printFormattingOptions)
        {
            // A cached key is mapped to its stored text, and a null or empty value becomes
            // string.Empty. That keeps the Watermark.Length checks further down from failing on
            // null.
            printFormattingOptions.Watermark = PopulateWaterMark(printFormattingOptions.Watermark);

            // Form types whose case does nothing (FormCode1040, Sheet, TopSheet, OceLaser and any
            // other value) keep this empty document, and it still passes through naming and
            // decoration below.
            FixedDocument fdocFormToPrint = new FixedDocument();

            try
            {
                // pform is null when the form is not the concrete PrintForm class. Statement
                // processing, control lines and page numbering all check it before running.
                PrintForm pform = printForm as PrintForm;

                switch (printForm.FormType)
                {
                    case PrintFormType.Form:
                        // Forms load their layout XAML. Then, when data printing is on and the
                        // form has statements, the statement engine runs for the form's selected
                        // statement number.
                        fdocFormToPrint = GetLaserFormFixedDocument(returnObject, organizerReturn, printForm.Name, printForm);

                        if (pform != null && !printFormattingOptions.DoNotPrintData && pform.StatementInfo.StatementCount > 0 && pform.StatementInfo.StatementCount > 0)
                        {
                            // Init must run before ProcessStatementForPrint. The engine is
                            // disposed as soon as processing ends.
                            using (Ccb.StatementEngine statementsEngine = new Ccb.StatementEngine())
                            {
                                statementsEngine.Init(returnObject);
                                statementsEngine.ProcessStatementForPrint((int)pform.FormNumber, pform.StatementNumber, false, false, true);
                            }
                        }
                        break;
                    case PrintFormType.Organizer:
                        fdocFormToPrint = GetLaserFormFixedDocument(returnObject, organizerReturn, printForm.Name, printForm);
                        break;
                    case PrintFormType.Special:
                        fdocFormToPrint = GetSpecialFormFixedDocument(returnObject, pform, printFormattingOptions);
                        break;
                    case PrintFormType.ExternalObject:
                        // External objects and letters are both built from XPS bytes returned by a
                        // service, not from XAML layout metadata.
                        fdocFormToPrint = GetExternalObjectFixedDocument(returnObject, pform, printFormattingOptions.Watermark);
                        break;
                    case PrintFormType.Letter:
                        fdocFormToPrint = GetLetterFixedDocument(pform, returnObject, printFormattingOptions.Watermark);
                        break;
                    case PrintFormType.Statement:
                        fdocFormToPrint = GetStatementFixedDocument(returnObject, pform, printFormattingOptions.IsOneStatementperPage);
                        break;
                    case PrintFormType.FormCode1040:
                        break;
                    case PrintFormType.Sheet:
                        break;
                    case PrintFormType.TopSheet:
                        break;
                    case PrintFormType.OceLaser:
                        break;
                    default:
                        break;
                }

                // A null document (missing layout or failed letter fetch) skips naming and all
                // decoration and is returned as null.
                if (fdocFormToPrint != null)
                {
                    // Pages are named from the form's menu or short name before any data is bound.
                    CheckForFixedDocumentName(printForm, fdocFormToPrint);

                    if (!printFormattingOptions.DoNotPrintData)
                    {
                        // The formatter must exist before AddData runs below, because the xout
                        // branch there reads this shared field.
                        if (ConstantData.IsXoutSelected)
                        {
                                xoutFormatter = new XoutFormatter();                            
                        }

                        InterviewBinder viewBinder = null;

                        // Data-bound types get their values through AddData. AddData takes the
                        // document by ref because filtering out non-printing pages replaces it
                        // with a new document.
                        if (printForm.FormType == PrintFormType.Form ||
                            printForm.FormType == PrintFormType.Organizer ||
                            printForm.FormType == PrintFormType.FormCode1040)
                        {
                            AddData(returnObject, organizerReturn, ref fdocFormToPrint, printForm, printFormattingOptions.Watermark);

                            if (pform != null && !printFormattingOptions.DoNotPrintData && pform.StatementInfo.StatementCount > 0)
                            {
                                // Only print the selected Statement for all selected Forms - Similar behaviour as older version
                                using (Ccb.StatementEngine statementsEngine = new Ccb.StatementEngine())
                                {
                                    statementsEngine.Init(returnObject);
                                    statementsEngine.ProcessStatementForPrint((int)pform.FormNumber, pform.StatementNumber, false, false, true);
                                }
                            }
                        }
                        else
                        {
                            //If the user has selected a particular watermark from the watermark combo, take that and rev up the printing process.
                            if (printFormattingOptions.Watermark.Length > 0 && printFormattingOptions.Watermark != "No Watermark")
                            {
                                // Types without data binding (letters, external objects,
                                // statements and the others) get the watermark drawn onto the page
                                // visuals instead of through the data set.
                                AddWaterMark(fdocFormToPrint, printFormattingOptions.Watermark);
                            }

                            if (pform != null)
                            {
                                // The header stays empty on this path. The footer is filled only
                                // when the return's control-line setting and the form's top/bottom
                                // choice call for it.
                                string headerCtrlLine = string.Empty, footerCtrlLine = string.Empty;
                                if (ControlLineHelper.AssignFooterControlLine(returnObject.SysVars._prtCTLLines, pform.TopBottomBothLine))
                                {
                                    footerCtrlLine = ControlLineHelper.GetFooterControlLine(returnObject);
                                }
                                // Inside this call, letters and external objects return at once,
                                // so only the remaining types get control-line canvases.
                                AddHeaderAndFooterControlLines(fdocFormToPrint, pform, viewBinder, printForm.FormType, headerCtrlLine, footerCtrlLine); 
                            }
                        }

                        if (pform != null)
                        {
                            // Runs on every data-printing path, after control lines. It also sets
                            // pForm.PageNumber back to 0.
                            ApplyPageNumbers(fdocFormToPrint, pform);
                        }
                    }
                    else
                    {
                        //If the user has selected a particular watermark from the watermark combo, take that and rev up the printing process.
                        if (printFormattingOptions.Watermark.Length > 0 && printFormattingOptions.Watermark != "No Watermark")
                        {
                            // With data printing off, only the watermark is applied: no data
                            // binding, control lines or page numbers.
                            AddWaterMark(fdocFormToPrint, printFormattingOptions.Watermark);
                        }
                    }

                    if (printForm.FormType == PrintFormType.Form && printFormattingOptions.IsTickmarkonAccountantCopy)
                    {
                        // Tick marks are stored on the document's FormattedDataSet. When no
                        // DataContext was set, BindIndicatorsToDocument returns without effect.
                        ApplyTickMarks(returnObject, pform, fdocFormToPrint);
                    }
                }
            }
            catch (Exception ex)
            {
                // true means the exception propagates with its original stack. Otherwise this
                // form's print result becomes null.
                if (PrintExceptionHelper.HandleApplicationException(ex))
                    throw;
                fdocFormToPrint = null;
            }

            return fdocFormToPrint;
        }

        /// <summary>
        /// Resolves a watermark choice. A key found in the cached dictionary maps to its stored
        /// text, any other non-empty value passes through unchanged, and null or empty gives
        /// string.Empty. Example: "DRAFT" with no such key returns "DRAFT". AddWaterMark calls this
        /// again on the already resolved text, so resolved text that is itself a key would be
        /// mapped a second time.
        /// </summary>
        private static string PopulateWaterMark(string waterMark)
        {
            string str = string.Empty;

            if (!string.IsNullOrEmpty(waterMark))
            {
                Dictionary<string, string> watermarkDict = WatermarkHelper.GetWaterMarksFromCache();

                if (watermarkDict.ContainsKey(waterMark))
                {
                    str = watermarkDict[waterMark];
                }
                else
                {
                    str = waterMark;
                }
            }
            return str;
        }

        /// <summary>
        /// Picks the base for page names: PrintForm.MenuName when it differs from string.Empty,
        /// else LongMenuName, else Name. External objects keep whatever page names their XPS
        /// content carries.
        /// </summary>
        private static void CheckForFixedDocumentName(IPrintForm pForm, FixedDocument fdocForm)
        {
            if (pForm.FormType != PrintFormType.ExternalObject)
            {
                PrintForm presName = (pForm as PrintForm);
                string fileName = string.Empty;
                //Set the file name as the Longname if available else the shortname
                if (presName != null && presName.MenuName != string.Empty)
                {
                    fileName = presName.MenuName;
                }
                else if (pForm.LongMenuName != string.Empty)
                {
                    fileName = pForm.LongMenuName;
                }
                else
                {
                    fileName = pForm.Name;
                }

                SetFixedPageNameIfNullorEmpty(fdocForm, fileName);
            }
        }

        /// <summary>
        /// Maps a return short code to its organizer counterpart: "I" becomes "O" and "F" becomes
        /// "G". Any other code, including codes that are already organizer codes, is returned
        /// unchanged.
        /// </summary>
        private static string GetOrganizerReturnType(string returnType)
        {
            switch (returnType)
            {
                case "I":
                    return "O";
                case "F":
                    return "G";
            }
            return returnType;
        }

        /// <summary>
        /// True only for the two organizer codes, "O" and "G".
        /// </summary>
        private static bool IsOrganizerReturnType(string returnType)
        {
            switch (returnType)
            {
                case "O":
                case "G":
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Organizer tax systems keep their own year, and any other system gives year plus one.
        /// Example: a non-organizer system of year N yields N + 1, which is then used to look up
        /// the organizer tax system.
        /// </summary>
        private static int GetTaxYearRight(ITaxSystem taxSystem)
        {
            return IsOrganizerReturnType(taxSystem.TaxSystemInfo.ShortCode) ? taxSystem.TaxSystemInfo.Year : taxSystem.TaxSystemInfo.Year + 1;
        }

        /// <summary>
        /// Picks the form-metadata accessor. Organizer print forms on a tax return use the
        /// organizer tax system found by mapped short code, GetTaxYearRight year and the same
        /// country. Other forms use the return's own tax system. With no tax return the organizer
        /// return's system is used, and with neither the result is null.
        /// </summary>
        private static IFormMetaAccess GetFormMetaAccess(IPrintForm pForm, IReturn taxReturn, IReturn organizerReturn)
        {
            IFormMetaAccess formMetaAccess = null;

            if (taxReturn != null)
            {
                //In case of Organizer return type
                if (pForm is OrganizerPrintForm)
                {
                    //Retriving Tax System based on Organizer return type
                    var organizerReturnShortCode = GetOrganizerReturnType(taxReturn.ReturnInfo.TaxSystemInfo.ShortCode);
                    formMetaAccess = (IFormMetaAccess)TaxSysProvider.GetTaxSystem(GetTaxYearRight(taxReturn.GetTaxSystem()), taxReturn.ReturnInfo.TaxSystemInfo.Country, organizerReturnShortCode).TaxSystemInfo.GetNamedProperty("FormMeta");
                }
                else
                {
                    formMetaAccess = (IFormMetaAccess)taxReturn.ReturnInfo.TaxSystemInfo.GetNamedProperty("FormMeta");
                }

            }
            else if (organizerReturn != null)
            {
                formMetaAccess = (IFormMetaAccess)organizerReturn.ReturnInfo.TaxSystemInfo.GetNamedProperty("FormMeta");
            }
            return formMetaAccess;
        }

        /// <summary>
        /// Loads the laser form layout, falling back to the facsimile layout
        /// </summary>
        /// <param name="iReturn"></param>
        /// <param name="iOrganizerReturn"></param>
        /// <param name="fileName"></param>
        /// <param name="printForm"></param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        public static FixedDocument GetLaserFormFixedDocument(IReturn iReturn, IReturn iOrganizerReturn, string fileName, IPrintForm printForm)
        {
            FixedDocument fdocFormToPrint;
            var formMetaAccess = GetFormMetaAccess(printForm, iReturn, iOrganizerReturn);
            try
            {
                // Reads "<name>.xaml" as Simple metadata. ChangeExtension replaces any existing
                // extension, so "ABC" and "ABC.pdf" both become "ABC.xaml".
                Stream fileStream = formMetaAccess.GetMeta(System.IO.Path.ChangeExtension(fileName, "xaml"), FormMetaTypeEnum.Simple);
                // The XAML root must be a FixedDocument, otherwise the cast throws and control
                // moves to the fallback. A null accessor from GetFormMetaAccess also throws here
                // and takes the same fallback.
                fdocFormToPrint = (FixedDocument)XamlReader.Load(fileStream);
                fileStream.Close();
            }
            catch (Exception ex)
            {
                MELRILIX.Tax.Library.Shared.LogHelper.LogWarning("GetLaserFormFixedDocument-> GetLaser exception for " + fileName, "xaml", ex);
                // The file name didn't exist as is in the file. Let's try the facsimile's filename.

                try
                {
                    // The fallback prefixes "F" and reads Facsimile metadata. Example: "ABC"
                    // becomes "FABC.xaml". ChangeExtension gives the same result with or without
                    // the leading dot.
                    Stream stream = formMetaAccess.GetMeta(System.IO.Path.ChangeExtension("F" + fileName, ".xaml"), FormMetaTypeEnum.Facsimile);
                    fdocFormToPrint = (FixedDocument)XamlReader.Load(stream);
                    stream.Close();
                }
                catch (Exception exception)
                {
                    // A second failure is only logged, and the method returns null. Callers treat
                    // null as nothing to print.
                    MELRILIX.Tax.Library.Shared.LogHelper.LogWarning("GetLaserFormFixedDocument-> GetLaser(Facsimile) exception for F" + fileName, ".xaml", exception);
                    // Still nothing. Let's give up.
                    fdocFormToPrint = null;
                }
            }
            return fdocFormToPrint;
        }

        /// <summary>
        /// Single-page overload. It passes no print form, so GetFormMetaAccess uses the tax
        /// return's own tax system. It binds data and then, for documents of more than one page,
        /// keeps only page pageNo (zero-based) in a new document. A one-page document is returned
        /// whole whatever pageNo is, and an out-of-range pageNo on a larger document throws.
        /// </summary>
        public static FixedDocument GetLaserFileFixedDoc(IReturn iReturn, string fileName, int pageNo, InterviewBinder viewBinder)
        {
            FixedDocument laserFormFixedDoc = GetLaserFormFixedDocument(iReturn, null, fileName, null); // Not required to find xaml path so passing null
            if (laserFormFixedDoc == null)
            {
                return null;
            }
            BindViewBinderWithFD(ref laserFormFixedDoc, viewBinder);

            //Some forms to display only one page
            if (laserFormFixedDoc.Pages.Count > 1)
            {
                FixedDocument fdocNew = new FixedDocument();
                PageContent pcNew = new PageContent();
                // A FixedPage can belong to only one PageContent, so it is detached from the
                // loaded document before the new PageContent adopts it.
                FixedPage fp = (FixedPage)DetachParent(laserFormFixedDoc.Pages[pageNo].Child);
                ((IAddChild)pcNew).AddChild(fp);
                fdocNew.Pages.Add(pcNew);
                laserFormFixedDoc = fdocNew;
            }
            return laserFormFixedDoc;
        }

        private static FixedDocument GetSpecialFormFixedDocument(IReturn iReturn, PrintForm printForm, PrintFormattingOptions prtFormattingOptions)
        {
            return new FixedDocument();
        }

        /// <summary>
        /// True only when a package is given and it holds a part at "/" plus fileName. Example:
        /// "doc.xml" is checked as the relative part URI "/doc.xml".
        /// </summary>
        private static bool IsFileExist(Package package, string fileName)
        {
            bool exists = false;

            if (package != null)
            {
                Uri partUri = new Uri("/" + fileName, UriKind.Relative);
                PackagePart item = null;

                if (package.PartExists(partUri))
                {
                    item = package.GetPart(partUri);
                }

                if (item != null)
                {
                    exists = true;
                }
            }

            return exists;
        }

        /// <summary>
        /// Reads the return's GUID and makes sure a per-return cache folder exists. It then fetches
        /// the object's bytes from the print service, caches them as "&lt;trimmed Name&gt;.xps" and
        /// parses the in-memory bytes, not the cached file, as an XPS package. A return GUID or
        /// object id that is not a valid GUID string throws FormatException, which reaches the main
        /// path's catch.
        /// </summary>
        private static FixedDocument GetExternalObjectFixedDocument(IReturn returnObject, PrintForm printForm, string waterMark)
        {
            FixedDocument xpsDocument = null;

            Guid workingId = new Guid(returnObject.GetNamedProperty("ReturnGuid").ToString());
            var extObjPath = System.IO.Path.Combine(ConstantData.EXTERNAL_OBJECTS_CACHE_PATH, workingId.ToString());
            if (!Directory.Exists(extObjPath))
            {
                Directory.CreateDirectory(extObjPath);
            }

            String XpsPath = System.IO.Path.ChangeExtension(System.IO.Path.Combine(extObjPath, printForm.Name.Trim()), "xps");

            byte[] data = TaxPrintServiceFactory.GetProxy().GetExternalObject(new Guid(printForm.ExternalObjectId));
            LFOCacheManager.CacheData(returnObject, XpsPath, data);

            if (!string.IsNullOrEmpty(XpsPath))
            {
                using (MemoryStream outStream = new MemoryStream(data))
                {
                    xpsDocument = GetLetterFixedDocumentForXpsPath(outStream);
                }                   
            }

            return xpsDocument;
        }

        /// <summary>
        /// GetLetterFixedDocument
        /// </summary>
        /// <param name="pForm"></param>
        /// <param name="iReturn"></param>
        /// <param name="waterMark"></param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        private static FixedDocument GetLetterFixedDocument(PrintForm pForm, IReturn iReturn, string waterMark)
        {
            FixedDocument xpsDocument = null;

            try
            {
                string path = string.Empty;
                Guid workingId = new Guid(iReturn.GetNamedProperty("ReturnGuid").ToString());
                PrintNotificationResponse returned = null;
                using (CorrespondencePrintServiceClient client = new CorrespondencePrintServiceClient())
                {
                    ReturnInfo returnInfo = new ReturnInfo()
                    {
                        ReturnIdentifier = workingId
                    };
                    returned = client.GetCachedLetter(returnInfo, pForm.LetterTemplateGUID, pForm.TaxUnit);
                }

                pForm.LetterGUID = returned.LetterGUID;

                // A new GUID per call means every print of a letter writes its own cache file
                // inside the return's correspondence folder.
                var LetterPath = System.IO.Path.Combine(System.IO.Path.Combine(ConstantData.CORRESPONDENCE_CACHE_PATH, workingId.ToString()), Guid.NewGuid().ToString());
                path = System.IO.Path.ChangeExtension(LetterPath, "docx");
                if (returned.Document != null)
                {
                    LFOCacheManager.CacheData(iReturn, path, returned.Document);
                }
                if (!string.IsNullOrEmpty(path))
                {
                    using (MemoryStream outStream = new MemoryStream(returned.Document))
                    {
                        xpsDocument = GetLetterFixedDocumentForXpsPath(outStream);
                    }
                }
            }
            catch (Exception)
            {
            }

            return xpsDocument;
        }

        /// <summary>
        /// Opens the stream as a read-only package and registers it in PackageStore under a fixed
        /// URI so XpsDocument can resolve its parts. It returns the first document of the sequence,
        /// detached from its reference, and removes the registration before returning. Documents
        /// after the first are ignored, and an empty sequence gives null.
        /// </summary>
        private static FixedDocument GetLetterFixedDocumentForXpsPath(Stream stream)
        {
            FixedDocument xpsDocument = null;

            Package package = Package.Open(stream, FileMode.Open, FileAccess.Read);
            string uriString = "memorystream://myXps.xps";
            Uri uri = new Uri(uriString);
            // PackageStore.AddPackage throws when the URI is already registered, so an existing
            // registration under this fixed URI is left in place rather than replaced.
            if (PackageStore.GetPackage(uri) == null)
            {
                PackageStore.AddPackage(uri, package);
            }

            using (XpsDocument xpsDoc = new XpsDocument(package, CompressionOption.Normal, uriString))
            {
                FixedDocumentSequence fdSequence = xpsDoc.GetFixedDocumentSequence();

                if (fdSequence.References.Count > 0)
                {
                    xpsDocument = fdSequence.References[0].GetDocument(false);
                    // Clearing the parent lets the document be attached to a new DocumentReference
                    // later, for example by AddDocumentToSequence.
                    xpsDocument = (FixedDocument)DetachParent(xpsDocument);
                }

                PackageStore.RemovePackage(uri);
            }
            return xpsDocument;
        }

        public static FixedDocument GetStatementFixedDocument(IReturn iReturn, PrintForm pForm, bool printOneStatement)
        {
            using (Ccb.StatementEngine statementsEngine = new Ccb.StatementEngine())
            {
                statementsEngine.Init(iReturn);
            }
            return null;
        }

        /// <summary>
        /// Overload with an explicit entity and sheet. It builds an interview binder for the named
        /// form and selects the entity and sheet through the refreshing setters, unlike the
        /// no-refresh setters in the other overload. It then enables the formatted data set and
        /// binds it to the document.
        /// </summary>
        public static void AddData(IReturn returnObject, string formName, FixedDocument fd, uint currentyEntity, int currentSheet)
        {
            InterviewBinder viewBinder = ViewBinderFactory.Instance.Create(ViewBinderFactory.ViewBinderType.Interview, returnObject.GetTaxSystem(), returnObject, formName, false, 0, "FD", VBConsumerType.Printing) as InterviewBinder;
            if (viewBinder != null)
            {
                viewBinder.SetCurrentEntity(currentyEntity);
                viewBinder.SetCurrentSheet(currentSheet);
                viewBinder.EnabledFormattedDataSet();

                BindViewBinderWithFD(ref fd, viewBinder);
            }
        }

        /// <summary>
        /// Removes the pages flagged as not printable
        /// </summary>
        /// <param name="fdoc"></param>
        /// <param name="noPrintPageList"></param>
        /// <returns></returns>
        private static FixedDocument ProcessFixedPageDontPrintFlag(FixedDocument fdoc, List<byte> noPrintPageList)
        {
            FixedDocument fd = new FixedDocument();
            fd.Name = fdoc.Name;

            if (noPrintPageList != null)
            {
                for (int i = 0; i < fdoc.Pages.Count; i++)
                {
                    FixedPage fp = fdoc.Pages[i].GetPageRoot(false);
                    if (!noPrintPageList.Contains(Convert.ToByte(i)))
                    {
                        // A FixedPage has a single logical parent, so it is removed from its old
                        // PageContent through this non-public method before a new PageContent adds
                        // it. A page is copied only when that method is found.
                        var method = fdoc.Pages[i].GetType().GetMethod("RemoveLogicalChild", BindingFlags.NonPublic
                                   | BindingFlags.Instance);

                        if (method != null)
                        {
                            method.Invoke(fdoc.Pages[i], new object[] { fp });
                            PageContent pc = new PageContent();
                            ((IAddChild)pc).AddChild(fp);
                            fd.Pages.Add(pc);
                        }
                    }
                }
            }
            return fd;
        }

        /// <summary>
        /// Binds return data to a form document. Organizer forms read from the organizer return,
        /// and all others from the main return. On the xout path it filters non-printing pages,
        /// feeds field properties to the shared formatter and sets each page's DataContext to the
        /// formatted values. Otherwise it selects entity and sheet without refresh, works out the
        /// footer control line and binds a formatted data set with watermark and footer.
        /// </summary>
        public static void AddData(IReturn returnObject, IReturn organizerReturn, ref FixedDocument fdoc, IPrintForm printForm, string WaterMark)
        {
            InterviewBinder viewBinder;
            IReturn iReturn;
            string footerCtrlLine = string.Empty;
            string headerControlLine = string.Empty;

            if (printForm is OrganizerPrintForm)
            {
                // In case of Organizer return type
                iReturn = organizerReturn;
            }
            else
            {
                iReturn = returnObject;
            }

            iReturn.GetTaxSystem();
            viewBinder = ViewBinderFactory.Instance.Create(ViewBinderFactory.ViewBinderType.Interview, iReturn.GetTaxSystem(), iReturn, printForm.Name, false, 0, "FD", VBConsumerType.Printing) as InterviewBinder;

            if (viewBinder != null)
            {
                if (ConstantData.IsXoutSelected)
                {
                    viewBinder.EnabledFormattedDataSet();

                    if (viewBinder.FormInfo != null
                        && viewBinder.FormInfo.NoPrintPages != null
                        && viewBinder.FormInfo.NoPrintPages.Count > 0)
                    {
                        fdoc = ProcessFixedPageDontPrintFlag(fdoc, viewBinder.FormInfo.NoPrintPages);
                    }

                    FieldProperties[] fieldProps = viewBinder.FieldProperties;
                    // The formatter is sized to the field count before the values are assigned,
                    // and that order is required.
                    xoutFormatter.CreateProperities(fieldProps.Length);
                    xoutFormatter.AssignValues(fieldProps);
                    BindViewBinderWithXout(fdoc, xoutFormatter.FormattedValues);
                }
                else
                {
                    viewBinder.SetCurrentEntityWithNoRefresh(printForm.CurrentEntity);
                    viewBinder.SetCurrentSheetWithNoRefresh(printForm.CurrentSheet);
                    // This branch requires the concrete PrintForm class; any other IPrintForm
                    // implementation throws InvalidCastException here.
                    PrintForm pForm = (PrintForm)(object)printForm;
                    if (ControlLineHelper.AssignFooterControlLine(iReturn.SysVars._prtCTLLines, pForm.TopBottomBothLine))
                    {
                        footerCtrlLine = ControlLineHelper.GetFooterControlLine(iReturn);
                    }
                    BindViewBinderWithFD(ref fdoc, printForm, viewBinder, WaterMark, headerControlLine, footerCtrlLine);
                }
            }
        }

        /// <summary>
        /// Binding DataContext of the FixedPage with the string dictionary.
        /// It is necessary to call UpdateLayout when a resource dictionary is loaded to the DataContext.
        /// </summary>
        /// <param name="fd"></param>
        private static void BindViewBinderWithXout(FixedDocument fd, object formattedDictionaryObject)
        {
            // Here DataContext is set on each page rather than on the document, followed by
            // UpdateLayout on each page.
            foreach (PageContent pc in fd.Pages)
            {
                FixedPage fp = pc.Child;
                fp.DataContext = formattedDictionaryObject;
                fp.UpdateLayout();
            }
        }

        /// <summary>
        /// Binding DataContext of the FixedPage with the Interview viewbinder.
        /// Also when a resource dictionary is loaded to the Datacontext it is necessary to call UpdateLayout.
        /// </summary>
        /// <param name="fd"></param>
        private static void BindViewBinderWithFD(ref FixedDocument fd, InterviewBinder viewBinder)
        {
            // The formatted data set is enabled before the non-printing pages are read and before
            // Init. Because fd is passed by ref, a filtered copy made here replaces the caller's
            // document.
            using (FormattedDataSet formattedDataSet = new FormattedDataSet())
            {
                viewBinder.EnabledFormattedDataSet();
                if (viewBinder.FormInfo != null
                    && viewBinder.FormInfo.NoPrintPages != null
                    && viewBinder.FormInfo.NoPrintPages.Count > 0)
                {
                    fd = ProcessFixedPageDontPrintFlag(fd, viewBinder.FormInfo.NoPrintPages);
                }
                formattedDataSet.Init(viewBinder);
                fd.DataContext = formattedDataSet;
            }
        }

        /// <summary>
        /// Binding DataContext of the FixedPage with the Interview viewbinder.
        /// Also when a resource dictionary is loaded to the Datacontext it is necessary to call UpdateLayout.
        /// </summary>
        /// <param name="fd"></param>
        private static void BindViewBinderWithFD(ref FixedDocument fd, IPrintForm printForm, InterviewBinder viewBinder, string waterMark, string headerLine, string footerLine)
        {
            // Same order as the two-argument overload, plus footer, watermark and visibility flags
            // for concrete PrintForm instances. Other print forms get data only.
            using (FormattedDataSet formattedDataSet = new FormattedDataSet())
            {
                viewBinder.EnabledFormattedDataSet();
                if (viewBinder.FormInfo != null
                    && viewBinder.FormInfo.NoPrintPages != null
                    && viewBinder.FormInfo.NoPrintPages.Count > 0)
                {
                    fd = ProcessFixedPageDontPrintFlag(fd, viewBinder.FormInfo.NoPrintPages);
                }
                formattedDataSet.Init(viewBinder);
                string fdFooter = "";

                if (printForm is PrintForm)
                {
                    // A landscape first page (width greater than height) gets no footer, and
                    // portrait gets footerLine. Example: 1056 wide by 816 high leaves the footer
                    // empty for the whole document.
                    if (fd != null && fd.Pages.Count > 0 && fd.Pages[0].Child.Width > fd.Pages[0].Child.Height)
                    {
                        fdFooter = "";
                    }
                    else
                    {
                        fdFooter = footerLine;
                    }
                    ApplyWaterMarkAndHeaderFooter(formattedDataSet, headerLine, fdFooter, waterMark);
                }

                fd.DataContext = formattedDataSet;
            }
        }

        /// <summary>
        /// Applies the watermark and footer
        /// </summary>
        /// <param name="formattedDataSet"></param>
        /// <param name="header"></param>
        /// <param name="footer"></param>
        /// <param name="waterMark"></param>
        private static void ApplyWaterMarkAndHeaderFooter(FormattedDataSet formattedDataSet, string header, string footer, string waterMark)
        {
            //set default Watermark
            if (!string.IsNullOrEmpty(waterMark) && waterMark != "No Watermark")
                formattedDataSet.PrintWatermark = waterMark;

            if (!string.IsNullOrEmpty(footer))
                formattedDataSet.PrintFooter = footer;
            formattedDataSet.PrintVisible = true;
        }

        /// <summary>
        /// For each page it reuses the first TextBlock of an existing watermark canvas. Otherwise
        /// it inserts a new watermark canvas at layer index ControlCanvasLayer.WaterMark. An empty
        /// value or the literal "No Watermark" writes empty text, so this call can also blank an
        /// existing watermark.
        /// </summary>
        public static void AddWaterMark(FixedDocument doc, string waterMark)
        {
            if (doc != null)
            {
                // Resolves the text again, so callers may pass either a cache key or literal text.
                waterMark = PopulateWaterMark(waterMark);

                foreach (PageContent pc in doc.Pages)
                {
                    FixedPage pg = null;

                    if (pc.Child != null)
                    {
                        pg = pc.Child;
                    }
                    else
                    {
                        //In WPF 4 Freezable object cannot be changed once we are done with the configuration.Since PageContent is Freezable object, it will allow us to change the content only once.
                        //After that call to Freeze method is being made in the PreviewPageRequest event, which does not allow us to change the content.
                        //So in this case we are returning new page content or the page content that is already inserted as the child.
                        pg = pc.GetPageRoot(false);
                        ((IAddChild)pc).AddChild(pg);
                    }
                    Canvas waterMarkCanvas = ReportingHelper.GetControlCanvas(pg, canvasDecName);

                    if (waterMarkCanvas != null)
                    {
                        // The canvas is made visible even when the text written below is empty.
                        waterMarkCanvas.Visibility = Visibility.Visible;

                        if (waterMarkCanvas.Children.Count > 0 && waterMarkCanvas.Children[0] is TextBlock)
                        {
                            ((TextBlock)waterMarkCanvas.Children[0]).Text = waterMark.Length > 0 && waterMark != "No Watermark" ? waterMark : string.Empty;
                        }
                        else
                        {
                            // New canvases are sized from FixedPageSettings, not from the page's
                            // own width and height. When the existing canvas's first child is not
                            // a TextBlock, a second canvas is inserted and the existing one is
                            // left alone.
                            Canvas tmpCanvas = CreateWaterMark(FixedPageSettings.PageWidth, FixedPageSettings.PageHeight, waterMark);
                            ((TextBlock)((Canvas)tmpCanvas).Children[0]).Text = waterMark.Length > 0 && waterMark != "No Watermark" ? waterMark : string.Empty;
                            // Insert needs the page to have at least ControlCanvasLayer.WaterMark
                            // children; otherwise it throws ArgumentOutOfRangeException.
                            pg.Children.Insert(ControlCanvasLayer.WaterMark, tmpCanvas);
                        }
                    }
                    else
                    {
                        Canvas tmpCanvas = CreateWaterMark(FixedPageSettings.PageWidth, FixedPageSettings.PageHeight, waterMark);
                        ((TextBlock)((Canvas)tmpCanvas).Children[0]).Text = waterMark.Length > 0 && waterMark != "No Watermark" ? waterMark : string.Empty;
                        pg.Children.Insert(ControlCanvasLayer.WaterMark, tmpCanvas);
                    }

                    pg.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// The canvas carries canvasDecName so AddWaterMark finds and reuses it later. The text
        /// block is as wide as the page diagonal so the rotated text spans corner to corner.
        /// Example: 816 by 1056 gives a width of about 1334.5, rotated -53.5 degrees and anchored
        /// at the canvas bottom.
        /// </summary>
        public static Canvas CreateWaterMark(double wi, double Ht, string Watermark)
        {
            Canvas canvas = new Canvas { Width = wi, Height = Ht, Name = canvasDecName };
            TextBlock tb = new TextBlock();
            tb.Foreground = Brushes.LightGray;
            tb.FontSize = 90;
            RotateTransform rt = new RotateTransform(-53.5);
            tb.RenderTransform = rt;
            tb.FontFamily = new System.Windows.Media.FontFamily("MELRILIXBold14");
            tb.TextWrapping = TextWrapping.Wrap;
            double diagDistance = Math.Sqrt(wi * wi + Ht * Ht);
            tb.Width = diagDistance;
            tb.Text = Watermark;
            tb.TextAlignment = TextAlignment.Center;

            Canvas.SetBottom(tb, 0);

            canvas.Children.Add(tb);
            return canvas;
        }

        /// <summary>
        /// Loads a mask page through ReportingHelper, sizes it to FixedPageSettings and lays a
        /// full-page canvas over it. The canvas carries the title centred across the width, one
        /// third of the way down. Example: height 1056 puts the title's top at 352.
        /// </summary>
        public static FixedDocument PrepareCoverSheet(IReturn iReturn, string coverSheetTitle)
        {
            FixedDocument finalDocument = new FixedDocument();
            PageContent pc = new PageContent();
            FixedPage coverPage = ReportingHelper.GetLaserMaskXAML("SPL_000481.XAML", iReturn);
            coverPage.Width = FixedPageSettings.PageWidth;
            coverPage.Height = FixedPageSettings.PageHeight;
            Canvas coverCanvas = new Canvas();
            coverCanvas.Width = coverPage.Width;
            coverCanvas.Height = coverPage.Height;
            TextBlock titleBlock = new TextBlock();
            titleBlock.FontSize = 13;
            titleBlock.Text = coverSheetTitle;
            titleBlock.TextAlignment = TextAlignment.Center;
            titleBlock.Width = coverCanvas.Width;
            titleBlock.HorizontalAlignment = HorizontalAlignment.Center;
            double titleBlockHeight = coverCanvas.Height / 3;
            Canvas.SetTop(titleBlock, titleBlockHeight);

            coverCanvas.Children.Add(titleBlock);
            coverPage.Children.Add(coverCanvas);

            // BeginInit and EndInit wrap the child assignment so the PageContent is initialised
            // with its page in a single step.
            pc.BeginInit();
            ((IAddChild)pc).AddChild(coverPage);
            pc.EndInit();

            ((IAddChild)finalDocument).AddChild(pc);
            return finalDocument;
        }

        /// <summary>
        /// Strips every character that is not an ASCII letter or digit. Example: "Form 1040-ES"
        /// becomes "Form1040ES". Unnamed pages take the stripped name, and named pages get "_" plus
        /// the stripped name appended. If stripping leaves an empty string, the first unnamed page
        /// throws IndexOutOfRangeException at nameToSet[0].
        /// </summary>
        public static void SetFixedPageNameIfNullorEmpty(FixedDocument fd, string nameToSet)
        {
            nameToSet = Regex.Replace(nameToSet, "[^a-zA-Z0-9]", "");

            for (int i = 0; i < fd.Pages.Count; i++)
            {
                FixedPage fp = null;
                // Pages not yet loaded are read through GetPageRoot. Unlike ApplyPageNumbers, the
                // loaded page is not attached back to its PageContent here.
                if (fd.Pages[i].Child != null)
                {
                    //Page already loaded from file system
                    fp = fd.Pages[i].Child;
                }
                else
                {
                    //If the child of page is null means xaml file is not get yet
                    fp = fd.Pages[i].GetPageRoot(false);
                }

                if (fp != null)
                {
                    // A page carrying this exact name is treated as unnamed, so it receives the
                    // plain form name instead of a suffixed one.
                    if (fp.Name == "LSR_1_000481")
                    {
                        //Control lines
                        fp.Name = string.Empty;
                    }

                    if (string.IsNullOrEmpty(fp.Name))
                    {
                        // WPF element names must not start with a digit, so a leading underscore
                        // is added. Example: "1040" becomes "_1040". The prefixed value is kept
                        // for later pages in the loop.
                        if (Char.IsNumber(nameToSet[0]))
                        {
                            nameToSet = "_" + nameToSet;
                        }
                        fp.Name = nameToSet;
                    }
                    else
                    {
                        // Example: a page named "P1" with base "ABC" becomes "P1_ABC". A second
                        // call on the same document appends the suffix again.
                        fp.Name = fp.Name + "_" + nameToSet;
                    }
                }
            }
        }

        /// <summary>
        /// Detach the fixed document/fixed page from the datacontext hierarchy
        /// </summary>
        /// <param name="document"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public static object DetachParent(object doc)
        {
            Type docType = null;

            if (doc is FixedDocument || doc is FixedDocumentSequence)
            {
                docType = typeof(FrameworkContentElement);
            }
            else if (doc is FixedPage || doc is PageContent)
            {
                docType = typeof(FrameworkElement);
            }
            else if (doc is Canvas)
            {
                Panel panel = (Panel)doc;
                docType = typeof(FrameworkElement);
            }

            PropertyInfo info = docType.GetProperty("Parent");
            object[] index = { };
            try
            {
                info.SetValue(doc, null, index);
            }
            catch
            {
                docType.GetField("_parent", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(doc, null, BindingFlags.NonPublic
                    | BindingFlags.Instance, null, Thread.CurrentThread.CurrentCulture);
            }
            return doc;
        }

        /// <summary>
        /// Appends the document to the end of the sequence. A document that still has a parent is
        /// detached first, so SetDocument can take it.
        /// </summary>
        public static void AddDocumentToSequence(FixedDocument fdToAdd, FixedDocumentSequence fds)
        {
            DocumentReference dr = new DocumentReference();

            //This is done to detach the FixedDocument present in Datacontext
            if (fdToAdd.Parent != null)
                fdToAdd = (FixedDocument)DetachParent(fdToAdd);

            dr.SetDocument(fdToAdd);
            fds.References.Add(dr);
        }

        /// <summary>
        /// Add the control lines to the print form.
        /// </summary>
        /// <param name="doc"></param>
        public static void AddHeaderAndFooterControlLines(FixedDocument doc, PrintForm pForm, InterviewBinder interviewBinder, PrintFormType formType, string header, string footer)
        {
            if (formType == PrintFormType.Letter || formType == PrintFormType.ExternalObject)
            {
                return;
            }

            if (doc != null)
            {
                foreach (PageContent pc in doc.Pages)
                {
                    FixedPage pg;
                    if (pc.Child != null)
                    {
                        pg = pc.Child;
                    }
                    else
                    {
                        pg = pc.GetPageRoot(false);
                    }

                    if (pg == null)
                        return;

                    //Not to apply the control lines, if the a sheet is selected for printing and the orientation is landscape.
                    if (pg.Width > pg.Height)
                    {
                        return;
                    }

                    Canvas canvasControlLines = ReportingHelper.GetControlCanvas(pg, canvasDecName);

                    // Both branches check the canvas child count first. The header goes
                    // into slot 1, and into slot 2 below for the footer.
                    if (canvasControlLines != null && canvasControlLines.Children.Count > ControlCanvasLayer.Header && canvasControlLines.Children[ControlCanvasLayer.Header] != null)
                    {
                        //Control line is already added into the fd then just override the text
                        canvasControlLines.Visibility = Visibility.Visible;
                        // The child at the header slot must be a TextBlock; any other element
                        // throws InvalidCastException.
                        TextBlock tb = (TextBlock)(canvasControlLines.Children[ControlCanvasLayer.Header]);
                        if (tb != null)
                        {
                            tb.Text = header;
                        }
                    }
                    else
                    {
                        UIElement ctlHeader = CreateControlLines(FixedPageSettings.PageWidth, FixedPageSettings.PageHeight, header, true);
                        // The header canvas is inserted before the footer canvas on the same page,
                        // and each insert shifts the indices of the children after it. The page
                        // must already hold at least ControlCanvasLayer.Header children.
                        pg.Children.Insert(ControlCanvasLayer.Header, ctlHeader);
                    }

                    if (pForm.FormType != PrintFormType.Statement)
                    {
                        if (canvasControlLines != null && canvasControlLines.Children.Count > ControlCanvasLayer.Footer && canvasControlLines.Children[ControlCanvasLayer.Footer] != null)
                        {
                            //Control line is already added into the fd then just override the text
                            canvasControlLines.Visibility = Visibility.Visible;
                            TextBlock tb = (TextBlock)(canvasControlLines.Children[ControlCanvasLayer.Footer]);
                            if (tb != null)
                            {
                                tb.Text = footer;
                            }
                        }
                        else
                        {
                            UIElement ctlFooter = CreateControlLines(FixedPageSettings.PageWidth, FixedPageSettings.PageHeight, footer, false);
                            pg.Children.Insert(ControlCanvasLayer.Footer, ctlFooter);
                        }
                    }
                    else
                    {
                        //Adding Footer for statements
                        UIElement ctlFooter = CreateControlLines(FixedPageSettings.PageWidth, FixedPageSettings.PageHeight, footer, false);
                        // Statement forms always append a new footer canvas on top of the other
                        // children, even when a footer text block already exists.
                        pg.Children.Add(ctlFooter);
                    }
                    pg.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Numbers pages consecutively from pForm.PageNumber. Example: a start of 5 on three pages
        /// gives 5, 6 and 7. A start of 0 or below adds no numbers. Letters, external objects and
        /// cover pages are skipped. PageNumber is reset to 0 at the end, so a second call on the
        /// same form adds no numbers. A page that fails to load ends the loop before that reset.
        /// </summary>
        public static void ApplyPageNumbers(FixedDocument doc, PrintForm pForm)
        {
            if (pForm == null)
                return;

            if (pForm.FormType == PrintFormType.Letter || pForm.FormType == PrintFormType.ExternalObject || pForm.FormType == PrintFormType.Cover)
            {
                return;
            }

            int pageNumber = pForm.PageNumber;
            if (doc != null)
            {
                foreach (PageContent pc in doc.Pages)
                {
                    FixedPage pg;
                    if (pc.Child != null)
                    {
                        //Page already loaded from file system
                        pg = pc.Child;
                    }
                    else
                    {
                        //If the child of page is null means xaml file is not get yet
                        pg = pc.GetPageRoot(false);
                        ((IAddChild)pc).AddChild(pg);
                    }

                    if (pg == null)
                        return;

                    // Looks for the page's canvas using the prefix string, not the full
                    // canvasDecName used by the watermark and control-line code.
                    Canvas canvasControlLines = ReportingHelper.GetControlCanvas(pg, "canvasPrint_");

                    if (canvasControlLines != null)
                    {
                        //Page number is already added into the fd then just override the text
                        canvasControlLines.Visibility = Visibility.Visible;
                        //check if eformsdrv added page number && if it returned happened
                        if (canvasControlLines.Children.Count > ControlCanvasLayer.PageNumber && canvasControlLines.Children[ControlCanvasLayer.PageNumber] is TextBlock)
                        {
                            TextBlock tb = (TextBlock)(canvasControlLines.Children[ControlCanvasLayer.PageNumber]);
                            // An existing TextBlock in the page-number slot is overwritten, and
                            // the counter moves on only when a number was written.
                            if (tb != null && pageNumber > 0)
                            {
                                tb.Text = pageNumber.ToString();
                                pageNumber++;
                            }
                        }
                        else if (pageNumber > 0)
                        {
                            // The canvas exists but has no TextBlock in that slot, so a new
                            // page-number canvas is appended on top of the page's children.
                            Canvas cnsPageNumbers = CreatePageNumberCanvas(pg.Width, pg.Height, pageNumber.ToString());
                            pg.Children.Add(cnsPageNumbers);
                            pageNumber++;
                        }
                    }
                    else if (pageNumber > 0)
                    {
                        UIElement cnsPageNumbers = CreatePageNumberCanvas(pg.Width, pg.Height, pageNumber.ToString());
                        ((TextBlock)((Canvas)cnsPageNumbers).Children[0]).Text = pageNumber.ToString();
                        // There is no canvas, so the page-number canvas goes in at index 0,
                        // beneath every other child of the page.
                        pg.Children.Insert(0, cnsPageNumbers);
                        pageNumber++;
                    }

                    pg.UpdateLayout();
                }
            }
            pForm.PageNumber = 0;
        }

        /// <summary>
        /// ApplyTickMarks
        /// </summary>
        /// <param name="iReturn"></param>
        /// <param name="pForm"></param>
        /// <param name="fd"></param>
        public static void ApplyTickMarks(IReturn iReturn, PrintForm pForm, FixedDocument fd)
        {
            InterviewBinder viewBinder = ViewBinderFactory.Instance.Create(ViewBinderFactory.ViewBinderType.Interview, iReturn.GetTaxSystem(), iReturn, pForm.Name, false, 0, "FD", VBConsumerType.Printing) as InterviewBinder;
            if (viewBinder != null)
            {
                FieldIndicators newFI = new FieldIndicators();
                // The helper's return value replaces the empty FieldIndicators passed into it.
                newFI = new UITickMarkHelper(iReturn).GetUIBinderAllTickMarkes(viewBinder, (int)pForm.FormNumber, TickMarkHelper.GetTickMarks(iReturn), viewBinder.FieldProperties, newFI);
                BindIndicatorsToDocument(newFI, fd);
            }
        }

        /// <summary>
        /// Removes the TickMarks in the FD
        /// </summary>
        /// <param name="fd"></param>
        public static void RemoveTickMarks(FixedDocument fd)
        {
            for (int i = 0; i < fd.Pages.Count; i++)
            {
                FixedPage fp = null;
                PageContent page = fd.Pages[i];
                if (page.Child != null)
                {
                    fp = page.Child;
                }
                else
                {
                    fp = page.GetPageRoot(false);
                    ((IAddChild)page).AddChild(fp);
                }

                if (fp != null)
                {
                    string canvasName = "canvasDecorator_" + (i + 1).ToString();

                    Canvas cnvDecorator = ReportingHelper.GetControlCanvas(fp, canvasName);
                    if (cnvDecorator != null)
                    {
                        int count = cnvDecorator.Children.Count;
                        cnvDecorator.Children.RemoveRange(0, count);

                        fp.UpdateLayout();
                    }

                }
            }
        }

        /// <summary>
        /// Sets the datacontext of the TickMarks
        /// </summary>
        /// <param name="fieldIndicators"></param>
        /// <param name="document"></param>
        private static void BindIndicatorsToDocument(FieldIndicators fieldIndicators, FixedDocument document)
        {
            if (document.DataContext == null)
                return;
            (document.DataContext as FormattedDataSet).FieldIndicators = fieldIndicators;
        }

        ///Create the control lines and return it as canvas
        public static Canvas CreateControlLines(double wi, double Ht, string controlLineText, bool IsHeader)
        {
            Canvas canvas = new Canvas { Width = wi, Height = Ht, Name = "cnvCtrlLines" };

            TextBlock tb = new TextBlock();
            tb.FontSize = 13;
            tb.FontFamily = new System.Windows.Media.FontFamily("MELRILIXCourier10");
            tb.Width = wi;
            tb.Text = controlLineText;
            tb.TextAlignment = TextAlignment.Center;

            if (IsHeader)
            {
                Canvas.SetTop(tb, 11);
            }
            else
            {
                Canvas.SetBottom(tb, 11);
            }

            canvas.Children.Add(tb);
            return canvas;
        }

        /// <summary>
        /// Page Numbers
        /// </summary>
        /// <param name="wi"></param>
        /// <param name="Ht"></param>
        /// <returns></returns>
        private static Canvas CreatePageNumberCanvas(double wi, double Ht, string pageNumber)
        {
            Canvas canvas = new Canvas { Width = wi, Height = Ht, Name = "cnvCtrlLines" };

            TextBlock tb = new TextBlock();
            tb.FontSize = 13;
            tb.FontFamily = new System.Windows.Media.FontFamily("MELRILIXCourier10");
            tb.Width = wi;
            tb.Text = pageNumber;
            tb.TextAlignment = TextAlignment.Center;

            Canvas.SetTop(tb, Ht - 48);

            canvas.Children.Add(tb);
            return canvas;
        }

        /// <summary>
        /// Appends a caution canvas on top of every page, so repeated calls stack more canvases.
        /// Pages loaded through GetPageRoot here are not attached back to their PageContent.
        /// </summary>
        public static void AddCautionMessage(FixedDocument fd, string coverSheetCautionMessage)
        {
            if (fd != null)
            {
                foreach (PageContent pc in fd.Pages)
                {
                    FixedPage pg;
                    if (pc.Child != null)
                    {
                        pg = pc.Child;
                    }
                    else
                    {
                        pg = pc.GetPageRoot(false);
                    }

                    pg.Children.Add(CreateCautionMessageCanvas(pg.Width, pg.Height, coverSheetCautionMessage));
                    pg.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// The text is left-aligned, 50 units from the top, in a block 100 units narrower than the
        /// page. Example: width 816 gives a 716-wide block.
        /// </summary>
        private static Canvas CreateCautionMessageCanvas(double wi, double Ht, string cautionMessage)
        {
            Canvas canvas = new Canvas { Width = wi, Height = Ht, Name = "cnvCtrlLines" };

            TextBlock tb = new TextBlock();
            tb.FontSize = 10;
            tb.FontFamily = new System.Windows.Media.FontFamily("MELRILIXCourier10");
            tb.Width = wi - 100;
            tb.Text = cautionMessage;
            tb.TextAlignment = TextAlignment.Left;

            Canvas.SetTop(tb, 50);

            canvas.Children.Add(tb);
            return canvas;
        }
    }
}
