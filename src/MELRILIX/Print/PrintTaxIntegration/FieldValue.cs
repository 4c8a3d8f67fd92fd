using System.Globalization;
using MELRILIX.Tax.UI.Entities.FormDef;

namespace MELRILIX.Print.PrintTaxIntegration
{
    /// <summary>
    /// One box of the data-entry listing, printed as "box=value, ": money without group separators,
    /// with cents only when PrintPennies is set; Float values with FxDecimal places; anything else
    /// as it stands.
    /// </summary>
    public class FieldValue
    {
        public FieldValue()
        {
            BoxValue = MaskedBoxValue = string.Empty;
        }

        public string BoxNumber { get; set; }

        public string BoxValue { get; set; }

        /// <summary>The value with an SSN masked; empty when there was nothing to mask.</summary>
        public string MaskedBoxValue { get; set; }

        public DataType FieldType { get; set; }

        public int FxDecimal { get; set; }

        public bool PrintPennies { get; set; }

        public override string ToString()
        {
            return Format(BoxValue);
        }

        /// <summary>The masked value as a listing entry; empty when nothing was masked.</summary>
        public string ToMaskedString()
        {
            return string.IsNullOrEmpty(MaskedBoxValue) ? string.Empty : Format(MaskedBoxValue);
        }

        private string Format(string value)
        {
            double number;
            if ((FieldType == DataType.Money || FieldType == DataType.Float)
                && double.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                int decimals = FieldType == DataType.Float ? FxDecimal : (PrintPennies ? 2 : 0);
                value = number.ToString("F" + decimals.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            }

            return string.Format(CultureInfo.InvariantCulture, "{0}={1}, ", BoxNumber, value);
        }
    }
}
