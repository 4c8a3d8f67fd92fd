using MELRILIX.Tax.UI.Entities.FormDef;

namespace MELRILIX.Print.PrintTaxIntegration
{
    /// <summary>A field entered on the current sheet of a form: its box, type and value as printed.</summary>
    public class FormFieldInfo
    {
        /// <summary>The box number, as text.</summary>
        public string CellName { get; set; }

        /// <summary>The field's position in the form's field properties.</summary>
        public int FieldIndex { get; set; }

        public DataType FieldType { get; set; }

        public string FieldValue { get; set; }

        /// <summary>Decimal places a Float field prints with.</summary>
        public int FxDecimal { get; set; }
    }
}
