using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MELRILIX.Pfx.Tax.Entities;

namespace MELRILIX.Print.DataAccess.Classes
{
    /// <summary>
    /// Builds a return's client-invoice pricing: the default pricing catalog of its tax year and
    /// return type, with the practice's prices (from the OM tax service) laid over it. The merges
    /// draw on the catalog last asked for with <see cref="GetDefaultPricingCatalogProvider"/>.
    /// </summary>
    public class CustomClientInvoiceHelper
    {
        private readonly ConcurrentDictionary<string, DefaultPricingCatalogProvider> _catalogs = new ConcurrentDictionary<string, DefaultPricingCatalogProvider>();

        private DefaultPricingCatalogProvider _catalog;

        public static CustomClientInvoiceHelper Instance { get; } = new CustomClientInvoiceHelper();

        /// <summary>The default catalog of the year and return type, read once.</summary>
        public DefaultPricingCatalogProvider GetDefaultPricingCatalogProvider(short year, string returnType)
        {
            _catalog = _catalogs.GetOrAdd(year + "|" + returnType, key => new DefaultPricingCatalogProvider(year, returnType));
            return _catalog;
        }

        /// <summary>
        /// The unit's catalogued forms, each with its catalog price and the practice's price for it
        /// (0 when the practice sets none; the last one when it sets several).
        /// </summary>
        public TaxClientInvoiceFormPricing MergeFormPricingDetails(TaxCustomClientInvoiceDetails details, string unit)
        {
            Dictionary<string, float> practicePrices = (details.CustomInvoiceDetailPricingTableEntity ?? new List<TaxClientInvoiceFormPricing>())
                .Where(table => table.CIUnit == unit)
                .SelectMany(table => table.CIFormPricingDetails)
                .GroupBy(detail => detail.CIDPTEFOForm)
                .ToDictionary(form => form.Key, form => form.Last().CIDPTEFOOverride);
            Dictionary<string, PricingCatalogRecord> forms;
            _catalog.TaxAuthorities.TryGetValue(unit, out forms);

            float practicePrice;
            return new TaxClientInvoiceFormPricing
            {
                CIUnit = unit,
                CIFormPricingDetails = (forms ?? new Dictionary<string, PricingCatalogRecord>()).Select(form => new TaxClientInvoiceFormPricingDetail
                {
                    CIDPTEFOForm = form.Key,
                    CIDPTEFOCatalog = (float)form.Value.Fee,
                    CIDPTEFOOverride = practicePrices.TryGetValue(form.Key, out practicePrice) ? practicePrice : 0,
                    PricingCatalogRecord = form.Value
                }).ToList()
            };
        }

        /// <summary>
        /// The per-record charges the invoice knows (field input, asset and K-1 charges) at the
        /// catalog's prices, each with the practice's price for it (0 when it sets none).
        /// </summary>
        public List<TaxCustomClientInvoiceRecordPricing> MergeRecordPricingDetails(TaxCustomClientInvoiceDetails details)
        {
            List<TaxCustomClientInvoiceRecordPricing> practicePrices = (details.CustomClientInvoiceRecordPricingGreeting == null ? null : details.CustomClientInvoiceRecordPricingGreeting.CCIRecordPricing)
                ?? new List<TaxCustomClientInvoiceRecordPricing>();
            var charges = new[]
            {
                Tuple.Create("Field Input Charge", _catalog.BoxCharge),
                Tuple.Create("Asset Charge", _catalog.AssetCharge),
                Tuple.Create("K1 Charge", _catalog.K1Charge)
            };
            return charges.Select(charge => new TaxCustomClientInvoiceRecordPricing
            {
                CIDRPDescription = charge.Item1,
                CIDRPCatalog = (decimal)charge.Item2,
                CIDRPOverride = practicePrices.Where(price => price.CIDRPDescription == charge.Item1).Select(price => price.CIDRPOverride).LastOrDefault()
            }).ToList();
        }
    }
}
