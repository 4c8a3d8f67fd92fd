// Stand-in for the tax service entities: the kind of an activity recorded in a return's history.
namespace MELRILIX.Pfx.Tax.Entities
{
    public enum ReturnHistoryActivityStatusCd
    {
        /// <summary>The return was printed (its print status updated).</summary>
        UpdatePrintStatus
    }
}
