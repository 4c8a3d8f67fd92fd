// Stands in for the product's tax engine: where an annotated field sits, on an interview form and on a worksheet.
namespace MELRILIX.Tax.Library.Shared.AnnotationReportFramework.Interfaces
{
    public interface IInterviewFieldInfo
    {
        ushort ViewFormNumber { get; }

        uint EntityOccuranceNumber { get; }

        int ViewFormSheet { get; }

        int FieldIndex { get; }
    }

    public interface IWorksheetFieldInfo
    {
        /// <summary>True when the field is not on a worksheet.</summary>
        bool IsEmpty { get; }

        ushort WorksheetNumberParent { get; }

        ushort WorksheetNumberTarget { get; }

        ushort SectionNumber { get; }

        /// <summary>Order of the section in the parent worksheet.</summary>
        int SectionOrder { get; }

        /// <summary>Order of the child section, or -1 when the field is not in a child section.</summary>
        int ChildSectionOrder { get; }

        int SectionInstance { get; }

        int ParentSectionInstance { get; }

        uint OccurrenceNumberParent { get; }

        uint OccurrenceNumberChild { get; }

        ushort AlternateWorksheet { get; }

        int RowNumber { get; }
    }

    public class InterviewFieldInfo : IInterviewFieldInfo
    {
        public ushort ViewFormNumber { get; set; }

        public uint EntityOccuranceNumber { get; set; }

        public int ViewFormSheet { get; set; }

        public int FieldIndex { get; set; }
    }

    public class WorksheetFieldInfo : IWorksheetFieldInfo
    {
        public WorksheetFieldInfo()
        {
            ChildSectionOrder = -1;
        }

        public bool IsEmpty
        {
            get { return WorksheetNumberParent == 0; }
        }

        public ushort WorksheetNumberParent { get; set; }

        public ushort WorksheetNumberTarget { get; set; }

        public ushort SectionNumber { get; set; }

        public int SectionOrder { get; set; }

        public int ChildSectionOrder { get; set; }

        public int SectionInstance { get; set; }

        public int ParentSectionInstance { get; set; }

        public uint OccurrenceNumberParent { get; set; }

        public uint OccurrenceNumberChild { get; set; }

        public ushort AlternateWorksheet { get; set; }

        public int RowNumber { get; set; }
    }
}
