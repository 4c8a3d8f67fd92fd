/*
 * Turns the transmittal entries of type 27 into a set of printed income report pages.
 * PrepareReport first takes the return's masking options. It then loads the matching database rows
 * in one query and feeds them, in entry order, to IncomeReportTransmitalDocument objects, opening
 * a new one when a row carries the new-page flag or after 45 rows. GetFxFixedDocument later turns
 * each of those documents into one laser mask page of text blocks, masking SSN or EIN text line by
 * line, and caches the result.
 */
namespace MELRILIX.Print.Printing.Classes
{
    using MELRILIX.Infrastructure.Annotations;
    using MELRILIX.Print.DataAccess.Classes;
    using MELRILIX.Print.Entities;
    using MELRILIX.Print.ExceptionHandle;
    using MELRILIX.Print.ShellServices;
    using MELRILIX.Tax.Library.Shared;
    using MELRILIX.Tax.UI.Entities.SPL;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Text.RegularExpressions;
    using MELRILIX.Print.FxControlLibrary.Lite.Model;
    

    public class IncomeReportTransmitalBuilder : DocumentBuilder
    {
        /// <summary>
        /// Maximum rows per document; the 46th row in a run starts a new document.
        /// </summary>
        const int K1_LINES_PER_PAGE = 45;

        List<IncomeReportTransmitalDocument> _IncomeReportDocs;
        private DBComponent m_DBComponent;
        FixedDocument m_fxFixedDocument;
        MaskingOptions _maskingOptions;
        private bool _disposed;

        public IncomeReportTransmitalBuilder(int year, string country,
            string product, DiagTableEntryCollection transEntries)
            : base(DocumentType.Trans, year, country, product)
        {
            // Stores the entries through the base class and opens the database component that
            // QueryTransTable uses and Dispose releases.
            SetTransimtalsEntries(transEntries);

            m_DBComponent = new DBComponent();
        }

        /// <summary>
        /// Collects the block numbers of the type 27 entries and fetches their rows for this year,
        /// country and product in one call. The rows carry a BlockIndex, which the caller uses to
        /// match them back to entries.
        /// </summary>
        private List<TransDataDTO> QueryTransTable(DiagTableEntryCollection transEntries)
        {
            List<int> indices = new List<int>();
            foreach (DiagTableEntry eachEntry in transEntries)
            {
                if (eachEntry.DiagType == 27)
                {
                    indices.Add(eachEntry.BlockNo);
                }
            }

            List<TransDataDTO> transDataList = m_DBComponent.GetTransmitalInfoDTOByBlockIndex(Year, Country, ProductType, indices);
            indices.Clear();
            indices = null;
            return transDataList;
        }

        [CodeAnnotation(
           "CUSTOMER REPORTED - Income from Passthrough reports missing data in the Axcess version",
           "08/19/2015",
           "Alex Sample",
           amendedReturnNumbers = new uint[] { 126557 })]
        public void PrepareIncomeReportDocument(IReturn iReturn)
        {
            int nIndex;
            try
            {
                int nDiagTableEntries = TransmittalEntries.Count;

                IncomeReportTransmitalDocument IncomeReportDoc = null;
                if (_IncomeReportDocs == null)
                {
                    _IncomeReportDocs = new List<IncomeReportTransmitalDocument>();
                }
                else
                {
                    // Clearing an existing list drops earlier documents, so calling this method
                    // again replaces the previous output.
                    _IncomeReportDocs.Clear();
                }

                List<TransDataDTO> transDataList = null;
                
                if (TransmittalEntries != null && TransmittalEntries.Count > 0)
                {
                    transDataList = QueryTransTable(TransmittalEntries);
                }

                if (transDataList != null && transDataList.Count > 0)
                {
                    int statementCount = 0;

                    // Walks the entries in their own order rather than the query's, so the printed
                    // order follows the transmittal entries.
                    for (nIndex = 0; nIndex < nDiagTableEntries; nIndex++)
                    {
                        if (TransmittalEntries[nIndex].DiagType == 27)
                        {
                            // Takes the first row whose BlockIndex equals the entry's BlockNo; an
                            // entry with no row is skipped and does not count toward the page
                            // limit.
                            TransDataDTO transData = transDataList.Find(delegate (TransDataDTO entry)
                            {
                                return (TransmittalEntries[nIndex].BlockNo == entry.BlockIndex);
                            });

                            if (transData != null)
                            {
                                bool startNewPage = false;

                                if (!System.DBNull.Value.Equals(transData.fNewPage))
                                {
                                    startNewPage = transData.fNewPage;
                                }

                                // Example: 100 rows without new-page flags give documents of 45,
                                // 45 and 10 rows.
                                if(statementCount >= K1_LINES_PER_PAGE)
                                {
                                    startNewPage = true;
                                }
                                
                                // Opening a document also resets the count, so a flagged row
                                // starts a fresh run of up to 45 rows.
                                if (startNewPage || IncomeReportDoc == null)
                                {
                                    IncomeReportDoc = new IncomeReportTransmitalDocument(Year, Country, ProductType, iReturn);
                                    _IncomeReportDocs.Add(IncomeReportDoc);
                                    statementCount = 0;
                                }

                                IncomeReportDoc.PrepareSingleIncomeReport(TransmittalEntries[nIndex], transData);
                                statementCount = statementCount + 1;
                            }
                        }
                    }
                }

                if (transDataList != null)
                {
                    transDataList.Clear();
                    transDataList = null;
                }

            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown only when the helper asks for it;
                // otherwise the documents built so far remain.
                LoggingHelper.LogException(ex, "IncomeReportTransmitalBuilder-PrepareIncomeReportDocument");
                if (PrintExceptionHelper.HandleApplicationException(ex))
                {
                    throw;
                }
            }
        }
               
        /// <summary>
        /// Requires PrepareReport to have run, so that the document list and masking options are
        /// set. Each document yields one page: its content is split on newlines, and each line
        /// becomes a text block at left 70, starting at top 80, each block 14.9 units below the
        /// last.
        /// </summary>
        protected override void CreateFxFixedDocument()
        {
            if (m_fxFixedDocument == null)
            {
                m_fxFixedDocument = new FixedDocument();
            }

            foreach (IncomeReportTransmitalDocument element in _IncomeReportDocs)
            {
                FixedPage lfpage = element.IncomePassthruReportFxPage;
                lfpage.Width = FixedPageSettings.PageWidth;
                lfpage.Height = FixedPageSettings.PageHeight;
                if (!lfpage.Fonts.ContainsKey("MELRILIXCourier10"))
                {
                    lfpage.Fonts.Add("MELRILIXCourier10", "");
                }

                String[] reportData = System.Text.RegularExpressions.Regex.Split(element.ReportContent, Environment.NewLine);

                double topPosition = 80.0;

                foreach (String txt in reportData)
                {
                    TextBlock tb = new TextBlock();
                    tb.FontType = "MELRILIXCourier10";
                    tb.CustomFontSize = 12;
                    tb.Width = FixedPageSettings.Textblock_Width;
                    tb.Text = txt.TrimEnd('\r', '\n');

                    string maskedSSN = String.Empty;
                    // Text keeps the raw line; MaskedText is set only when the helper returns a
                    // masked version of it.
                    maskedSSN = MaskingHelper.MaskDataIfSSNorEINPresent(txt, _maskingOptions); 
                    if(!string.IsNullOrEmpty(maskedSSN))
                    {
                        tb.MaskedText = maskedSSN.TrimEnd('\r', '\n');
                    }

                    tb.Left = 70;
                    tb.Top = topPosition;
                    topPosition += 14.9;
                    lfpage.Children.Add(tb);
                }
                m_fxFixedDocument.Children.Add(lfpage);
            }
        }


        /// <summary>
        /// Builds the document only on the first call; later calls return the cached one, even
        /// after PrepareReport runs again.
        /// </summary>
        public override FixedDocument GetFxFixedDocument()
        {
            if (m_fxFixedDocument == null)
            {
                CreateFxFixedDocument();
            }

            return m_fxFixedDocument;
        }

        public override void PrepareReport(IReturn taxReturn)
        {
            // The masking options are stored first, for use when the pages are built.
            _maskingOptions = MaskingHelper.GetMaskingOptions(taxReturn);
            PrepareIncomeReportDocument(taxReturn);
        }              

        #region IDisposable Members

        [SuppressMessage(
            "Microsoft.Usage",
            "CA2213:DisposableFieldsShouldBeDisposed", 
            MessageId = "m_fxFixedDocument")]
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    if (m_DBComponent != null)
                    {
                        m_DBComponent.Dispose();
                    }
                }
                m_DBComponent = null;
                _disposed = true;
            }

            // Call base class implementation.
            base.Dispose(disposing);
        }
        #endregion //IDisposable Members
    }
}
