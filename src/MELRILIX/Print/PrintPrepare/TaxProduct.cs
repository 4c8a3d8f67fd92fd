namespace MELRILIX.Print.PrintPrepare
{
    /// <summary>
    /// The tax product a custom print set is set for, e.g. "Individual".
    /// </summary>
    public class TaxProduct
    {
        public string ProductDescription { get; set; }
    }
}
