/*
 * Turns transmittal diagnostic entries into paginated standard filing instruction pages. The
 * constructor passes the entries to the base class. PrepareReport fetches, through DBComponent,
 * the block text and layout flags for each type-5 entry. It groups the decoded text into
 * StdFilingInstructionsDocument pages, tracking the current header and the 59-line page limit, and
 * records an upper-case switch set by a special block number. GetFxFixedDocument then lays each
 * page's text out as TextBlocks on its mask page, wrapping lines longer than 84 characters, so
 * PrepareReport has to run before the first GetFxFixedDocument call.
 */
#region Using Directives

using MELRILIX.Print.DataAccess.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Shared;
using MELRILIX.Tax.UI.Statements;
using MELRILIX.Tax.UI.Statements.AdditionalMessages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using MELRILIX.Print.Printing;
using System.Text.RegularExpressions;
using MELRILIX.Print.PrintSetUtilities.Print_Set_Utilities.Common;
using MELRILIX.Print.Interface;
using MELRILIX.Print.ShellServices;
#endregion

namespace MELRILIX.Print.Printing.Classes
{
    public class StdFilingInstructionsBuilder : DocumentBuilder, IDisposable
    {

        #region Private Members

        /// <summary>
        /// Pages in output order. PrepareReport clears and refills this list, and
        /// CreateFxFixedDocument reads it.
        /// </summary>
        private List<StdFilingInstructionsDocument> m_stdFilingInstructionsDoc;
        /// <summary>
        /// Block numbers of 65000 and above are not looked up as text; they are passed to
        /// ProcessSpecialBlockNumber instead.
        /// </summary>
        private const int TRANS_OUTOF_RANGE = 65000;
        private const int UPPERCASE = 65502;
        /// <summary>
        /// Set by block 65502 and never cleared here. Once it is set, CreateFxFixedDocument
        /// upper-cases the text of every page, including pages prepared before that block was seen.
        /// </summary>
        private bool m_bUpperCase = false;
        /// <summary>
        /// This wrap width and the line limit below drive PrepareReport's pagination;
        /// CreateFxFixedDocument also wraps at maxCharsPerline when laying text out.
        /// </summary>
        private int maxCharsPerline = 84;
        private int maxLines = 59;
        private DBComponent m_DBComponent;
        private MELRILIX.Print.FxControlLibrary.Lite.Model.FixedDocument m_fxFixedDoc;

        #endregion

        #region Constructor
        public StdFilingInstructionsBuilder(Int32 year, string country, string product, DiagTableEntryCollection transEntries)
            : base(DocumentType.Trans, year, country, product)
        {

            this.m_DBComponent = new DBComponent();
            // Hands the entries to the base-class setter; the database is not queried until
            // PrepareReport runs.
            SetTransimtalsEntries(transEntries);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Collects the block numbers of entries with DiagType 5, special numbers of 65000 and
        /// above included, and fetches the matching rows for this builder's year, country and
        /// product in one database call.
        /// </summary>
        private List<TransDataDTO> QueryTransTable(DiagTableEntryCollection transEntries)
        {
            List<int> transDiagTypes = new List<int>();

            foreach (DiagTableEntry transEntry in transEntries)
            {
                if (transEntry.DiagType == 5)
                {
                    transDiagTypes.Add(transEntry.BlockNo);
                }
            }

            List<TransDataDTO> filteredTransListData =
                 m_DBComponent.GetTransmitalInfoDTOByBlockIndex(Year, Country, ProductType, transDiagTypes);

            transDiagTypes.Clear();
            transDiagTypes = null;

            return filteredTransListData;
        }

        protected override void CreateFxFixedDocument()
        {
            // The document is kept across calls and this loop appends to it; GetFxFixedDocument
            // calls this method only while the document is still null.
            if (m_fxFixedDoc == null)
            {
                m_fxFixedDoc = new FixedDocument();
            }

            // A null page list, as when PrepareReport returned early, gives a document with no
            // pages.
            foreach (StdFilingInstructionsDocument doc in m_stdFilingInstructionsDoc ?? new List<StdFilingInstructionsDocument>())
            {
                // Each page of text gets its own mask page from FxStdFilingInstructionReportPage,
                // with the Courier font key registered only if it is missing.
                FixedPage stdFilingDocument = doc.FxStdFilingInstructionReportPage;
                if (!stdFilingDocument.Fonts.ContainsKey("MELRILIXCourier10"))
                {
                    stdFilingDocument.Fonts.Add("MELRILIXCourier10", "");
                }

                // Upper-casing is applied here at layout time, to the whole page text, rather than
                // when the text was prepared.
                String[] strLines =
    Regex.Split(m_bUpperCase ? doc.ReportContent.ToUpper() : doc.ReportContent, Environment.NewLine);

                // Text starts 10 units left of the page origin and 88 down, stepping 15 per output
                // line. Positions restart for every page, so the 10th line of a page (index 9)
                // sits at 88 + 9 × 15 = 223.
                double xpos = -10;
                double ypos = 88;
                double ydelta = 15;
                foreach (string strData in strLines)
                {
                    // After the loop, index is the count of leading spaces. It is passed to
                    // LineWrapHelper.Wrap as its third argument and serves below as the indent
                    // that continuation pieces are trimmed back to.
                    int index = 0;
                    if (strData.StartsWith(" "))
                    {
                        for (; index < strData.Length && strData[index] == ' '; index++) ;
                    }

                    if (strData.Length > maxCharsPerline)
                    {
                        List<string> wrappedData = LineWrapHelper.Wrap(strData, maxCharsPerline, index);
                        string prevData = "";
                        foreach (string splitData in wrappedData)
                        {
                            string toAdd = splitData;
                            // When the previous piece does not end in a space, spaces beyond the
                            // original indent are removed from this piece. firstLetterIndex is the
                            // piece's leading-space count: with index 4 and a piece starting with
                            // 7 spaces, the match is 8 characters long, giving 7, and 3 spaces are
                            // removed.
                            if (prevData != "" && !prevData.EndsWith(" ") && toAdd.StartsWith(" "))
                            {
                                int firstLetterIndex = System.Text.RegularExpressions.Regex.Match(splitData, "^ *[^ ]").Length - 1;
                                if (firstLetterIndex > index)
                                {
                                    toAdd = splitData.Remove(0, firstLetterIndex - index);
                                }

                            }
                            CreateFxTextBlock(stdFilingDocument, xpos, ypos, toAdd);
                            ypos = ypos + ydelta;
                            // prevData keeps the untrimmed piece, so the trailing-space test looks
                            // at Wrap's output rather than the trimmed text.
                            prevData = splitData;
                        }
                    }
                    else
                    {

                        CreateFxTextBlock(stdFilingDocument, xpos, ypos, strData);
                        ypos = ypos + ydelta;
                    }
                }

                m_fxFixedDoc.Children.Add(stdFilingDocument);
            }
        }


        /// <summary>
        /// Each text line becomes one TextBlock of width Textblock_Width, at size 13, in the
        /// registered Courier font. Trailing CR and LF characters are trimmed from the text.
        /// </summary>
        private static void CreateFxTextBlock(FixedPage fixedPage, double originX, double originY, string data)
        {
            TextBlock textBlock = new TextBlock();
            textBlock.Width = FixedPageSettings.Textblock_Width;
            textBlock.CustomFontSize = 13;
            textBlock.FontType = "MELRILIXCourier10";
            textBlock.Left = originX;
            textBlock.Top = originY;

            textBlock.Text = data.TrimEnd('\r', '\n');
            fixedPage.Children.Add(textBlock);
        }
        #endregion

        #region Protected Methods


        public override FixedDocument GetFxFixedDocument()
        {
            // Builds the document on the first call only. Later calls return the same object, even
            // if PrepareReport has since rebuilt the page list.
            if (m_fxFixedDoc == null)
            {
                CreateFxFixedDocument();
            }
            return m_fxFixedDoc;
        }

        #endregion

        public override void PrepareReport(IReturn taxReturn)
        {
            // With no entries, the page list is left untouched and nothing is queried.
            if (TransmittalEntries == null || TransmittalEntries.Count <= 0)
                return;

            try
            {
                Int32 nMaxTrans = TransmittalEntries.Count;
                StdFilingInstructionsDocument stdFilingDoc = null;

                // Reusing the builder discards pages from an earlier run.
                if (m_stdFilingInstructionsDoc == null)
                    m_stdFilingInstructionsDoc = new List<StdFilingInstructionsDocument>();
                else
                    m_stdFilingInstructionsDoc.Clear();

                // hfRules holds the most recent header block and carries over to later blocks.
                // headerFooterFound is true only between a header block and the next body block.
                HeaderFooterRules hfRules = null;
                bool headerFooterFound = false;

                List<TransDataDTO> filteredTransListData = null;
                if ((TransmittalEntries != null) &&
                    (TransmittalEntries.Count > 0))
                {
                    filteredTransListData = this.QueryTransTable(TransmittalEntries);
                }

                if ((filteredTransListData != null) && (filteredTransListData.Count > 0))
                {
                    for (Int32 i = 0; i < nMaxTrans; i++)
                    {
                        Int32 diagType = TransmittalEntries[i].DiagType;
                        Int32 blockNo = TransmittalEntries[i].BlockNo;
                        if (diagType == 5)
                        {
                            // Special numbers change builder state instead of adding text.
                            if (blockNo >= TRANS_OUTOF_RANGE)
                            {
                                ProcessSpecialBlockNumber(blockNo);
                            }
                            else
                            {
                                // Entries whose block number has no matching database row are
                                // skipped.
                                TransDataDTO transDataDTO = filteredTransListData.Find(delegate(TransDataDTO entry)
                                {
                                    return blockNo == entry.BlockIndex;
                                });
                                if (transDataDTO != null)
                                {
                                    bool newPage = false;
                                    if (!DBNull.Value.Equals(transDataDTO.fNewPage))
                                    {
                                        newPage = transDataDTO.fNewPage;
                                    }

                                    // A header block adds no text to any page. Its text is decoded
                                    // by a throwaway document with isHeader set to true and kept
                                    // in hfRules for the pages that follow.
                                    if (!DBNull.Value.Equals(transDataDTO.fHeader) && transDataDTO.fHeader)
                                    {
                                        // header
                                        hfRules = null;
                                        hfRules = new HeaderFooterRules();

                                        hfRules.HFBlockType = HFBLOCKTYPE.HEADER;
                                        // The print-code checks run in order, so when several
                                        // flags are set the last one wins: LAST over FIRST over
                                        // ALL.
                                        if (DBNull.Value.Equals(transDataDTO.fHFAll) == false && transDataDTO.fHFAll)
                                        {
                                            hfRules.HFPrintCode = HFPRINTCODE.ALL;
                                        }
                                        if (DBNull.Value.Equals(transDataDTO.fHFFirst) == false && transDataDTO.fHFFirst)
                                        {
                                            hfRules.HFPrintCode = HFPRINTCODE.FIRST;
                                        }
                                        if (DBNull.Value.Equals(transDataDTO.fHFLast) == false && transDataDTO.fHFLast)
                                        {
                                            hfRules.HFPrintCode = HFPRINTCODE.LAST;
                                        }
                                        if (DBNull.Value.Equals(transDataDTO.fHFSkip) == false && transDataDTO.fHFSkip)
                                        {
                                            hfRules.HFSkipHdrFtr = true;
                                        }
                                        StdFilingInstructionsDocument stdFilingDocForHeader = new StdFilingInstructionsDocument(Year, Country, ProductType, taxReturn);
                                        hfRules.HFContent = stdFilingDocForHeader.PrepareStdFilingInstructionsReport(TransmittalEntries[i], transDataDTO, string.Empty, true);
                                        headerFooterFound = true;
                                    }
                                    else
                                    {
                                        // A body block opens a page when its new-page flag is set
                                        // or when it directly follows a header block; otherwise it
                                        // continues the current page. If no page has been opened
                                        // yet, stdFilingDoc is null and the block's text is not
                                        // output.
                                        if (newPage == false)
                                        {
                                            if (headerFooterFound)
                                            {
                                                stdFilingDoc = new StdFilingInstructionsDocument(Year, Country, ProductType, taxReturn);
                                                m_stdFilingInstructionsDoc.Add(stdFilingDoc);
                                                newPage = true;
                                            }
                                        }
                                        else
                                        {
                                            stdFilingDoc = new StdFilingInstructionsDocument(Year, Country, ProductType, taxReturn);
                                            m_stdFilingInstructionsDoc.Add(stdFilingDoc);
                                        }
                                        headerFooterFound = false;

                                        if (stdFilingDoc != null)
                                        {
                                            /// This logic adds the report content to a page, considering the size of the content. 
                                            /// If the size of the content raised above page limit, then it adds new page and adds content.
                                            string strOutputData = string.Empty;

                                            // Without a header seen so far the text is prepared
                                            // with no header.
                                            strOutputData = stdFilingDoc.PrepareStdFilingInstructionsReport(
                                                TransmittalEntries[i], transDataDTO, hfRules != null ? hfRules.HFContent : string.Empty, false);

                                            List<string> currentStdFilingReport = LineWrapHelper.Wrap(strOutputData, maxCharsPerline);

                                            int outputTotalLines = currentStdFilingReport.Count;
                                            int currentPageRemainingLines = Math.Max(0, maxLines - LineWrapHelper.Wrap(
                                                stdFilingDoc.ReportContent, maxCharsPerline, transDataDTO.LeftMargin).Count);

                                            if (currentPageRemainingLines < outputTotalLines)
                                            {
                                                // content exceeds max lines

                                                // add the current(first) page remaining lines
                                                Int32 nI = 0;
                                                // Fills the current page up to its limit; when no
                                                // lines remain, nothing is added here and the whole
                                                // block moves on.
                                                for (nI = 0; nI < currentPageRemainingLines; nI++)
                                                {
                                                    stdFilingDoc.AppendReportContent(currentStdFilingReport[nI]);
                                                }

                                                // start a new (second) page
                                                if (ListHasData(currentStdFilingReport, currentPageRemainingLines, (outputTotalLines - 1)))
                                                {
                                                    // This page gets the header text, or no header if no
                                                    // header block was seen.
                                                    stdFilingDoc = hfRules != null
                                                        ? new StdFilingInstructionsDocument(Year, Country, ProductType, taxReturn, hfRules.HFContent)
                                                        : new StdFilingInstructionsDocument(Year, Country, ProductType, taxReturn);
                                                    // A new page is opened only when the remaining lines
                                                    // hold non-blank text, so a trailing run of blank
                                                    // lines does not start an empty page. The new page
                                                    // begins with the current header text, if any, and
                                                    // stdFilingDoc now points to it for later blocks.
                                                    m_stdFilingInstructionsDoc.Add(stdFilingDoc);

                                                    // Only the first carried-over line whose indent
                                                    // differs from the block's left margin is
                                                    // re-indented to exactly that margin; lines already
                                                    // at the margin, and every line after that first
                                                    // re-indent, are copied unchanged. With a margin of
                                                    // 5, a line starting with 2 spaces becomes 5 spaces
                                                    // plus its text.
                                                    Boolean first = true;

                                                    for (nI = currentPageRemainingLines; nI < outputTotalLines; nI++)
                                                    {
                                                        if ((currentStdFilingReport[nI].StartsWith(" ")) && (transDataDTO.LeftMargin == Regex.Match(currentStdFilingReport[nI], @"^([\s]+)").Groups[1].Value.Length))
                                                        {
                                                            stdFilingDoc.AppendReportContent(currentStdFilingReport[nI]);
                                                        }
                                                        else if (first)
                                                        {
                                                            string newLine = currentStdFilingReport[nI].TrimStart(' ');
                                                            stdFilingDoc.AppendReportContent(newLine.PadLeft(newLine.Length + transDataDTO.LeftMargin));
                                                            first = false;
                                                        }
                                                        else
                                                        {
                                                            stdFilingDoc.AppendReportContent(currentStdFilingReport[nI]);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The block fits, so its unwrapped text is appended
                                                // as is and is wrapped again only at layout time.
                                                stdFilingDoc.AppendReportContent(strOutputData);
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // release the queried data
                if (filteredTransListData != null)
                {
                    filteredTransListData.Clear();
                    filteredTransListData = null;
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed unless
                // PrintExceptionHelper.HandleApplicationException returns true, in which case the
                // original exception is rethrown. Pages built before the failure stay in the list.
                LoggingHelper.LogException(ex, "StdFilingInstructionsBuilder-PrepareReport");
                if (PrintExceptionHelper.HandleApplicationException(ex)) throw;
            }
        }

        /// <summary>
        /// Checks the inclusive range startIndex..endIndex for any line with non-whitespace
        /// content; PrepareReport passes count - 1 as endIndex.
        /// </summary>
        private Boolean ListHasData(List<string> listToCheck, int startIndex, int endIndex)
        {
            for (var i = startIndex; i <= endIndex; i++)
            {
                if (!String.IsNullOrEmpty(listToCheck[i]) && listToCheck[i].Trim().Length > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Receives the block number despite the parameter name. Only 65502 has an effect; other
        /// special numbers are ignored.
        /// </summary>
        private void ProcessSpecialBlockNumber(Int32 diagType)
        {
            if (diagType == UPPERCASE)
            {
                m_bUpperCase = true;
            }
        }

        #region IDisposable

        bool _disposed = false;
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "m_fxFixedDoc")]
        protected override void Dispose(bool disposing)
        {

            // Check to see if Dispose has already been called.
            if (!_disposed)
            {
                // The database component is disposed only on explicit disposal, but its reference
                // is dropped either way, and the base class is disposed on every call.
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

            base.Dispose(disposing);
        }
        #endregion
    }
}
