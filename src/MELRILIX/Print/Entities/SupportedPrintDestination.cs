namespace MELRILIX.Print.Entities
{
    /// <summary>The outputs a print job can be sent to, each with its own IPrintDestination.</summary>
    public enum SupportedPrintDestination
    {
        Printer,
        PDF,
        XPS,
        TIFF
    }
}
