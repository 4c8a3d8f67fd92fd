/*
 * Lays out the federal election report from transmittal entries of diagnostic type 32.
 * PrepareReport reads the stored row for each entry, starts a new
 * FederalElectionTransmitalDocument at each header row and appends the decoded text. When that
 * text would pass 63 lines, it moves line by line to a further document. Block numbers of 65000
 * and above are control entries, and the UPPERCASE value among them switches the output to
 * capitals. CreateFxFixedDocument, reached through GetFxFixedDocument, renders each document as
 * one fixed page of positioned text lines, with masked text where the masking helper returns some;
 * PrepareReport must run first, because that result is cached.
 */
using MELRILIX.Print.DataAccess.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Print.ShellServices;
using MELRILIX.Pfx.Tax.ReturnHelper;
using MELRILIX.Tax.Library.Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace MELRILIX.Print.Printing.Classes
{
    public class FederalElectionTransmitalBuilder : DocumentBuilder
    {
        /// <summary>
        /// Documents in print order, one fixed page each; null until PrepareReport gets past its
        /// early return.
        /// </summary>
        List<FederalElectionTransmitalDocument> m_fedElectionReportDocs;
        /// <summary>
        /// Block numbers at or above TRANS_OUTOF_RANGE have no row lookup and go to
        /// ProcessSpecialBlockNumber instead.
        /// </summary>
        const int TRANS_OUTOF_RANGE = 65000;
        const int UPPERCASE = 65502;
        /// <summary>
        /// Set by the UPPERCASE control entry and never cleared, so it applies to every page this
        /// builder renders.
        /// </summary>
        private bool m_bUpperCase;
        DBComponent m_DBComponent;
        private FixedDocument m_fxFixedDoc;
        private bool m_isMasked;
        /// <summary>
        /// Taken from the return in PrepareReport and used for every text block.
        /// </summary>
        private MaskingOptions m_maskingOptions;
        /// <summary>
        /// Wrap width; it starts at 60, but PrepareReport sets 69, which then applies to page
        /// planning and to rendering alike.
        /// </summary>
        int maxCharsPerline = 60;
        /// <summary>
        /// Line budget per document, used to decide when text must move to a new document.
        /// </summary>
        int maxLines = 63;
        private bool _disposed = false;

        public FederalElectionTransmitalBuilder(int year, string country, string product, DiagTableEntryCollection transEntries, bool isMasked)
            : base(DocumentType.Trans, year, country, product)
        {
            m_DBComponent = new DBComponent();
            m_isMasked = isMasked;
            SetTransimtalsEntries(transEntries);
        }

        /// <summary>
        /// Fetches the stored rows for every type-32 entry in one query, control block numbers
        /// included.
        /// </summary>
        List<Entities.TransDataDTO> QueryTransTable(DiagTableEntryCollection transEntries)
        {
            List<int> blockNos = new List<int>();
            foreach (var entry in transEntries)
            {
                if (entry.DiagType == 32)
                {
                    blockNos.Add(entry.BlockNo);
                }
            }

            var transEntriesFromTable = m_DBComponent.GetTransmitalInfoDTOByBlockIndex(Year, Country, ProductType, blockNos);
            blockNos.Clear();
            blockNos = null;

            return transEntriesFromTable;
        }

        /// <summary>
        /// Produces one fixed page per document, and without documents the fixed document stays
        /// empty. Lines start at y 60 and step by 14.5, so the fifth line sits at 118.
        /// </summary>
        protected override void CreateFxFixedDocument()
        {
            if (m_fxFixedDoc == null)
            {
                m_fxFixedDoc = new FixedDocument();
            }

            if (m_fedElectionReportDocs == null)
            {
                return;
            }

            foreach (var electionReportDoc in m_fedElectionReportDocs)
            {
                FixedPage priorFixedPage = electionReportDoc.FxFedElectionReportPage;
                if (!priorFixedPage.Fonts.ContainsKey("MELRILIXCourier10"))
                {
                    priorFixedPage.Fonts.Add("MELRILIXCourier10", "");
                }

                // Capitals are applied to the whole text when the page is drawn, so a control
                // entry anywhere in the list affects every page.
                var data = m_bUpperCase ? electionReportDoc.ReportContent.ToUpper() : electionReportDoc.ReportContent;
                // Splits on the platform newline, the separator PrepareReport appends after each
                // line when it splits a block.
                var listData = Regex.Split(data, Environment.NewLine);
                double originX = 100;
                double originY = 60;
                double originYInc = 14.5;

                foreach (var bodyLine in listData)
                {
                    // Only lines longer than the width are wrapped. A leading break space is
                    // dropped from continuation lines, but unlike the extra report, lastLine here
                    // keeps the untrimmed line.
                    if (bodyLine.Length > maxCharsPerline)
                    {
                        var lines = LineWrapHelper.Wrap(bodyLine, maxCharsPerline);
                        string lastLine = "";
                        foreach (var line in lines)
                        {
                            var data2 = line;
                            if (lastLine != "" && !lastLine.EndsWith(" ") && data2.StartsWith(" "))
                            {
                                data2 = line.Remove(0, 1);
                            }

                            CreateFxTextBlock(priorFixedPage, originX, originY, data2);
                            originY = originY + originYInc;

                            lastLine = line;
                        }

                        continue;
                    }

                    CreateFxTextBlock(priorFixedPage, originX, originY, bodyLine);
                    originY = originY + originYInc;
                }

                m_fxFixedDoc.Children.Add(priorFixedPage);
            }
        }

        /// <summary>
        /// Creates one text line at the given position. The masked text comes from the untrimmed
        /// line and is set only when the masking helper returns a non-empty value.
        /// </summary>
        private void CreateFxTextBlock(FixedPage fixedPage, double originX, double originY, string data)
        {
            TextBlock firstReportLine = new TextBlock();
            firstReportLine.Width = FixedPageSettings.Textblock_Width;
            firstReportLine.CustomFontSize = 12;
            firstReportLine.FontType = "MELRILIXCourier10";
            firstReportLine.Left = originX;
            firstReportLine.Top = originY;
            firstReportLine.Text = data.TrimEnd('\r', '\n');

            string masedTextValue = String.Empty;

            //Data masking logic
            masedTextValue = Entities.MaskingHelper.MaskDataIfSSNorEINPresent(data, m_maskingOptions);
            if (!string.IsNullOrEmpty(masedTextValue))
            {
                firstReportLine.MaskedText = masedTextValue.TrimEnd('\r', '\n');
            }

            fixedPage.Children.Add(firstReportLine);
        }

        public override FixedDocument GetFxFixedDocument()
        {
            if (m_fxFixedDoc == null)
            {
                CreateFxFixedDocument();
            }
            return m_fxFixedDoc;
        }

        /// <summary>
        /// Rebuilds the document list on every call, but returns before touching it when there are
        /// no entries.
        /// </summary>
        public override void PrepareReport(MELRILIX.Tax.Library.Shared.IReturn taxReturn)
        {
            const int FD_REPORT_EQUATIONS = 32;
            int idx;


            if (TransmittalEntries == null || TransmittalEntries.Count <= 0)
            {
                return;
            }

            m_maskingOptions = MELRILIX.Print.Entities.MaskingHelper.GetMaskingOptions(taxReturn);
            maxCharsPerline = 69;
            try
            {
                int cntTransEntries = TransmittalEntries.Count;
                FederalElectionTransmitalDocument m_fedElectionReportDoc = null;

                if (m_fedElectionReportDocs == null)
                {
                    m_fedElectionReportDocs = new List<FederalElectionTransmitalDocument>();
                }
                else
                {
                     m_fedElectionReportDocs.Clear();
                }

                var transEntries = QueryTransTable(TransmittalEntries);
                if (transEntries != null && transEntries.Count > 0)
                {
                    for (idx = 0; idx < cntTransEntries; idx++)
                    {
                        int se = TransmittalEntries[idx].DiagType;
                        int blkNo = TransmittalEntries[idx].BlockNo;

                        if (se == FD_REPORT_EQUATIONS)
                        {
                            if (blkNo >= TRANS_OUTOF_RANGE)
                            {
                                // special block numbers processing
                                ProcessSpecialBlockNumber(blkNo);
                            }
                            else
                            {
                                var transEntry = transEntries.Find(x => TransmittalEntries[idx].BlockNo == x.BlockIndex);
                                if (transEntry != null)
                                {
                                    bool isHeader = false;

                                    if (!System.DBNull.Value.Equals(transEntry.fHeader))
                                    {
                                        isHeader = transEntry.fHeader;
                                    }

                                    // A header row opens a new document; rows before the first
                                    // header are skipped because no document exists yet.
                                    if (isHeader)
                                    {
                                        m_fedElectionReportDoc = new FederalElectionTransmitalDocument(Year, Country, ProductType, taxReturn);
                                        m_fedElectionReportDocs.Add(m_fedElectionReportDoc);
                                    }

                                    if (m_fedElectionReportDoc != null)
                                    {
                                        string contentText = m_fedElectionReportDoc.PrepareFDElectionReport2(TransmittalEntries[idx], transEntry);

                                        // Compares the lines this block needs with the lines left
                                        // in the current document. Unless the block needs fewer
                                        // lines than are left, it is split line by line.
                                        int maxLinesTransCurNeed = m_fedElectionReportDoc.LineRequire(contentText, maxLines);
                                        int maxLinesRemained = maxLines - m_fedElectionReportDoc.LineRequire(m_fedElectionReportDoc.ReportContent, maxLines);

                                        if (maxLinesRemained <= maxLinesTransCurNeed)
                                        {
                                            string[] subStrArray = Regex.Split(contentText, Environment.NewLine);
                                            foreach (var singleLine in subStrArray)
                                            {
                                                // Each text line counts as ceil(length / width)
                                                // printed lines, so 150 characters at width 69 take
                                                // 3.
                                                int lineRequired = 1;
                                                if (singleLine.Length > maxCharsPerline)
                                                {
                                                    // this line required multiple lines
                                                    lineRequired = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(singleLine.Length) / Convert.ToDouble(maxCharsPerline)));
                                                }

                                                // A line that does not fit starts a new document
                                                // with no header repeated, and the remaining lines
                                                // continue there.
                                                if (maxLinesRemained >= lineRequired)
                                                {
                                                    m_fedElectionReportDoc.AppendReportContent(singleLine + Environment.NewLine);
                                                    maxLinesTransCurNeed = maxLinesTransCurNeed - lineRequired;
                                                }
                                                else
                                                {
                                                    m_fedElectionReportDoc = new FederalElectionTransmitalDocument(Year, Country, ProductType, taxReturn);
                                                    m_fedElectionReportDocs.Add(m_fedElectionReportDoc);

                                                    m_fedElectionReportDoc.AppendReportContent(singleLine + Environment.NewLine);
                                                }

                                                // The free count is recomputed from the document
                                                // that received the line.
                                                maxLinesRemained = maxLines - m_fedElectionReportDoc.LineRequire(m_fedElectionReportDoc.ReportContent, maxLines);
                                            }
                                        }
                                        else
                                        {
                                            // The whole block fits, so it is appended in one
                                            // piece.
                                            m_fedElectionReportDoc.AppendReportContent(contentText);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (transEntries != null)
                {
                    transEntries = null;
                }
            }
            catch (System.Exception ex)
            {
                // Logged, and rethrown only when the handler says so; otherwise the method returns
                // with the documents built so far.
                LoggingHelper.LogException(ex, "ExtraReportBuilder-FederalElectionTransmitalBuilder");
                if (PrintExceptionHelper.HandleApplicationException(ex))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Receives the block number; only the UPPERCASE value has an effect, and other control
        /// numbers change nothing.
        /// </summary>
        private void ProcessSpecialBlockNumber(int diagType)
        {
            if (diagType == UPPERCASE)
            {
                m_bUpperCase = true;
            }
        }

        /// <summary>
        /// The database component is disposed only on an explicit dispose; the flag stops a second
        /// call from disposing it again, and the base implementation always runs. The fixed
        /// document is not disposed here, as the attribute records.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "m_fxFixedDoc")]
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (m_DBComponent != null)
                    {
                        m_DBComponent.Dispose();
                    }
                }
                m_DBComponent = null;
                _disposed = true;
            }
            // Call the appliation Framework implementation of the Dispose(bool) method.
            base.Dispose(disposing);
        }
    }
}
