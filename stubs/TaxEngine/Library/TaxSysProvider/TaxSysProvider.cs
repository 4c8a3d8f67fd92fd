// Stands in for the product's tax engine: the provider of tax systems by year, country and product.
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Tax.Library.TaxSysProvider
{
    public static class TaxSysProvider
    {
        /// <summary>The loaded tax system of that year, country and short code; null when none is loaded.</summary>
        public static ITaxSystem GetTaxSystem(int year, string country, string shortCode)
        {
            return TaxSystemRegistry.Find(year, country, shortCode);
        }
    }
}
