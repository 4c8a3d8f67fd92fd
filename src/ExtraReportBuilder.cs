/*
 * Builds the printed pages of the extra report and counterclaim sections from transmittal entries
 * of diagnostic types 23 to 26. PrepareReport fetches the stored row for each such entry by block
 * number. It opens a new ExtraReportDocument whenever a row asks for a new page or is a header,
 * and lets that document lay the decoded text out into page-sized bodies; pages that spill over
 * become further documents. CreateFxFixedDocument, reached through GetFxFixedDocument, then turns
 * every stored body into a fixed page of positioned text lines. PrepareReport must run before the
 * fixed document is first requested, because that result is cached.
 */
using MELRILIX.Print.DataAccess.Classes;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Print.ShellServices;
using MELRILIX.Pfx.Tax.ReturnHelper;
using MELRILIX.Tax.Library.Shared;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace MELRILIX.Print.Printing.Classes
{
    public class ExtraReportBuilder : DocumentBuilder
    {
        /// <summary>
        /// Created by the constructor and released in Dispose; it is used only to look up
        /// transmittal rows.
        /// </summary>
        DBComponent m_DBComponent;
        /// <summary>
        /// Documents produced by the last PrepareReport call, in print order; null until
        /// PrepareReport runs, so CreateFxFixedDocument needs that call first.
        /// </summary>
        List<ExtraReportDocument> _ExtraReportDocs;
        /// <summary>
        /// Left edge for every text line, then the vertical cursor and its per-line step.
        /// CreateFxFixedDocument resets the cursor to 91 at the start of each page, so the lines of
        /// a page sit at 91, 107, 123 and so on.
        /// </summary>
        private double m_originX = 100;
        private double m_originY = 75;
        private double m_originYInc = 16;
        /// <summary>
        /// Built on first request and cached; a later PrepareReport call does not rebuild it.
        /// </summary>
        FixedDocument _fxFixedDocument;
        private bool _disposed = false;

        public ExtraReportBuilder(int year, string country, string product, DiagTableEntryCollection transEntries)
            : base(DocumentType.Trans, year, country, product)
        {
            m_DBComponent = new DBComponent();
            SetTransimtalsEntries(transEntries);
        }

        /// <summary>
        /// Collects the block numbers of every entry of types 23 to 26, duplicates included, and
        /// fetches the matching stored rows in one query for this builder's year, country and
        /// product.
        /// </summary>
        List<Entities.TransDataDTO> QueryTransTable(DiagTableEntryCollection transEntries)
        {
            List<int> blockIndices = new List<int>();
            /* For Extra Report, type 23, 24, 25, 26 */
            foreach (var entry in transEntries)
            {
                if (entry.DiagType == 23 || entry.DiagType == 24 || entry.DiagType == 25 || entry.DiagType == 26)
                {
                    blockIndices.Add(entry.BlockNo);
                }
            }
            var transEntriesFromTable = m_DBComponent.GetTransmitalInfoDTOByBlockIndex(Year, Country, ProductType, blockIndices);
            blockIndices.Clear();
            blockIndices = null;

            return transEntriesFromTable;
        }

        /// <summary>
        /// Adds the fixed prefix and extension to the trimmed image name, so an image named A1
        /// gives SPL_A1.XAML.
        /// </summary>
        private System.Text.StringBuilder BuildLaserFileName(string laserImgName)
        {
            return new System.Text.StringBuilder("SPL_" + laserImgName + ".XAML");
        }

        /// <summary>
        /// Rebuilds _ExtraReportDocs on every call. Entries are handled in their stored order, so
        /// pagination follows that order, and entries whose row the query did not return are
        /// skipped.
        /// </summary>
        public override void PrepareReport(MELRILIX.Tax.Library.Shared.IReturn iReturn)
        {
            const int EXTRA_REPORT_DESC = 23;
            const int EXTRA_REPORT_DATA = 24;
            const int COUNTERCLAIM_DESC = 25;
            const int COUNTERCLAIM_DATA = 26;

            int idx;
            try
            {
                // The loop bound is taken once here and used for the whole pass, including the
                // last-entry test further down.
                int cntTransEntries = TransmittalEntries.Count;
                ExtraReportDocument extraReportDoc = null;

                if (_ExtraReportDocs == null)
                {
                    _ExtraReportDocs = new List<ExtraReportDocument>();
                }
                else
                {
                     _ExtraReportDocs.Clear();
                }

                List<Entities.TransDataDTO> transEntries = null;
                if (TransmittalEntries != null && TransmittalEntries.Count > 0)
                {
                    transEntries = QueryTransTable(TransmittalEntries);
                }
                if (transEntries != null && transEntries.Count > 0)
                {
                    for (idx = 0; idx < cntTransEntries; idx++)
                    {
                        if (TransmittalEntries[idx].DiagType == EXTRA_REPORT_DESC || 
                            TransmittalEntries[idx].DiagType == EXTRA_REPORT_DATA ||
                            TransmittalEntries[idx].DiagType == COUNTERCLAIM_DESC ||
                            TransmittalEntries[idx].DiagType == COUNTERCLAIM_DATA)
                        {
                            // Takes the first row whose BlockIndex equals this entry's block
                            // number; the lambda reads idx while Find runs, so it sees the current
                            // entry.
                            var transDataDTO = transEntries.Find(x => TransmittalEntries[idx].BlockNo == x.BlockIndex);
                            if (transDataDTO != null)
                            {
                                bool bNewPage = false, bMustFit = false;

                                // A page break comes from the new-page flag, or from the header
                                // flag when the new-page flag is false, so every header row starts
                                // a fresh document.
                                if (!System.DBNull.Value.Equals(transDataDTO.fNewPage))
                                {
                                    bNewPage = transDataDTO.fNewPage;
                                }
                                if (!System.DBNull.Value.Equals(transDataDTO.fHeader))
                                {
                                    if (!bNewPage)
                                    {
                                        bNewPage = transDataDTO.fHeader;
                                    }
                                }
                                // Must-fit makes the document start this block on a fresh page
                                // when it does not fit in the lines left on the current one.
                                if (!System.DBNull.Value.Equals(transDataDTO.fMustFit))
                                {
                                    bMustFit = transDataDTO.fMustFit;
                                }

                                System.Text.StringBuilder laserFilename = null;
                                // A null, empty or blank image name leaves the file name null.
                                if (!String.IsNullOrWhiteSpace(transDataDTO.LaserImg?.Trim()))
                                {
                                    laserFilename = BuildLaserFileName(transDataDTO.LaserImg.Trim());
                                }
 
                                // Before the previous document is replaced, its pending page text
                                // is moved into its body list; otherwise that text would never
                                // reach ReportBodyList and would not be printed.
                                if (bNewPage)
                                {
                                    if (extraReportDoc != null)
                                    {
                                        extraReportDoc.FinalizeReportData();
                                    }

                                    // An empty file name is passed when the row has no laser
                                    // image.
                                    extraReportDoc = new ExtraReportDocument(
                                        Year, 
                                        Country,
                                        ProductType, 
                                        iReturn, 
                                        laserFilename != null ? laserFilename.ToString() : string.Empty);
                                    _ExtraReportDocs.Add(extraReportDoc);
                                }

                                // Stays null until the first new-page entry creates a document, so
                                // entries before it produce nothing. A non-null result holds the
                                // completed pages the block filled.
                                List<string> reportBodyList = extraReportDoc?.PrepareSingleExtraReport(TransmittalEntries[idx], transDataDTO, bMustFit);
                                // On the last entry the current page text is also queued, so it is
                                // printed below as a document of its own.
                                if (cntTransEntries <= idx + 1)
                                {
                                    if (!string.IsNullOrEmpty(extraReportDoc?.ReportContent))
                                    {
                                        if (reportBodyList == null)
                                        {
                                            reportBodyList = new List<string>();
                                        }

                                        reportBodyList.Add(extraReportDoc.ReportContent);
                                    }
                                }

                                if (reportBodyList != null && reportBodyList.Count > 0)
                                {
                                    // Each queued page becomes its own finalized document carrying
                                    // the current header. extraReportDoc is reassigned on each
                                    // pass, so later entries continue on the last of these
                                    // documents.
                                    foreach (string body in reportBodyList)
                                    {
                                        // Without a laser image of its own, the page reuses the
                                        // file name of the document it follows.
                                        if (laserFilename == null)
                                        {
                                            extraReportDoc = new ExtraReportDocument(
                                                Year,
                                                Country,
                                                ProductType,
                                                iReturn,
                                                extraReportDoc.LaserXamlFilename,
                                                body,
                                                extraReportDoc.DocHeader);
                                        }
                                        else
                                        {
                                            extraReportDoc = new ExtraReportDocument(
                                                Year,
                                                Country,
                                                ProductType,
                                                iReturn,
                                                laserFilename.ToString(),
                                                body,
                                                extraReportDoc.DocHeader);
                                        }

                                        extraReportDoc.FinalizeReportData();
                                        _ExtraReportDocs.Add(extraReportDoc);
                                    }
                                }
                            }
                        }
                    }
                }

                if (transEntries != null)
                {
                    transEntries.Clear();
                    transEntries = null;
                }

                // Moves the final document's pending text into its body list so
                // CreateFxFixedDocument prints it.
                if (extraReportDoc != null)
                {
                    extraReportDoc.FinalizeReportData();
                }
            }
            catch (System.Exception ex)
            {
                // The exception is logged and rethrown only when the handler says so; otherwise
                // the method returns with whatever documents were already built.
                LoggingHelper.LogException(ex, "ExtraReportBuilder-PrepareReport");
                if (PrintExceptionHelper.HandleApplicationException(ex))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Appends one fixed page for each stored body of each document. A second call adds the
        /// same pages again to the cached document.
        /// </summary>
        protected override void CreateFxFixedDocument()
        {
            if (_fxFixedDocument == null)
            {
                _fxFixedDocument = new FixedDocument();
            }

            foreach (var reportDoc in _ExtraReportDocs)
            {
                foreach (var reportBody in reportDoc.ReportBodyList)
                {
                    // The page comes from the laser mask lookup for this document's return and
                    // file name.
                    FixedPage priorFixedPage = reportDoc.ExtraReportFxPage;
                    priorFixedPage.Width = FixedPageSettings.PageWidth;
                    priorFixedPage.Height = FixedPageSettings.PageHeight;

                    // The font is registered on the page once, so every text block can refer to it
                    // by name.
                    if (!priorFixedPage.Fonts.ContainsKey("MELRILIXCourier10"))
                    {
                        priorFixedPage.Fonts.Add("MELRILIXCourier10", "");
                    }

                    // Each body is split at width 67, the same width ExtraReportDocument uses when
                    // counting the lines a page can hold.
                    List<string> lines = LineWrapHelper.Wrap(reportBody, 67);
                    m_originY = 91;
                    string lastLine = "";
                    foreach (var detailBodyLine in lines)
                    {
                        TextBlock detailBody = new TextBlock();
                        detailBody.FontType = "MELRILIXCourier10";
                        detailBody.CustomFontSize = 13;
                        detailBody.Width = FixedPageSettings.Textblock_Width;
                        string data = detailBodyLine;

                        // When a wrapped line begins with the space at which the previous line was
                        // broken, that space is dropped so the continuation is not indented. A
                        // previous line that ends in a space shows the break fell after the space,
                        // and the line is left as is.
                        if (lastLine != "" && !lastLine.EndsWith(" ") && data.StartsWith(" "))
                        {
                            data = data.Remove(0, 1);
                        }
                        // Line ends are stripped before tabs are expanded to four spaces, so each
                        // block holds a single visual line.
                        detailBody.Text = data.TrimEnd('\r', '\n');
                        detailBody.Text = detailBody.Text.Replace("\t", "    ");
                        detailBody.Left = m_originX;
                        detailBody.Top = m_originY;
                        m_originY += m_originYInc;

                        priorFixedPage.Children.Add(detailBody);

                        lastLine = data;
                    }
                    _fxFixedDocument.Children.Add(priorFixedPage);
                }
            }
        }

        /// <summary>
        /// Builds the fixed document on the first request only; later calls return the same
        /// instance.
        /// </summary>
        public override FixedDocument GetFxFixedDocument()
        {
            if (_fxFixedDocument == null)
            {
                CreateFxFixedDocument();
            }
            return _fxFixedDocument;
        }

        /// <summary>
        /// The database component is disposed only on an explicit dispose; the flag keeps a
        /// repeated call from disposing it twice, while the base implementation runs every time.
        /// The fixed document is not disposed here, as the attribute records.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_fxFixedDocument")]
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
