#region Using Directives

using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Tax.Library.Shared;

#endregion

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Class to Retrieve both Lists and Notes report as FxDocument
    /// </summary>
    public class ListNoteReportManager
    {
        private IReturn m_returnObj;

        /// <summary>
        /// Initializes a new instance of the <see cref="ListNoteReportManager"/> class
        /// </summary>
        /// <param name="iReturn">Tax return</param>
        public ListNoteReportManager(IReturn iReturn)
        {
            m_returnObj = iReturn;
        }

        /// <summary>
        /// Gets the fix document, consisting of Notes and List Reports content.        
        /// </summary>
        /// <returns>FxDocument of Notes and Lists</returns>
        public FixedDocument GetListNoteReport()
        {
            NotesReportBuilder notesReportBuilder = null;
            ListsReportBuilder listsReportBuilder = null;
            FixedDocument fxNotesAndListsReports = null;
            try
            {
                // Notes are built first. Their document is then passed to the lists builder, which
                // receives it and returns the combined result, so notes pages come before list
                // pages.
                notesReportBuilder = new NotesReportBuilder(m_returnObj);
                fxNotesAndListsReports = notesReportBuilder.GetFxNoteReport();

                listsReportBuilder = new ListsReportBuilder(m_returnObj);
                fxNotesAndListsReports = listsReportBuilder.GetFxListReport(fxNotesAndListsReports);
            }
            finally
            {
                // Both builders are disposed even if either build throws. A builder that was never
                // created stays null and is skipped.
                if (notesReportBuilder != null)
                {
                    notesReportBuilder.Dispose();
                }

                if (listsReportBuilder != null)
                {
                    listsReportBuilder.Dispose();
                }
            }

            // Null only if the notes builder returned null. When an exception is thrown nothing is
            // returned, because there is no catch.
            return fxNotesAndListsReports;
        }
    }
}
