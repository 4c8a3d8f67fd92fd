/*
 * Holds the two 32-bit halves that PrintUtility.GetTransStructFromParam takes from a double's
 * bytes.
 */
namespace MELRILIX.Print.Printing.Classes
{
    public struct Trans
    {
        public uint TransSeq
        {
            get;
            set;
        }

        public uint Occurrence
        {
            get;
            set;
        }
    }
}
