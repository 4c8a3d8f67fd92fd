// Stands in for the product's shell: its print list of the forms that do not come from the return's data (special forms, external objects, user-attached PDFs).
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MELRILIX.Print.Entities;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    public static partial class SampleReturnLoader
    {
        /// <summary>
        /// The &lt;PrintForms&gt; list as the return's named property "PrintForms" (a List of PrintForm):
        /// name, type and menu name of each form, the report kind of a special form ("special"), the id
        /// of an external object, and of a user-attached PDF its attachment id, IRS name, file (in
        /// <paramref name="folder"/>) and modification time.
        /// </summary>
        private static void LoadPrintForms(XElement root, string folder, Return taxReturn)
        {
            taxReturn.SetNamedProperty("PrintForms", Children(root, "PrintForms", "PrintForm").Select(f => new PrintForm
            {
                Name = Attr(f, "name", null),
                MenuName = Attr(f, "menu", string.Empty),
                LongMenuName = Attr(f, "menu", string.Empty),
                FormType = (PrintFormType)Enum.Parse(typeof(PrintFormType), Attr(f, "type", "Special")),
                SpecialFormType = (SpecialFormType)Enum.Parse(typeof(SpecialFormType), Attr(f, "special", "None")),
                UnitCode = Attr(f, "unit", "FD"),
                ExternalObjectId = Attr(f, "externalObject", null),
                UserAttachedPdfInfo = Attr(f, "attachId", null) == null ? null : new UserAttachedPdfInfo
                {
                    AttachId = Attr(f, "attachId", null),
                    IrsName = Attr(f, "irsName", string.Empty),
                    PdfFileName = Path.GetFileName(Attr(f, "file", null)),
                    PdfFilepath = Path.Combine(folder, Attr(f, "file", null)),
                    ModifiedDateTime = Attr(f, "modified", string.Empty)
                }
            }).ToList());
        }
    }
}
