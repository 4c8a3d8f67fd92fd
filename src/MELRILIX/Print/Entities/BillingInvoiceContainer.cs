namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// The elements of a billing invoice. InvoiceReportBuilder names its element type in an alias
    /// and uses no value of it.
    /// </summary>
    public static class BillingInvoiceContainer
    {
        public enum ElementType
        {
        }
    }
}
