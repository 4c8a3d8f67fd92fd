using System;
using System.Collections.Generic;
using System.Linq;
using MELRILIX.Tax.Library.ServerRuntime.View;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.ViewMeta;

namespace MELRILIX.Print.Core
{
    /// <summary>
    /// Opens view binders on a return's forms (through the tax system's "ViewBinder" provider) and
    /// answers questions about a form's data. Binders the helper keeps are disposed with it;
    /// binders it hands over are the caller's.
    /// </summary>
    public class FormHelper : IDisposable
    {
        /// <summary>Named property of the tax system that provides view binders.</summary>
        public const string ViewBinderProviderProperty = "ViewBinder";

        private readonly IReturn _taxReturn;
        private readonly Dictionary<string, IViewBinder2> _keptBinders = new Dictionary<string, IViewBinder2>(StringComparer.OrdinalIgnoreCase);

        public FormHelper(IReturn taxReturn)
        {
            _taxReturn = taxReturn;
        }

        /// <summary>
        /// A binder on the form; null when the tax system has no form of that name. With
        /// <paramref name="keep"/> the helper keeps one binder per form, reuses it and disposes it
        /// with itself; otherwise a new binder is returned for the caller to dispose.
        /// </summary>
        public IViewBinder2 GetFormViewBinder(string formName, bool keep)
        {
            if (!keep)
            {
                return CreateBinder(formName);
            }

            IViewBinder2 binder;
            if (!_keptBinders.TryGetValue(formName, out binder))
            {
                binder = CreateBinder(formName);
                if (binder != null)
                {
                    _keptBinders.Add(formName, binder);
                }
            }

            return binder;
        }

        /// <summary>A binder the helper keeps (see <see cref="GetFormViewBinder(string, bool)"/>).</summary>
        public IViewBinder2 GetFormViewBinder(string formName)
        {
            return GetFormViewBinder(formName, true);
        }

        /// <summary>A kept binder used only to check the form's data; null when the name is not a data form.</summary>
        public IViewBinder2 GetLiteViewBinder(string formName)
        {
            return GetFormViewBinder(formName, true);
        }

        /// <summary>True when any entity of the form has data to print. Leaves the binder on the last entity checked.</summary>
        public bool FormHasData(IViewBinder2 viewBinder)
        {
            foreach (uint entity in viewBinder.GetEntities())
            {
                viewBinder.SetCurrent(entity, 0);
                if (viewBinder.HasDataForPrint())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when every flag byte of the entity's sheet is set. The flag bytes are the form's
        /// fields that print in no box (box number 0); a form without them has none set.
        /// </summary>
        public bool GetFlagByteSetForAForm(IViewBinder2 viewBinder, uint entity, int sheet)
        {
            IViewMeta viewMeta = viewBinder.GetViewMeta();
            if (viewMeta == null || viewMeta.BinderFields == null)
            {
                return false;
            }

            List<short> flagFields = viewMeta.BinderFields.Where(field => field.BoxNumber == 0).Select(field => (short)field.Index).ToList();
            if (flagFields.Count == 0)
            {
                return false;
            }

            viewBinder.SetCurrent(entity, sheet);
            return flagFields.All(field => viewBinder.HasData(new List<short> { field }));
        }

        /// <summary>
        /// True when the entity sequence of a form is a letter (A-Z), which groups the entities of
        /// several forms for statement numbering.
        /// </summary>
        public static bool IsEntitySequenceLetterType(string entityGroupSequence)
        {
            return !string.IsNullOrWhiteSpace(entityGroupSequence) && entityGroupSequence.Trim().All(char.IsLetter);
        }

        public void Dispose()
        {
            foreach (IViewBinder2 binder in _keptBinders.Values)
            {
                binder.Dispose();
            }

            _keptBinders.Clear();
        }

        private IViewBinder2 CreateBinder(string formName)
        {
            IViewBinderProvider provider = _taxReturn.GetTaxSystem().TaxSystemInfo.GetNamedProperty(ViewBinderProviderProperty) as IViewBinderProvider;
            return provider == null ? null : provider.GetViewBinder(formName, _taxReturn);
        }
    }
}
