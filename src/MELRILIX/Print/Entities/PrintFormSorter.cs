using System.Collections.Generic;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// Orders print forms by form number, then unit code, entity and sheet, so every occurrence of
    /// a form stands together and the statement extraction and the page extraction can hand one
    /// form's occurrences to one task. Forms without a number (reports, letters) go first, by name.
    /// </summary>
    public class PrintFormSorter : IComparer<IPrintForm>
    {
        public int Compare(IPrintForm x, IPrintForm y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }

            if (x == null || y == null)
            {
                return x == null ? -1 : 1;
            }

            int result = x.FormNumber.CompareTo(y.FormNumber);
            if (result == 0)
            {
                result = string.CompareOrdinal(x.UnitCode, y.UnitCode);
            }

            if (result == 0)
            {
                result = x.CurrentEntity.CompareTo(y.CurrentEntity);
            }

            if (result == 0)
            {
                result = x.CurrentSheet.CompareTo(y.CurrentSheet);
            }

            return result != 0 ? result : string.CompareOrdinal(x.Name, y.Name);
        }
    }
}
