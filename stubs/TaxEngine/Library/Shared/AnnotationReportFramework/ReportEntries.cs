// Stands in for the product's tax engine: the entries of the annotation reports (estimates, overrides, notes, lists, tick marks, input overrides).
using System.Collections.Generic;
using MELRILIX.Tax.Library.Shared.AnnotationFramework;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework.Interfaces;
using Melrilix.Pfx.Fam.Notes.DataContracts;

namespace MELRILIX.Tax.Library.Shared.AnnotationReportFramework
{
    /// <summary>What every annotation entry carries: the annotated field and its value.</summary>
    public interface IAnnotationReportEntry
    {
        uint FormNumber { get; }

        /// <summary>The entity (occurrence) of the annotated form or worksheet.</summary>
        uint Occurance { get; }

        ushort TypeCodedFieldIndex { get; }

        string Caption { get; }

        object Value { get; }

        IInterviewFieldInfo InterviewFieldInfo { get; }

        IWorksheetFieldInfo WorksheetFieldInfo { get; }

        /// <summary>Values callers cache on the entry, by name.</summary>
        Dictionary<string, object> CustomDataCache { get; }

        /// <summary>The cached value of that name, or null.</summary>
        object GetNamedProperty(string name);

        void SetNamedProperty(string name, object value);
    }

    public interface IEstimateReportEntry : IAnnotationReportEntry
    {
        EstimateData EstimateData { get; }
    }

    public interface IOverrideReportEntry : IAnnotationReportEntry
    {
    }

    public interface INotesReportEntry : IAnnotationReportEntry
    {
        WorkProductNote WorkProductNote { get; }
    }

    public interface IListReportEntry : IAnnotationReportEntry
    {
        IListTemplate ListTemplate { get; }
    }

    public interface ITickMarkReportEntry : IAnnotationReportEntry
    {
        TickMarkData TickMarkData { get; }
    }

    public interface IInputOverrideReportEntry : IAnnotationReportEntry
    {
        InputOverrideData InputOverrideData { get; }
    }

    public class EstimateData
    {
        public bool IsGovtEstimate { get; set; }

        public string WorksheetName { get; set; }

        public string SectionName { get; set; }

        public string EntityName { get; set; }

        public string FieldName { get; set; }
    }

    public class TickMarkData
    {
        public bool IsReversed { get; set; }

        public bool IsFirstTickReversed { get; set; }

        public bool IsSecondTickReversed { get; set; }

        public bool IsThirdTickReversed { get; set; }
    }

    public class InputOverrideData
    {
        public string WorksheetName { get; set; }

        public string SectionName { get; set; }

        public string EntityName { get; set; }

        public string FieldName { get; set; }

        public int Row { get; set; }

        public int Column { get; set; }
    }

    public class AnnotationReportEntry : IEstimateReportEntry, IOverrideReportEntry, INotesReportEntry, IListReportEntry, ITickMarkReportEntry, IInputOverrideReportEntry
    {
        public AnnotationReportEntry()
        {
            CustomDataCache = new Dictionary<string, object>();
            InterviewFieldInfo = new InterviewFieldInfo();
            WorksheetFieldInfo = new WorksheetFieldInfo();
        }

        public uint FormNumber { get; set; }

        public uint Occurance { get; set; }

        public ushort TypeCodedFieldIndex { get; set; }

        public string Caption { get; set; }

        public object Value { get; set; }

        public IInterviewFieldInfo InterviewFieldInfo { get; set; }

        public IWorksheetFieldInfo WorksheetFieldInfo { get; set; }

        public Dictionary<string, object> CustomDataCache { get; private set; }

        /// <summary>Set on estimate entries.</summary>
        public EstimateData EstimateData { get; set; }

        /// <summary>Set on note entries.</summary>
        public WorkProductNote WorkProductNote { get; set; }

        /// <summary>Set on list entries.</summary>
        public IListTemplate ListTemplate { get; set; }

        /// <summary>Set on tick-mark entries.</summary>
        public TickMarkData TickMarkData { get; set; }

        /// <summary>Set on input-override entries.</summary>
        public InputOverrideData InputOverrideData { get; set; }

        public object GetNamedProperty(string name)
        {
            object value;
            return CustomDataCache.TryGetValue(name, out value) ? value : null;
        }

        public void SetNamedProperty(string name, object value)
        {
            CustomDataCache[name] = value;
        }
    }
}
