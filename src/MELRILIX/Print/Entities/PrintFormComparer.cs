using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// Orders print forms by one copy type's order property (e.g. AccountantCopyOrderNumber),
    /// lowest first, so forms left out of the copy (order 0) come before all others and the form
    /// with the highest order is last. Equal orders fall back to form number, unit code and
    /// statement number, so a sort gives the same list every time.
    /// </summary>
    public class PrintFormComparer : IComparer<PrintForm>
    {
        private readonly PropertyInfo _orderProperty;

        public PrintFormComparer(PropertyInfo orderProperty)
        {
            _orderProperty = orderProperty;
        }

        public int Compare(PrintForm x, PrintForm y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }

            if (x == null || y == null)
            {
                return x == null ? -1 : 1;
            }

            int result = Order(x).CompareTo(Order(y));
            if (result == 0)
            {
                result = x.FormNumber.CompareTo(y.FormNumber);
            }

            if (result == 0)
            {
                result = string.CompareOrdinal(x.UnitCode, y.UnitCode);
            }

            return result != 0 ? result : x.StatementNumber.CompareTo(y.StatementNumber);
        }

        private int Order(PrintForm form)
        {
            return Convert.ToInt32(_orderProperty.GetValue(form, null), CultureInfo.InvariantCulture);
        }
    }
}
