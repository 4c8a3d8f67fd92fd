// Stand-in for the tax service entities: the code of the last activity recorded on a return.
namespace MELRILIX.Pfx.Tax.Entities
{
    public enum LastActivityCode
    {
        /// <summary>Return printed.</summary>
        RP
    }
}
