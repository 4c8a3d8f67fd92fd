/*
 * Holds the decoded text of one income report page and the year-specific mask page it prints on.
 * The builder creates one instance per page and calls PrepareSingleIncomeReport once per row, with
 * each call appending that row's decoded text. ReportContent returns the text gathered so far.
 */
namespace MELRILIX.Print.Printing.Classes
{   
    using MELRILIX.Print.Entities;
    using MELRILIX.Tax.Library.Shared;
    using MELRILIX.Tax.UI.Entities.SPL;
    using MELRILIX.Print.FxControlLibrary.Lite.Model;
    using System;
    using System.Text;
    using System.Windows.Documents;

    public struct TransmitalComponents
    {
        public string StaticText { get; set; }
        public string Value { get; set; }
    }

    public class IncomeReportTransmitalDocument : DocumentBase
    {
        IReturn m_Return;
        int _year;
        private StringBuilder _ReportContent;

        #region FXAPI Properties
        public System.Windows.Documents.FixedPage IncomePassthruReportPage
        {
            get
            {
                return ReportingHelper.GetLaserMaskXAML(FixedPageSettings.ReplaceYearSpecificLaserMask("SPL_#28021.XAML", _year.ToString()), m_Return);
            }
        }

        /// <summary>
        /// Each read requests the mask again, with the '#' in its name replaced by a character of
        /// the year; the builder reads it once per page.
        /// </summary>
        public MELRILIX.Print.FxControlLibrary.Lite.Model.FixedPage IncomePassthruReportFxPage
        {
            get
            {
                return ReportingHelper.GetFxLaserMaskXAML(m_Return, FixedPageSettings.ReplaceYearSpecificLaserMask("SPL_#28021.XAML", _year.ToString()));
            }
        }
        #endregion FXAPI Properties
        
        /// <summary>
        /// The buffer is created on the first PrepareSingleIncomeReport call, so reading this
        /// property before any row is added throws NullReferenceException.
        /// </summary>
        public string ReportContent
        {
            get
            {
                return _ReportContent.ToString();
            }
        }

        public IncomeReportTransmitalDocument(int year, string country, string prodType, IReturn iReturn) 
            : base(year, country, prodType, iReturn)
        {
            _year = year;
            m_Return = iReturn;
        }

        /// <summary>
        /// Unlike the federal report, no blank lines are added around the text; the row's new-page
        /// flag is passed to the decoder instead. Values that are absent default to zero or false.
        /// </summary>
        public void PrepareSingleIncomeReport(DiagTableEntry transEntry, TransDataDTO transData)
        {
            if (_ReportContent == null)
            {
                _ReportContent = new StringBuilder();
            }


            int dataLength = 0;
                    
            Boolean fAttachPrev = false;
            Boolean fAttachNext = false;
            Boolean fNewPage = false;
                   
            if (!DBNull.Value.Equals(transData.DataLength))
            {
                dataLength = transData.DataLength;
            }
                        
            if (!DBNull.Value.Equals(transData.fAttachPrev))
            {
                fAttachPrev = transData.fAttachPrev;
            }

            if (!DBNull.Value.Equals(transData.fAttachNext))
            {
                fAttachNext = transData.fAttachNext;
            }      

            if (!DBNull.Value.Equals(transData.fNewPage))
            {
                fNewPage = transData.fNewPage;
            }

            if (!DBNull.Value.Equals(transData.data))
            { 
                byte[] dataBlock = transData.data;

                // A negative parameter would make Convert.ToUInt32 throw, so a parameter of zero
                // or less passes 0.
                if (transEntry.DiagParam > 0)
                {
                    _ReportContent.Append(DecodeDiagText(dataLength, dataBlock, transEntry.DiagParam.ToString(), Convert.ToUInt32(transEntry.DiagParam), fNewPage, false));
                }
                else
                {
                    _ReportContent.Append(DecodeDiagText(dataLength, dataBlock, transEntry.DiagParam.ToString(), 0, fNewPage, false));
                }
            }
        }
    }
}
