using System.Collections.Generic;

namespace MELRILIX.Print.FxControlLibrary.Lite.Utils
{
    public static class CollectionExtensions
    {
        /// <summary>A copy of a list of values, so changes to one list do not show in the other.</summary>
        public static List<T> DeepClone<T>(this List<T> list) where T : struct
        {
            return new List<T>(list);
        }
    }
}
