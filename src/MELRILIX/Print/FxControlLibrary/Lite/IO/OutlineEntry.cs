using MELRILIX.Print.Entities;

namespace MELRILIX.Print.FxControlLibrary.Lite.IO
{
    /// <summary>
    /// A bookmark of the output: a title at an outline level ("1" is the top) pointing at a page
    /// (0-based). Page entries have no title except where a document or named page starts.
    /// </summary>
    public class OutlineEntry
    {
        public string Title { get; set; }

        public string Level { get; set; }

        public int PageIndex { get; set; }

        /// <summary>A heading added for a group of pages (copy type, partner), not for one page.</summary>
        public bool IsGroup { get; set; }
    }
}
