// Stands in for the product's tax engine: the client-billing part of loading the sample return.
using System;
using System.Xml.Linq;
using MELRILIX.Pfx.TaxServices.Integration.Factories;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    public static partial class SampleReturnLoader
    {
        /// <summary>Hands the practice's configuration sets (element OMTax) to the OM tax service stand-in.</summary>
        private static void LoadBilling(XElement root)
        {
            foreach (XElement set in Children(root, "OMTax", "ConfigurationSet"))
            {
                OMTaxService.Instance.Register(new Guid(Attr(set, "guid", null)), set);
            }
        }
    }
}
