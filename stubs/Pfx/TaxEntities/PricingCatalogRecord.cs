// Stand-in for the tax service entities: one form of a pricing catalog.
namespace MELRILIX.Pfx.Tax.Entities
{
    public class PricingCatalogRecord
    {
        /// <summary>The description the invoice prints.</summary>
        public string FormName { get; set; }

        /// <summary>The name the memo bill prints; "NAME&amp;123" pairs the form with form 123.</summary>
        public string ShortFormName { get; set; }

        public PricingCatalogFormType FormType { get; set; }

        public PriceCatelogCode1 Code1 { get; set; }

        public PriceCatelogAddOnItem AddOnItem { get; set; }

        public PriceCatelogSpecialHandling SpecialHandling { get; set; }

        /// <summary>Catalog price per occurrence.</summary>
        public decimal Fee { get; set; }

        public decimal Fee2 { get; set; }
    }
}
