/*
 * Maps a supported print destination to a new destination object of the matching kind, creating a
 * fresh instance on each call.
 */
using MELRILIX.Print.Entities;

namespace MELRILIX.Print.Printing.Classes
{
    public class PrintDestinationFactory
    {
        public static IPrintDestination Get(SupportedPrintDestination printDestination)
        {
            switch (printDestination)
            {
                case SupportedPrintDestination.Printer:
                    return new PrinterPrintDestination();
                case SupportedPrintDestination.PDF:
                    return new PDFPrintDestination();
                case SupportedPrintDestination.XPS:
                    return new XPSPrintDestination();
                case SupportedPrintDestination.TIFF:
                    return new TIFFPrintDestination();
                default:
                    break;
            }
            // Any other enum value yields null, so callers must check the result before printing.
            return null;
        }
    }
}
