/*
 * Builds a field override report for a tax return as fixed pages of monospaced text. The
 * constructor collects the return's override entries and the comma and pennies switches.
 * GetOverrideFxSummaryReport resolves each entry to a report item, drops entries without form
 * information, sorts the rest, and formats each as one row in a text buffer. Whenever the line
 * count reaches MaxLines, and once at the end, a new template page is added, the column header is
 * put before the buffered rows, and the buffer is written to that page as text blocks.
 */
using MELRILIX.Print.Compounders;
using MELRILIX.Print.Entities;

using MELRILIX.Tax.UI.Entities;
using MELRILIX.Pfx.Tax.ReturnHelper.AnnotationFieldHelper;
using MELRILIX.Tax.UI.Entities.FormDef;

using MELRILIX.Tax.UI.Entities.PDF;
using MELRILIX.Tax.UI.Entities.ReturnReports;
using MELRILIX.Tax.UI.Entities.Units;
using MELRILIX.Tax.UI.Shared.Entities;
using MELRILIX.Tax.UI.Shared.Entities.Overrides;
using MELRILIX.Tax.Library.Shared.AnnotationFramework;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework;
using MELRILIX.Tax.Library.Shared.PrintReport;
using MELRILIX.Pfx.Tax.Entities.Overrides;


using Microsoft.Win32;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Xps.Packaging;

using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Serialization;

namespace MELRILIX.Print.Printing.Classes
{
    public class OverridesBuilder : IDisposable
    {
        private MELRILIX.Tax.Library.Shared.IReturn m_taxReturn;

        /// <summary>
        /// Counts rows and header lines on the current page; a new page is started when it reaches
        /// MaxLines.
        /// </summary>
        private int m_lineCount = 0;

        /// <summary>
        /// Override entries of the return; null when the return has no override report, in which
        /// case the report is an empty document.
        /// </summary>
        private ISortableCollectionBase<IOverrideReportEntry> m_overrideReportInfoList;

        private int m_pageCount = 0;

        private StringBuilder m_content = new StringBuilder();

        /// <summary>
        /// Number switches, each on when its system variable equals 1.
        /// </summary>
        private bool m_comma = false;
        private bool m_pennies = false;
        /// <summary>
        /// Printed at the start of every page header.
        /// </summary>
        private string m_clientID = string.Empty;

        /// <summary>
        /// Leaves every dependency unset, including the document that GetOverrideFxSummaryReport
        /// returns.
        /// </summary>
        public OverridesBuilder() { }
        public OverridesBuilder(MELRILIX.Tax.Library.Shared.IReturn taxReturn)
        {
            m_taxReturn = taxReturn;
            m_clientID = m_taxReturn.ReturnInfo.GetClientID();
            this._reverseMapHelper = new ReverseMapHelper(m_taxReturn);

            PrepareOverrideData();
            m_overridesFxDocument = new MELRILIX.Print.FxControlLibrary.Lite.Model.FixedDocument();
            if (taxReturn.SysVars._commas == 1) m_comma = true;
            if (taxReturn.SysVars._pennies == 1) m_pennies = true;
        }

        /// <summary>
        /// Resolves each non-null entry to a report item and caches it on the entry under
        /// "reportitem", so later calls reuse it. Only entries with a positive form number, a form
        /// name and a menu name become rows. The rows are then sorted in descending order with
        /// OverridesComparer.
        /// </summary>
        private MELRILIX.Tax.UI.Shared.Entities.Overrides.OverrideReportDataCollection SortOverrideReport(
            List<MELRILIX.Tax.Library.Shared.AnnotationReportFramework.IOverrideReportEntry> reportList)
        {
            MELRILIX.Tax.UI.Shared.Entities.Overrides.OverrideReportDataCollection list = new MELRILIX.Tax.UI.Shared.Entities.Overrides.OverrideReportDataCollection();
            if (reportList == null) return list;
            foreach (MELRILIX.Tax.Library.Shared.AnnotationReportFramework.IOverrideReportEntry item in reportList)
            {
                MELRILIX.Tax.UI.Shared.Entities.ReportItem reportItem = null;
                if (item != null)
                {
                    // Reuses the cached value only when it really is a ReportItem; otherwise it is
                    // resolved again and stored.
                    if (item.GetNamedProperty("reportitem") != null && (((Dictionary<string, object>)item.CustomDataCache)["reportitem"] is MELRILIX.Tax.UI.Shared.Entities.ReportItem))
                        reportItem = item.GetNamedProperty("reportitem") as ReportItem;
                    else
                    {
                        reportItem = _reverseMapHelper.GetInterviewReportFieldInfo(item);
                        item.SetNamedProperty("reportitem", reportItem);
                    }

                    if (reportItem != null && reportItem.ViewFormNumber > 0 && !String.IsNullOrEmpty(reportItem.ViewFormName) && !String.IsNullOrEmpty(reportItem.MenuName))
                    {
                        OverrideReportData data = new OverrideReportData()
                        {
                            FxControlName = reportItem.ControlName,
                            Value = reportItem.IsDateField ? (object)PrintUIHelper.FormatDateField(item, reportItem) : (object)item.Value,
                            ViewFormNumber = (uint)item.InterviewFieldInfo.ViewFormNumber,
                            Description = item.Caption,
                            BoxNumber = reportItem.BoxNumber,
                            EntityNumber = item.InterviewFieldInfo.EntityOccuranceNumber,
                            ViewFormName = reportItem.ViewFormName,
                            MenuName = reportItem.MenuName
                        };

                        list.Add(data);
                    }
                }
            }

            if (list.Count >= 0)
            {
                list.SortObjectType = typeof(MELRILIX.Tax.UI.Shared.Entities.Overrides.OverrideReportData);
                list.SortingOrder = SortOrder.Descending;
                list.Sort(new OverridesComparer());
            }

            return list;
        }

        /// <summary>
        /// Returns the document unchanged when there are no entries. Each sorted row is buffered,
        /// and rows left after the loop get a final page with its header.
        /// </summary>
        public MELRILIX.Print.FxControlLibrary.Lite.Model.FixedDocument GetOverrideFxSummaryReport()
        {
            if (m_overrideReportInfoList == null || m_overrideReportInfoList.Count <= 0) return m_overridesFxDocument;

            string taxYear = m_taxReturn.GetTaxSystem().TaxSystemInfo.Year.ToString();
            string taxSystem = m_taxReturn.GetTaxSystem().TaxSystemInfo.ShortCode;

            var reportList = SortOverrideReport(m_overrideReportInfoList.Cast<MELRILIX.Tax.Library.Shared.AnnotationReportFramework.IOverrideReportEntry>().ToList());
            if (reportList == null) return m_overridesFxDocument;

            foreach (MELRILIX.Tax.UI.Shared.Entities.Overrides.OverrideReportData reportData in reportList.GetCollection())
            {
                PrepareOverridesReport(reportData, taxYear, taxSystem);
            }

            if (m_content.Length > 0)
            {
                CreateNewPage();
                AddData();
            }
            return m_overridesFxDocument;
        }

        private void PrepareOverrideData()
        {
            if (m_taxReturn == null || m_taxReturn.AnnotationReportManager.OverrideReport == null ||
                m_taxReturn.AnnotationReportManager.OverrideReport.Items == null)
            {
                return;
            }
            this.m_overrideReportInfoList = m_taxReturn.AnnotationReportManager.OverrideReport.Items;
        }

        /// <summary>
        /// Adds four lines to the line count: client ID, title and today's short date in widths 27,
        /// 21 and 28 between 8-space margins, a blank line, the column headings and another blank
        /// line. They are put in front of whatever rows are already buffered.
        /// </summary>
        private void CreateHeaderContent()
        {
            string today = DateTime.Now.ToShortDateString();
            string strReportTitle = "Field Override Report";
            string margin = new String(' ', 8);
            string formColumnIndent = new String(' ', 12);
            string firstHeaderString = string.Format(
                 margin + "{0,-27}{1,21}{2,28}" + margin,
                  m_clientID,
                strReportTitle,
                today);

            StringBuilder headerContent = new StringBuilder();
            headerContent.AppendLine(firstHeaderString);
            m_lineCount++;

            headerContent.AppendLine();
            m_lineCount++;


            string secondHeaderstring = string.Format(
               formColumnIndent + "{0,-18}{1,-32}{2,-11}",
               "Form",
               "Description",
               "Amount\\Text");

            headerContent.AppendLine(secondHeaderstring);
            m_lineCount++;


            headerContent.AppendLine();
            m_lineCount++;

            string strOverrideReport = m_content.ToString();
            m_content = new StringBuilder();
            m_content.Append(headerContent.ToString());
            m_content.Append(strOverrideReport);
        }

        /// <summary>
        /// Each AddPage call reads this once to get the page it adds, built from the named laser
        /// mask template.
        /// </summary>
        public MELRILIX.Print.FxControlLibrary.Lite.Model.FixedPage LaserMaskFxFixedPage
        {
            get { return ReportingHelper.GetFxLaserMaskXAML(m_taxReturn, "SPL_000481.XAML"); }
        }

        private void AddPage()
        {
            m_currentFxPage = this.LaserMaskFxFixedPage;
            m_overridesFxDocument.Children.Add(m_currentFxPage);
        }

        private void AddHeader()
        {
            CreateHeaderContent();
        }

        /// <summary>
        /// Row layout is a 12-space indent, the menu name in 18 columns, the description cut to 30
        /// characters and padded to 37, then the formatted value. A full page first gets its header
        /// and buffered rows; the buffer is then cleared before this row is added.
        /// </summary>
        private void PrepareOverridesReport(MELRILIX.Tax.UI.Shared.Entities.Overrides.OverrideReportData reportData, string taxYear, string taxSystem)
        {
            string description = "";
            if (!string.IsNullOrEmpty(reportData.Description))
            {
                description = reportData.Description.Length > 30 ? reportData.Description.Substring(0, 30) : reportData.Description;
            }

            string formColumnIndent = new String(' ', 12);


            string formValue = ApplyFormatter(reportData.Value.ToString());
            // The Form column shows the menu name for the form number, looked up for this tax year
            // and system.
            string menuName = ReportingHelper.GetMenuName(taxYear, taxSystem, (int)reportData.ViewFormNumber);

            string reportString = string.Format(formColumnIndent + "{0,-18}{1,-37}{2,0}",
                    menuName,
                    description,
                    formValue);

            if (m_lineCount >= FixedPageSettings.MaxLines)
            {
                // The page must exist and carry its header before AddData writes the buffer to it.
                CreateNewPage();
                AddData();
                this.m_content = new StringBuilder();
            }
            m_content.AppendLine(reportString);
            m_lineCount++;
        }

        /// <summary>
        /// Text that does not parse as a number comes back unchanged. With commas on, 1234.5
        /// becomes "1,234.50". With pennies on, the value is parsed again and printed in fixed
        /// format, so pennies decides the final text: "1234.50".
        /// </summary>
        private string ApplyFormatter(string value)
        {
            double i;
            bool worked = double.TryParse(value, out i);
            string format = string.Empty;
            string ret = value;
            if (worked)
            {
                if (m_comma)
                {
                    ret = string.Format("{0:N}", Convert.ToDouble(ret));
                }
                if (m_pennies)
                {
                    ret = string.Format("{0:F}", Convert.ToDouble(ret));
                }
            }

            return ret;
        }

        /// <summary>
        /// Position of the next text block; originY moves down by originYInc per line and goes back
        /// to 40 only in CreateNewPage.
        /// </summary>
        double originX = 11;
        double originY = 40;
        double originYInc = 14.5;
        /// <summary>
        /// Splits the buffer on line breaks and places each line as a 12-point text block on the
        /// current page.
        /// </summary>
        private void AddData()
        {

            string strData = m_content.ToString();
            string[] lines = System.Text.RegularExpressions.Regex.Split(strData, Environment.NewLine);
            foreach (var l in lines)
            {
                var m = new TextBlock();
                m.Width = FixedPageSettings.PageWidth;
                m.CustomFontSize = 12;
                m.FontType = "MELRILIXCourier10";
                m.Left = originX;
                m.Top = originY;
                m.Text = l.TrimEnd('\r', '\n');
                m_currentFxPage.Children.Add(m);
                 originY += originYInc;
            }
        }

        //Create a new page with Another Header String
        private void CreateNewPage()
        {
            // Sets the write position back to the top before the page is added, so each page's
            // text starts at the same height.
            originY = 40;
            //Create a new page;
            m_pageCount++;
            AddPage();
            m_lineCount = 0;
            //Add Header at the start of the page
            AddHeader();
        }

        #region "IDisposable Methods"
        Boolean _disposed;
        MELRILIX.Print.FxControlLibrary.Lite.Model.FixedDocument m_overridesFxDocument;
        MELRILIX.Print.FxControlLibrary.Lite.Model.FixedPage m_currentFxPage;

        MELRILIX.Tax.UI.Entities.FormDef.ReverseMapHelper _reverseMapHelper;
        /// <summary>
        /// Only marks the builder disposed; repeat calls return early, and the returned document is
        /// not disposed here.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "m_overridesFxDocument")]
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = true;
        }
        #endregion
    }
}
