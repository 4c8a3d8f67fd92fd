using System.Text.RegularExpressions;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Entities.FormDef;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// Builds the masked variant of printed text: identifiers are replaced so that only their last
    /// four digits show. The writers print the masked variant when masking is on. A masked value of
    /// "" means there was nothing to mask.
    /// </summary>
    public static class MaskingHelper
    {
        /// <summary>Redaction flag of a field that holds an SSN.</summary>
        public const ushort RedactSSN = 0x0001;

        private static readonly Regex SsnInText = new Regex(@"(?<![\d-])\d{3}-\d{2}-(\d{4})(?![\d-])");

        private static readonly Regex EinInText = new Regex(@"(?<![\d-])\d{2}-\d{3}(\d{4})(?![\d-])");

        private static readonly Regex SsnValue = new Regex(@"^\s*\d{3}-?\d{2}-?(\d{4})\s*$");

        /// <summary>SSNs are always masked; EINs when the return's print control asks for it.</summary>
        public static MaskingOptions GetMaskingOptions(IReturn taxReturn)
        {
            return new MaskingOptions
            {
                MaskSSN = true,
                MaskEIN = taxReturn.SysVars != null && taxReturn.SysVars.PrintControl_Masking_EIN
            };
        }

        /// <summary>The redaction flags of a field: <see cref="RedactSSN"/> for an SSN field, else 0.</summary>
        public static ushort GetRedActMaskFlag(FieldProperties field)
        {
            return field != null && field.DataType == DataType.SocialSecurityNumber ? RedactSSN : (ushort)0;
        }

        /// <summary>
        /// The masked form of a box value that is an SSN ("XXX-XX-1234"), when the field is flagged
        /// or typed as an SSN and SSNs are masked; "" otherwise.
        /// </summary>
        public static string MaskDataIfSSNMatch(string value, ushort redactFlags, DataType dataType, MaskingOptions options)
        {
            if (string.IsNullOrEmpty(value) || options == null || !options.MaskSSN)
            {
                return string.Empty;
            }

            if ((redactFlags & RedactSSN) == 0)
            {
                return string.Empty;
            }

            Match match = SsnValue.Match(value);
            return match.Success ? "XXX-XX-" + match.Groups[1].Value : string.Empty;
        }

        /// <summary>
        /// The text with every SSN ("123-45-6789") and, when EINs are masked, every EIN
        /// ("12-3456789") masked; "" when the text holds none.
        /// </summary>
        public static string MaskDataIfSSNorEINPresent(string text, MaskingOptions options)
        {
            if (string.IsNullOrEmpty(text) || options == null)
            {
                return string.Empty;
            }

            string masked = text;
            if (options.MaskSSN)
            {
                masked = SsnInText.Replace(masked, m => "XXX-XX-" + m.Groups[1].Value);
            }

            if (options.MaskEIN)
            {
                masked = EinInText.Replace(masked, m => "XX-XXX" + m.Groups[1].Value);
            }

            return masked == text ? string.Empty : masked;
        }
    }
}
