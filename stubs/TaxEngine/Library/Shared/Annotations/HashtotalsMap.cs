// Stands in for the product's tax engine: the hash totals a user entered, per form, entity and sheet, as stored in the return file.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MELRILIX.Tax.Library.Shared.Annotations
{
    /// <summary>Entered hash total by form sheet; stored as the return-file part ReturnPaths.HashTotalsPath.</summary>
    [CollectionDataContract(Name = "HashTotals", Namespace = "", ItemName = "HashTotal", KeyName = "Key", ValueName = "Total")]
    public class HashtotalsMap : Dictionary<HashtotalKey, double>
    {
    }

    [DataContract(Namespace = "")]
    public struct HashtotalKey
    {
        [DataMember(Order = 1)]
        public int FormNumber { get; private set; }

        [DataMember(Order = 2)]
        public uint EntityNumber { get; private set; }

        [DataMember(Order = 3)]
        public int SheetNumber { get; private set; }
    }
}
