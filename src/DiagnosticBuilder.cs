/*
 * Turns a set of diagnostic entries into paginated report pages, for both the WPF FixedDocument
 * model and the FxFixedDocument model. DiagnosticBuilder hands the entries to a DiagnosticReport,
 * which processes them and sorts them into electronic filing, severe, caution and informational
 * groups. It then lays each group out onto DiagnosticPage objects, starting a new page whenever an
 * entry's wrapped line count does not fit the last page's remaining line budget. DiagnosticPage
 * places text blocks at absolute coordinates, moving a vertical cursor down and reducing a line
 * budget as it goes. PrepareParagraphs must run before GetFixedDocument or GetFxFixedDocument.
 * Each of those two methods reruns the layout and appends to the same page list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Print.ShellServices;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Shared.Entities.Diagnostics;
using MELRILIX.Print.Settings.Classes;
using FxFixedDocument = MELRILIX.Print.FxControlLibrary.Lite.Model.FixedDocument;
using FxFixedPage = MELRILIX.Print.FxControlLibrary.Lite.Model.FixedPage;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Holds one report and one growing page list across calls. The layout reads m_DiagDocument
    /// with no null check, so PrepareParagraphs has to be called first.
    /// </summary>
    public class DiagnosticBuilder : IDisposable
    {
        //124912: PPAT2014: UAT_Redaction: Print Preview - Diagnostic W & C Messages Information Redaction is not behaving as 2013
        public FixedPage LaserMaskFixedPage
        {
            get
            {
                return ReportingHelper.GetLaserMaskXAML("SPL_000095.XAML", m_IReturn);
            }
        }

        public FxFixedPage FxLaserMaskFixedPage
        {
            get
            {
                // A missing property casts to null and is treated like false, so the mask page
                // comes from the helper. Only an explicit true gives a blank page carrying just
                // the diagnostic text.
                var separateStaticAndDnamicControls = (bool?)m_IReturn.GetNamedProperty("SeparateStaticAndDynamicControls");
                if (separateStaticAndDnamicControls != null && separateStaticAndDnamicControls == true)
                {
                    return new MELRILIX.Print.FxControlLibrary.Lite.Model.FixedPage();
                }
                return ReportingHelper.GetFxLaserMaskXAML(m_IReturn, "SPL_000095.XAML");
            }
        }

        

        #region Private Members
        /// <summary>
        /// Pages in layout order. The last page is always the one being filled, as located by
        /// GetFixedPageIndex.
        /// </summary>
        private List<DiagnosticPage> m_DiagFixedPageList = new List<DiagnosticPage>();
        #endregion Private Members

        private int m_Year;
        private string m_Country;
        private string m_ProductType;
        private IReturn m_IReturn;

        /// <summary>
        /// Created lazily by the first PrepareParagraphs call and released in Dispose.
        /// </summary>
        private MELRILIX.Tax.UI.Reports.Diagnostic.DiagnosticReport m_DiagDocument;

        /// <summary>
        /// Category headings. Each one is printed once, above the first entry of its group.
        /// </summary>
        private const string _diagCategory_Warning = "WARNING";
        private const string _diagCategory_Caution = "CAUTION";
        private const string _diagCategory_Informational = "INFORMATIONAL";
        private const string _diagCategory_Elf = "ELECTRONIC FILING";
        /// <summary>
        /// When this is FieldDescription, every headline is suppressed during layout.
        /// </summary>
        private DiagViewReferenceType m_ViewRefType;
        /// <summary>
        /// Passed as isMasked to every new DiagnosticPage. It keeps only the caller's flag, while
        /// the report's Redaction flag also takes the print-settings masking rule into account.
        /// </summary>
        private bool m_redaction;
        /// <summary>
        /// Decides through MatchSignOffFilterOption which entries are printed and whether a group
        /// appears at all.
        /// </summary>
        private DiagnosticsPrintFilter _DiagnosticsPrintFilter;

        public DiagnosticBuilder(int year, string country, string product, IReturn iReturn, DiagnosticsPrintFilter diagPrintFilter)
        {
            m_Country = country;
            m_ProductType = product;
            m_Year = year;
            m_IReturn = iReturn;
            _DiagnosticsPrintFilter = diagPrintFilter;
        }

        /// <summary>
        /// The report is built only once, in Show mode with the full form view. Later calls reuse
        /// it, add their entries to it and process and sort it again. Any exception is logged; it
        /// is rethrown only when HandleApplicationException returns true, and otherwise the report
        /// can be left partly filled.
        /// </summary>
        public void PrepareParagraphs(DiagTableEntryCollection diags, int formType, DiagViewReferenceType viewRef, bool bRedaction)
        {
            try
            {
                if (m_DiagDocument == null)
                {
                    m_DiagDocument = new MELRILIX.Tax.UI.Reports.Diagnostic.DiagnosticReport(m_Year, m_Country, m_ProductType, m_IReturn, DiagOpMode.Show, viewRef, DiagViewFormType.Full);
                }

                // The report masks its content if the caller asks for redaction or if the print
                // settings say masking applies to this return.
                m_DiagDocument.Redaction = (bRedaction || PrintSettingsToApply.IsMaskingApplicable(m_IReturn));

                m_redaction = bRedaction;
                m_DiagDocument.IsTEQReturn = m_IReturn.SysVars.IsTEQReturn;
                m_ViewRefType = viewRef;

                // Entries must be added before Process and SortAllDiagnosticEntries. The header
                // suppression during layout compares neighbouring entries, so it depends on this
                // sorted order.
                AddToCollection(diags);
                m_DiagDocument.Process();

                m_DiagDocument.SortAllDiagnosticEntries();
            }
            catch (Exception ex)
            {
                LoggingHelper.LogException(ex, "DiagnosticBuilder-PrepareParagraphs");
                if (PrintExceptionHelper.HandleApplicationException(ex))
                    throw;
            }
        }

        /// <summary>
        /// A null collection is ignored, so the report keeps whatever entries it already holds.
        /// </summary>
        private void AddToCollection(System.Collections.Generic.IEnumerable<DiagTableEntry> diagTableEntryCollection)
        {
            if (diagTableEntryCollection != null)
            {
                m_DiagDocument.AddDiagTableEntryCollection(diagTableEntryCollection);
            }
        }

        /// <summary>
        /// Estimates an entry's height by wrapping each detail's Data and the headline at 65
        /// characters and summing the line counts. The headline is counted even when it will be
        /// suppressed. Example: a 1-line headline plus details of 3 and 2 lines gives 6, which fits
        /// a page with 53 lines left. The comparison is strict, so a total equal to the lines left
        /// starts a new page. The page list must not be empty, or the index lookup throws.
        /// </summary>
        private bool CanFitIntoCurrentPage(DiagnosticReportEntry dp)
        {
            var canFitIntoCurrentPage = true;
            var totalCountOfLines = 0;
            foreach (var detail in dp.DiagDetail)
            {
                totalCountOfLines = totalCountOfLines + LineWrapHelper.Wrap(detail.Data, 65).Count;
            }

            totalCountOfLines = totalCountOfLines + LineWrapHelper.Wrap(dp.HeadLine, 65).Count;

            if (totalCountOfLines < m_DiagFixedPageList[GetFixedPageIndex()].LinesAvailable)
            {
                canFitIntoCurrentPage = true;
            }
            else
            {
                canFitIntoCurrentPage = false;
            }

            return canFitIntoCurrentPage;
        }

        /// <summary>
        /// Returns the index of the last page. It also returns 0 for an empty list, so every caller
        /// first makes sure at least one page exists.
        /// </summary>
        private int GetFixedPageIndex()
        {
            int count = m_DiagFixedPageList.Count;
            if (count > 0)
            {
                count--;
            }

            return count;
        }

        /// <summary>
        /// Suppresses an entry's headline when it equals the previous entry's headline in the same
        /// collection. Example: headlines A, A, B print as A, (none), B. The previous entry is
        /// compared even if the filter skipped it. For any index above 0, the current headline must
        /// be non-null or Equals throws.
        /// </summary>
        private static bool ShouldHeaderLineSuppress(DiagnosticReportEntryCollection reports, int curIndex)
        {
            return curIndex > 0 && reports[curIndex].HeadLine.Equals(reports[curIndex - 1].HeadLine);
        }

        /// <summary>
        /// Lays out the groups in a fixed order: electronic filing, severe, caution, informational.
        /// A group is handled only when at least one of its entries passes the filter. Pages are
        /// added to m_DiagFixedPageList, and repeated calls add the same entries again.
        /// </summary>
        private void CreateDiagnosticFixedPage()
        {
            var count = 0;
            bool suppressHeaderLine = false; //65895 DIAG: 2012: Print Preview: Issue with Header Line being displayed for Entries with same Headline, single ent

            // The filter is checked over the whole group first, so a group with no printable entry
            // adds no heading and no page.
            if (m_DiagDocument.ElfEntries != null && m_DiagDocument.ElfEntries.GetCollection()
                .Cast<DiagnosticReportEntry>()
                .Where(diag=>diag.MatchSignOffFilterOption(_DiagnosticsPrintFilter)).Any() )
            {
                if (!m_DiagFixedPageList.Any())
                {
                    // The first page is created only when the first group with printable entries
                    // arrives. On an empty list, Insert(0) is the same as Add.
                    m_DiagFixedPageList.Insert(0, new DiagnosticPage(FxLaserMaskFixedPage, m_redaction));
                }

                count = m_DiagDocument.ElfEntries.Count;


                   // The loop goes over every entry so the headline comparison and the heading at
                   // index 0 see the full sorted list; the filter is applied inside.
                   for (int i = 0; i < count; i++)
                {
                    // The heading is tied to the first entry's fit. If that entry won't fit, the
                    // heading starts a new page instead of sitting alone at the bottom of the
                    // current one.
                    if (i == 0)
                    {
                        if (CanFitIntoCurrentPage(m_DiagDocument.ElfEntries[i]))
                        {
                            m_DiagFixedPageList[GetFixedPageIndex()].AddFxLiteCategoryContent(_diagCategory_Elf);
                        }
                        else
                        {

                            var newFixedPage = new DiagnosticPage(FxLaserMaskFixedPage, m_redaction);
                            newFixedPage.AddFxLiteCategoryContent(_diagCategory_Elf);
                            m_DiagFixedPageList.Add(newFixedPage);
                        }
                    }

                    // Suppression is worked out before the filter check, using the unfiltered
                    // neighbour.
                    suppressHeaderLine = ShouldHeaderLineSuppress(m_DiagDocument.ElfEntries, i);
                    if (m_ViewRefType == DiagViewReferenceType.FieldDescription)
                    {
                        suppressHeaderLine = true;
                    }
                    if (m_DiagDocument.ElfEntries[i].MatchSignOffFilterOption(_DiagnosticsPrintFilter))//BUG 135999 - Exception when printing with filter
                    {
                        // An entry that doesn't fit goes whole onto a new page, even when it is
                        // taller than an empty page; entries are never split across pages.
                        if (CanFitIntoCurrentPage(m_DiagDocument.ElfEntries[i]))
                        {
                            m_DiagFixedPageList[GetFixedPageIndex()].AddFxLiteVisualContent(m_DiagDocument.ElfEntries[i], suppressHeaderLine);
                        }
                        else
                        {
                            var newFixedPage = new DiagnosticPage(FxLaserMaskFixedPage, m_redaction);
                            if (newFixedPage != null)
                            {
                                newFixedPage.AddFxLiteVisualContent(m_DiagDocument.ElfEntries[i], suppressHeaderLine);
                                m_DiagFixedPageList.Add(newFixedPage);
                            }
                        }
                    }
                }
            }

            // Unlike the other three groups, the WARNING heading here is added to the last page
            // without a fit check.
            if (m_DiagDocument.SevereEntries != null && m_DiagDocument.SevereEntries.GetCollection()
                .Cast<DiagnosticReportEntry>()
                .Where(diag => diag.MatchSignOffFilterOption(_DiagnosticsPrintFilter)).Any() )
            {
                if (!m_DiagFixedPageList.Any())
                {
                    m_DiagFixedPageList.Insert(0, new DiagnosticPage(FxLaserMaskFixedPage, m_redaction));
                }
                count = m_DiagDocument.SevereEntries.Count;
                for (int i = 0; i < count; i++)
                {
                    suppressHeaderLine = ShouldHeaderLineSuppress(m_DiagDocument.SevereEntries, i);
                    if (m_ViewRefType == DiagViewReferenceType.FieldDescription)
                    {
                        suppressHeaderLine = true;
                    }
                    if (i == 0)
                    {
                        // The heading is added before the first entry's filter check, so it
                        // appears even if that entry is skipped.
                        m_DiagFixedPageList[GetFixedPageIndex()].AddFxLiteCategoryContent(_diagCategory_Warning);
                    }
                    if (m_DiagDocument.SevereEntries[i].MatchSignOffFilterOption(_DiagnosticsPrintFilter))//BUG 135999 - Exception when printing with filter
                    {
                        if (CanFitIntoCurrentPage(m_DiagDocument.SevereEntries[i]))
                        {
                            m_DiagFixedPageList[GetFixedPageIndex()].AddFxLiteVisualContent(m_DiagDocument.SevereEntries[i], suppressHeaderLine);
                        }
                        else
                        {
                            var newFixedPage = new DiagnosticPage(FxLaserMaskFixedPage, m_redaction);
                            newFixedPage.AddFxLiteVisualContent(m_DiagDocument.SevereEntries[i], suppressHeaderLine);
                            m_DiagFixedPageList.Add(newFixedPage);
                        }
                    }
                }
            }

            // The caution group follows the same steps as the electronic filing group: the heading
            // is placed with a fit check against the first entry.
            if (m_DiagDocument.CautionEntries != null && m_DiagDocument.CautionEntries.GetCollection()
                .Cast<DiagnosticReportEntry>()
                .Where(diag => diag.MatchSignOffFilterOption(_DiagnosticsPrintFilter)).Any() )
            {
                if (!m_DiagFixedPageList.Any())
                {
                    m_DiagFixedPageList.Insert(0, new DiagnosticPage(FxLaserMaskFixedPage, m_redaction));
                }

                count = m_DiagDocument.CautionEntries.Count;
                for (int i = 0; i < count; i++)
                {
                    suppressHeaderLine = ShouldHeaderLineSuppress(m_DiagDocument.CautionEntries, i);
                    if (m_ViewRefType == DiagViewReferenceType.FieldDescription)
                    {
                        suppressHeaderLine = true;
                    }
                    if (i == 0)
                    {
                        // The heading moves to a new page when the first caution entry won't fit
                        // on the current one.
                        if (CanFitIntoCurrentPage(m_DiagDocument.CautionEntries[i]))
                        {
                            m_DiagFixedPageList[GetFixedPageIndex()].AddFxLiteCategoryContent(_diagCategory_Caution);
                        }
                        else
                        {
                            var newFixedPage = new DiagnosticPage(FxLaserMaskFixedPage, m_redaction);
                            newFixedPage.AddFxLiteCategoryContent(_diagCategory_Caution);
                            m_DiagFixedPageList.Add(newFixedPage);
                        }
                    }

                    if (m_DiagDocument.CautionEntries[i].MatchSignOffFilterOption(_DiagnosticsPrintFilter))//BUG 135999 - Exception when printing with filter
                    {
                        if (CanFitIntoCurrentPage(m_DiagDocument.CautionEntries[i]))
                        {
                            m_DiagFixedPageList[GetFixedPageIndex()].AddFxLiteVisualContent(m_DiagDocument.CautionEntries[i], suppressHeaderLine);
                        }
                        else
                        {
                            var newFixedPage = new DiagnosticPage(FxLaserMaskFixedPage, m_redaction);
                            newFixedPage.AddFxLiteVisualContent(m_DiagDocument.CautionEntries[i], suppressHeaderLine);
                            m_DiagFixedPageList.Add(newFixedPage);
                        }
                    }
                }
            }

            // The informational group is laid out last, with the same heading and fit rules as the
            // caution group.
            if (m_DiagDocument.InformationalEntries != null && m_DiagDocument.InformationalEntries.GetCollection()
                .Cast<DiagnosticReportEntry>()
                .Where(diagEntries => diagEntries.MatchSignOffFilterOption(_DiagnosticsPrintFilter)).Any() ) 
            {
                if (!m_DiagFixedPageList.Any())
                {
                    m_DiagFixedPageList.Insert(0, new DiagnosticPage(FxLaserMaskFixedPage, m_redaction));
                }

                count = m_DiagDocument.InformationalEntries.Count;
                for (int i = 0; i < count; i++)
                {
                    suppressHeaderLine = ShouldHeaderLineSuppress(m_DiagDocument.InformationalEntries, i);
                    if (m_ViewRefType == DiagViewReferenceType.FieldDescription)
                    {
                        suppressHeaderLine = true;
                    }
                    if (i == 0)
                    {
                        // The heading moves to a new page when the first informational entry won't
                        // fit on the current one.
                        if (CanFitIntoCurrentPage(m_DiagDocument.InformationalEntries[i]))
                        {
                            m_DiagFixedPageList[GetFixedPageIndex()].AddFxLiteCategoryContent(_diagCategory_Informational);
                        }
                        else
                        {
                            var newFixedPage = new DiagnosticPage(FxLaserMaskFixedPage, m_redaction);
                            newFixedPage.AddFxLiteCategoryContent(_diagCategory_Informational);
                            m_DiagFixedPageList.Add(newFixedPage);
                        }
                    }

                    if (m_DiagDocument.InformationalEntries[i].MatchSignOffFilterOption(_DiagnosticsPrintFilter))//BUG 135999 - Exception when printing with filter
                    {
                        if (CanFitIntoCurrentPage(m_DiagDocument.InformationalEntries[i]))
                        {
                            m_DiagFixedPageList[GetFixedPageIndex()].AddFxLiteVisualContent(m_DiagDocument.InformationalEntries[i], suppressHeaderLine);
                        }
                        else
                        {
                            var newFixedPage = new DiagnosticPage(FxLaserMaskFixedPage, m_redaction);
                            newFixedPage.AddFxLiteVisualContent(m_DiagDocument.InformationalEntries[i], suppressHeaderLine);
                            m_DiagFixedPageList.Add(newFixedPage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no group had a printable entry. Otherwise, for each page it sets the
        /// page size, renders the FxFixedPage into a WPF FixedPage through the preview writer, and
        /// wraps it in a PageContent. PageContent takes its FixedPage through IAddChild.
        /// </summary>
        public FixedDocument GetFixedDocument()
        {
            CreateDiagnosticFixedPage();
            if (!m_DiagFixedPageList.Any())
            {
                return null;
            }
            var document = new FixedDocument();
            var previewWriter = new MELRILIX.Print.FxControlLibrary.Lite.IO.LiteModelPrinterWriter();
            foreach (var fixPage in m_DiagFixedPageList)
            {
                // The page size must be set before the page is rendered for preview.
                fixPage.CreateFixedPage();
                // The WPF page is drawn from the Lite page that the layout filled.
                fixPage.DiagFixedPage = previewWriter.GetPageForPreview(fixPage.DiagFxLiteFixedPage, null);
                var page = new PageContent();
                ((System.Windows.Markup.IAddChild)page).AddChild(fixPage.DiagFixedPage);
                document.Pages.Add(page);
            }
            previewWriter.Dispose();
           
            return document;
        }

        /// <summary>
        /// Returns null when nothing was laid out. If building the document fails, the partly built
        /// document is disposed and the exception is rethrown. The pages added are the same objects
        /// held in m_DiagFixedPageList.
        /// </summary>
        public FxFixedDocument GetFxFixedDocument()
        {
            CreateDiagnosticFixedPage();
            if (!m_DiagFixedPageList.Any())
            {
                return null;
            }
            FxFixedDocument document = null;
            try
            {
                document = new FxFixedDocument();
                foreach (var fixPage in m_DiagFixedPageList)
                {
                    fixPage.CreateFixedPage();
                    document.Children.Add(fixPage.DiagFxLiteFixedPage);
                }
            }
            catch (Exception)
            {
                if (document != null)
                {
                    document.Dispose();
                }
                throw;
            }
            return document;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed flag makes repeated calls do nothing. The report is disposed only on the
        /// explicit path, but the reference is cleared on both paths.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    if (m_DiagDocument != null)
                    {
                        m_DiagDocument.Dispose();
                    }
                }
                m_DiagDocument = null;
                this._disposed = true;
            }
        }
        private bool _disposed = false;

        #endregion
    }

    /// <summary>
    /// Holds the layout state of one page: a fixed left origin, a vertical cursor that only moves
    /// down, and a line budget that starts at 54. Text blocks are placed at absolute positions from
    /// that state.
    /// </summary>
    public class DiagnosticPage
    {
        private double m_originX;
        private double m_originY;
        /// <summary>
        /// A time zone id read from the PrintDiagnosticWithTimeZone app setting. It is empty or
        /// null when the setting is missing.
        /// </summary>
        private readonly string _timeZoneString;

        public FixedPage DiagFixedPage
        {
            get { return m_DiagFixedPage; }
            set { m_DiagFixedPage = value; }
        }

        public FxFixedPage DiagFxLiteFixedPage
        {
            get { return m_fxDiagFixedPage; }
            set { m_fxDiagFixedPage = value; }
        }

        /// <summary>
        /// Sets the starting cursor (x 53.4, y 97) and the 54-line budget. It is private so that
        /// callers always pass the masking flag through the public constructor.
        /// </summary>
        private DiagnosticPage(FxFixedPage fixedPage)
        {
            m_fxDiagFixedPage = fixedPage;
            _timeZoneString = System.Configuration.ConfigurationManager.AppSettings["PrintDiagnosticWithTimeZone"];
            m_originX = 53.4; m_originY = 97;
            m_LinesAvailable = 54;
        }

        public DiagnosticPage(FxFixedPage fixedPage, bool isMasked) : this(fixedPage)
        {
            m_isMasked = isMasked;
        }

        /// <summary>
        /// Only sets the page size from FixedPageSettings. All content was already added during
        /// layout, and both document methods call this before output.
        /// </summary>
        public void CreateFixedPage()
        {
            m_fxDiagFixedPage.Width = FixedPageSettings.PageWidth;
            m_fxDiagFixedPage.Height = FixedPageSettings.PageHeight;
        }

        /// <summary>
        /// Places the heading 30 units right of the origin at the cursor, then moves the cursor
        /// down 29, twice the 14.5 used for a detail line. The budget drops by the heading's
        /// wrapped line count; a short heading takes 1 line, so 54 becomes 53.
        /// </summary>
        public void AddFxLiteCategoryContent(string category)
        {
            var textBlock = new MELRILIX.Print.FxControlLibrary.Lite.Model.TextBlock();
            textBlock.FontType = "MELRILIXCourier10";
            textBlock.CustomFontSize = 12;
            textBlock.Width = FixedPageSettings.Textblock_Width;
            textBlock.Text = category;
            textBlock.Left = m_originX + 30;
            textBlock.Top = m_originY;
            m_originY = m_originY + 29; // Line Spacing
            m_LinesAvailable = m_LinesAvailable - LineWrapHelper.Wrap(textBlock.Text, 65).Count;
            m_fxDiagFixedPage.Children.Add(textBlock);
        }

        /// <summary>
        /// When the setting holds a zone id, that zone is used. A failed lookup falls back to the
        /// "Central Standard Time" id and the error is dropped. With no setting, the machine's
        /// local zone is used. The first value given to result is always replaced.
        /// </summary>
        private string GetDateTimeWithTimeZone(DateTime utcTime)
        {
            TimeZoneInfo tzi;
            string result = utcTime.ToLocalTime().ToString("g");
            if (!string.IsNullOrEmpty(_timeZoneString))
            {
                try{
                tzi = TimeZoneInfo.FindSystemTimeZoneById(_timeZoneString);
                }
                catch (Exception e)
                {
                    tzi = TimeZoneInfo.FindSystemTimeZoneById("Central Standard Time");//default
                    var errorMessage = e.Message;
                }
                result = GetDateTimeString(utcTime, tzi);
            }
            else
            {
                tzi = TimeZoneInfo.Local;
                result = GetDateTimeString(utcTime, tzi);
            }
            
            
            return result;

            
        }

        /// <summary>
        /// Converts the UTC time into the given zone, formats it with the current culture's short
        /// date/time pattern "g", and appends the zone abbreviation. ConvertTimeFromUtc throws if
        /// the DateTime's Kind is Local.
        /// </summary>
        private string GetDateTimeString(DateTime utcTime,TimeZoneInfo timeZoneInfo)
        {
            DateTime timeUtc = TimeZoneInfo.ConvertTimeFromUtc(utcTime, timeZoneInfo);
            return timeUtc.ToString("g") + " " + GetAbbreviateTimeZoneName(timeUtc, timeZoneInfo);
        }

        /// <summary>
        /// Picks the daylight or standard name depending on whether the converted time falls in
        /// daylight saving, then keeps the first letter of each space-separated word. Example:
        /// "Central Standard Time" becomes "CST". Empty words from doubled spaces are skipped.
        /// </summary>
        private string GetAbbreviateTimeZoneName(DateTime dt, TimeZoneInfo tzInfo)
        {
            if (tzInfo == null)
            {
                throw new ArgumentNullException("tzInfo");
            }
            string fullName = tzInfo.IsDaylightSavingTime(dt) ? tzInfo.DaylightName : tzInfo.StandardName;
            var builder = new System.Text.StringBuilder();            // split the words
            var nameWords = fullName.Split(' ');
            foreach (string word in nameWords)
            {
                if (word.Length >= 1) builder.Append(word.Substring(0, 1));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Adds the headline (unless it is blank or suppressed) and then each detail, reducing the
        /// line budget for each. A headline shorter than 65 characters becomes one block: tabs
        /// become four spaces, the cursor moves down 29, and the budget drops by its wrapped count
        /// plus 1. A longer headline goes through AddLines and so gets the ".  " prefix on its
        /// first line. Example: a 70-character headline that wraps to 2 lines costs 3 lines of
        /// budget, and the cursor gets an extra 14.5 gap.
        /// </summary>
        public void AddFxLiteVisualContent(Tax.UI.Shared.Entities.Diagnostics.DiagnosticReportEntry paragraphDetail, bool suppressHeaderLine)
        {
            var textBlock = new MELRILIX.Print.FxControlLibrary.Lite.Model.TextBlock();
            if (paragraphDetail.HeadLine != null && (paragraphDetail.HeadLine.Trim().Length > 0 && suppressHeaderLine == false))
            {
                textBlock = new MELRILIX.Print.FxControlLibrary.Lite.Model.TextBlock();
                if (textBlock != null)
                {
                    textBlock.FontType = "MELRILIXCourier10";
                    textBlock.CustomFontSize = 13;
                    textBlock.Width = FixedPageSettings.Textblock_Width;
                    if (paragraphDetail.HeadLine.Length < 65)
                    {
                        textBlock.Text = paragraphDetail.HeadLine.Replace("\t", "    ");
                        textBlock.Left = m_originX + 30;
                        textBlock.Top = m_originY;
                        m_originY = m_originY + 29; // extra line gap after category
                        m_LinesAvailable = m_LinesAvailable - (LineWrapHelper.Wrap(textBlock.Text, 65).Count + 1);
                        m_fxDiagFixedPage.Children.Add(textBlock);
                    }
                    else
                    {
                        var detailLines = GetDetailLines(paragraphDetail.HeadLine);
                        AddLines(textBlock, detailLines, null, m_isMasked);
                        m_LinesAvailable = m_LinesAvailable - (LineWrapHelper.Wrap(paragraphDetail.HeadLine, 65).Count + 1);   // extra line gap after category
                        m_originY = m_originY + 14.5;   // Line Spacing
                    }
                }
            }

            if (paragraphDetail.DiagDetail != null)
            {
                for (int diagDetailIndex = 0; diagDetailIndex < paragraphDetail.DiagDetail.Count; diagDetailIndex++)
                {
                    // Trailing CR/LF is removed so the appended sign-off text and the wrap don't
                    // produce empty trailing lines.
                    string originalData = paragraphDetail.DiagDetail[diagDetailIndex].Data.TrimEnd('\r','\n');
                    var signOffDetail = paragraphDetail.SignoffDetail;
                    if (signOffDetail != null)
                    {
                        // The sign-off belongs to the entry, not to the detail, so it is appended
                        // to every detail of the entry. The wrapped sign-off pieces are joined
                        // back onto the data, and the combined text is then wrapped again.
                        var signOffText = Environment.NewLine + Environment.NewLine +
                                          "     Signed-off by " + signOffDetail.SignedOffBy + " " +
                                          GetDateTimeWithTimeZone(signOffDetail.SignedOffDateUtc) + Environment.NewLine;
                        var temp = GetDetailLines(signOffText);

                        foreach (var t in temp)
                        {
                            originalData += t;
                        }
                    }
                    var detailLines = GetDetailLines(originalData);
                    var maskedDetailLines = new List<string>();
                    // Masked lines are built only when MaskedData has text; otherwise the empty
                    // list makes AddLines set plain text only.
                    if (!string.IsNullOrEmpty(paragraphDetail.DiagDetail[diagDetailIndex].MaskedData))
                    {
                        maskedDetailLines = GetDetailLines(paragraphDetail.DiagDetail[diagDetailIndex].MaskedData.TrimEnd('\r', '\n'));
                    }

                    AddLines(textBlock, detailLines, maskedDetailLines, m_isMasked);
                    // The budget drops by the combined text's wrapped line count plus one for the
                    // gap, matching the extra 14.5 the cursor moves after the lines.
                    m_LinesAvailable = m_LinesAvailable - LineWrapHelper.Wrap(originalData, 65).Count - 1;
                    m_originY = m_originY + 14.5;   // Line Spacing
                }
            }
        }

        /// <summary>
        /// Creates one text block per line. The loop runs to the larger of the plain and masked
        /// line counts, so blocks past the plain count carry only MaskedText. The first line is
        /// placed at origin + 32 and the following lines at origin + 60, giving a hanging indent.
        /// Each line moves the cursor down 14.5. The line budget is left to the caller.
        /// </summary>
        private void AddLines(MELRILIX.Print.FxControlLibrary.Lite.Model.TextBlock textBlock, List<string> detailLines, List<string> maskedDetailLines, bool isMasked)
        {
            bool lastLineEndWithSpace = true;
            if (detailLines == null || detailLines.Count == 0)
            {
                return;
            }
            int loopEnd = detailLines.Count;
            if(maskedDetailLines != null && maskedDetailLines.Count > loopEnd)
            {
                //131252 Diagnostics - print print - blue font with named file. (DAT page)
                //to avoid outOfRange exception when masked line is longer than diag detail.
                loopEnd = maskedDetailLines.Count;
            }

            for (int i = 0; i < loopEnd; i++)
            {
                textBlock = new MELRILIX.Print.FxControlLibrary.Lite.Model.TextBlock();
                
                textBlock.FontType = "MELRILIXCourier10";
                textBlock.CustomFontSize = 13;
                textBlock.Width = FixedPageSettings.Textblock_Width;
                string originalData = string.Empty;
                if (i < detailLines.Count)
                {
                    textBlock.Text = GetFormattedData(detailLines, i, lastLineEndWithSpace);
                }
                if (maskedDetailLines != null && maskedDetailLines.Count > 0)
                {
                    if (i < maskedDetailLines.Count)
                    {
                        textBlock.MaskedText = GetFormattedData(maskedDetailLines, i, lastLineEndWithSpace);
                    }
                }
                // When formatting is traced through, lastLineEndWithSpace is true only for the
                // first line and false for every later one.
                lastLineEndWithSpace = false;
                if (originalData.Equals(Environment.NewLine))
                {
                    lastLineEndWithSpace = false;
                }
                else if (originalData.EndsWith(" "))
                {
                    lastLineEndWithSpace = true;
                }
                if (i == 0)
                {
                    textBlock.Left = m_originX + 32;
                }
                else
                {
                    textBlock.Left = m_originX + (2*30);
                }
                textBlock.Top = m_originY;
                m_originY = m_originY + 14.5;   // Line Spacing
                m_fxDiagFixedPage.Children.Add(textBlock);
            }
        }

        /// <summary>
        /// Prefixes the first line with ".  ". A line that doesn't start with two spaces is
        /// left-trimmed unless the flag is set; trailing CR/LF is always removed. Example: index 1
        /// " continues" with the flag false gives "continues", while "   col  col" keeps its
        /// indent.
        /// </summary>
        private static string GetFormattedData(List<string> value, int idx, bool lastLineEndWithSpace)
        {
            string strValue = string.Empty;

            if (idx == 0)
            {
                strValue = ".  " + value[idx];
            }
            else
            {
                strValue = value[idx];
            }
            if (!strValue.StartsWith("  ") && !lastLineEndWithSpace)
            {
                strValue = strValue.TrimStart().TrimEnd('\r', '\n');
            }
            else
            {
                strValue = strValue.TrimEnd('\r', '\n');
            }
            return strValue;
        }

        /// <summary>
        /// Wraps at 65 characters and strips leading whitespace only when a line starts with
        /// exactly one or two whitespace characters followed by text. Example: " abc" and "  abc"
        /// both give "abc", while "   abc" is kept so deeper indentation survives.
        /// </summary>
        private static List<string> GetDetailLines(string data)
        {
            return LineWrapHelper.Wrap(data, 65).ConvertAll(line =>
            {
                if (line.Length > 1 && char.IsWhiteSpace(line[0]) && !char.IsWhiteSpace(line[1]))
                {
                    return line.TrimStart();
                }
                return line.Length > 2 && char.IsWhiteSpace(line[0]) && char.IsWhiteSpace(line[1]) && !char.IsWhiteSpace(line[2]) ? line.TrimStart() : line;
            });
        }

        private readonly bool m_isMasked;
        /// <summary>
        /// The WPF page that GetFixedDocument renders from this page's FxFixedPage; it stays null
        /// on the FxFixedDocument path.
        /// </summary>
        private FixedPage m_DiagFixedPage;
        /// <summary>
        /// Reduced by every content method and read by the builder's fit check through
        /// LinesAvailable. It can go below zero when an entry taller than a page is placed on a
        /// fresh page.
        /// </summary>
        private int m_LinesAvailable;
        private FxFixedPage m_fxDiagFixedPage;

        public int LinesAvailable { get { return m_LinesAvailable; } }

        public static void AddVisualContent(Tax.UI.Shared.Entities.Diagnostics.DiagnosticReportEntry paragraphDetail)
        {
        }
    }
}
