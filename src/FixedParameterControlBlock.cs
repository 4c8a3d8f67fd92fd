/*
 * Holds one four-byte parameter control block; PrintUtility.GetFixedParameterControlblock reads
 * Format, Ndec, Col and Len from consecutive bytes in that order, not in the order declared here.
 */
using System.Runtime.InteropServices;

namespace MELRILIX.Print.Printing.Classes
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct FixedParameterControlBlock
    {
        public byte Col
        {
            get;
            set;
        }

        public byte Format
        {
            get;
            set;
        }

        public byte Ndec
        {
            get;
            set;
        }

        public byte Len
        {
            get;
            set;
        }
    }
}
