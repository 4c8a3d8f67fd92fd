#region Using Directives

using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.RegularExpressions;
using Melrilix.Pfx.Fam.Notes.DataContracts;
using MELRILIX.Print.Core;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework;

#endregion

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Builds the notes report.
    /// </summary>
    public class NotesReportBuilder : IDisposable
    {
        #region members

        /// <summary>
        /// Used to store the return object
        /// </summary>
        private IReturn m_taxReturn;

        /// <summary>
        /// Used to store the notes report entries
        /// </summary>
        private ISortableCollectionBase<INotesReportEntry> m_noteReportInfo;

        /// <summary>
        /// Used To store Return notes
        /// </summary>
        private WorkProductNoteCollection m_returnNoteList;

        /// <summary>
        /// Used to identify the note type
        /// </summary>
        private NotesType m_noteType;

        /// <summary>
        ///  Left Margin
        /// </summary>
        private const int LEFT_MARGIN = 2;
        /// <summary>
        /// Note Entry Margin
        /// </summary>
        private const int NOTE_ENTRY_MARGIN = 4;

        /// <summary>
        /// Specify Upper Line format length
        /// </summary>
        private const int LLINE_FORMAT_LEN = 62;

        /// <summary>
        /// Specify max columns
        /// </summary>
        private const int MAXCOLUMNS = 70;

        /// <summary>
        /// Specify max lines per page
        /// </summary>
        private static readonly int MAXLINES = 60;

        /// <summary>
        /// Page Count
        /// </summary>
        private int m_pageCount = 0;

        /// <summary>
        /// specify line count
        /// </summary>
        private int m_lineCount = NotesReportBuilder.MAXLINES;

        /// <summary>
        /// Used to determine the return is upper case
        /// </summary>
        private bool m_isUpperCase = false;

        /// <summary>
        /// Document, containing pages of notes and lists
        /// </summary>
        private FixedDocument m_fxNotesReportDocument;

        /// <summary>
        /// Current Fixed Page
        /// </summary>
        private FixedPage m_fxCurrentPage;

        /// <summary>
        /// Content to be assembled for the report
        /// </summary>
        private StringBuilder m_content = new StringBuilder();

        /// <summary>
        /// Whether the object has been disposed
        /// </summary>
        private bool _disposed;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the Lasermask page or form for notes
        /// </summary>
        public FixedPage FxLaserMaskFixedPage
        {
            get
            {
                // Preparer notes and return notes print on different laser-mask templates.
                // m_noteType must be set before AddPage runs.
                if (m_noteType == NotesType.PreparerNote)
                {
                    return ReportingHelper.GetFxLaserMaskXAML(this.m_taxReturn, "SPL_000911.XAML");
                }

                return ReportingHelper.GetFxLaserMaskXAML(this.m_taxReturn, "SPL_000921.XAML");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NotesReportBuilder"/> class.
        /// </summary>
        public NotesReportBuilder()
        {
        }

        /// <summary>
        /// The Constructor which takes the return as input.
        /// </summary>
        /// <param name="taxReturn">
        /// The tax return.
        /// </param>
        public NotesReportBuilder(IReturn taxReturn)
        {
            m_taxReturn = taxReturn;
            // Note data is read once, at construction. Later changes to the return are not picked
            // up by this instance.
            UpdateNotesData();
            //Creates the new fxdocument
            m_fxNotesReportDocument = new FixedDocument();

            //Checks if the return is upper case
            if (taxReturn.SysVars._curUpper == 1)
            {
                m_isUpperCase = true;
            }
        }
        #endregion        

        #region publicmethods

        /// <summary>
        /// Get notes report
        /// </summary>
        /// <returns>A report object.</returns>
        public FixedDocument GetFxNoteReport()
        {
            // Return notes print first. Preparer notes then start on a fresh page in the same
            // document.
            GenerateReturnNotesReportContent();
            GenerateReportContent();
            return m_fxNotesReportDocument;
        }
        #endregion        

        #region dispose
        /// <summary>
        /// Dispose method
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose method with boolean reference
        /// </summary>
        /// <param name="disposing">Whether the call is managed or unmanaged</param>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "m_fxNotesReportDocument")]
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }
        #endregion        

        #region privatemethods

        /// <summary>
        /// Update notes data
        /// </summary>
        private void UpdateNotesData()
        {
            if (m_taxReturn == null)
                return;

            ////    To add module notes.
            this.m_noteReportInfo = null;
            if (m_taxReturn.AnnotationReportManager != null && m_taxReturn.AnnotationReportManager.NotesReport != null)
            {
                this.m_noteReportInfo = m_taxReturn.AnnotationReportManager.NotesReport.Items;
            }

            //// Add return notes
            m_returnNoteList = ReturnHelper.GetObjectFromReturnPart<WorkProductNoteCollection>(ReturnPaths.ReturnNotesPath, m_taxReturn);
        }

        /// <summary>
        /// Generate return note report
        /// </summary>
        private void GenerateReturnNotesReportContent()
        {
            m_noteType = NotesType.ReturnNote;
            if (m_returnNoteList != null && m_returnNoteList.Count > 0)
            {

                foreach (WorkProductNote workProductNote in m_returnNoteList)
                {
                    // m_lineCount starts at MAXLINES, so the first note always opens a page. Later
                    // pages come only when a caption arrives on a full page.
                    if (m_lineCount >= MAXLINES)
                    {
                        CreateNewPage();
                    }

                    AddNoteCaption(workProductNote);
                }

                //Adds the rest of the data if any
                if (m_content.Length > 0)
                    AddData();
            }
        }

        /// <summary>
        /// Generate preparer note report
        /// </summary>
        private void GenerateReportContent()
        {
            // The return-notes pass has already flushed its leftover content. Resetting here
            // forces a new page and drops any text from that pass.
            m_lineCount = NotesReportBuilder.MAXLINES;
            m_content = new StringBuilder();

            m_noteType = NotesType.PreparerNote;
            // With no preparer notes, nothing is added. A document with no notes of either kind
            // has no pages.
            if ((m_noteReportInfo != null) && (m_noteReportInfo.Count > 0))
            {
                foreach (INotesReportEntry entry in m_noteReportInfo)
                {
                    if (m_lineCount >= MAXLINES)
                    {
                        CreateNewPage();
                    }

                    AddNoteCaption(entry.WorkProductNote);
                }

                //Adds the rest of the data if any
                if (m_content.Length > 0)
                    AddData();
            }
        }

        /// <summary>
        /// Create new page and add it to document
        /// </summary>
        private void AddPage()
        {
            // Each getter call loads a new page instance, so pages are never shared.
            m_fxCurrentPage = FxLaserMaskFixedPage;
            m_fxCurrentPage.Width = FixedPageSettings.PageWidth;
            m_fxCurrentPage.Height = FixedPageSettings.PageHeight;

            if (!m_fxCurrentPage.Fonts.ContainsKey("MELRILIXCourier10"))
            {
                m_fxCurrentPage.Fonts.Add("MELRILIXCourier10", "");
            }

            m_fxNotesReportDocument.Children.Add(m_fxCurrentPage);
        }

        /// <summary>
        /// Add Note header line.
        /// </summary>
        /// <param name="workProductNote">WorkProductNote for which we have to add
        /// header line</param>
        private void AddNoteCaption(WorkProductNote workProductNote)
        {
            string str1 = string.Empty;
            //// Check for the note type: Which could be preparer or return note type
            if (workProductNote == null)
            {
                return;
            }

            // When Subject is empty the caption line is only the two-space margin. The type name
            // is not printed.
            if (!string.IsNullOrEmpty(workProductNote.Subject))
            {
                //// If subject is not null.
                str1 = workProductNote.WorkProductNoteCommonInfo.WorkProductNoteTypeName + " " + workProductNote.Subject;
                // The type name plus subject is cut to 62 characters, the same width as the tilde
                // rule under it.
                if (str1.Length > 62)
                {
                    str1 = str1.Substring(0, 62);
                }

                if (m_isUpperCase)
                {
                    str1 = str1.ToUpper();
                }
            }

            string spaces = new string(' ', LEFT_MARGIN);
            string str2 = string.Format("{0}{1}", spaces, str1);
            //// Added code to check the end of page.
            CheckforEndOfLine(NOTE_ENTRY_MARGIN);
            m_content = m_content.AppendLine(str2);
            m_lineCount++;
            //// Add long(~~~~~~~~~~~~~) line.
            AddLongLine();
            //// Check for the Notes content body. Notes content can contain Carriage return character
            if (!string.IsNullOrEmpty(workProductNote.Content))
            {
                char[] sepearator = { '\n', '\r' };
                // Blank lines are dropped, because CRLF and empty entries are removed. Paragraph
                // gaps inside a note do not print.
                foreach (string line in workProductNote.Content.Split(sepearator, StringSplitOptions.RemoveEmptyEntries))
                {
                    foreach (string str4 in LineWrapHelper.Wrap(line, MAXCOLUMNS))
                    {
                        spaces = new string(' ', NOTE_ENTRY_MARGIN);
                        // {1,-30} pads short lines to 30 characters. Longer lines pass unchanged,
                        // up to 70 after wrapping.
                        var str3 = string.Format("{0}{1,-30}", spaces, str4);
                        m_content = m_content.AppendLine(str3);
                        m_lineCount++;
                        // The check runs after each body line is counted, so a page ends at 59
                        // lines and the note continues on the next page.
                        CheckforEndOfLine(1);
                    }
                }
            }

            m_content = m_content.AppendLine();
            m_lineCount++;
        }

        /// <summary>
        /// Add long(~~~~~~~~~~~~~) line.
        /// </summary>
        private void AddLongLine()
        {
            string longLine = new string('~', LLINE_FORMAT_LEN);
            string spaces = new string(' ', LEFT_MARGIN);
            //// Maintaining the data alignment. Scree display and printed outpu should be
            // the same.
            string paddedString = string.Format("{0}{1}", spaces, longLine);
            m_content = m_content.AppendLine(paddedString);
            m_lineCount++;
        }

        /// <summary>
        /// Method to verify page boundary and add to new page.
        /// </summary>
        /// <param name="margin">Provides the margin between pages. For example if we
        /// are printing note header it will be 4. If we are printing note body we
        /// will need a margin equal to 1.</param>
        private void CheckforEndOfLine(int margin)
        {
            // Example: with MAXLINES 60 and margin 4, a page flushes once 56 lines are used.
            if (m_lineCount >= MAXLINES - margin)
            {
                // The pending text is drawn on the current page before the new page is created.
                // Reversing these steps would put text on the wrong page.
                AddData();
                // This is to maintain the new line functionality.
                m_content = new StringBuilder();
                CreateNewPage();
            }
        }

        /// <summary>
        /// Adds the Content to FxDocument.
        /// </summary>
        private void AddData()
        {
            // Content is split back into lines after formatting. The upper-case formatter applies
            // to every line, not only captions.
            string[] line = Regex.Split(ReportingDataFormatterHelper.Format(m_content.ToString(), DataFormator.UpperCase, m_taxReturn.SysVars), Environment.NewLine);

            // Each flush restarts at y = 25. This is correct only because one flush fills exactly
            // one page.
            double blh = 25;
            foreach (string l in line)
            {
                TextBlock lineData = new TextBlock();
                lineData.FontType = "MELRILIXCourier10";
                lineData.CustomFontSize = 13;                
                // The width is 8.5 inches at 96 units per inch, which is 816, the page width.
                lineData.Width = 8.5 * 96d;
                lineData.Text = l.TrimEnd(new char[] { '\r', '\n' });

                lineData.Left = 70;
                lineData.Top = blh;
                blh = blh + 14.9;

                m_fxCurrentPage.Children.Add(lineData);
            }
        }

        /// <summary>
        /// Method to create new page.
        /// </summary>
        private void CreateNewPage()
        {
            m_pageCount++;
            AddPage();
            //// Adding a new line character and resetting it to 0 by 
            //// copying to new output.
            m_content.AppendLine(Environment.NewLine);
            // The blank lines added just above are not counted, so a page can draw a few more rows
            // than MAXLINES.
            m_lineCount = 0;
        }
        #endregion private methods
    }
}
