// Stand-in for the tax UI shell's work-item helper: runs a child work item of a type under a parent, once; a
// later call for the same type hands back the child already running, so a topic fired again reaches one handler.
using System.Linq;
using Microsoft.Practices.CompositeUI;

namespace MELRILIX.Tax.UI.Shared
{
    public static class WorkItemHelper
    {
        public static T RunWorkItem<T>(WorkItem parentWorkItem) where T : WorkItem, new()
        {
            T workItem = parentWorkItem.WorkItems.OfType<T>().FirstOrDefault();
            if (workItem == null)
            {
                workItem = parentWorkItem.WorkItems.AddNew<T>();
                workItem.Run();
            }

            return workItem;
        }
    }
}
