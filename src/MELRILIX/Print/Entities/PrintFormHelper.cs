using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MELRILIX.Tax.Library.ServerRuntime.K3Print;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// Copy-type rules of the print forms: which form property holds a copy's print flag and which
    /// its print order, which forms a copy prints or suppresses, and K-1 partner naming.
    /// </summary>
    public static class PrintFormHelper
    {
        /// <summary>Miscellaneous return option that adds the federal attachment forms to the K-1 copy.</summary>
        public const string FedUnitToK1Option = "PrintFedUnitWithK1";

        /// <summary>First tax year whose K-1 identifiers carry the partner's name.</summary>
        public const int PartnerNameFirstYear = 2018;

        /// <summary>
        /// Name of the <see cref="PrintForm"/> property that holds a copy's print order. Copy types
        /// without an order of their own (the master copy, print objects) use the prepared copy's
        /// order, which covers every form of the return.
        /// </summary>
        public static string GetCopyTypeOrder(CopyTypeOptions copyType)
        {
            switch (copyType)
            {
                case CopyTypeOptions.Accountant:
                    return "AccountantCopyOrderNumber";
                case CopyTypeOptions.Government:
                case CopyTypeOptions.LevyCopy:
                    return "GovernmentCopyOrderNumber";
                case CopyTypeOptions.FullEfile:
                    return "GovtEfileCopyOrderNumber";
                case CopyTypeOptions.Client:
                    return "ClientCopyOrderNumber";
                case CopyTypeOptions.K1:
                    return "K1CopyOrderNumber";
                case CopyTypeOptions.K1PDC:
                    return "K1PackageOrderNumber";
                case CopyTypeOptions.NTFDC:
                case CopyTypeOptions.FederalStatesCities:
                    return "FedCityStateOrderNumber";
                default:
                    return "PrepareCopyOrderNumber";
            }
        }

        /// <summary>
        /// Name of the <see cref="PrintForm"/> property that holds a copy's print flag. The
        /// prepared copy has no flag: its order number stands for it (see
        /// <see cref="GetPrintFlagByCopyType"/>); so do copy types without a flag of their own.
        /// The federal/state/city copies follow the accountant's flag.
        /// </summary>
        public static string GetPrintFormPropertyNameByCopyType(CopyTypeOptions copyType)
        {
            switch (copyType)
            {
                case CopyTypeOptions.Accountant:
                case CopyTypeOptions.NTFDC:
                case CopyTypeOptions.FederalStatesCities:
                    return "AccountantForm";
                case CopyTypeOptions.Government:
                case CopyTypeOptions.LevyCopy:
                    return "GovernmentForm";
                case CopyTypeOptions.FullEfile:
                    return "FullGovtForm";
                case CopyTypeOptions.Client:
                    return "ClientForm";
                case CopyTypeOptions.K1:
                case CopyTypeOptions.K1PDC:
                    return "K1Form";
                default:
                    return "PrepareCopyOrderNumber";
            }
        }

        /// <summary>
        /// The form's print flag for a copy, read from <paramref name="printFlagProperty"/> (the
        /// copy type's own property when null). A flag held as an order number reads "Y" when it
        /// is positive and "N" otherwise. Null when the form has no flag.
        /// </summary>
        public static string GetPrintFlagByCopyType(CopyTypeOptions copyType, PrintForm printForm, PropertyInfo printFlagProperty)
        {
            PropertyInfo property = printFlagProperty ?? typeof(PrintForm).GetProperty(GetPrintFormPropertyNameByCopyType(copyType));
            object value = property.GetValue(printForm, null);
            if (value is int)
            {
                return (int)value > 0 ? "Y" : "N";
            }

            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The forms a copy prints, in list order: print forms with a positive order for the copy
        /// whose print flag is set and not "N".
        /// </summary>
        public static List<IPrintForm> GetPrintableFormsList(CopyTypeOptions copyType, List<IPrintForm> printForms)
        {
            PropertyInfo orderProperty = typeof(PrintForm).GetProperty(GetCopyTypeOrder(copyType));
            return printForms.Where(form =>
            {
                PrintForm printForm = form as PrintForm;
                if (printForm == null || (int)orderProperty.GetValue(printForm, null) <= 0)
                {
                    return false;
                }

                string flag = GetPrintFlagByCopyType(copyType, printForm, null);
                return flag != null && flag != "N";
            }).ToList();
        }

        /// <summary>
        /// True when a form must be left out of a copy cut from the master: a print form whose
        /// flag for one of the entire return's copies (accountant, government, client, K-1,
        /// prepared) is "N". The master copy and every other print keep all forms they are given,
        /// and forms other than print forms (organizer, data entry) are never suppressed.
        /// </summary>
        public static bool IsFormTobeSuppressed(IPrintForm printForm, CopyTypeOptions copyType)
        {
            PrintForm form = printForm as PrintForm;
            if (form == null)
            {
                return printForm == null;
            }

            switch (copyType)
            {
                case CopyTypeOptions.Accountant:
                case CopyTypeOptions.Government:
                case CopyTypeOptions.Client:
                case CopyTypeOptions.K1:
                case CopyTypeOptions.Prepared:
                    return GetPrintFlagByCopyType(copyType, form, null) == "N";
                default:
                    return false;
            }
        }

        /// <summary>Orders the forms by the given order property (stable); other kinds of form go last.</summary>
        public static void SortPrintableForms(List<IPrintForm> printForms, PropertyInfo orderProperty)
        {
            List<IPrintForm> sorted = printForms.OrderBy(form =>
            {
                PrintForm printForm = form as PrintForm;
                return printForm == null ? int.MaxValue : Convert.ToInt32(orderProperty.GetValue(printForm, null), CultureInfo.InvariantCulture);
            }).ToList();
            printForms.Clear();
            printForms.AddRange(sorted);
        }

        /// <summary>The K-1 copy with the collated federal attachment forms added after it (each form once).</summary>
        public static List<IPrintForm> UpdateK1CopyWithFedUnitGForms(List<IPrintForm> fedAttachmentForms, List<IPrintForm> k1CopyForms)
        {
            List<IPrintForm> merged = k1CopyForms == null ? new List<IPrintForm>() : new List<IPrintForm>(k1CopyForms);
            if (fedAttachmentForms != null)
            {
                merged.AddRange(fedAttachmentForms.Where(form => !merged.Contains(form)));
            }

            return merged;
        }

        /// <summary>
        /// True when the federal attachment forms go into the K-1 copy: a product that issues K-1s
        /// (fiduciary "F", partnership "P", S corporation "S") whose return turns the option
        /// "PrintFedUnitWithK1" on ("Y", in either case).
        /// </summary>
        public static bool ValidateFedUnitToK1PrintingOption(IReturn taxReturn, string shortCode)
        {
            if (shortCode != "F" && shortCode != "P" && shortCode != "S")
            {
                return false;
            }

            string option = taxReturn.MiscellaneousOptions == null ? null : taxReturn.MiscellaneousOptions.GetValue(FedUnitToK1Option);
            return string.Equals(option, "Y", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The prefix that names a K-1 partner: "12: " (partner number), or from tax year
        /// <see cref="PartnerNameFirstYear"/> on "12 - Jane Doe: " when the name is known. Empty
        /// when the form names no partner.
        /// </summary>
        public static string GetPartnerIdentifier(PrintForm printForm, int taxYear)
        {
            return FormatPartnerIdentifier(printForm.PartnerID, printForm.PartnerName, taxYear);
        }

        /// <summary>As <see cref="GetPartnerIdentifier(PrintForm, int)"/>, for the partner of one statement of a statement form.</summary>
        public static string GetPartnerIdentifier(PrintForm printForm, int taxYear, int statementInfoIndex)
        {
            if (printForm.ListStatementInfo == null || statementInfoIndex < 0 || statementInfoIndex >= printForm.ListStatementInfo.Count)
            {
                return GetPartnerIdentifier(printForm, taxYear);
            }

            StatementInfo statement = printForm.ListStatementInfo[statementInfoIndex];
            return FormatPartnerIdentifier(statement.K1PartnerId, statement.K1PartnerName, taxYear);
        }

        /// <summary>
        /// Puts the partner identifier in front of a K-1 statement form's long menu name (the
        /// partner of its first K-1 statement), once.
        /// </summary>
        public static void UpdateK1FormLongMenuName(PrintForm statementForm, int taxYear)
        {
            if (statementForm.ListStatementInfo == null)
            {
                return;
            }

            int index = statementForm.ListStatementInfo.FindIndex(statement => statement.IsK1Form);
            if (index < 0)
            {
                return;
            }

            string identifier = GetPartnerIdentifier(statementForm, taxYear, index);
            string menuName = statementForm.LongMenuName ?? string.Empty;
            if (identifier.Length > 0 && !menuName.StartsWith(identifier, StringComparison.Ordinal))
            {
                statementForm.LongMenuName = identifier + menuName;
            }
        }

        /// <summary>Key of the entity group a K-1 attachment belongs to: its entity and sheet.</summary>
        public static EntityKeyInfo GetAttachmentInfo(uint entity, ushort sheet, IReturn taxReturn)
        {
            return new EntityKeyInfo { Entity = entity, Sheet = sheet };
        }

        private static string FormatPartnerIdentifier(string partnerId, string partnerName, int taxYear)
        {
            if (string.IsNullOrWhiteSpace(partnerId))
            {
                return string.Empty;
            }

            if (taxYear >= PartnerNameFirstYear && !string.IsNullOrWhiteSpace(partnerName))
            {
                return partnerId.Trim() + " - " + partnerName.Trim() + ": ";
            }

            return partnerId.Trim() + ": ";
        }
    }
}
