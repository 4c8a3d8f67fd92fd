// Stands in for the product's tax engine: the print forms of the return's estimated-tax vouchers, which the shell lists
// under the estimates print object.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MELRILIX.Print.Entities;
using MELRILIX.Print.PrintPrepare;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    public static partial class SampleReturnLoader
    {
        /// <summary>
        /// The &lt;EstimateForms&gt; records (a catalog form, its entity and the voucher it prints) as the return's named
        /// property "EstimatePrintForms" (a List of IPrintForm), in category "EST" and in no copy of the return; each
        /// form's LaserPages hold the laser page of its voucher (the print offset data's LaserPage records of the tax system).
        /// </summary>
        private static void LoadEstimateForms(XElement root, Return taxReturn)
        {
            TaxSystemInfo taxSystem = taxReturn.TaxSystem.Info;
            Dictionary<string, List<LaserPage>> laserPages = LaserPageHelper.GetLaserPageValues(taxSystem.Year, taxSystem.Country, taxSystem.ShortCode);
            var printForms = new List<IPrintForm>();
            foreach (XElement e in Children(root, "EstimateForms", "PrintForm"))
            {
                PrintForm form = CatalogPrintForm(e, taxReturn);
                form.PrintCategories = "EST";
                List<LaserPage> pages;
                form.LaserPages = laserPages.TryGetValue(form.Name, out pages) ? pages.Where(p => p.Voucher == Attr(e, "voucher", null)).ToList() : new List<LaserPage>();
                printForms.Add(form);
            }

            taxReturn.SetNamedProperty("EstimatePrintForms", printForms);
        }
    }
}
