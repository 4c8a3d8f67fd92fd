using System.Printing;
using System.Windows.Documents;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// One output of a print job (printer, PDF, XPS or TIFF file): writes the rendered document, or
    /// the cached temp file named in the settings, to that output and tells whether it succeeded.
    /// </summary>
    public interface IPrintDestination
    {
        bool Print(PrintObjectSettings printSettings, FixedDocumentSequence fds, PrintTicket printTicket);
    }
}
