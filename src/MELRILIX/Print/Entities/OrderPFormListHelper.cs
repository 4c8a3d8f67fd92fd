using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// Keeps a copy type's print order of the return's forms whole when the collation puts a new
    /// form (a statement form) into it at the order number the form already holds.
    /// </summary>
    public static class OrderPFormListHelper
    {
        /// <summary>
        /// With <paramref name="makeRoom"/>, every other print form of <paramref name="printForms"/>
        /// whose order for <paramref name="copyType"/> is at or after <paramref name="newForm"/>'s
        /// moves one place back, so no two forms share an order; forms left out of the copy
        /// (order 0) stay out. The list is then sorted by that order.
        /// </summary>
        public static void ReorderMainPrintFormList(PrintForm newForm, CopyTypeOptions copyType, List<IPrintForm> printForms, bool makeRoom)
        {
            if (newForm == null || printForms == null)
            {
                return;
            }

            PropertyInfo orderProperty = typeof(PrintForm).GetProperty(PrintFormHelper.GetCopyTypeOrder(copyType));
            int newOrder = Order(orderProperty, newForm);
            if (makeRoom && newOrder > 0)
            {
                foreach (IPrintForm item in printForms)
                {
                    PrintForm form = item as PrintForm;
                    if (form != null && !ReferenceEquals(form, newForm) && Order(orderProperty, form) >= newOrder)
                    {
                        orderProperty.SetValue(form, Order(orderProperty, form) + 1, null);
                    }
                }
            }

            PrintFormHelper.SortPrintableForms(printForms, orderProperty);
        }

        private static int Order(PropertyInfo orderProperty, PrintForm form)
        {
            return Convert.ToInt32(orderProperty.GetValue(form, null), CultureInfo.InvariantCulture);
        }
    }
}
