/*
 * Builds a fixed-layout report that lists each form having at least one reversed tick mark on the
 * tax return. The constructor captures the return's client ID, tax year and tax-system short code,
 * and takes the tick mark report items. GetFxReversedTickMarksReport then filters those items and
 * writes one padded text line per distinct form number into a shared StringBuilder. It flushes
 * that buffer as positioned TextBlocks onto the current FixedPage whenever the page fills or the
 * list ends. Each new page begins with a four-line header written into the same buffer, so the
 * buffer, the current page and the line counter must advance together.
 */
#region Using Directives

using MELRILIX.Print.DataAccess.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Print.Interface;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework;
using MELRILIX.Tax.UI.Shared;
using MELRILIX.Tax.UI.Shared.Annotate;
using MELRILIX.Tax.UI.Shared.Factories;
using Unity;
using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using MELRILIX.Print.Printing;
using MELRILIX.Tax.UI.Statements;
using MELRILIX.Tax.UI.Return;
using MELRILIX.Print.ShellServices;

#endregion

namespace MELRILIX.Print.Printing.Classes
{
    public class ReversedTickMarksBuilder : IDisposable
    {

        #region Private Member
        private IReturn m_taxReturn;
        private string m_clientID = string.Empty;
        private ISortableCollectionBase<ITickMarkReportEntry> m_reverseTickMarkReportList;

        /// <summary>
        /// Counts the buffer lines on the current page, header included. CreateNewPage sets it to 0
        /// before the header adds 4, and PrepareReversedTickMarkReport starts a new page once the
        /// count reaches FixedPageSettings.MaxLines.
        /// </summary>
        private int m_lineCount = 52; //52 lines fit on a page
        private int m_pageCount = 0;
        private string m_taxYear;
        private string m_taxSystem;
        /// <summary>
        /// Holds the text of the current page only: header and form lines collect here until
        /// AddData turns them into TextBlocks. It is replaced with a fresh builder each time a page
        /// is flushed.
        /// </summary>
        private System.Text.StringBuilder m_content = new System.Text.StringBuilder();
        private FixedDocument m_fxTickmarkDocument;
        /// <summary>
        /// AddData writes to this page. It stays null until the first qualifying entry, which is
        /// how PrepareReportContent knows to create page 1.
        /// </summary>
        private FixedPage m_fxCurrentPage;
        #endregion


        #region Property Definition
        /// <summary>
        /// property for getting Fxfixed page
        /// </summary>
        public FixedPage FxLaserMaskFixedPage
        {
            get
            {
                // Each access calls ReportingHelper again with the fixed mask name; AddPage reads
                // it once per new page.
                return ReportingHelper.GetFxLaserMaskXAML(m_taxReturn, "SPL_000481.XAML");
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves every return-derived field unset and the document null, so
        /// GetFxReversedTickMarksReport on an instance built this way returns null.
        /// </summary>
        public ReversedTickMarksBuilder() { }

        /// <summary>
        /// Unity's Dependency attribute marks this property to be filled by the container when it
        /// builds up the instance.
        /// </summary>
        [Dependency]
        public ITickMarkManager TickMarkManager { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReversedTickMarksBuilder"/> class.
        /// </summary>
        public ReversedTickMarksBuilder(IReturn taxReturn)
        {
            this.m_taxReturn = taxReturn;
            // Client ID, year and short code are captured once here; the header and the menu-name
            // lookups use these copies.
            m_clientID = this.m_taxReturn.ReturnInfo.GetClientID();
            m_taxYear = m_taxReturn.GetTaxSystem().TaxSystemInfo.Year.ToString();
            m_taxSystem = m_taxReturn.GetTaxSystem().TaxSystemInfo.ShortCode;
            // Leaves m_reverseTickMarkReportList null when the annotation manager has no tick mark
            // report or no items, and PrepareReportContent treats that as an empty report.
            UpdateReverseTickMarkReportList();

            m_fxTickmarkDocument = new FixedDocument();
        }
        #endregion

        #region Function Definition
        /// <summary>
        /// Loads the Reverse Form which has reverse tickmarks
        /// </summary>
        /// <returns></returns>
        private void UpdateReverseTickMarkReportList()
        {
            //Return Could be null for Converted Return
            if (m_taxReturn == null ||
                m_taxReturn.AnnotationReportManager.TickMarkReport == null ||
                m_taxReturn.AnnotationReportManager.TickMarkReport.Items == null)
            {
                return;
            }

            // The collection is kept by reference, so the report reflects whatever entries it
            // holds when GetFxReversedTickMarksReport runs.
            m_reverseTickMarkReportList = m_taxReturn.AnnotationReportManager.TickMarkReport.Items;
        }

        /// <summary>
        /// Gets the fx Reversed Tick Marks Report
        /// </summary>
        /// <returns></returns>
        public FixedDocument GetFxReversedTickMarksReport()
        {
            // This call runs the whole build; the returned document has no pages if no entry
            // carries a reversed flag.
            PrepareReportContent();
            return m_fxTickmarkDocument;
        }

        /// <summary>
        /// Prepares the report content.
        /// </summary>
        private void PrepareReportContent()
        {
            if (m_reverseTickMarkReportList != null && m_reverseTickMarkReportList.Count > 0)
            {
                // Form numbers already listed. An entry whose form number was seen earlier is
                // skipped, so a form with several reversed tick marks appears once.
                List<uint> reverseTickFormNumber = new List<uint>();
                foreach (ITickMarkReportEntry reportEntry in m_reverseTickMarkReportList)
                {
                    // An entry qualifies if the overall mark or any of its first, second or third
                    // ticks is reversed.
                    if (reportEntry.TickMarkData.IsReversed || reportEntry.TickMarkData.IsFirstTickReversed ||
                        reportEntry.TickMarkData.IsSecondTickReversed || reportEntry.TickMarkData.IsThirdTickReversed)
                    {
                        if (!reverseTickFormNumber.Contains(reportEntry.FormNumber))
                        {
                            if (m_fxCurrentPage == null)
                            {
                                // Page 1
                                CreateNewPage();
                            }
                            PrepareReversedTickMarkReport(reportEntry);
                            reverseTickFormNumber.Add(reportEntry.FormNumber);
                        }
                    }
                }

                // Flushes the last, partly filled page; without this step the final lines would
                // stay in the buffer and never reach a page. The buffer is never empty once a page
                // exists, because the header is always written into it.
                if (m_content.Length > 0)
                {
                    AddData();
                }
            }
        }

        /// <summary>
        /// Prepares the reversed tick mark report
        /// </summary>
        /// <param name="reportEntry"></param>
        private void PrepareReversedTickMarkReport(ITickMarkReportEntry reportEntry)
        {
            // Each line is a 12-space indent followed by the menu name padded on the right to 18
            // characters. A 4-character name gives 12 spaces, the name, then 14 spaces; longer
            // names are not cut.
            string strSpace = new string(' ', 12);
            string strMenuName = ReportingHelper.GetMenuName(m_taxYear, m_taxSystem, Convert.ToInt32(reportEntry.FormNumber));
            string data = string.Format("{0}{1,-18}", strSpace, strMenuName);
            // The order matters. AddData must place the full buffer on the old page before
            // m_content is replaced, and only then may CreateNewPage swap m_fxCurrentPage and
            // write the new header into the fresh buffer.
            if (m_lineCount >= FixedPageSettings.MaxLines)
            {
                //If line count reaches 52 we will Create a new page.
                AddData();
                m_content = new System.Text.StringBuilder();
                CreateNewPage();
            }
            m_content.AppendLine(data);
            m_lineCount++;
        }

        /// <summary>
        /// Creates the header content.
        /// </summary>
        private void CreateHeaderContent()
        {
            // Uses the current culture's short date at the moment each page header is built.
            String strDate = System.DateTime.Now.ToShortDateString();
            string strTitle = "Reversed Tick Marks Report (All)";

            string margin = new string(' ', 4);
            string formColumnIndent = new string(' ', 12);

            // The header row is a 4-space margin, the client ID left-aligned in 21 columns, the
            // title right-aligned in 37 (the 32-character title gets 5 leading spaces), the date
            // right-aligned in 24, then the margin again.
            string formattedData = string.Format("{0}{1,-21}{2,37}{3,24}{0}", margin, m_clientID, strTitle, strDate);
            m_content.AppendLine(formattedData);
            m_lineCount++;

            // The header takes four buffer lines in all: this row, a blank line, the Form column
            // heading at the same 12-space indent as the data lines, and another blank line.
            m_content.AppendLine();
            m_lineCount++;

            string formattedDataEntity = string.Format("{0}{1,-18}", formColumnIndent, "Form");
            m_content.AppendLine(formattedDataEntity);
            m_lineCount++;

            m_content.AppendLine();
            m_lineCount++;
        }

        /// <summary>
        /// Adds the page property like width and height.
        /// </summary>
        private void AddPage()
        {
            // The page supplied by the property is sized, given the font key and appended to the
            // document, so pages appear in the order they are created.
            m_fxCurrentPage = FxLaserMaskFixedPage;
            m_fxCurrentPage.Width = FixedPageSettings.PageWidth;
            m_fxCurrentPage.Height = FixedPageSettings.PageHeight;

            // Registers the font key that AddData's TextBlocks use; the ContainsKey check keeps it
            // from being added twice when the mask page already has it.
            if (!m_fxCurrentPage.Fonts.ContainsKey("MELRILIXCourier10"))
            {
                m_fxCurrentPage.Fonts.Add("MELRILIXCourier10", "");
            }
            m_fxTickmarkDocument.Children.Add(m_fxCurrentPage);
        }

        /// <summary>
        /// Adds header content to the page
        /// </summary>
        private void AddHeader()
        {
            CreateHeaderContent();
        }

        /// <summary>
        /// Adds the data.
        /// </summary>
        private void AddData()
        { 
            // Splitting on Environment.NewLine yields one element per AppendLine plus a trailing
            // empty string, which becomes an empty TextBlock after the last line.
            string[] strLines = System.Text.RegularExpressions.Regex.Split(m_content.ToString(), Environment.NewLine);

            // Lines start 40 units from the top and step down 14.9 each; the fifth line (index 4)
            // lands at 40 + 4 × 14.9 = 99.6.
            double ypos = 40;
            foreach (string strData in strLines)
            {
                TextBlock textBlock = new TextBlock();
                textBlock.FontType = "MELRILIXCourier10";
                textBlock.CustomFontSize = 12;
                textBlock.Width = FixedPageSettings.PageWidth;
                textBlock.Text = strData.TrimEnd('\r', '\n');
                textBlock.Left = 11;
                textBlock.Top = ypos;
                ypos = ypos + 14.9;

                m_fxCurrentPage.Children.Add(textBlock);
            }
        }

        /// <summary>
        /// Creates the new page.
        /// </summary>
        private void CreateNewPage()
        {
            // m_lineCount is reset after AddPage and before AddHeader so that the header's four
            // lines count toward the new page.
            m_pageCount++;
            AddPage();
            m_lineCount = 0;

            AddHeader();
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Does the implicit disponsal of the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        bool _disposed;

        /// <summary>
        /// Does the actual disposal of the object
        /// </summary>
        /// <param name="disposing"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "m_fxTickmarkDocument")]
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!_disposed)
            {
                // Only records that disposal ran. No fields are released, and repeated calls do
                // nothing further.
                _disposed = true;
            }
        }
        #endregion
    }
}
