using System.Collections.Generic;
using System.Linq;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;

namespace MELRILIX.Print.FxControlLibrary.Lite.Model
{
    /// <summary>
    /// A form or report: its children are its pages (FixedPage, or null for a dropped page). It
    /// carries the print form's properties and what the print canvas draws (watermark, header and
    /// footer control lines, page numbers). A document made from an outside PDF (letters, user
    /// attachments, external objects) has no pages and names the PDF in OutputPDFFile.
    /// </summary>
    public class FixedDocument : Element
    {
        public FixedDocument()
        {
            StatementNumberList = new List<int>();
        }

        public PrintFormType FormType { get; set; }

        public int FormNumber { get; set; }

        public string MenuName { get; set; }

        public string LongMenuName { get; set; }

        public string LaserDocumentName { get; set; }

        public string FormUnit { get; set; }

        public string UnitGSet { get; set; }

        public uint CurrentEntity { get; set; }

        public int CurrentSheet { get; set; }

        public string OverflowParentFormName { get; set; }

        /// <summary>False prints the form blank: fields are not filled.</summary>
        public bool BindData { get; set; }

        public bool FacsimileForm { get; set; }

        public bool IsStatement { get; set; }

        public bool IsWPFlagreset { get; set; }

        public bool ApplyTickMarks { get; set; }

        public bool PrintBorder { get; set; }

        public string WaterMark { get; set; }

        public string HeaderControlLine { get; set; }

        public string FooterControlLine { get; set; }

        /// <summary>Number of the first page; 0 prints no page numbers.</summary>
        public int PageNumber { get; set; }

        /// <summary>Organizer forms: print page numbers at the form's page number position.</summary>
        public bool ApplyPageNumber { get; set; }

        public StatementInfo StatementInfo { get; set; }

        public int StatementNumber { get; set; }

        public int StatementsCount { get; set; }

        /// <summary>Statements the form refers to; the print canvas prints the reference.</summary>
        public List<int> StatementNumberList { get; set; }

        /// <summary>XPS of an outside document, as an LFO cache key.</summary>
        public string OutputFile { get; set; }

        /// <summary>PDF of an outside document, as an LFO cache key.</summary>
        public string OutputPDFFile { get; set; }

        /// <summary>Pages of the outside PDF, once a writer has read it.</summary>
        public int OutputPDFPagesCount { get; set; }

        public int ChildrenCount
        {
            get { return Children == null ? 0 : Children.Count(c => c != null); }
        }

        /// <summary>Pages printed for the document: its pages, or the pages of its outside PDF.</summary>
        public int TotalPagesCount
        {
            get { return ChildrenCount > 0 ? ChildrenCount : OutputPDFPagesCount; }
        }
    }
}
