// Stands in for the product's tax UI entities: the sortable row collections of the annotation reports and their sort direction.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELRILIX.Tax.UI.Shared.Entities
{
    public enum SortOrder
    {
        Ascending,
        Descending
    }

    /// <summary>Report rows; Sort orders them with the comparer, reversed when SortingOrder is Descending.</summary>
    public class ReportDataCollection<T>
    {
        private readonly List<T> _items = new List<T>();

        /// <summary>The type of the rows the collection sorts.</summary>
        public Type SortObjectType { get; set; }

        public SortOrder SortingOrder { get; set; }

        public int Count
        {
            get { return _items.Count; }
        }

        public void Add(T item)
        {
            _items.Add(item);
        }

        public void Sort(IComparer<T> comparer)
        {
            _items.Sort(comparer);
            if (SortingOrder == SortOrder.Descending)
            {
                _items.Reverse();
            }
        }

        public IEnumerable<T> GetCollection()
        {
            return _items;
        }
    }

    /// <summary>Orders box numbers such as "Box 9" and "Box 11" by their digits, then as text.</summary>
    public static class BoxNumberOrder
    {
        public static int Compare(string x, string y)
        {
            int result = Digits(x).CompareTo(Digits(y));
            return result != 0 ? result : string.CompareOrdinal(x, y);
        }

        private static long Digits(string box)
        {
            long number;
            return long.TryParse(new string((box ?? string.Empty).Where(char.IsDigit).ToArray()), out number) ? number : 0;
        }
    }
}
