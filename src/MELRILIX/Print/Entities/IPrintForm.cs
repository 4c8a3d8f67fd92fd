namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// A form (or report, letter, statement) to print: what the print pipeline needs of every kind
    /// of print form.
    /// </summary>
    public interface IPrintForm
    {
        string Name { get; }

        string MenuName { get; }

        string LongMenuName { get; }

        ushort FormNumber { get; }

        PrintFormType FormType { get; set; }

        string UnitCode { get; }

        uint CurrentEntity { get; set; }

        int CurrentSheet { get; }

        /// <summary>File name of the form's cached Lite document.</summary>
        string LiteFileName { get; set; }

        string LetterTemplateGUID { get; }

        string LetterGUID { get; set; }

        /// <summary>True when the form's layout asks for the voucher watermark.</summary>
        bool WaterMarkVoucher { get; set; }
    }
}
