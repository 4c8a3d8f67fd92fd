using MELRILIX.Print.FxControlLibrary.Lite.Shared;

namespace MELRILIX.Print.FxControlLibrary.Lite.IO
{
    /// <summary>A writer that can show a processed document on screen (WPF; runs on Windows).</summary>
    public interface ILiteModelWriterPreview
    {
        System.Windows.Documents.FixedDocument GetDocumentForPreview(Element document, Element laserMask);
    }
}
