// Stands in for the product's tax engine: the return's record in the return store, which the shell hands over with the open return.
using System;
using System.Xml.Linq;
using MELRILIX.Pfx.Tax.Entities;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    public static partial class SampleReturnLoader
    {
        /// <summary>&lt;ReturnRecord uri="..."/&gt; as the return's named property "TaxReturnInfo" (a TaxReturnInfo of the return's GUID).</summary>
        private static void LoadTaxReturnInfo(XElement root, Return taxReturn)
        {
            XElement record = root.Element("ReturnRecord");
            if (record != null)
            {
                taxReturn.SetNamedProperty("TaxReturnInfo", new TaxReturnInfo { ReturnGuid = new Guid(taxReturn.ReturnGUID), ReturnURI = Attr(record, "uri", null) });
            }
        }
    }
}
