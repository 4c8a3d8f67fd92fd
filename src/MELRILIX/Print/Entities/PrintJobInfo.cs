using System;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// One copy type's print job for a destination: which copy type and how many copies are still
    /// to print. The job is processed once its last copy is printed.
    /// </summary>
    public class PrintJobInfo : ICloneable
    {
        public CopyTypeOptions CopyType { get; set; }

        public int CopyNumberToPrint { get; set; }

        public bool IsCopyTypeProcessed
        {
            get { return CopyNumberToPrint <= 0; }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
