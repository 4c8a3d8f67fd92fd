namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// Where a group of print jobs goes: the destination ("Printer", "Document Imager", "PDF",
    /// "TIFF", "XPS") and, for printers, the device name.
    /// </summary>
    public class PrintDestinationDetails
    {
        public string PrintDestination { get; set; }

        public string PrintDevice { get; set; }
    }
}
