// Stands in for the product's tax engine: the forms its e-file (ELF) build lists, which the shell hands to the ELF export.
using System.Linq;
using System.Xml.Linq;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    public static partial class SampleReturnLoader
    {
        /// <summary>The &lt;ElfForms&gt; list, in its order, as the return's named property "ElfForms" (a List of ELFPrintForm).</summary>
        private static void LoadElfForms(XElement root, Return taxReturn)
        {
            taxReturn.SetNamedProperty("ElfForms", Children(root, "ElfForms", "Form").Select(f => new ELFPrintForm
            {
                FormName = Attr(f, "name", string.Empty),
                FormNumber = (ushort)Int(f, "number", 0),
                TaxUnit = Attr(f, "unit", "FD"),
                Entity = (uint)Int(f, "entity", 0)
            }).ToList());
        }
    }
}
