// Stands in for the product's tax UI entities: the properties of one field of a bound form, with its formatted value and tick mark.
namespace MELRILIX.Tax.UI.Entities.FormDef
{
    public class FieldProperties
    {
        public int FieldNumber { get; set; }

        /// <summary>The field name: the x:Name of the layout element that shows the value.</summary>
        public string FieldName { get; set; }

        public DataType DataType { get; set; }

        /// <summary>True when the field counts toward the form's hash total.</summary>
        public bool HashTotal { get; set; }

        /// <summary>The value formatted for print on the current entity and sheet.</summary>
        public string Value { get; set; }

        /// <summary>True when the field carries a tick mark (an entry of the return's tick-mark report) on the current entity and sheet.</summary>
        public bool TickMark { get; set; }
    }
}
