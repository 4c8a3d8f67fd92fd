// Stand-in for the tax UI shell's work-item helper: adds a child work item of a type and runs it.
using Microsoft.Practices.CompositeUI;

namespace MELRILIX.Tax.UI.Shared
{
    public static class WorkItemHelper
    {
        public static T RunWorkItem<T>(WorkItem parentWorkItem) where T : WorkItem, new()
        {
            T workItem = parentWorkItem.WorkItems.AddNew<T>();
            workItem.Run();
            return workItem;
        }
    }
}
