namespace MELRILIX.Print.Entities.Categorizer.Categories
{
    /// <summary>
    /// A partner's item under "K-1 Packages" in the print-object tree. Its file is named after the
    /// partner, or after OverrideFileName when one is set.
    /// </summary>
    public class K1PartnerCopy : PrintItem
    {
        public string OverrideFileName { get; set; }
    }
}
