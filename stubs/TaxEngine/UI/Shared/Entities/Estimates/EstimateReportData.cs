// Stands in for the product's tax UI entities: the rows of the field estimate report, their collection and their order.
using System;
using System.Collections.Generic;

namespace MELRILIX.Tax.UI.Shared.Entities.Estimates
{
    /// <summary>One estimated field: where it is (form, entity, sheet, box) and its value.</summary>
    public class EstimateReportData
    {
        /// <summary>The view form's alias name, the first sort key.</summary>
        public string FormName { get; private set; }

        /// <summary>The form name as shown (its menu name).</summary>
        public string ViewFormName { get; set; }

        public uint ViewFormNumber { get; set; }

        public uint EntityNumber { get; set; }

        public int SheetNum { get; set; }

        public int SheetNumber
        {
            get { return SheetNum; }
        }

        public string BoxNum { get; set; }

        public string BoxNumber
        {
            get { return BoxNum; }
        }

        public string Description { get; set; }

        public string FxControlName { get; set; }

        public object Value { get; set; }

        public void SetFormName(string formName)
        {
            FormName = formName;
        }
    }

    public class EstimateReportDataCollection : ReportDataCollection<EstimateReportData>
    {
    }

    /// <summary>Orders estimates by form name, entity, sheet and box.</summary>
    public class EstimatesComparer : IComparer<EstimateReportData>
    {
        public int Compare(EstimateReportData x, EstimateReportData y)
        {
            int result = string.Compare(x.FormName, y.FormName, StringComparison.OrdinalIgnoreCase);
            if (result == 0)
            {
                result = x.EntityNumber.CompareTo(y.EntityNumber);
            }

            if (result == 0)
            {
                result = x.SheetNumber.CompareTo(y.SheetNumber);
            }

            return result != 0 ? result : BoxNumberOrder.Compare(x.BoxNumber, y.BoxNumber);
        }
    }
}
