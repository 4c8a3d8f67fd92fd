/*
 * Turns a tax return's list report into printable fixed pages of monospaced text. The constructor
 * captures the list entries and three formatting switches from the return's system variables.
 * GetFxListReport then walks every list and writes a caption, a rule line, one row per record and
 * a total between short rule lines into a text buffer. A running line count decides when a page is
 * full; the buffer is then written as positioned text blocks onto the current page, and a fresh
 * template page is appended to the document. Layout depends on fixed-width columns, so the widths
 * in the format strings must stay in step.
 */
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.Printing.ViewModels;
using MELRILIX.Pfx.Tax.ReturnHelper.AnnotationFieldHelper;
using MELRILIX.Tax.Library.Shared.AnnotationFramework;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework;
using MELRILIX.Tax.Library.Shared.PrintReport;

using MELRILIX.Tax.UI.Statements.ViewModel;
using MELRILIX.Tax.UI.TickMarks.Library;
using MELRILIX.Tax.UI.TickMarks.Library.ViewModel;
using MELRILIX.Tax.UI.TickMarks.ViewModel;


using Microsoft.Win32;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using MELRILIX.Print.FxControlLibrary.Lite;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;

namespace MELRILIX.Print.Printing.Classes
{
    public class ListsReportBuilder : IDisposable
    {
        private MELRILIX.Tax.Library.Shared.IReturn m_taxReturn;

        
        /// <summary>
        /// Entries of the return's list report; stays null when the return has no list report, and
        /// then generation adds nothing to the document.
        /// </summary>
        private ISortableCollectionBase<IListReportEntry> m_listReportInfo;

        /// <summary>
        /// Leading spaces before each caption and each long rule line.
        /// </summary>
        private const int LEFT_MARGIN = 5;
        /// <summary>
        /// Leading spaces before each record row; 7 spaces plus the 30-character description plus
        /// the 14-character current column put the current amount's right edge at column 51, which
        /// the total and short rule lines reuse.
        /// </summary>
        private const int LIST_ENTRY_MARGIN = 7;
        /// <summary>
        /// Width of the long rule line and the maximum caption length kept.
        /// </summary>
        private const int LLINE_FORMAT_LEN = 62;

        private int m_pageCount = 0;
        private StringBuilder m_content = new StringBuilder();
        /// <summary>
        /// Starts at MaxLines so that the first entry processed creates the first page before
        /// anything is written.
        /// </summary>
        private int m_lineCount = FixedPageSettings.MaxLines;
        /// <summary>
        /// Each switch is on when the matching system variable equals 1.
        /// </summary>
        private bool m_isUpperCase = false;
        private bool m_negativeNosinBrackets = false;
        private bool m_commas = false;
        /// <summary>
        /// Leaves the return and document unset; GetFxListReport then finds no entries and returns
        /// null.
        /// </summary>
        public ListsReportBuilder() { }
        public ListsReportBuilder(MELRILIX.Tax.Library.Shared.IReturn taxReturn)
        {
            m_taxReturn = taxReturn;
            UpdateListData();
            m_fxListsReportDocument = new MELRILIX.Print.FxControlLibrary.Lite.Model.FixedDocument();
            if (taxReturn.SysVars._curUpper == 1) m_isUpperCase = true;
            if (taxReturn.SysVars._negParents == 1) m_negativeNosinBrackets = true;
            if (taxReturn.SysVars._commas == 1) m_commas = true;
        }

        /// <summary>
        /// Copies the report items only when the return, its list report and the items all exist;
        /// otherwise m_listReportInfo keeps its previous value.
        /// </summary>
        private void UpdateListData()
        {
            if (m_taxReturn == null || m_taxReturn.AnnotationReportManager.ListReport == null ||
                m_taxReturn.AnnotationReportManager.ListReport.Items == null)
            {
                return;
            }
            this.m_listReportInfo = m_taxReturn.AnnotationReportManager.ListReport.Items;
        }
        /// <summary>
        /// Read once by each AddPage call to get the page to add, built from the named laser mask
        /// template.
        /// </summary>
        public MELRILIX.Print.FxControlLibrary.Lite.Model.FixedPage FxLaserMaskFixedPage
        {
            get { return ReportingHelper.GetFxLaserMaskXAML(m_taxReturn, "SPL_000901.XAML"); }
        }
        public MELRILIX.Print.FxControlLibrary.Lite.Model.FixedDocument GetFxListReport()
        {
            GenerateReportContent();
            return m_fxListsReportDocument;
        }
        /// <summary>
        /// Continues a document that already has pages, so list pages follow them; a document
        /// without children is ignored and the builder's own document is used.
        /// </summary>
        public MELRILIX.Print.FxControlLibrary.Lite.Model.FixedDocument GetFxListReport(MELRILIX.Print.FxControlLibrary.Lite.Model.FixedDocument noteReport)
        {
            if (noteReport.HasChildren)
            {
                m_fxListsReportDocument = noteReport;
            }

            GenerateReportContent();
            return m_fxListsReportDocument;
        }

        /// <summary>
        /// Before each list, a full page (line count at MaxLines) has its buffer written out, then
        /// a new buffer and page are started; the last partial buffer is written after the loop.
        /// </summary>
        private void GenerateReportContent()
        {
            if (m_listReportInfo != null && m_listReportInfo.Count > 0)
            {
                foreach (var entry in m_listReportInfo)
                {
                    if (m_lineCount >= FixedPageSettings.MaxLines)
                    {
                        if (m_content.Length > 0) AddData();
                        m_content = new StringBuilder();
                        CreateNewPage();
                    }
                    PrepareListsReport(entry.ListTemplate);
                }
                if (m_content.Length > 0) AddData();
            }
        }

        //This function will add new fixed page to the fixed document
        private void AddPage()
        {
            // Create a FixedPage
            m_fxCurrentPage = this.FxLaserMaskFixedPage;
            //Set the page size to the FixedPage
            m_fxCurrentPage.Width = FixedPageSettings.PageWidth;
            // The template page is resized to the standard page size before text is placed on it.
            m_fxCurrentPage.Height = FixedPageSettings.PageHeight;

            // Registers the font key that every text block from AddData uses, unless the template
            // already lists it.
            if (!m_fxCurrentPage.Fonts.ContainsKey("MELRILIXCourier10"))
                m_fxCurrentPage.Fonts.Add("MELRILIXCourier10", "");


            // From here on, AddData writes to this page.
            m_fxListsReportDocument.Children.Add(m_fxCurrentPage);
        }


        /// <summary>
        /// Set to true once any record of a list has a nonzero amount in that column; while set,
        /// the column's amounts, totals and short rules are printed, otherwise those cells stay
        /// blank.
        /// </summary>
        private bool isPriorAmountHasValue = false;
        private bool isCurrentAmountHasValue = false;
        /// <summary>
        /// Emits one list as caption, rows and total; AddListEntries hands the two column sums back
        /// through the ref parameters.
        /// </summary>
        private void PrepareListsReport(IListTemplate iListTemplate)
        {
            AddListCaption(iListTemplate);
            double totalAmount = 0;
            double priorTotalAmount = 0;
            AddListEntries(iListTemplate, ref totalAmount, ref priorTotalAmount);
            AddGroupTotal(totalAmount, priorTotalAmount);
        }

        /// <summary>
        /// Short rules match the unformatted total plus one: a total of 1234.5 gives "1234.50", 7
        /// characters, so 8 rule characters. The right-aligned widths 51 and 14 line the total up
        /// under the record amounts.
        /// </summary>
        private void AddGroupTotal(double totalAmount, double priorTotalAmount)
        {
            string formatedCurrentTotalAmount = string.Format("{0:F}", totalAmount);
            string formatedPriorTotalAmount = string.Format("{0:F}", priorTotalAmount);

            AddShortLine(LineType.SingleLine, formatedCurrentTotalAmount.Length + 1, formatedPriorTotalAmount.Length + 1);

            string formattedCurrTotalValue = string.Empty;
            if (isCurrentAmountHasValue)
                formattedCurrTotalValue = ApplyFormatter(totalAmount);
            string formattedPriorTotalValue = string.Empty;
            if (isPriorAmountHasValue)
                formattedPriorTotalValue = ApplyFormatter(priorTotalAmount);

            m_content.AppendLine(string.Format("{0,51}{1,14}", formattedCurrTotalValue, formattedPriorTotalValue));
            m_lineCount++;//total group amount

            //Add Double Line
            AddShortLine(LineType.DoubleLine, formatedCurrentTotalAmount.Length + 1, formatedPriorTotalAmount.Length + 1);
        }

        /// <summary>
        /// Prints one row per record and sums both amount columns, with missing amounts counted as
        /// zero.
        /// </summary>
        private void AddListEntries(IListTemplate iListTemplate, ref double totalAmountRef, ref double priorTotalAmountRef)
        {
            double totalAmount = 0;
            double priorTotalAmount = 0;
            //Constructing PriorYearHeader and Value
            List<IListRecord> lists = new List<IListRecord>();
            lists.AddRange(iListTemplate.List);
            // Checks for any nonzero prior amount before rows are written, so every row of the
            // list sees the same column setting.
            if (lists.Where(priorAmount => priorAmount.Prior != null && priorAmount.Prior.Value != 0).ToList().Count > 0)
                isPriorAmountHasValue = true;

            if (lists.Where(currentAmount => currentAmount.GetAmount() != null && currentAmount.GetAmount().Value != 0).ToList().Count > 0)
                isCurrentAmountHasValue = true;

            foreach (var listRecord in iListTemplate.List)
            {
                //Description 30 char fixed length maintained
                string description = string.Empty;
                if (!string.IsNullOrEmpty(listRecord.Description))
                {
                    // Descriptions are cut to 30 characters to fit the description column.
                    description = listRecord.Description.Length > 30 ? listRecord.Description.Substring(0, 30) : listRecord.Description;
                    if (m_isUpperCase)
                        description = description.ToUpper();
                }

                string priorTabs = new String(' ', LIST_ENTRY_MARGIN);
                //Updating total
                Double currentDouble = listRecord.GetAmount().GetValueOrDefault();
                totalAmount += currentDouble;
                // A missing prior amount counts as zero in both the sum and the printed row.
                var priorAmount = listRecord.Prior ?? 0;
                priorTotalAmount += priorAmount;

                //Formating amounts
                string formattedCurrentDouble = string.Empty;
                if (isCurrentAmountHasValue)
                {
                    formattedCurrentDouble = ApplyFormatter(currentDouble);
                }
                string formattedPriorDouble = string.Empty;
                if (isPriorAmountHasValue)
                {
                    formattedPriorDouble = ApplyFormatter(priorAmount);
                }

                //Adding formatted Text in the file
                string listRecordString = string.Format(priorTabs + "{0,-30}{1,14}{2,14}",
                        description,
                        formattedCurrentDouble,
                        formattedPriorDouble);


                // Breaks the page once the line count reaches MaxLines minus 3.
                CheckforEndOfLine(3);
                m_content.AppendLine(listRecordString);
                m_lineCount++;//total line per listRecord
            }

            // Written only after the loop, so callers see the sums of all records in the list.
            totalAmountRef = totalAmount;
            priorTotalAmountRef = priorTotalAmount;

        }

        /// <summary>
        /// Starts from two-decimal fixed format, switches to grouped format when commas are on, and
        /// with brackets on prints a negative as its absolute value in angle brackets: -1234.5 with
        /// both switches gives "&lt;1,234.50&gt;" in a culture that groups with commas.
        /// </summary>
        private string ApplyFormatter(double amount)
        {
            string format;
            format = "{0:F}";
            if (m_commas)
            {
                format = "{0:N}";
            }
            if (m_negativeNosinBrackets)
            {
                if (amount < 0)
                {
                    amount = -(amount);
                    format = string.Format("<{0}>", format);
                }
            }
            return string.Format(format, amount);
        }

        /// <summary>
        /// Writes the caption, cut to 62 characters and upper-cased when that switch is on,
        /// followed by a long rule line; a break is taken first once the count reaches MaxLines
        /// minus 4.
        /// </summary>
        private void AddListCaption(IListTemplate iListTemplate)
        {
            //Caption 62 characters fixed length maintained
            string caption = string.Empty;
            if (!string.IsNullOrEmpty(iListTemplate.Caption))
            {
                caption = iListTemplate.Caption.Length > LLINE_FORMAT_LEN ? iListTemplate.Caption.Substring(0, LLINE_FORMAT_LEN) : iListTemplate.Caption;
                if (m_isUpperCase)
                    caption = caption.ToUpper();
            }

            string priorTabs = new String(' ', LEFT_MARGIN);

            //Constructing single line caption
            string captionString = string.Format(priorTabs + "{0}", caption);

            CheckforEndOfLine(4);
            // Adds blank lines before a caption unless it is first on a new page; these blank
            // lines are not counted in m_lineCount.
            if (m_lineCount > 0)
            {
                m_content.AppendLine(Environment.NewLine);
            }
            m_content.AppendLine(captionString);
            m_lineCount++;//caption
            //Add long line
            AddLongLine();
        }

        /// <summary>
        /// Writes a 62-character row of '~' at the caption margin and counts it as one line.
        /// </summary>
        private void AddLongLine()
        {
            string longLine = new String('~', LLINE_FORMAT_LEN);
            string priorTabs = new String(' ', LEFT_MARGIN);
            string strLine = string.Format(priorTabs + "{0}", longLine);
            m_content.AppendLine(strLine);
            m_lineCount++;//long line total
        }

        enum LineType
        {
            SingleLine,
            DoubleLine
        }

        /// <summary>
        /// Builds rules for the total: '}' characters for the single type and '~' for the double
        /// type, each column left blank unless its flag is set.
        /// </summary>
        private void AddShortLine(LineType lType, int length, int priorLength)
        {
            string line = string.Empty;
            string priorline = string.Empty;
            if (lType == LineType.SingleLine)
            {
                if (isCurrentAmountHasValue)
                    line = new String('}', length);
                if (isPriorAmountHasValue)
                    priorline = new String('}', priorLength);
            }
            else
            {
                if (isCurrentAmountHasValue)
                    line = new String('~', length);
                if (isPriorAmountHasValue)
                    priorline = new String('~', priorLength);
            }
            // Same 51 and 14 widths as the total row, so each rule sits directly under its amount.
            string toattedLine = string.Format("{0,51}{1,14}", line, priorline);
            m_content.AppendLine(toattedLine);
            m_lineCount++;//total line
        }

        /// <summary>
        /// Writes the buffer to the current page and opens a new page when fewer than margin lines
        /// remain before MaxLines.
        /// </summary>
        private void CheckforEndOfLine(int margin)
        {
            if ((m_lineCount) >= (FixedPageSettings.MaxLines - margin))
            {
                AddData();
                m_content = new StringBuilder(); ;
                CreateNewPage();
            }
        }
        /// <summary>
        /// Places each buffered line as its own text block, 70 units from the left, starting at 25
        /// and moving down 14.9 per line.
        /// </summary>
        private void AddData()
        {

            // The buffer passes through the shared upper-case data formatter before it is split
            // into lines.
            var res = System.Text.RegularExpressions.Regex.Split(ReportingDataFormatterHelper.Format(m_content.ToString(), DataFormator.UpperCase, m_taxReturn.SysVars), Environment.NewLine);
            double originY = 25;
            foreach (var l in res)
            {
                var m = new TextBlock();
                m.FontType = "MELRILIXCourier10";
                m.CustomFontSize = 13;
                m.Width = FixedPageSettings.PageWidth;
                m.Text = l.TrimEnd('\r', '\n');
                m.Left = 70;
                m.Top = originY;
                originY += 14.9;
                m_fxCurrentPage.Children.Add(m);
            }
        }

        /// <summary>
        /// Adds a template page and resets the line count; the callers clear the buffer before
        /// this.
        /// </summary>
        private void CreateNewPage()
        {
            //Create a new page;
            m_pageCount++;
            AddPage();
            // Each new page buffer begins with blank lines that m_lineCount does not count.
            m_content.AppendLine(Environment.NewLine);
            m_lineCount = 0;
        }
        #region "IDisposable Methods"
        Boolean _disposed;
        MELRILIX.Print.FxControlLibrary.Lite.Model.FixedDocument m_fxListsReportDocument;
        MELRILIX.Print.FxControlLibrary.Lite.Model.FixedPage m_fxCurrentPage;

        /// <summary>
        /// Only marks the builder disposed; repeat calls return early, and the document returned by
        /// GetFxListReport is not disposed here.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "m_fxListsReportDocument")]
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = true;
        }
        #endregion
    }
}
