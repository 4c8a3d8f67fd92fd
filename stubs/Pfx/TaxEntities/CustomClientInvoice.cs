// Stand-in for the tax service entities: the custom client-invoice contracts of the OM tax service (a practice's
// client-invoice pricing table for a tax year and return type).
using System;
using System.Collections.Generic;

namespace MELRILIX.Pfx.Tax.Entities
{
    public class TaxCCIRequest
    {
        public Guid ConfigSetId { get; set; }

        public short TaxYear { get; set; }

        /// <summary>The return type (tax system short code) as key and value.</summary>
        public KeyValuePair<string, string> ReturnType { get; set; }
    }

    public class TaxCustomClientInvoiceDetails
    {
        /// <summary>One pricing table per tax unit.</summary>
        public List<TaxClientInvoiceFormPricing> CustomInvoiceDetailPricingTableEntity { get; set; }

        public TaxCustomClientInvoiceRecordPricingGreeting CustomClientInvoiceRecordPricingGreeting { get; set; }

        /// <summary>Additional forms ("Forms") and adjustments ("Adjustments") the practice bills on every invoice.</summary>
        public List<TaxCustomClientDetailsAddItems> CustomClientDetailsAddItems { get; set; }

        public TaxCustomClientInvoiceDetailsSummaryOverride CustomClientDetailsSummaryOverride { get; set; }
    }

    /// <summary>The form prices of one tax unit.</summary>
    public class TaxClientInvoiceFormPricing
    {
        public string CIUnit { get; set; }

        public List<TaxClientInvoiceFormPricingDetail> CIFormPricingDetails { get; set; }
    }

    public class TaxClientInvoiceFormPricingDetail
    {
        /// <summary>Form number.</summary>
        public string CIDPTEFOForm { get; set; }

        public float CIDPTEFOCatalog { get; set; }

        /// <summary>The practice's price: 0 keeps the catalog price, -1 bills the form free.</summary>
        public float CIDPTEFOOverride { get; set; }

        public PricingCatalogRecord PricingCatalogRecord { get; set; }
    }

    public class TaxCustomClientInvoiceRecordPricingGreeting
    {
        public List<TaxCustomClientInvoiceRecordPricing> CCIRecordPricing { get; set; }

        public string CIDRPGreeting { get; set; }
    }

    /// <summary>A per-record charge ("Field Input Charge", "Asset Charge", "K1 Charge").</summary>
    public class TaxCustomClientInvoiceRecordPricing
    {
        public string CIDRPDescription { get; set; }

        public decimal CIDRPCatalog { get; set; }

        /// <summary>0 keeps the catalog price, -1 charges nothing.</summary>
        public decimal CIDRPOverride { get; set; }
    }

    public class TaxCustomClientDetailsAddItems
    {
        /// <summary>"Forms" or "Adjustments".</summary>
        public string CIType { get; set; }

        public string CIDescription { get; set; }

        public decimal CIAmount { get; set; }
    }

    public class TaxCustomClientInvoiceDetailsSummaryOverride
    {
    }
}
