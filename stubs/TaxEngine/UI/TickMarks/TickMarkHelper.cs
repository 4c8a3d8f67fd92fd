// Stands in for the tax UI's tick-mark helpers: the return's tick marks come from its annotation report; the on-screen indicator layer (WPF) is not rebuilt, so the indicators are handed back as given.
using System.Collections.Generic;
using System.Linq;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework;
using MELRILIX.Tax.UI.Entities.FormDef;
using MELRILIX.Tax.UI.ViewBinder;
using MELRILIX.Tax.UI.ViewBinder.Interview;

namespace MELRILIX.Tax.UI.TickMarks
{
    public static class TickMarkHelper
    {
        public static List<ITickMarkReportEntry> GetTickMarks(IReturn taxReturn)
        {
            return taxReturn.AnnotationReportManager.TickMarkReport.Items.ToList();
        }
    }

    public class UITickMarkHelper
    {
        public UITickMarkHelper(IReturn taxReturn)
        {
        }

        public FieldIndicators GetUIBinderAllTickMarkes(InterviewBinder binder, int formNumber, List<ITickMarkReportEntry> tickMarks, FieldProperties[] fields, FieldIndicators indicators)
        {
            return indicators;
        }
    }
}
