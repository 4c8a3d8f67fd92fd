/*
 * Carries the print form that one page-extraction task is to process.
 */
using MELRILIX.Print.Entities;

namespace MELRILIX.Print.Printing.Classes
{
    public struct TPLExtractPageTaskInfo
    {
        public IPrintForm PrintForm { get; set; }
    }
}
