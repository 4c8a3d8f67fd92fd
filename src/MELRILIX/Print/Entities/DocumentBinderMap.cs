using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MELRILIX.Print.Entities
{
    /// <summary>The Document IDs of a return's published files, by file name; stored in the return file.</summary>
    [CollectionDataContract]
    public class DocumentBinderMap : Dictionary<string, DocBinderData>
    {
    }
}
