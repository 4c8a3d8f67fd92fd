// Stands in for the product's tax engine: the annotation reports of a return.
namespace MELRILIX.Tax.Library.Shared.AnnotationReportFramework
{
    public class AnnotationReport<TEntry>
    {
        private readonly SortableCollection<TEntry> _items = new SortableCollection<TEntry>();

        public ISortableCollectionBase<TEntry> Items
        {
            get { return _items; }
        }

        public void Add(TEntry entry)
        {
            _items.Add(entry);
        }
    }

    public class AnnotationReportManager
    {
        public AnnotationReportManager()
        {
            EstimateReport = new AnnotationReport<IEstimateReportEntry>();
            OverrideReport = new AnnotationReport<IOverrideReportEntry>();
            NotesReport = new AnnotationReport<INotesReportEntry>();
            ListReport = new AnnotationReport<IListReportEntry>();
            TickMarkReport = new AnnotationReport<ITickMarkReportEntry>();
            InputOverrideReport = new AnnotationReport<IInputOverrideReportEntry>();
        }

        public AnnotationReport<IEstimateReportEntry> EstimateReport { get; private set; }

        public AnnotationReport<IOverrideReportEntry> OverrideReport { get; private set; }

        public AnnotationReport<INotesReportEntry> NotesReport { get; private set; }

        public AnnotationReport<IListReportEntry> ListReport { get; private set; }

        public AnnotationReport<ITickMarkReportEntry> TickMarkReport { get; private set; }

        public AnnotationReport<IInputOverrideReportEntry> InputOverrideReport { get; private set; }
    }
}
