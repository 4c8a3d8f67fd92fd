using MELRILIX.Print.FxControlLibrary.Lite.Model;

namespace MELRILIX.Print.FxControlLibrary.Lite.IO
{
    /// <summary>
    /// A writer without output: it processes and binds documents for the print-lite cache (lite
    /// files are generated ahead of printing) and counts what would be written.
    /// </summary>
    public class GenericLiteModelWriter : LiteModelWriterBase
    {
        protected override void WritePage(FixedDocument document, FixedPage page, FixedPage maskPage)
        {
        }

        public override void Commit()
        {
        }
    }
}
