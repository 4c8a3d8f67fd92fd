using System;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using MELRILIX.CommonUIFramework.Controls;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.IO;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Entities.FormDef;
using MELRILIX.Tax.UI.Entities.Worksheets;
using MELRILIX.Pfx.Tax.ReturnHelper;
using MELRILIX.Print.ExceptionHandle;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Helper class for proc file printing reports
    /// </summary>
    public class ReportingHelper
    {
        /// <summary>The report font the builders name on their pages (its source is the installed font).</summary>
        public const string CourierFont = "MELRILIXCourier10";

        public const string FontURI = "";

        #region Previous version designer based report helper method.

        /// <summary>
        /// Gets FixedPage (in XAML) for print submit mask
        /// </summary>
        /// <param name="xamlFilename">in XAML file name</param>
        /// <param name="iReturn">return</param>
        /// <returns>XAML FixedPage</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public static FixedPage GetLaserMaskXAML(string xamlFilename, IReturn iReturn)
        {
            // Returns null when there is no tax system or no metadata stream is found.
            FixedPage retVal = null;
            Stream meta = null;

            IFormMetaAccess formMeta = null;

            ITaxSystem taxSys = iReturn.GetTaxSystem();
            if (taxSys != null)
            {
                formMeta = taxSys.TaxSystemInfo.GetNamedProperty("FormMeta") as IFormMetaAccess;

                //Laser mask xaml file name is in the format "SPL_000481.XAML".

                try
                {
                    // Any failure loading the named mask falls back to the default laser mask. A
                    // failure of the fallback is not caught.
                    meta = formMeta.GetMeta(xamlFilename, FormMetaTypeEnum.Form);//reuse the xamlFilename of the M2 mask.
                }
                catch
                {
                    meta = formMeta.GetMeta("SPL_000481.XAML", FormMetaTypeEnum.Form);//default Laser Mask
                }
                if (meta != null)
                {
                    FixedDocument fixedDocument = (FixedDocument)XamlReader.Load(meta);
                    // Only the first page of the loaded document is used.
                    PageContent pageContent = fixedDocument.Pages[0];
                    // The page is detached from its FixedDocument through a non-public WPF method,
                    // so it can be placed in another parent. This depends on that member's name.
                    retVal = pageContent.GetPageRoot(false);
                    //to remove the FixedPage from the FixedDocument.
                    pageContent.GetType().GetMethod("RemoveLogicalChild", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pageContent, new object[] { retVal });
                    meta.Close();
                    meta = null;
                }
            }

            return retVal;
        }

        #endregion

        #region Fx Element Based report wrapper

        /// <summary>
        /// Gets fixed page from given return object and xaml file name.
        /// </summary>
        /// <param name="returnObject"></param>
        /// <param name="xamlFileName"></param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public static FxControlLibrary.Lite.Model.FixedPage GetFxLaserMaskXAML(IReturn returnObject, string xamlFilename)
        {
            // Assumes the return has a tax system. Unlike GetLaserMaskXAML, there is no null check
            // here.
            IFormMetaAccess formMetaInfo = returnObject.GetTaxSystem().TaxSystemInfo.GetNamedProperty("FormMeta") as IFormMetaAccess;
            return GetFixedPage(xamlFilename, formMetaInfo);           
        }

        /// <summary>
        /// Gets the fixed page.
        /// </summary>
        /// <param name="xamlFilename">The xaml filename.</param>
        /// <param name="formMetaAccess">The form meta access.</param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        public static FxControlLibrary.Lite.Model.FixedPage GetFixedPage(string xamlFilename, IFormMetaAccess formMetaAccess)
        {
            FxControlLibrary.Lite.Shared.Element sourceElement = null;
            try
            {
                // Any load or read failure is logged with the file name. The caller then gets a
                // blank page instead of an exception.
                XamlToLiteModelExtractor xamlToLiteModelExtractor = new XamlToLiteModelExtractor(formMetaAccess.GetMeta(xamlFilename, FormMetaTypeEnum.Form));
                sourceElement = ((IElementReader)xamlToLiteModelExtractor).Read();
                ((IDisposable)xamlToLiteModelExtractor).Dispose();
            }
            catch (Exception ex)
            {
                System.Text.StringBuilder exceptionTemplate = new System.Text.StringBuilder();
                exceptionTemplate.Append(xamlFilename);
                LoggingHelper.LogException(ex, exceptionTemplate.ToString());
            }
            FxControlLibrary.Lite.Model.FixedPage fixedPage = null;

            // An empty result gives a new blank page. Otherwise the first child is cast, which
            // yields null if that child is not a FixedPage.
            if (sourceElement == null || sourceElement.Children == null || sourceElement.Children.Count == 0)
            {
                fixedPage= new FxControlLibrary.Lite.Model.FixedPage();
            }
            else
            {
                fixedPage = sourceElement.Children[0] as FxControlLibrary.Lite.Model.FixedPage;
            }

            return fixedPage;
        }

        /// <summary>
        /// Gets the control canvas.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="canvasDecName">Name of the canvas dec.</param>
        /// <returns></returns>
        public static Canvas GetControlCanvas(System.Windows.Documents.FixedPage page, string canvasDecName)
        {
            // Returns the first Canvas whose Name starts with the given prefix, so "Dec" also
            // matches "Dec1". Returns null if none matches.
            for (int canvasIndex = 0; canvasIndex < page.Children.Count; canvasIndex++)
            {
                if (page.Children[canvasIndex] is Canvas)
                {
                    Canvas canvas = (Canvas)page.Children[canvasIndex];
                    if (canvas.Name.StartsWith(canvasDecName))
                    {
                        return canvas;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Gets the name of the menu.
        /// </summary>
        /// <param name="taxYear">The tax year.</param>
        /// <param name="taxSystem">The tax system.</param>
        /// <param name="viewFormNumber">The view form number.</param>
        /// <returns></returns>
        public static string GetMenuName(string taxYear, string taxSystem, int viewFormNumber)
        {
            // Falls back to the form number as text when there is no menu name.
            var data = FormMap.GetFormData(taxYear, taxSystem, viewFormNumber);

            if (data != null && !string.IsNullOrEmpty(data.MenuName))
            {
                return data.MenuName;
            }
            return viewFormNumber.ToString();
        }

        /// <summary>
        /// Gets the worksheet record.
        /// </summary>
        /// <param name="taxYear">The tax year.</param>
        /// <param name="taxSystem">The tax system.</param>
        /// <param name="parentWSNo">The parent WS no.</param>
        /// <param name="childWSNo">The child WS no.</param>
        /// <param name="childSOrder">The child S order.</param>
        /// <returns></returns>
        public static WorksheetRecord GetWorksheetRecord(string taxYear, string taxSystem, int parentWSNo, int childWSNo, int childSOrder)
        {
            WorksheetRecord record = null;
            // Child numbers below 47000 are looked up through the parent worksheet. From 47000 up,
            // the child is looked up directly and its section order is ignored.
            record = GetWorksheetRecord(taxYear, taxSystem, childWSNo < 47000 ? parentWSNo : childWSNo);
            if (record == null)
            {
                return null;
            }
            // A section order of -1 means the whole record is wanted.
            if (childSOrder == -1 || childWSNo >= 47000)
            {
                return record;
            }
            else if (record.Sections != null && childSOrder < record.Sections.Length)
            {
                // The section order indexes Sections, and that section's Number is looked up as a
                // worksheet. An order out of range returns null.
                int wsSectionNumber = record.Sections[childSOrder].Number;
                return GetWorksheetRecord(taxYear, taxSystem, wsSectionNumber);
            }
            return null;
        }

        /// <summary>
        /// Gets the WS section descriptions.
        /// </summary>
        /// <param name="wsRecord">The ws record.</param>
        /// <param name="sectionOrder">The section order.</param>
        /// <returns></returns>
        public static string GetWSSectionDescriptions(WorksheetRecord wsRecord, int sectionOrder)
        {
            string sectionDescription = string.Empty;
            // A null Sections array or an out-of-range order gives an empty string.
            if (wsRecord.Sections != null && sectionOrder >= 0 && sectionOrder < wsRecord.Sections.Length)
            {
                sectionDescription = wsRecord.Sections[sectionOrder].Description;
            }
            return sectionDescription;
        }

        /// <summary>
        /// Gets the worksheet record.
        /// </summary>
        /// <param name="taxYear">The tax year.</param>
        /// <param name="taxSystem">The tax system.</param>
        /// <param name="wsNo">The ws no.</param>
        /// <returns></returns>
        public static WorksheetRecord GetWorksheetRecord(string taxYear, string taxSystem, int wsNo)
        {
            var data = WorksheetMap.GetWSData(taxYear, taxSystem, wsNo);

            // A worksheet is only resolved when its data has a Unit.
            if (data != null && !string.IsNullOrEmpty(data.Unit))
            {
                return WorksheetMap.GetWSRecord(taxYear, taxSystem, data.Unit, wsNo);
            }
            return null;
        }
        #endregion
    }
}
