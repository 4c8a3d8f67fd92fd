using System.Collections.Generic;
using MELRILIX.Print.Core;
using MELRILIX.Tax.Library.ServerRuntime.View;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.ViewMeta;

namespace MELRILIX.Print.Entities
{
    /// <summary>Reads the return's billing form for the client invoice, statement and memo bill.</summary>
    public static class BillingHelper
    {
        /// <summary>The customer master form, which holds the billing fields.</summary>
        public const string BillingFormName = "CUSTMAST";

        /// <summary>The billing form's field values (its first entity); null when the return has no billing form data.</summary>
        public static BillingFormData GetBillingInformation(IReturn taxReturn)
        {
            using (var formHelper = new FormHelper(taxReturn))
            {
                IViewBinder2 binder = formHelper.GetFormViewBinder(BillingFormName, true);
                if (binder == null || binder.GetEntities().Length == 0)
                {
                    return null;
                }

                binder.SetCurrent(binder.GetEntities()[0], 0);
                var values = new Dictionary<int, string>();
                foreach (BinderFieldMeta field in binder.GetViewMeta().BinderFields)
                {
                    object value = binder.GetValue(field.Index);
                    values[field.Index] = value == null ? string.Empty : value.ToString();
                }

                return new BillingFormData(values);
            }
        }
    }
}
