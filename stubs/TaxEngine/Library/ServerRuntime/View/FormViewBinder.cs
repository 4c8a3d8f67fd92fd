// Stands in for the product's tax engine: the view binder of one form over the loaded return's form occurrences.
using System;
using System.Collections.Generic;
using System.Linq;
using MELRILIX.Tax.Library.ViewMeta;
using MELRILIX.Tax.UI.Entities.FormDef;

namespace MELRILIX.Tax.Library.ServerRuntime.View
{
    /// <summary>
    /// Reads the values entered for one form. A field of a link collection shows a row of the
    /// linked form: row r on sheet s is occurrence (s - 1) * page size + r of the linked form among
    /// those listed under the current entity.
    /// </summary>
    public class FormViewBinder : IViewBinder2
    {
        private readonly TaxSystemInfo _taxSystem;
        private readonly int _overflowSheetCount;
        private readonly int _firstOverflowSheet;
        private uint _entity;
        private int _sheet;
        private IViewMeta _viewMeta;

        public FormViewBinder(TaxSystemInfo taxSystem, CatalogForm form, Return taxReturn)
            : this(taxSystem, form, taxReturn, FirstOverflowType(form), 0, 0)
        {
        }

        private FormViewBinder(TaxSystemInfo taxSystem, CatalogForm form, Return taxReturn, OverflowType overflowType, int overflowSheetCount, int firstOverflowSheet)
        {
            _taxSystem = taxSystem;
            Form = form;
            TaxReturn = taxReturn;
            OverflowType = overflowType;
            _overflowSheetCount = overflowSheetCount;
            _firstOverflowSheet = firstOverflowSheet;
            uint[] entities = GetEntities();
            SetCurrent(entities.Length > 0 ? entities[0] : 1, 0);
        }

        public CatalogForm Form { get; private set; }

        private Return TaxReturn { get; set; }

        public string FormName
        {
            get { return Form.Name; }
        }

        public OverflowType OverflowType { get; private set; }

        public uint[] GetEntities()
        {
            return Instances().Select(i => i.Entity).Distinct().OrderBy(e => e).ToArray();
        }

        public void SetCurrent(uint entity, int sheet)
        {
            _entity = entity;
            _sheet = sheet > 0 ? sheet : FirstSheetOf(entity);
        }

        public uint GetCurrentEntity()
        {
            return _entity;
        }

        public int GetCurrentSheet()
        {
            return _sheet;
        }

        public int[] GetSheetsForCurrentEntity()
        {
            if (_overflowSheetCount > 0)
            {
                return Enumerable.Range(_firstOverflowSheet, _overflowSheetCount).ToArray();
            }

            return SheetsOf(_entity);
        }

        public bool IsFirstSheetOfCurrentEntity
        {
            get { return _sheet == FirstSheetOf(_entity); }
        }

        public object GetValue(int fieldIndex)
        {
            CatalogField field = Form.FindField(fieldIndex);
            return field == null ? null : FieldValues.ToTyped(field, GetRawValue(field));
        }

        /// <summary>The value as entered for the current entity and sheet; empty when there is none.</summary>
        public string GetRawValue(CatalogField field)
        {
            string value = null;
            if (field.LinkCollection >= 0)
            {
                FormInstance linked = LinkedInstance(field);
                if (linked != null)
                {
                    linked.Values.TryGetValue(field.LinkField ?? field.Name, out value);
                }
            }
            else
            {
                FormInstance instance = Instances().FirstOrDefault(i => i.Entity == _entity && i.Sheet == _sheet);
                if (instance != null)
                {
                    instance.Values.TryGetValue(field.Name, out value);
                }

                if (string.IsNullOrEmpty(value) && field.Home)
                {
                    FormInstance home = Instances().FirstOrDefault(i => i.Entity == _entity && i.Sheet == FirstSheetOf(_entity));
                    if (home != null)
                    {
                        home.Values.TryGetValue(field.Name, out value);
                    }
                }
            }

            return value ?? string.Empty;
        }

        public bool HasData(List<short> fieldIndexes)
        {
            List<CatalogField> fields = fieldIndexes.Select(i => Form.FindField(i)).Where(f => f != null).ToList();
            return Instances().Any(i => fields.Any(f => HasValue(i, f.Name)));
        }

        public bool HasDataForPrint()
        {
            return Instances().Any(i => i.Values.Values.Any(v => !string.IsNullOrWhiteSpace(v)));
        }

        public IViewMeta GetViewMeta()
        {
            if (_viewMeta == null)
            {
                _viewMeta = _taxSystem.GetViewMeta(Form.Name);
            }

            return _viewMeta;
        }

        public void ClearViewMeta()
        {
            _viewMeta = null;
        }

        public object GetHomeForm()
        {
            var home = new Form { FormName = Form.Name, Occurrence = _entity };
            if (!string.IsNullOrEmpty(Form.AttachedTo))
            {
                FormInstance instance = Instances().FirstOrDefault(i => i.Entity == _entity);
                home.AttachedTo = new Form { FormName = Form.AttachedTo, Occurrence = instance == null ? 1 : instance.AttachOccurrence };
            }

            return home;
        }

        public uint GetLinkFormOcc(int fieldIndex)
        {
            CatalogField field = Form.FindField(fieldIndex);
            if (field == null || field.LinkCollection < 0)
            {
                return 0;
            }

            CatalogLinkCollection collection = Form.LinkCollections.First(c => c.Index == field.LinkCollection);
            int occurrence = (_sheet - 1) * collection.PageSize + field.Row;
            return occurrence <= GetOccCountWithVirtuals(collection.Index) ? (uint)occurrence : 0;
        }

        public int GetOccCountWithVirtuals(int linkCollectionIndex)
        {
            CatalogLinkCollection collection = Form.LinkCollections.FirstOrDefault(c => c.Index == linkCollectionIndex);
            return collection == null ? 0 : LinkedEntities(collection).Count;
        }

        public void ApplyWrapDown(uint entity)
        {
            SetCurrent(entity, 0);
        }

        public IViewBinder2 DoesCurrentEntityOverflow()
        {
            foreach (CatalogLinkCollection collection in Form.LinkCollections.Where(c => !string.IsNullOrEmpty(c.OverflowForm)))
            {
                int rows = LinkedEntities(collection).Count;
                CatalogForm overflowForm = _taxSystem.FindForm(collection.OverflowForm);
                if (rows <= collection.PageSize || overflowForm == null)
                {
                    continue;
                }

                // The overflow form's pages hold as many rows as its own collection of the same data set.
                CatalogLinkCollection overflowCollection = overflowForm.LinkCollections.FirstOrDefault(c => string.Equals(c.DataSetLetter, collection.DataSetLetter, StringComparison.OrdinalIgnoreCase));
                int pageSize = overflowCollection == null ? collection.PageSize : overflowCollection.PageSize;
                int sheets = (rows - collection.PageSize + pageSize - 1) / pageSize;
                // Overflow within the same form continues after its first sheet.
                int firstSheet = overflowForm == Form ? 2 : 1;
                var binder = new FormViewBinder(_taxSystem, overflowForm, TaxReturn, collection.OverflowType, sheets, firstSheet);
                binder.SetCurrent(_entity, firstSheet);
                return binder;
            }

            return null;
        }

        public void Dispose()
        {
            _viewMeta = null;
        }

        private IEnumerable<FormInstance> Instances()
        {
            return TaxReturn.Instances.Where(i => string.Equals(i.FormName, Form.Name, StringComparison.OrdinalIgnoreCase));
        }

        private int[] SheetsOf(uint entity)
        {
            return Instances().Where(i => i.Entity == entity).Select(i => i.Sheet).Distinct().OrderBy(s => s).ToArray();
        }

        private int FirstSheetOf(uint entity)
        {
            int[] sheets = SheetsOf(entity);
            return sheets.Length > 0 ? sheets[0] : 1;
        }

        /// <summary>Entities of the linked form listed under the current entity, in order.</summary>
        private List<uint> LinkedEntities(CatalogLinkCollection collection)
        {
            return TaxReturn.Instances
                .Where(i => string.Equals(i.FormName, collection.Form, StringComparison.OrdinalIgnoreCase) && i.ParentEntity == _entity)
                .Select(i => i.Entity).Distinct().OrderBy(e => e).ToList();
        }

        private FormInstance LinkedInstance(CatalogField field)
        {
            uint occurrence = GetLinkFormOcc(field.Index);
            if (occurrence == 0)
            {
                return null;
            }

            CatalogLinkCollection collection = Form.LinkCollections.First(c => c.Index == field.LinkCollection);
            uint entity = LinkedEntities(collection)[(int)occurrence - 1];
            return TaxReturn.Instances.FirstOrDefault(i => string.Equals(i.FormName, collection.Form, StringComparison.OrdinalIgnoreCase) && i.Entity == entity);
        }

        private static bool HasValue(FormInstance instance, string fieldName)
        {
            string value;
            return instance.Values.TryGetValue(fieldName, out value) && !string.IsNullOrWhiteSpace(value);
        }

        private static OverflowType FirstOverflowType(CatalogForm form)
        {
            CatalogLinkCollection collection = form.LinkCollections.FirstOrDefault(c => !string.IsNullOrEmpty(c.OverflowForm));
            return collection == null ? OverflowType.EXTERNAL_OVERFLOW : collection.OverflowType;
        }
    }
}
