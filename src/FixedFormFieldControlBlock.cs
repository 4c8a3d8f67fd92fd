/*
 * Holds one form field control block, filled by PrintUtility.GetFixedFormFieldControlblock from 11
 * bytes: Format and Uppercase at offsets 0 and 1, two-byte Form, Field and Index, then Ndec, Len
 * and Col.
 */
using System.Runtime.InteropServices;

namespace MELRILIX.Print.Printing.Classes
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct FixedFormFieldControlBlock
    {
        public byte Format
        {
            get;
            set;
        }

        public byte Uppercase
        {
            get;
            set;
        }

        /// <summary>
        /// Read with BitConverter, so byte order follows the running machine.
        /// </summary>
        public ushort Form
        {
            get;
            set;
        }

        public ushort Field
        {
            get;
            set;
        }

        public ushort Index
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

        public byte Col
        {
            get;
            set;
        }

    }  // end FixedFormFieldControlBlock
}
