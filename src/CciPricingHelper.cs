/*
 * Loads client invoice pricing for one configuration set, tax year and return type through the tax
 * service proxy. All loading happens in the constructor: for each unit it merges the form pricing
 * into CciPricingDetail and indexes every form's catalog and override price by form number.
 * Callers then read prices with GetFormPrice, which never returns null. Added items are split by
 * their CIType string into forms and adjustments.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MELRILIX.Pfx.Tax.Entities;
using MELRILIX.Pfx.TaxServices.Integration.Factories;
using MELRILIX.Print.DataAccess.Classes;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Catalog price, override price and catalog record for one form number. The form number is
    /// fixed when the object is created.
    /// </summary>
    public class CciFormPrice
    {
        public CciFormPrice(string formNumber)
        {
            FormNumber = formNumber;
        }

        public string FormNumber { get; private set; }
        public float CatalogPrice { get; set; }
        public float OverridePrice { get; set; }
        public PricingCatalogRecord PricingCatalogRecord { get; set; }
    }

    public class CciPricingHelper
    {
        /// <summary>
        /// Keyed by form number. GetOrAdd keeps the first entry stored, so duplicates never replace
        /// it.
        /// </summary>
        private readonly ConcurrentDictionary<string, CciFormPrice> _normalizedFormPrice = new ConcurrentDictionary<string, CciFormPrice>();

        public CciPricingHelper(System.Guid configSetId, short year, string returnType, List<string> units)
        {
            // The return type is used as both the key and the value of the pair.
            var taxCciRequest = new TaxCCIRequest { ConfigSetId = configSetId, TaxYear = year, ReturnType = new System.Collections.Generic.KeyValuePair<string, string>(returnType, returnType) };
            // Empty containers are created before the proxy call, so an early return still leaves
            // non-null collections.
            CciPricingDetail = new TaxCustomClientInvoiceDetails()
            {
                CustomClientInvoiceRecordPricingGreeting = new TaxCustomClientInvoiceRecordPricingGreeting(),
                CustomInvoiceDetailPricingTableEntity = new List<TaxClientInvoiceFormPricing>(),
                CustomClientDetailsAddItems = new List<TaxCustomClientDetailsAddItems>(),
                CustomClientDetailsSummaryOverride = new TaxCustomClientInvoiceDetailsSummaryOverride()
            };
            var request = MELRILIX.Pfx.TaxServices.Integration.Factories.OMTaxFactory.GetProxy();
            if (request == null)
            {
                // DPC and CiDBValue stay null here, and the price map stays empty.
                return;
            }
            CiDBValue = request.GetClientInvoicePricingTableDetails(taxCciRequest);
            //grab the default pricing catalog records
            DPC = CustomClientInvoiceHelper.Instance.GetDefaultPricingCatalogProvider(year, returnType);
            //if we don't have any units passed in, we need to fill it with the default pricing catalog units
            if (units == null || !units.Any())
                units = DPC.TaxAuthorities.Where(unit =>
                {
                    var doesUnitExist = false;
                    // Only authority keys that are not blank become units.
                    if (unit.Key != null && !string.IsNullOrWhiteSpace(unit.Key))
                    {
                        doesUnitExist = true;
                    }
                    return doesUnitExist;
                })
                    .Select(unit => unit.Key).ToList();

            //just in case can null, get rid of any null/empty/whitespace units because they break code.
            foreach (string unit in units.Where(unit => unit != null && !string.IsNullOrWhiteSpace(unit)))
            {
                // Units run in sequence, so when form numbers repeat, prices from an earlier unit
                // win over those from a later one.
                var taxClientInvoiceFormPricing = CustomClientInvoiceHelper.Instance.MergeFormPricingDetails(CiDBValue, unit);
                CciPricingDetail.CustomInvoiceDetailPricingTableEntity.Add(taxClientInvoiceFormPricing);
                NormalizeFormPrices(taxClientInvoiceFormPricing);
            }
            CciPricingDetail.CustomClientInvoiceRecordPricingGreeting.CCIRecordPricing = CustomClientInvoiceHelper.Instance.MergeRecordPricingDetails(CiDBValue);
            // The greeting is copied straight from the loaded value, not merged.
            CciPricingDetail.CustomClientInvoiceRecordPricingGreeting.CIDRPGreeting = CiDBValue.CustomClientInvoiceRecordPricingGreeting.CIDRPGreeting;
            // The summary override and added items replace the empty defaults only when the
            // service returned them.
            if (CiDBValue.CustomClientDetailsSummaryOverride != null)
            {
                CciPricingDetail.CustomClientDetailsSummaryOverride = CiDBValue.CustomClientDetailsSummaryOverride;
            }

            if (CiDBValue.CustomClientDetailsAddItems != null)
            {
                CciPricingDetail.CustomClientDetailsAddItems = CiDBValue.CustomClientDetailsAddItems;
            }
        }

        public ConcurrentDictionary<string, CciFormPrice> FormNum2PricingRecordMap => _normalizedFormPrice;

        public DefaultPricingCatalogProvider DPC { get; set; }

        public TaxCustomClientInvoiceDetails CciPricingDetail { get; private set; }

        private TaxCustomClientInvoiceDetails CiDBValue { get; set; }

        private void NormalizeFormPrices(TaxClientInvoiceFormPricing pricing)
        {
            // Details are indexed in parallel. When one unit lists the same form twice, which
            // entry is stored depends on thread timing, not list order.
            Parallel.ForEach(pricing.CIFormPricingDetails, details =>
            {
                var cciFormPrice = new CciFormPrice(details.CIDPTEFOForm)
                {
                    CatalogPrice = details.CIDPTEFOCatalog,
                    OverridePrice = details.CIDPTEFOOverride,
                    PricingCatalogRecord = details.PricingCatalogRecord
                };
                _normalizedFormPrice.GetOrAdd(cciFormPrice.FormNumber, cciFormPrice);
            });
        }

        public CciFormPrice GetFormPrice(string formNumber)
        {
            // A form that is not in the map gets a new entry with prices of 0 and a null record.
            // That entry is not stored in the map.
            if (!_normalizedFormPrice.ContainsKey(formNumber))
            {
                return new CciFormPrice(formNumber);
            }
            return _normalizedFormPrice[formNumber];
        }

        public List<TaxCustomClientDetailsAddItems> GetAdditionalForms()
        {
            // Returns null, not an empty list, when the added items are missing.
            if (CciPricingDetail == null || CciPricingDetail.CustomClientDetailsAddItems == null)
            {
                return null;
            }
            // Matches the exact, case-sensitive CIType "Forms". GetAdditionalAdjustments does the
            // same with "Adjustments".
            return CciPricingDetail.CustomClientDetailsAddItems.Where(x => x.CIType == "Forms").ToList();
        }

        public List<TaxCustomClientDetailsAddItems> GetAdditionalAdjustments()
        {
            if (CciPricingDetail == null || CciPricingDetail.CustomClientDetailsAddItems == null)
            {
                return null;
            }
            return CciPricingDetail.CustomClientDetailsAddItems.Where(x => x.CIType == "Adjustments").ToList();
        }
    }
}
