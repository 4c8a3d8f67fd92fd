// Stands in for the product's tax UI: the interview binder, which binds one form's formatted values for display and print.
using System;
using System.Collections.Generic;
using System.Linq;
using MELRILIX.Tax.Library.Rating;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.ServerRuntime.View;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework;
using MELRILIX.Tax.UI.Entities.FormDef;

namespace MELRILIX.Tax.UI.ViewBinder.Interview
{
    /// <summary>
    /// Wraps a form's view binder. FieldProperties holds every field of the form with its value
    /// formatted for print and its tick mark on the current entity and sheet; moving with SetCurrentEntity or
    /// SetCurrentSheet refreshes it, the NoRefresh variants leave it until EnabledFormattedDataSet.
    /// </summary>
    public class InterviewBinder : IDisposable
    {
        private readonly FormViewBinder _binder;
        private readonly SystemVariable _sysVars;
        private readonly AnnotationReport<ITickMarkReportEntry> _tickMarks;
        private FieldProperties[] _fieldProperties;

        public InterviewBinder(ITaxSystem taxSystem, IReturn taxReturn, IViewBinder2 viewBinder)
        {
            _binder = (FormViewBinder)viewBinder;
            _sysVars = taxReturn.SysVars;
            _tickMarks = taxReturn.AnnotationReportManager.TickMarkReport;
            FormInfo = new InterviewFormInfo
            {
                NoPrintPages = new List<byte>(_binder.Form.NoPrintPages),
                WatermarkVoucher = _binder.Form.WatermarkVoucher
            };
        }

        public InterviewBinder(ITaxSystem taxSystem, IReturn taxReturn, string formName)
            : this(taxSystem, taxReturn, ((IViewBinderProvider)taxSystem.TaxSystemInfo.GetNamedProperty("ViewBinder")).GetViewBinder(formName, taxReturn))
        {
        }

        /// <summary>The typed value of the field on the current sheet.</summary>
        public object this[int fieldNumber]
        {
            get { return _binder.GetValue(fieldNumber); }
        }

        public IViewBinder2 ViewBinder
        {
            get { return _binder; }
        }

        public InterviewFormInfo FormInfo { get; private set; }

        public FieldProperties[] FieldProperties
        {
            get
            {
                if (_fieldProperties == null)
                {
                    EnabledFormattedDataSet();
                }

                return _fieldProperties;
            }
        }

        public void EnabledFormattedDataSet()
        {
            _fieldProperties = _binder.Form.Fields.Select(f => new FieldProperties
            {
                FieldNumber = f.Index,
                FieldName = f.Name,
                DataType = f.DataType,
                HashTotal = f.HashTotal,
                Value = FieldValues.Format(f, _binder.GetRawValue(f), _sysVars),
                TickMark = _tickMarks.Items.Any(t => t.InterviewFieldInfo.ViewFormNumber == _binder.Form.Number && t.InterviewFieldInfo.FieldIndex == f.Index
                    && t.InterviewFieldInfo.EntityOccuranceNumber == _binder.GetCurrentEntity() && t.InterviewFieldInfo.ViewFormSheet == _binder.GetCurrentSheet())
            }).ToArray();
        }

        public void EnabledFormattedDataSetForEntity(uint entity)
        {
            SetCurrentEntityWithNoRefresh(entity);
            EnabledFormattedDataSet();
        }

        public void SetCurrentEntity(uint entity)
        {
            SetCurrentEntityWithNoRefresh(entity);
            _fieldProperties = null;
        }

        /// <summary>Moves to the entity's first sheet.</summary>
        public void SetCurrentEntityWithNoRefresh(uint entity)
        {
            _binder.SetCurrent(entity, 0);
        }

        public void SetCurrentSheet(int sheet)
        {
            SetCurrentSheetWithNoRefresh(sheet);
            _fieldProperties = null;
        }

        public void SetCurrentSheetWithNoRefresh(int sheet)
        {
            _binder.SetCurrent(_binder.GetCurrentEntity(), sheet);
        }

        public bool IsFirstSheetForCurrentEntity()
        {
            return _binder.IsFirstSheetOfCurrentEntity;
        }

        /// <summary>True when the field's value belongs to the entity's home form rather than to the sheet.</summary>
        public bool IsLinkedFormHomeForm(int fieldNumber)
        {
            CatalogField field = _binder.Form.FindField(fieldNumber);
            return field != null && field.Home;
        }

        /// <summary>The entity's position (1-based) among the form's entities, as the entity panel numbers them.</summary>
        public uint GetEntityPanelPrintFormEntityNumber(uint entity)
        {
            int position = Array.IndexOf(_binder.GetEntities(), entity);
            return position < 0 ? entity : (uint)(position + 1);
        }

        public void Dispose()
        {
            _binder.Dispose();
        }
    }

    public class InterviewFormInfo
    {
        /// <summary>Zero-based indexes of layout pages that do not print.</summary>
        public List<byte> NoPrintPages { get; set; }

        public bool WatermarkVoucher { get; set; }
    }
}
