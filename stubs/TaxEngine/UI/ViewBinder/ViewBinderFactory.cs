// Stands in for the product's tax UI: the view binder factory, which creates and caches binders per return.
using System;
using System.Collections.Generic;
using MELRILIX.Tax.Library.ServerRuntime.View;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.ViewBinder.Interview;

namespace MELRILIX.Tax.UI.ViewBinder
{
    public enum VBConsumerType
    {
        Printing
    }

    public class ViewBinderFactory
    {
        private static readonly ViewBinderFactory TheInstance = new ViewBinderFactory();

        private readonly Dictionary<IReturn, Dictionary<string, InterviewBinder>> _cache = new Dictionary<IReturn, Dictionary<string, InterviewBinder>>();

        public enum ViewBinderType
        {
            Interview
        }

        public static ViewBinderFactory Instance
        {
            get { return TheInstance; }
        }

        /// <summary>
        /// The return's binder of the form in the unit, created on first use and cached until
        /// Remove; null when the tax system has no form of that name.
        /// </summary>
        public object Create(ViewBinderType binderType, ITaxSystem taxSystem, IReturn taxReturn, string formName, bool readOnly, int instanceId, string unitCode, VBConsumerType consumer)
        {
            lock (_cache)
            {
                Dictionary<string, InterviewBinder> binders;
                if (!_cache.TryGetValue(taxReturn, out binders))
                {
                    binders = new Dictionary<string, InterviewBinder>(StringComparer.OrdinalIgnoreCase);
                    _cache[taxReturn] = binders;
                }

                string key = unitCode + "|" + formName;
                InterviewBinder binder;
                if (!binders.TryGetValue(key, out binder))
                {
                    IViewBinder2 viewBinder = ((IViewBinderProvider)taxSystem.TaxSystemInfo.GetNamedProperty("ViewBinder")).GetViewBinder(formName, taxReturn);
                    if (viewBinder == null)
                    {
                        return null;
                    }

                    binder = new InterviewBinder(taxSystem, taxReturn, viewBinder);
                    binders[key] = binder;
                }

                return binder;
            }
        }

        /// <summary>Drops (and disposes) the binders cached for the return.</summary>
        public void Remove(IReturn taxReturn)
        {
            lock (_cache)
            {
                Dictionary<string, InterviewBinder> binders;
                if (_cache.TryGetValue(taxReturn, out binders))
                {
                    foreach (InterviewBinder binder in binders.Values)
                    {
                        binder.Dispose();
                    }

                    _cache.Remove(taxReturn);
                }
            }
        }
    }
}
