// Stands in for the product's tax engine: what a practice invoice amount status records.
namespace MELRILIX.Tax.Library.Shared
{
    public enum PracticeInvoiceAmountStatusEnum
    {
        Default,
        ReflectedOnClientInvoice
    }
}
