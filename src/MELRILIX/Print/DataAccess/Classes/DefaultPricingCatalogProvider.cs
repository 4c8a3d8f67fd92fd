using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MELRILIX.Pfx.Tax.Entities;

namespace MELRILIX.Print.DataAccess.Classes
{
    /// <summary>
    /// The default pricing catalog of a tax year and return type, from the catalog file that ships
    /// with the module (DefaultPricingCatalog.xml beside the assembly, or the file the appSettings
    /// entry "DefaultPricingCatalog" names): the per-record charges, the bill settings and, per tax
    /// authority (unit), the catalogued forms by form number. A year or return type the file lacks
    /// gives an empty catalog.
    /// </summary>
    public class DefaultPricingCatalogProvider
    {
        /// <summary>appSettings key of the catalog file.</summary>
        public const string CatalogSetting = "DefaultPricingCatalog";

        public DefaultPricingCatalogProvider(short year, string returnType)
        {
            XElement catalog = XDocument.Load(CatalogPath).Root.Elements("Catalog")
                .FirstOrDefault(c => (short)c.Attribute("year") == year && (string)c.Attribute("returnType") == returnType);
            BoxCharge = catalog == null ? 0 : (double?)catalog.Attribute("boxCharge") ?? 0;
            AssetCharge = catalog == null ? 0 : (double?)catalog.Attribute("assetCharge") ?? 0;
            K1Charge = catalog == null ? 0 : (double?)catalog.Attribute("k1Charge") ?? 0;
            BillConfig = new BillConfigProvider(catalog == null ? null : catalog.Element("BillConfig"));
            TaxAuthorities = (catalog == null ? Enumerable.Empty<XElement>() : catalog.Elements("TaxAuthority")).ToDictionary(
                unit => (string)unit.Attribute("unit"),
                unit => unit.Elements("Form").ToDictionary(form => (string)form.Attribute("number"), Record));
        }

        /// <summary>The catalog file in use.</summary>
        public static string CatalogPath
        {
            get
            {
                string configured = ConfigurationManager.AppSettings[CatalogSetting];
                return string.IsNullOrWhiteSpace(configured)
                    ? Path.Combine(Path.GetDirectoryName(typeof(DefaultPricingCatalogProvider).Assembly.Location), "DefaultPricingCatalog.xml")
                    : configured;
            }
        }

        /// <summary>Charge per input record (box).</summary>
        public double BoxCharge { get; private set; }

        /// <summary>Charge per depreciable asset.</summary>
        public double AssetCharge { get; private set; }

        /// <summary>Charge per extra K-1.</summary>
        public double K1Charge { get; private set; }

        public BillConfigProvider BillConfig { get; private set; }

        /// <summary>Per unit code, the catalogued forms by form number.</summary>
        public Dictionary<string, Dictionary<string, PricingCatalogRecord>> TaxAuthorities { get; private set; }

        private static PricingCatalogRecord Record(XElement form)
        {
            return new PricingCatalogRecord
            {
                FormName = (string)form.Attribute("name"),
                ShortFormName = (string)form.Attribute("shortName"),
                FormType = Code<PricingCatalogFormType>(form, "type"),
                Code1 = Code<PriceCatelogCode1>(form, "code1"),
                AddOnItem = Code<PriceCatelogAddOnItem>(form, "addOn"),
                SpecialHandling = Code<PriceCatelogSpecialHandling>(form, "special"),
                Fee = (decimal)form.Attribute("fee"),
                Fee2 = (decimal?)form.Attribute("fee2") ?? 0
            };
        }

        /// <summary>The named code; the enumeration's first value when the attribute is missing.</summary>
        private static T Code<T>(XElement form, string name) where T : struct
        {
            string value = (string)form.Attribute(name);
            return value == null ? default(T) : (T)Enum.Parse(typeof(T), value);
        }
    }
}
