// Stands in for the product's tax engine: the sortable collection the annotation reports hand out.
using System.Collections.Generic;

namespace MELRILIX.Tax.Library.Shared.AnnotationReportFramework
{
    public interface ISortableCollectionBase<T> : IEnumerable<T>
    {
        T this[int index] { get; }

        int Count { get; }
    }

    public class SortableCollection<T> : List<T>, ISortableCollectionBase<T>
    {
    }
}
