// Stand-in for the notes service's data contracts: a work-product note attached to a return.
namespace Melrilix.Pfx.Fam.Notes.DataContracts
{
    public class WorkProductNote
    {
        public string Subject { get; set; }

        public string Content { get; set; }

        public WorkProductNoteCommonInfo WorkProductNoteCommonInfo { get; set; }
    }

    public class WorkProductNoteCommonInfo
    {
        public string WorkProductNoteTypeName { get; set; }
    }
}
