/*
 * Builds the plain-text body of a transmittal report from database rows and exposes the
 * year-specific laser mask page it is printed on. Each call to PrepareFDElectionReport decodes one
 * row's byte block through the base class and appends the text to a buffer shared across calls,
 * with the row's blank lines before and after it. ReportContent returns the whole buffer.
 * PrepareFDElectionReport2 produces the same text for one row but returns it instead, and
 * AppendReportContent adds such a string to the buffer, so callers can build the report in either
 * way.
 */
namespace MELRILIX.Print.Printing.Classes
{
    using MELRILIX.Infrastructure.Annotations;
    using MELRILIX.Print.Entities;
    using MELRILIX.Tax.Library.Shared;
    using MELRILIX.Tax.UI.Entities.SPL;
    using System;
    using System.Text;
    using System.Windows.Documents;
    using MELRILIX.Print.FxControlLibrary.Lite.Model;

    public class FederalElectionTransmitalDocument : DocumentBase
    {
        IReturn m_Return;
        int _year;
        private StringBuilder m_reportContent;

        #region FXAPI Properties
        /// <summary>
        /// Each read calls the helper again with the year-adjusted mask name, so the lookup is
        /// repeated on every access.
        /// </summary>
        public System.Windows.Documents.FixedPage FedElectionReportPage
        {
            get
            {
                return ReportingHelper.GetLaserMaskXAML(FixedPageSettings.ReplaceYearSpecificLaserMask("SPL_#26330.XAML", _year.ToString()), m_Return);
            }
        }
        
        /// <summary>
        /// Same year-adjusted mask name as FedElectionReportPage, requested through the Fx model
        /// helper; each read repeats the call.
        /// </summary>
        public MELRILIX.Print.FxControlLibrary.Lite.Model.FixedPage FxFedElectionReportPage
        {
            get
            {
                return ReportingHelper.GetFxLaserMaskXAML(m_Return, FixedPageSettings.ReplaceYearSpecificLaserMask("SPL_#26330.XAML", _year.ToString()));
            }
        }


        #endregion FXAPI Properties

        public string ReportContent
        {
            get
            {
                return m_reportContent.ToString();
            }
        }

        /// <summary>
        /// The buffer is created here, so ReportContent can be read right after construction and
        /// gives an empty string.
        /// </summary>
        public FederalElectionTransmitalDocument(int year, string country, string prodType, IReturn iReturn)
            : base(year, country, prodType, iReturn)
        {
            _year = year;
            m_Return = iReturn;
            m_reportContent = new StringBuilder();
        }

        /// <summary>
        /// Returns one platform newline per requested line; a count of zero or less gives an empty
        /// string.
        /// </summary>
        protected string LineSkip(int numberOfLines)
        {
            StringBuilder lineSkipStr = new StringBuilder();
            for (int i = 0; i < numberOfLines; i++)
            {
                lineSkipStr.AppendLine();
            }
            return lineSkipStr.ToString();
        }

        /// <summary>
        /// Pads an empty string with the page's blank character, so the result is exactly
        /// numberOfspaces long; a negative count makes PadRight throw ArgumentOutOfRangeException.
        /// </summary>
        protected string Spacing(int numberOfspaces)
        {
            string spaceStr = string.Empty;
            return spaceStr.PadRight(numberOfspaces, FixedPageSettings.WSPACE);
        }

        /// <summary>
        /// Appends one decoded row to the shared buffer. Values that are absent default to zero, so
        /// a row with no skip counts adds its text with no blank lines around it.
        /// </summary>
        public void PrepareFDElectionReport(DiagTableEntry transEntry, TransDataDTO transData)
        {
            // Recreates the buffer if it is absent, so the appends below cannot fail on null.
            if (m_reportContent == null)
            {
                m_reportContent = new StringBuilder();
            }

            int dataLength = 0;
            int skipBefore = 0;
            int skipAfter = 0;

            if (!DBNull.Value.Equals(transData.DataLength))
            {
                dataLength = transData.DataLength;
            }

            if (!DBNull.Value.Equals(transData.fAttachPrev))
            {
                bool fAttachPrev = transData.fAttachPrev;
            }

            if (!DBNull.Value.Equals(transData.fAttachNext))
            {
                bool fAttachNext = transData.fAttachNext;
            }

            if (!DBNull.Value.Equals(transData.nSkipBefore))
            {
                skipBefore = transData.nSkipBefore;
            }

            if (!DBNull.Value.Equals(transData.nSkipAfter))
            {
                skipAfter = transData.nSkipAfter;
            }

            if (!DBNull.Value.Equals(transData.data))
            {
                byte[] dataBlock = transData.data;
                string stRecord = string.Empty;

                // Only a positive parameter is converted to an unsigned value; zero or a negative
                // one passes 0, because Convert.ToUInt32 throws on a negative number.
                if (transEntry.DiagParam > 0)
                {
                    stRecord = DecodeDiagText(dataLength, dataBlock, transEntry.DiagParam.ToString(), Convert.ToUInt32(transEntry.DiagParam), false, true);
                }
                else
                {
                    stRecord = DecodeDiagText(dataLength, dataBlock, transEntry.DiagParam.ToString(), 0, false, true);
                }

                // Example: skipBefore 2 and skipAfter 1 give two newlines, then the decoded text,
                // then one newline.
                m_reportContent.Append(LineSkip(skipBefore));
                m_reportContent.Append(stRecord);
                m_reportContent.Append(LineSkip(skipAfter));
            }
        }


        /// <summary>
        /// Decodes a row exactly as PrepareFDElectionReport does, but into a local builder, leaving
        /// the shared buffer untouched; a row without data returns an empty string.
        /// </summary>
        public string PrepareFDElectionReport2(DiagTableEntry transEntry, TransDataDTO transData)
        {
            StringBuilder content = new StringBuilder();
            int dataLength = 0;
            int skipBefore = 0;
            int skipAfter = 0;

            if (!DBNull.Value.Equals(transData.DataLength))
            {
                dataLength = transData.DataLength;
            }

            if (!DBNull.Value.Equals(transData.fAttachPrev))
            {
                bool fAttachPrev = transData.fAttachPrev;
            }

            if (!DBNull.Value.Equals(transData.fAttachNext))
            {
                bool fAttachNext = transData.fAttachNext;
            }

            if (!DBNull.Value.Equals(transData.nSkipBefore))
            {
                skipBefore = transData.nSkipBefore;
            }

            if (!DBNull.Value.Equals(transData.nSkipAfter))
            {
                skipAfter = transData.nSkipAfter;
            }

            if (!DBNull.Value.Equals(transData.data))
            {
                byte[] dataBlock = transData.data;
                string stRecord = string.Empty;

                if (transEntry.DiagParam > 0)
                {
                    stRecord = DecodeDiagText(dataLength, dataBlock, transEntry.DiagParam.ToString(), Convert.ToUInt32(transEntry.DiagParam), false, true);
                }
                else
                {
                    stRecord = DecodeDiagText(dataLength, dataBlock, transEntry.DiagParam.ToString(), 0, false, true);
                }
                
                content.Append(LineSkip(skipBefore));
                content.Append(stRecord);
                content.Append(LineSkip(skipAfter));
            }

            return content.ToString();
        }


        /// <summary>
        /// Adds text, such as the string from PrepareFDElectionReport2, to the buffer that
        /// ReportContent reads.
        /// </summary>
        public void AppendReportContent(string reportContent)
        {
            m_reportContent.Append(reportContent);
        }
    }
}
