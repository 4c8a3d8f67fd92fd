// Stands in for the correspondence print service (its WCF client and data contracts), a server that can't be had: it answers locally from the sample letters registered by the sample return loader, filled with the return's data, as .docx documents.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.UI.Entities.FormDef;

namespace MELRILIX.Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService
{
    public enum CallerType
    {
        Mod_Form,
        Mod_Organizer
    }

    public enum DocumentTypes
    {
        Pending,
        Printed,
        ErrorDocument
    }

    public enum LetterFormat
    {
        Xaml
    }

    public class LetterTypeElement
    {
        public string LetterTypeTag { get; set; }
    }

    /// <summary>The return a letter request is for, and how the letter is wanted.</summary>
    public class ReturnInfo
    {
        public Guid ReturnIdentifier { get; set; }

        public CallerType CallerType { get; set; }

        public int TaxYear { get; set; }

        /// <summary>The tax system as its return form number, e.g. "1040".</summary>
        public string TaxSystem { get; set; }

        public bool UseAspose { get; set; }

        public bool IsInternalMenuEnabled { get; set; }

        /// <summary>Identification numbers in the letter show only their last four digits.</summary>
        public bool IsMaskedLetter { get; set; }

        public bool IsElfLetters { get; set; }

        /// <summary>The letter types to generate.</summary>
        public LetterTypeElement[] LetterTypeElementCollection { get; set; }
    }

    public class PrintNotificationResponse
    {
        /// <summary>The letter as a .docx.</summary>
        public byte[] Document { get; set; }

        public DocumentTypes DocumentType { get; set; }

        public string LetterGUID { get; set; }
    }

    /// <summary>A letter generated for a return.</summary>
    public class PrintMetadata
    {
        public string LetterName { get; set; }

        public string LetterTemplateGUID { get; set; }

        public string LetterTypeName { get; set; }

        public string LetterTypeTag { get; set; }

        public string SubLetterTypeTag { get; set; }

        public string PartnerNumber { get; set; }

        public string TaxUnit { get; set; }
    }

    /// <summary>A letter template of a tax system: paragraphs with "{FORM.Field}" and "{TaxYear}" placeholders.</summary>
    internal class LetterTemplate
    {
        public int Year { get; set; }

        public string ShortCode { get; set; }

        public string TemplateGuid { get; set; }

        public string Tag { get; set; }

        public string TypeName { get; set; }

        public string Name { get; set; }

        public string Unit { get; set; }

        public string[] Paragraphs { get; set; }
    }

    /// <summary>The server's data: letter templates by tax system and the returns it fills them from.</summary>
    internal static class CorrespondenceServer
    {
        private static readonly List<LetterTemplate> Templates = new List<LetterTemplate>();
        private static readonly Dictionary<Guid, Return> Returns = new Dictionary<Guid, Return>();

        public static void AddReturn(Return taxReturn, IEnumerable<LetterTemplate> templates)
        {
            lock (Templates)
            {
                Returns[new Guid(taxReturn.ReturnGUID)] = taxReturn;
                foreach (LetterTemplate template in templates)
                {
                    Templates.RemoveAll(t => t.TemplateGuid == template.TemplateGuid);
                    Templates.Add(template);
                }
            }
        }

        internal static List<LetterTemplate> FindTemplates(Func<LetterTemplate, bool> match)
        {
            lock (Templates)
            {
                return Templates.Where(match).ToList();
            }
        }

        internal static Return FindReturn(Guid returnGuid)
        {
            lock (Templates)
            {
                Return taxReturn;
                return Returns.TryGetValue(returnGuid, out taxReturn) ? taxReturn : null;
            }
        }
    }

    public class CorrespondencePrintServiceClient : IDisposable
    {
        private static readonly Regex Placeholder = new Regex(@"\{(\w+)(?:\.(\w+))?\}");

        /// <summary>The letter types configured for the tax system and year.</summary>
        public LetterTypeElement[] GetLetterTypes(string shortCode, int year)
        {
            return CorrespondenceServer.FindTemplates(t => t.Year == year && string.Equals(t.ShortCode, shortCode, StringComparison.OrdinalIgnoreCase))
                .Select(t => t.Tag).Distinct().Select(tag => new LetterTypeElement { LetterTypeTag = tag }).ToArray();
        }

        /// <summary>A letter of each requested type for the return's tax system.</summary>
        public PrintMetadata[] GenerateCorrespondenceLetters(ReturnInfo returnInfo)
        {
            Return taxReturn = CorrespondenceServer.FindReturn(returnInfo.ReturnIdentifier);
            if (taxReturn == null)
            {
                return new PrintMetadata[0];
            }
            HashSet<string> tags = new HashSet<string>((returnInfo.LetterTypeElementCollection ?? new LetterTypeElement[0]).Select(e => e.LetterTypeTag), StringComparer.OrdinalIgnoreCase);
            return CorrespondenceServer.FindTemplates(t => t.Year == taxReturn.TaxSystem.Info.Year && t.ShortCode == taxReturn.TaxSystem.Info.ShortCode && tags.Contains(t.Tag))
                .Select(t => new PrintMetadata { LetterName = t.Name, LetterTemplateGUID = t.TemplateGuid, LetterTypeName = t.TypeName, LetterTypeTag = t.Tag, SubLetterTypeTag = string.Empty, PartnerNumber = string.Empty, TaxUnit = t.Unit })
                .ToArray();
        }

        public PrintNotificationResponse GetCachedLetter(ReturnInfo returnInfo, string letterTemplateGuid, string taxUnit)
        {
            return GetCachedLetterForPrint(returnInfo, letterTemplateGuid, taxUnit, LetterFormat.Xaml, null, false);
        }

        /// <summary>
        /// The letter of the template filled with the return's data (values of the form's first
        /// entity), as a .docx; an error document when the return or template is unknown. Letters
        /// are made at once, so the answer is never pending; the format and size hint change nothing.
        /// </summary>
        public PrintNotificationResponse GetCachedLetterForPrint(ReturnInfo returnInfo, string letterTemplateGuid, string taxUnit, LetterFormat letterFormat, string letterName, bool isLargePrint)
        {
            Return taxReturn = CorrespondenceServer.FindReturn(returnInfo.ReturnIdentifier);
            LetterTemplate template = CorrespondenceServer.FindTemplates(t => string.Equals(t.TemplateGuid, letterTemplateGuid, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (taxReturn == null || template == null)
            {
                return new PrintNotificationResponse
                {
                    DocumentType = DocumentTypes.ErrorDocument,
                    Document = Aspose.PageText.WriteDocx(new[] { "The letter " + (letterName ?? letterTemplateGuid) + " could not be generated: " + (taxReturn == null ? "the return " + returnInfo.ReturnIdentifier + " is unknown." : "its template is unknown.") })
                };
            }

            IEnumerable<string> paragraphs = template.Paragraphs.Select(p => Placeholder.Replace(p, m => Fill(taxReturn, returnInfo, m.Groups[1].Value, m.Groups[2].Value)));
            return new PrintNotificationResponse
            {
                DocumentType = DocumentTypes.Printed,
                Document = Aspose.PageText.WriteDocx(paragraphs),
                LetterGUID = LetterGuid(returnInfo.ReturnIdentifier + "|" + template.TemplateGuid + "|" + taxUnit).ToString()
            };
        }

        private static string Fill(Return taxReturn, ReturnInfo returnInfo, string form, string field)
        {
            if (field.Length == 0)
            {
                return form == "TaxYear" ? returnInfo.TaxYear.ToString(CultureInfo.InvariantCulture) : string.Empty;
            }
            FormInstance instance = taxReturn.Instances.FirstOrDefault(i => string.Equals(i.FormName, form, StringComparison.OrdinalIgnoreCase) && i.Entity == 1 && i.Sheet == 1);
            string value;
            if (instance == null || !instance.Values.TryGetValue(field, out value))
            {
                return string.Empty;
            }
            CatalogField catalogField = taxReturn.TaxSystem.Info.FindForm(form).FindField(field);
            if (returnInfo.IsMaskedLetter && catalogField != null && catalogField.DataType == DataType.SocialSecurityNumber && value.Length >= 4)
            {
                return "XXX-XX-" + value.Substring(value.Length - 4);
            }
            return value;
        }

        /// <summary>The same letter of the same return keeps its id.</summary>
        private static Guid LetterGuid(string key)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(key)));
            }
        }

        public void Dispose()
        {
        }
    }
}
