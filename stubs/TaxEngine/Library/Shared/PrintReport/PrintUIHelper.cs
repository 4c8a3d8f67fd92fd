// Stands in for the product's tax engine: formatting of annotated field values for the printed reports.
using System;
using System.Globalization;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework;
using MELRILIX.Tax.UI.Shared.Entities;

namespace MELRILIX.Tax.Library.Shared.PrintReport
{
    public static class PrintUIHelper
    {
        /// <summary>
        /// The value of a date field as MM/dd/yyyy (entered as yyyy-MM-dd or MM/dd/yyyy); a blank or
        /// unreadable value is returned as it is.
        /// </summary>
        public static string FormatDateField(IOverrideReportEntry entry, ReportItem reportItem)
        {
            string value = entry.Value == null ? string.Empty : entry.Value.ToString().Trim();
            DateTime date;
            if (MELRILIX.Tax.Library.ServerRuntime.FieldValues.TryParseDate(value, out date))
            {
                return date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            }

            return value;
        }
    }
}
