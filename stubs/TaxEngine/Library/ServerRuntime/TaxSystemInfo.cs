// Stands in for the product's tax engine: the description of a tax system and the metadata services it names.
using System;
using System.Collections.Generic;
using System.Linq;
using MELRILIX.Tax.Library.ServerRuntime.View;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.ViewMeta;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    /// <summary>
    /// Serves the alias map, view meta, field meta and view binders from the form catalog, and the
    /// form metadata (XAML) from a folder.
    /// </summary>
    public class TaxSystemInfo : ITaxSystemInfo, IAliasFormNumberMapper, IViewMetaProvider, IFieldMetaManager, IViewBinderProvider
    {
        private readonly IFormMetaAccess _formMeta;

        public TaxSystemInfo(int year, string country, string shortCode, IFormMetaAccess formMeta)
        {
            Year = year;
            Country = country;
            ShortCode = shortCode;
            _formMeta = formMeta;
            Forms = new List<CatalogForm>();
            Worksheets = new List<CatalogWorksheet>();
            DiagTexts = new List<CatalogDiagText>();
        }

        public int Year { get; private set; }

        public string Country { get; private set; }

        public string ShortCode { get; private set; }

        public List<CatalogForm> Forms { get; private set; }

        public List<CatalogWorksheet> Worksheets { get; private set; }

        public List<CatalogDiagText> DiagTexts { get; private set; }

        public object GetNamedProperty(string name)
        {
            switch (name)
            {
                case "FormMeta":
                    return _formMeta;
                case "AliasMap":
                case "ViewMeta":
                case "FieldMeta":
                case "ViewBinder":
                    return this;
                default:
                    return null;
            }
        }

        public CatalogForm FindForm(ushort formNumber)
        {
            return Forms.FirstOrDefault(f => f.Number == formNumber);
        }

        public CatalogForm FindForm(string formName)
        {
            return Forms.FirstOrDefault(f => string.Equals(f.Name, formName, StringComparison.OrdinalIgnoreCase));
        }

        public CatalogWorksheet FindWorksheet(int worksheetNumber)
        {
            return Worksheets.FirstOrDefault(w => w.Number == worksheetNumber);
        }

        public string GetFormName(ushort formNumber)
        {
            CatalogForm form = FindForm(formNumber);
            return form == null ? null : form.Name;
        }

        public ushort GetFormNumber(string formName)
        {
            CatalogForm form = FindForm(formName);
            return form == null ? (ushort)0 : form.Number;
        }

        public IViewMeta GetViewMeta(string formName)
        {
            CatalogForm form = FindForm(formName);
            return form == null ? null : new FormViewMeta(form);
        }

        public IFieldMeta GetFieldMeta(ushort formNumber)
        {
            CatalogForm form = FindForm(formNumber);
            return form == null ? null : new FormFieldMeta(form);
        }

        public IViewBinder2 GetViewBinder(string formName, IReturn taxReturn)
        {
            CatalogForm form = FindForm(formName);
            return form == null ? null : new FormViewBinder(this, form, (Return)taxReturn);
        }
    }

    /// <summary>The view meta of one catalog form.</summary>
    public class FormViewMeta : IViewMeta
    {
        public FormViewMeta(CatalogForm form)
        {
            BinderFields = form.Fields.Select(f => new BinderFieldMeta
            {
                Index = f.Index,
                BoxNumber = f.Box,
                TypeCodedIndex = f.TypeCodedIndex,
                LinkCollection = f.LinkCollection
            }).ToArray();
            LinkCollections = form.LinkCollections.OrderBy(c => c.Index).Select(c => new LinkCollectionMeta
            {
                Form = new LinkFormMeta { Name = c.Form },
                PageSize = c.PageSize,
                _dsetLetter = c.DataSetLetter,
                _overflowFormName = c.OverflowForm
            }).ToArray();
            FxType = form.FxType;
            AttachMode = form.AttachMode;
        }

        public BinderFieldMeta[] BinderFields { get; private set; }

        public LinkCollectionMeta[] LinkCollections { get; private set; }

        public byte FxType { get; private set; }

        public string AttachMode { get; private set; }
    }

    /// <summary>The field meta of one catalog form.</summary>
    public class FormFieldMeta : IFieldMeta
    {
        private readonly CatalogForm _form;

        public FormFieldMeta(CatalogForm form)
        {
            _form = form;
        }

        public ushort GetFieldTypeCodedIndex(ushort fieldOffset, bool isString)
        {
            CatalogField field = _form.Fields.FirstOrDefault(f => f.Offset == fieldOffset && f.IsString == isString);
            return field == null ? (ushort)0 : field.TypeCodedIndex;
        }
    }
}
