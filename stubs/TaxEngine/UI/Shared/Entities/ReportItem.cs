// Stands in for the product's tax UI entities: where an annotated field is shown (view form, box, worksheet section, row and column).
namespace MELRILIX.Tax.UI.Shared.Entities
{
    public class ReportItem
    {
        public uint ViewFormNumber { get; set; }

        public string ViewFormName { get; set; }

        public string MenuName { get; set; }

        public int ViewFormSheet { get; set; }

        /// <summary>The box as shown, e.g. "Box 1".</summary>
        public string BoxNumber { get; set; }

        /// <summary>The field's control (field) name on the form layout.</summary>
        public string ControlName { get; set; }

        public bool IsDateField { get; set; }

        public string Unit { get; set; }

        public string SectionName { get; set; }

        public string FieldName { get; set; }

        public int Row { get; set; }

        public int Column { get; set; }
    }
}
