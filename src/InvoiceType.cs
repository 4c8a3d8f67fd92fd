namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Represent types of invoice, statement, and memobill.
    /// </summary>
    public enum InvoiceType
    {
        /// <summary>
        /// Specifies that the invoice type is bill.
        /// </summary>
        Invoice = 1,

        /// <summary>
        /// Specifies that the invoice type is statement.
        /// </summary>
        Statement = 2,

        /// <summary>
        /// Specifies that the invoice type is memobill.
        /// </summary>
        Memobill = 3
    }
}
