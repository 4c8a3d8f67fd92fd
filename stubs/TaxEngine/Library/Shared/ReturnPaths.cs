// Stands in for the product's tax engine: the names of the parts stored in a return file.
namespace MELRILIX.Tax.Library.Shared
{
    public static class ReturnPaths
    {
        /// <summary>The user-entered hash totals (a HashtotalsMap).</summary>
        public const string HashTotalsPath = "HashTotals";

        /// <summary>The return's work-product notes (a WorkProductNoteCollection).</summary>
        public const string ReturnNotesPath = "ReturnNotes";
    }
}
