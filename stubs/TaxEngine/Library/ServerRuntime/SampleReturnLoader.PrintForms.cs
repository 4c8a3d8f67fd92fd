// Stands in for the product's tax engine and shell: the return's print-form records and the print list beside them, which the shell hands to the print.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using MELRILIX.Print.Entities;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    public static partial class SampleReturnLoader
    {
        /// <summary>
        /// The &lt;PrintForms&gt; records, in their order (the order the return prepares its forms in),
        /// as the return's named property "PrintForms" (a List of IPrintForm). A record with "form"
        /// names a catalog form and gives, per copy (acct, govt, client, k1, k1pkg, prep, fsc, efile),
        /// its order in that copy (0 or absent: not in it); a copy's print flag is "Y" when the form is
        /// in the copy and "N" otherwise unless "...Flag" says otherwise, and "...WP" gives its
        /// work-paper flag (statements flush behind the form). A record with "name" is a form beside
        /// the return's data: its type and menu name, the report kind of a special form ("special"),
        /// the id of an external object, and of a user-attached PDF its attachment id, IRS name, file
        /// (in <paramref name="folder"/>) and modification time.
        /// </summary>
        private static void LoadPrintForms(XElement root, string folder, Return taxReturn)
        {
            var printForms = new List<IPrintForm>();
            foreach (XElement e in Children(root, "PrintForms", "PrintForm"))
            {
                printForms.Add(Attr(e, "form", null) == null ? ListedForm(e, folder) : CatalogPrintForm(e, taxReturn));
            }

            taxReturn.SetNamedProperty("PrintForms", printForms);
        }

        private static PrintForm CatalogPrintForm(XElement e, Return taxReturn)
        {
            CatalogForm catalogForm = taxReturn.TaxSystem.Info.FindForm(Attr(e, "form", null));
            var form = new PrintForm
            {
                Name = catalogForm.Name,
                FormNumber = catalogForm.Number,
                MenuName = catalogForm.MenuName,
                LongMenuName = catalogForm.MenuName,
                UnitCode = Attr(e, "unit", catalogForm.Unit),
                CurrentEntity = (uint)Int(e, "entity", 1),
                CurrentSheet = Int(e, "sheet", 1),
                FormType = (PrintFormType)Enum.Parse(typeof(PrintFormType), Attr(e, "type", "Input")),
                FormIssueStmtType = (IssueStatementType)Enum.Parse(typeof(IssueStatementType), Attr(e, "issue", "None")),
                AccountantCopyOrderNumber = Int(e, "acct", 0),
                GovernmentCopyOrderNumber = Int(e, "govt", 0),
                ClientCopyOrderNumber = Int(e, "client", 0),
                K1CopyOrderNumber = Int(e, "k1", 0),
                K1PackageOrderNumber = Int(e, "k1pkg", 0),
                PrepareCopyOrderNumber = Int(e, "prep", 0),
                FedCityStateOrderNumber = Int(e, "fsc", 0),
                GovtEfileCopyOrderNumber = Int(e, "efile", 0),
                AccountantWP = Attr(e, "acctWP", null),
                GovernmentWP = Attr(e, "govtWP", null),
                K1WP = Attr(e, "k1WP", null),
                PrepPrintWP = Attr(e, "prepWP", null),
                PrintCategories = Attr(e, "categories", string.Empty),
                IsFedAttachmentForm = Flag(e, "fedAttach"),
                IsK1Form = Flag(e, "k1Form"),
                IsK3Form = catalogForm.K3,
                PartnerID = Attr(e, "partner", string.Empty),
                PartnerName = Attr(e, "partnerName", string.Empty),
                OverflowParentFormName = Attr(e, "overflowOf", string.Empty),
                IsOverflowingToItSelf = Flag(e, "overflowSelf")
            };
            form.UnitGSet = Attr(e, "gset", form.UnitCode);
            form.AccountantForm = form.AccountantCopyOrderNumber > 0 ? "Y" : "N";
            form.GovernmentForm = form.GovernmentCopyOrderNumber > 0 ? "Y" : "N";
            form.ClientForm = form.ClientCopyOrderNumber > 0 ? "Y" : "N";
            form.K1Form = form.K1CopyOrderNumber > 0 || form.K1PackageOrderNumber > 0 ? "Y" : "N";
            form.FullGovtForm = form.GovtEfileCopyOrderNumber > 0 ? "Y" : "N";
            return form;
        }

        private static PrintForm ListedForm(XElement f, string folder)
        {
            return new PrintForm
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
            };
        }
    }
}
