/*
 * Holds the text of one standard filing instructions page and supplies its mask page. A page
 * starts empty or seeded with header text. PrepareStdFilingInstructionsReport merges a database
 * row's layout settings into block metadata kept across calls, decodes the block text against the
 * content so far, and returns it with the header in front when it opens an empty page. The caller
 * appends the returned text with AppendReportContent, and ReportContent reads the accumulated
 * result.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.IO;
using System.Windows.Controls.Primitives;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Print.Printing;
using MELRILIX.Print.Entities;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Standard Filing Instructions Document
    /// </summary>
    public class StdFilingInstructionsDocument : DocumentBase
    {
        #region Private instance variables
        private IReturn m_Return;
        private Int32 _year;
        /// <summary>
        /// Set in each constructor from the tax system: short code "K" selects one mask and any
        /// other code selects the other, with the year substituted by FixedPageSettings.
        /// </summary>
        private string m_StrLaserMaskXamlName;
        /// <summary>
        /// True once header text is on this page or has been returned for it, so the header is
        /// never put in front twice.
        /// </summary>
        private bool IsHeaderAdded;
        private StringBuilder m_reportContent;
        /// <summary>
        /// One instance per page, so settings absent from a later row keep the values of the
        /// previous row.
        /// </summary>
        private DiagBlockMeta dbMeta = new DiagBlockMeta();
        #endregion

        #region Public members
        /// <summary>
        /// Gets the Std Filing Instructions Report Page
        /// </summary>
        public System.Windows.Documents.FixedPage StdFilingInstructionsReportPage
        {
            get
            {
                // Each access asks ReportingHelper for the page again; nothing is cached here.
                return ReportingHelper.GetLaserMaskXAML(m_StrLaserMaskXamlName, m_Return);
            }
        }

        /// <summary>
        /// property for getting Fxfixed page
        /// </summary>
        public MELRILIX.Print.FxControlLibrary.Lite.Model.FixedPage FxStdFilingInstructionReportPage
        {
            get
            {
                return ReportingHelper.GetFxLaserMaskXAML(m_Return, m_StrLaserMaskXamlName);
            }
        }
        /// <summary>
        /// Gets the report content.
        /// </summary>
        /// <value>The report content.</value>
        public string ReportContent
        {
            get { return m_reportContent.ToString(); }
        }
        #endregion

        #region Constructors

        public StdFilingInstructionsDocument(Int32 year, string country, string prodType, IReturn iReturn)
            : base(year, country, prodType, iReturn)
        {
            _year = year;
            m_Return = iReturn;
            if (iReturn.ReturnInfo.TaxSystemInfo.ShortCode.Equals("K"))
            {
                m_StrLaserMaskXamlName = FixedPageSettings.ReplaceYearSpecificLaserMask("SPL_#18583.XAML", _year.ToString());
            }
            else
            {
                m_StrLaserMaskXamlName = FixedPageSettings.ReplaceYearSpecificLaserMask("SPL_#00061.XAML", _year.ToString());
            }
            m_reportContent = new StringBuilder();
            IsHeaderAdded = false;
        }

        public StdFilingInstructionsDocument(Int32 year, string country, string prodType, IReturn iReturn, string header)
            : base(year, country, prodType, iReturn)
        {
            _year = year;
            m_Return = iReturn;
            if (iReturn.ReturnInfo.TaxSystemInfo.ShortCode.Equals("K"))
            {
                m_StrLaserMaskXamlName = FixedPageSettings.ReplaceYearSpecificLaserMask("SPL_#18583.XAML", _year.ToString());
            }
            else
            {
                m_StrLaserMaskXamlName = FixedPageSettings.ReplaceYearSpecificLaserMask("SPL_#00061.XAML", _year.ToString());
            }
            m_reportContent = new StringBuilder();
            m_reportContent.Append(header);
            IsHeaderAdded = true;
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Prints Blank lines on the given position.
        /// </summary>
        /// <param name="numberOfLines">number of lines to be skipped</param>
        /// <returns></returns>
        protected string LineSkip(int numberOfLines)
        {
            StringBuilder strSkipedlines = new StringBuilder();
            // A count of zero or less gives an empty string; otherwise each line is one
            // Environment.NewLine.
            for (int lines = 0; lines < numberOfLines; lines++)
            {
                strSkipedlines.AppendLine();
            }
            return strSkipedlines.ToString();
        }

        /// <summary>
        /// Adds Blank Spaces to the next start text.
        /// </summary>
        /// <param name="numberOfspaces">number of spaces to be added</param>
        /// <returns>Blank Spaces</returns>
        protected string Spacing(int numberOfspaces)
        {
            // A negative count makes PadRight throw ArgumentOutOfRangeException.
            return String.Empty.PadRight(numberOfspaces, ' ');
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Prepare the standard filing instructions report.
        /// </summary>
        /// <returns></returns>
        public String PrepareStdFilingInstructionsReport(DiagTableEntry transEntry, TransDataDTO transData, String header, bool isHeader)
        {
            // The result is returned, not stored; the page's content changes only when the caller
            // passes the text to AppendReportContent.
            StringBuilder reportContent = new StringBuilder();

            GetDiagBlockMeta(transData);

            // Carries the margin forward. A block with left margin 0 inherits the last margin
            // recorded on this page, and any other block records its own margin for the next one;
            // margins 5 then 0 leave the second block at 5.
            if (dbMeta.LeftMargin == 0 && dbMeta.NextLeftMargin > 0)
            {
                dbMeta.LeftMargin = dbMeta.NextLeftMargin;
            }
            else
            {
                dbMeta.NextLeftMargin = dbMeta.LeftMargin;
            }
            // An empty string is returned until some row on this page has supplied block text.
            if (dbMeta.Data != null)
            {
                //ProSystemFx Update in LeftMargin property
                // Imp Note: As there is no File Diag class in IContext, the file_diag.margin = left_result kept unimplemented.
                string outputData = DecodeDiagText(dbMeta, transEntry, false, m_reportContent.ToString(), isHeader);//Work Data from 3 To 4
                // The header goes in front only when the page has no content yet, a header was
                // given and none was added before. IsHeaderAdded is set now, although the text
                // reaches the page only when the caller appends it.
                if (ReportContent.Length == 0 && !String.IsNullOrEmpty(header) && !IsHeaderAdded)
                {
                    reportContent.Append(header);
                    IsHeaderAdded = true;
                }
                reportContent.Append(outputData);
            }
            return reportContent.ToString();
        }

        /// <summary>
        /// Gets the diag block meta.
        /// </summary>
        /// <param name="transData">The trans data.</param>
        private void GetDiagBlockMeta(TransDataDTO transData)
        {
            // Each setting is copied only when the row's value is not DBNull; otherwise the value
            // from an earlier block stays.
            if (!System.DBNull.Value.Equals(transData.DataLength))
                dbMeta.DataLength = transData.DataLength;
            if (!System.DBNull.Value.Equals(transData.fAttachPrev))
                dbMeta.AttachToPreviousBlock = transData.fAttachPrev;
            if (!System.DBNull.Value.Equals(transData.fAttachNext))
                dbMeta.AttachToNextBlock = transData.fAttachNext;
            if (!System.DBNull.Value.Equals(transData.nSkipBefore))
                dbMeta.InsertBlankLinesBeforeBlock = transData.nSkipBefore;
            if (!System.DBNull.Value.Equals(transData.nSkipAfter))
                dbMeta.InsertBlankLinesAfterBlock = transData.nSkipAfter;
            if (!System.DBNull.Value.Equals(transData.LeftMargin))
                dbMeta.LeftMargin = transData.LeftMargin;
            if (!System.DBNull.Value.Equals(transData.RightMargin))
                dbMeta.RightMargin = transData.RightMargin;
            if (!System.DBNull.Value.Equals(transData.TopMargin))
                dbMeta.TopMargin = transData.TopMargin;
            if (!System.DBNull.Value.Equals(transData.BottomMargin))
                dbMeta.BottomMargin = transData.BottomMargin;
            if (!System.DBNull.Value.Equals(transData.fAllCaps))
                dbMeta.ParamAllCap = transData.fAllCaps;
            if (!System.DBNull.Value.Equals(transData.data))
                dbMeta.Data = transData.data;
        }

        /// <summary>
        /// Appends the content to the existing report
        /// </summary>
        /// <param name="reportContent"></param>
        public void AppendReportContent(string reportContent)
        {
            // Appends with no separator, so any line breaks must already be in the text.
            m_reportContent.Append(reportContent);
        }
        #endregion

    }
}
