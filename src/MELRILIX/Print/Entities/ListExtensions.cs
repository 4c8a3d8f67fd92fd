using System.Collections.Generic;

namespace MELRILIX.Print.Entities
{
    /// <summary>List helpers of the print data model.</summary>
    public static class ListExtensions
    {
        /// <summary>A new list with the same items (for value items such as statement numbers, a full copy).</summary>
        public static List<T> DeepClone<T>(this List<T> list)
        {
            return new List<T>(list);
        }
    }
}
