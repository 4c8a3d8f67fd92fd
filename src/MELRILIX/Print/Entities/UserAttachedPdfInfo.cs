namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// A PDF the user attached to the return: its attachment id, the IRS name it is filed under,
    /// the file name and path, and when it was last changed.
    /// </summary>
    public class UserAttachedPdfInfo
    {
        public string AttachId { get; set; }

        public string IrsName { get; set; }

        public string PdfFileName { get; set; }

        public string PdfFilepath { get; set; }

        public string ModifiedDateTime { get; set; }
    }
}
