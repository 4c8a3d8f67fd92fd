// Stand-in for the notes service's data contracts: work-product notes attached to a return, and their kinds.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Melrilix.Pfx.Fam.Notes.DataContracts
{
    [DataContract(Namespace = "")]
    public class WorkProductNote
    {
        [DataMember(Order = 1)]
        public string Subject { get; set; }

        [DataMember(Order = 2)]
        public string Content { get; set; }

        [DataMember(Order = 3)]
        public WorkProductNoteCommonInfo WorkProductNoteCommonInfo { get; set; }
    }

    [DataContract(Namespace = "")]
    public class WorkProductNoteCommonInfo
    {
        [DataMember]
        public string WorkProductNoteTypeName { get; set; }
    }

    /// <summary>The notes stored with a return (the return-file part "ReturnNotes").</summary>
    [CollectionDataContract(Name = "WorkProductNotes", Namespace = "", ItemName = "WorkProductNote")]
    public class WorkProductNoteCollection : List<WorkProductNote>
    {
    }

    /// <summary>Preparer notes are attached to fields; return notes to the return as a whole.</summary>
    public enum NotesType
    {
        PreparerNote,
        ReturnNote
    }
}
