// Stands in for the OM tax service, a server that cannot be had here: it answers from the practices' configuration
// sets registered from the sample return (element OMTax of stubs/SampleReturn/Return.xml).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MELRILIX.Pfx.Tax.Entities;

namespace MELRILIX.Pfx.TaxServices.Integration.Factories
{
    public interface IOMTaxService
    {
        /// <summary>The configuration set, or null when the service holds none of that id.</summary>
        TaxReturnConfigurationMaster GetConfigurationSetWithoutPermission(Guid configSetId);

        /// <summary>The set's client-invoice pricing for the year and return type; empty lists when it has none.</summary>
        TaxCustomClientInvoiceDetails GetClientInvoicePricingTableDetails(TaxCCIRequest request);
    }

    public static class OMTaxFactory
    {
        public static IOMTaxService GetProxy()
        {
            return OMTaxService.Instance;
        }
    }

    /// <summary>
    /// A configuration set element holds a Stationery element (useLetterhead, allPages, and for
    /// header, sideMargin and footer the image in base64 and its file type, e.g. headerType="png")
    /// and ClientInvoicePricing elements (year, returnType, greeting) listing the practice's Form
    /// prices (unit, number, price), Record charges (description, price) and AddItem lines (type,
    /// description, amount).
    /// </summary>
    public class OMTaxService : IOMTaxService
    {
        public static readonly OMTaxService Instance = new OMTaxService();

        private readonly ConcurrentDictionary<Guid, XElement> _configurationSets = new ConcurrentDictionary<Guid, XElement>();

        public void Register(Guid configSetId, XElement configurationSet)
        {
            _configurationSets[configSetId] = configurationSet;
        }

        public TaxReturnConfigurationMaster GetConfigurationSetWithoutPermission(Guid configSetId)
        {
            XElement set;
            if (!_configurationSets.TryGetValue(configSetId, out set))
            {
                return null;
            }

            XElement stationery = set.Element("Stationery");
            return new TaxReturnConfigurationMaster
            {
                StationeryOptions = stationery == null ? null : new TaxStationeryOptions
                {
                    IsuseCCHletterhead = (bool?)stationery.Attribute("useLetterhead") ?? false,
                    Isuseletterheadonallpages = (bool?)stationery.Attribute("allPages") ?? false,
                    StationeryHeader = Image(stationery, "header"),
                    HeaderFileType = (string)stationery.Attribute("headerType"),
                    StationerySidemargin = Image(stationery, "sideMargin"),
                    SideMarginFileType = (string)stationery.Attribute("sideMarginType"),
                    StationeryFooter = Image(stationery, "footer"),
                    FooterFileType = (string)stationery.Attribute("footerType")
                }
            };
        }

        /// <summary>The image in the base64 attribute of that name; null when there is none.</summary>
        private static byte[] Image(XElement stationery, string name)
        {
            string base64 = (string)stationery.Attribute(name);
            return string.IsNullOrEmpty(base64) ? null : Convert.FromBase64String(base64);
        }

        public TaxCustomClientInvoiceDetails GetClientInvoicePricingTableDetails(TaxCCIRequest request)
        {
            var details = new TaxCustomClientInvoiceDetails
            {
                CustomInvoiceDetailPricingTableEntity = new List<TaxClientInvoiceFormPricing>(),
                CustomClientInvoiceRecordPricingGreeting = new TaxCustomClientInvoiceRecordPricingGreeting { CCIRecordPricing = new List<TaxCustomClientInvoiceRecordPricing>() },
                CustomClientDetailsAddItems = new List<TaxCustomClientDetailsAddItems>()
            };

            XElement set;
            XElement pricing = _configurationSets.TryGetValue(request.ConfigSetId, out set)
                ? set.Elements("ClientInvoicePricing").FirstOrDefault(p => (short)p.Attribute("year") == request.TaxYear && (string)p.Attribute("returnType") == request.ReturnType.Key)
                : null;
            if (pricing == null)
            {
                return details;
            }

            details.CustomInvoiceDetailPricingTableEntity.AddRange(pricing.Elements("Form").GroupBy(f => (string)f.Attribute("unit")).Select(unit => new TaxClientInvoiceFormPricing
            {
                CIUnit = unit.Key,
                CIFormPricingDetails = unit.Select(f => new TaxClientInvoiceFormPricingDetail { CIDPTEFOForm = (string)f.Attribute("number"), CIDPTEFOOverride = (float)f.Attribute("price") }).ToList()
            }));
            details.CustomClientInvoiceRecordPricingGreeting.CIDRPGreeting = (string)pricing.Attribute("greeting");
            details.CustomClientInvoiceRecordPricingGreeting.CCIRecordPricing.AddRange(pricing.Elements("Record").Select(r => new TaxCustomClientInvoiceRecordPricing
            {
                CIDRPDescription = (string)r.Attribute("description"),
                CIDRPOverride = (decimal)r.Attribute("price")
            }));
            details.CustomClientDetailsAddItems.AddRange(pricing.Elements("AddItem").Select(a => new TaxCustomClientDetailsAddItems
            {
                CIType = (string)a.Attribute("type"),
                CIDescription = (string)a.Attribute("description"),
                CIAmount = (decimal)a.Attribute("amount")
            }));
            return details;
        }
    }
}
