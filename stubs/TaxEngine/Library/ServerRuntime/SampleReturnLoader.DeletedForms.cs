// Stands in for the product's tax engine: the forms its releases deleted, which the shell hands to the deleted-forms report.
using System.Linq;
using System.Xml.Linq;
using MELRILIX.Print.Entities;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    public static partial class SampleReturnLoader
    {
        /// <summary>The &lt;DeletedForms&gt; list, in its order, as the return's named property "DeletedForms" (a List of DeletedForms).</summary>
        private static void LoadDeletedForms(XElement root, Return taxReturn)
        {
            taxReturn.SetNamedProperty("DeletedForms", Children(root, "DeletedForms", "Form").Select(f => new DeletedForms
            {
                DeletedFromRelease = Attr(f, "release", string.Empty),
                TaxAuthority = Attr(f, "authority", string.Empty),
                Form = Attr(f, "name", string.Empty)
            }).ToList());
        }
    }
}
