using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// Orders statement infos by one of their properties (the collation uses StartStatementNumber),
    /// lowest first. Equal values fall back to form number, entity and sheet, so two lists holding
    /// the same statements come out in the same order and can be compared element by element.
    /// </summary>
    public class StatementInfoComparer : IComparer<StatementInfo>
    {
        private readonly PropertyInfo _property;

        public StatementInfoComparer(PropertyInfo property)
        {
            _property = property;
        }

        public int Compare(StatementInfo x, StatementInfo y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }

            if (x == null || y == null)
            {
                return x == null ? -1 : 1;
            }

            int result = Comparer.Default.Compare(_property.GetValue(x, null), _property.GetValue(y, null));
            if (result == 0)
            {
                result = x.FormNumber.CompareTo(y.FormNumber);
            }

            if (result == 0)
            {
                result = x.Entity.CompareTo(y.Entity);
            }

            return result != 0 ? result : x.Sheet.CompareTo(y.Sheet);
        }
    }
}
