// Stands in for the product's tax UI entities: the reverse map from an annotated field to where it is shown.
using System.Globalization;
using System.Linq;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework;
using MELRILIX.Tax.UI.Shared.Entities;

namespace MELRILIX.Tax.UI.Entities.FormDef
{
    public class ReverseMapHelper
    {
        private readonly TaxSystemInfo _catalog;

        public ReverseMapHelper(IReturn taxReturn)
        {
            _catalog = (TaxSystemInfo)taxReturn.GetTaxSystem().TaxSystemInfo;
        }

        public ReportItem GetInterviewReportFieldInfo(IEstimateReportEntry entry)
        {
            return InterviewItem(entry);
        }

        public ReportItem GetInterviewReportFieldInfo(IOverrideReportEntry entry)
        {
            return InterviewItem(entry);
        }

        /// <summary>The field of a worksheet section; null when the worksheet is not in the catalog.</summary>
        public ReportItem GetWSReportItem(int worksheetNumber, int sectionNumber, uint occurrenceParent, uint occurrence, int typeCodedIndex, uint formNumber, int sectionInstance, int sectionOrder)
        {
            return WorksheetItem(worksheetNumber, sectionOrder, typeCodedIndex, 0);
        }

        /// <summary>The field of a child section, looked up on the target worksheet at the given row.</summary>
        public ReportItem GetWSDetailReportItem(int worksheetNumberParent, int worksheetNumberTarget, int sectionNumber, uint occurrenceParent, uint occurrenceChild, uint occurrence,
            int typeCodedIndex, uint formNumber, int childSectionOrder, int sectionOrder, int sectionInstance, ushort alternateWorksheet, int rowNumber, int parentSectionInstance)
        {
            int worksheet = alternateWorksheet != 0 ? alternateWorksheet : worksheetNumberTarget;
            return WorksheetItem(worksheet, childSectionOrder, typeCodedIndex, rowNumber);
        }

        /// <summary>The view form and box of the entry's field; null when the form is not in the catalog.</summary>
        private ReportItem InterviewItem(IAnnotationReportEntry entry)
        {
            CatalogForm form = _catalog.FindForm(entry.InterviewFieldInfo.ViewFormNumber);
            if (form == null)
            {
                return null;
            }

            CatalogField field = form.FindField(entry.InterviewFieldInfo.FieldIndex);
            return new ReportItem
            {
                ViewFormNumber = form.Number,
                ViewFormName = form.Name,
                MenuName = form.MenuName,
                ViewFormSheet = entry.InterviewFieldInfo.ViewFormSheet,
                Unit = form.Unit,
                BoxNumber = field == null ? string.Empty : "Box " + field.Box.ToString(CultureInfo.InvariantCulture),
                ControlName = field == null ? string.Empty : field.Name,
                FieldName = field == null ? string.Empty : field.Caption,
                IsDateField = field != null && field.DataType == DataType.Date
            };
        }

        private ReportItem WorksheetItem(int worksheetNumber, int sectionOrder, int typeCodedIndex, int row)
        {
            CatalogWorksheet worksheet = _catalog.FindWorksheet(worksheetNumber);
            if (worksheet == null)
            {
                return null;
            }

            CatalogWorksheetField field = worksheet.Fields.FirstOrDefault(f => f.TypeCodedIndex == typeCodedIndex);
            return new ReportItem
            {
                MenuName = worksheet.Description,
                Unit = worksheet.Unit,
                SectionName = sectionOrder >= 0 && sectionOrder < worksheet.Sections.Count ? worksheet.Sections[sectionOrder].Description : string.Empty,
                FieldName = field == null ? string.Empty : field.Description,
                Row = row > 0 ? row : (field == null ? 0 : field.Row),
                Column = field == null ? 0 : field.Column
            };
        }
    }
}
