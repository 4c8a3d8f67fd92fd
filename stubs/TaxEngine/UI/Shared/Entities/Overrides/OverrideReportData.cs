// Stands in for the product's tax UI entities: the rows of the field override report, their collection and their order.
using System.Collections.Generic;

namespace MELRILIX.Tax.UI.Shared.Entities.Overrides
{
    /// <summary>One overridden field: where it is (form, entity, box) and the value it was given.</summary>
    public class OverrideReportData
    {
        public uint ViewFormNumber { get; set; }

        public string ViewFormName { get; set; }

        public string MenuName { get; set; }

        public uint EntityNumber { get; set; }

        public string BoxNumber { get; set; }

        public string Description { get; set; }

        public string FxControlName { get; set; }

        public object Value { get; set; }
    }

    public class OverrideReportDataCollection : ReportDataCollection<OverrideReportData>
    {
    }

    /// <summary>Orders overrides by form number, entity and box.</summary>
    public class OverridesComparer : IComparer<OverrideReportData>
    {
        public int Compare(OverrideReportData x, OverrideReportData y)
        {
            int result = x.ViewFormNumber.CompareTo(y.ViewFormNumber);
            if (result == 0)
            {
                result = x.EntityNumber.CompareTo(y.EntityNumber);
            }

            return result != 0 ? result : BoxNumberOrder.Compare(x.BoxNumber, y.BoxNumber);
        }
    }
}
