namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// A form of an organizer return. Organizer pages carry their own header and footer control
    /// lines, a page-number position and an optional border.
    /// </summary>
    public class OrganizerPrintForm : IPrintForm
    {
        public OrganizerPrintForm()
        {
            Name = MenuName = LongMenuName = UnitCode = TaxUnit = string.Empty;
            HeaderControlLine = FooterControlLine = string.Empty;
            FormType = PrintFormType.Organizer;
        }

        public string Name { get; set; }

        public string MenuName { get; set; }

        public string LongMenuName { get; set; }

        public ushort FormNumber { get; set; }

        public PrintFormType FormType { get; set; }

        public string UnitCode { get; set; }

        /// <summary>Tax unit of an organizer letter, as the correspondence service knows it.</summary>
        public string TaxUnit { get; set; }

        public uint CurrentEntity { get; set; }

        public int CurrentSheet { get; set; }

        public string LiteFileName { get; set; }

        public string LetterTemplateGUID { get; set; }

        public string LetterGUID { get; set; }

        public bool WaterMarkVoucher { get; set; }

        public string HeaderControlLine { get; set; }

        public string FooterControlLine { get; set; }

        /// <summary>Column of the page number; the number prints only when column and row are positive.</summary>
        public int PageNumberCol { get; set; }

        public int PageNumberRow { get; set; }

        public bool PrintBorder { get; set; }
    }
}
