using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MELRILIX.Tax.Library.ServerRuntime.View;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.ViewMeta;
using MELRILIX.Tax.UI.Entities.FormDef;
using MELRILIX.Tax.UI.ViewBinder.Interview;

namespace MELRILIX.Print.PrintTaxIntegration
{
    /// <summary>
    /// Reads the current sheet of a form's view binder for print: the properties of every field
    /// with its value formatted for print, and the fields entered on the sheet itself. The binder
    /// stays the caller's; disposing the helper leaves it open.
    /// </summary>
    public class PrintViewBinderHelper : IDisposable
    {
        private InterviewBinder m_interviewBinder;

        public PrintViewBinderHelper(IViewBinder2 viewBinder, IReturn taxReturn)
        {
            m_interviewBinder = new InterviewBinder(taxReturn.GetTaxSystem(), taxReturn, viewBinder);
        }

        /// <summary>Every field of the form on the current sheet, in field order.</summary>
        /// <param name="unitCode">The unit being listed; a form's fields are the same in every unit.</param>
        public FieldProperties[] GetFieldProperties(string unitCode)
        {
            return m_interviewBinder.FieldProperties;
        }

        /// <summary>
        /// The fields with a value on the current sheet, in field order. Fields that show rows of a
        /// linked form are left out: their values are entered on that form.
        /// </summary>
        public List<FormFieldInfo> GetViewBinderKeyedFieldInfo(IViewBinder2 viewBinder)
        {
            FieldProperties[] properties = m_interviewBinder.FieldProperties;
            Dictionary<int, BinderFieldMeta> fields = viewBinder.GetViewMeta().BinderFields.ToDictionary(f => f.Index);
            var keyed = new List<FormFieldInfo>();
            for (int i = 0; i < properties.Length; i++)
            {
                BinderFieldMeta field;
                if (string.IsNullOrWhiteSpace(properties[i].Value) || !fields.TryGetValue(properties[i].FieldNumber, out field) || field.LinkCollection >= 0)
                {
                    continue;
                }

                keyed.Add(new FormFieldInfo
                {
                    CellName = field.BoxNumber.ToString(CultureInfo.InvariantCulture),
                    FieldIndex = i,
                    FieldType = properties[i].DataType,
                    FieldValue = properties[i].Value,
                    FxDecimal = properties[i].DataType == DataType.Float ? 2 : 0
                });
            }

            return keyed;
        }

        public void Dispose()
        {
            m_interviewBinder = null;
        }
    }
}
