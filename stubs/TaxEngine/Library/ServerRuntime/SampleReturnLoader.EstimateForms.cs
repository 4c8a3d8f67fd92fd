// Stands in for the product's tax engine: the print forms of the return's estimated-tax vouchers, which the shell lists
// under the estimates print object.
using System.Collections.Generic;
using System.Xml.Linq;
using MELRILIX.Print.Entities;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    public static partial class SampleReturnLoader
    {
        /// <summary>
        /// The &lt;EstimateForms&gt; records (a catalog form and its entity) as the return's named property
        /// "EstimatePrintForms" (a List of IPrintForm), in category "EST" and in no copy of the return.
        /// </summary>
        private static void LoadEstimateForms(XElement root, Return taxReturn)
        {
            var printForms = new List<IPrintForm>();
            foreach (XElement e in Children(root, "EstimateForms", "PrintForm"))
            {
                PrintForm form = CatalogPrintForm(e, taxReturn);
                form.PrintCategories = "EST";
                printForms.Add(form);
            }

            taxReturn.SetNamedProperty("EstimatePrintForms", printForms);
        }
    }
}
