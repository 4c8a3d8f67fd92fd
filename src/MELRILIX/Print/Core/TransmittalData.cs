using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Core
{
    /// <summary>The transmittal entries of a return's diagnostic table that one transmittal report prints.</summary>
    public class TransmittalData
    {
        public TransmittalData()
        {
            Entries = new DiagTableEntryCollection();
        }

        public DiagTableEntryCollection Entries { get; private set; }
    }
}
