using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MELRILIX.Print.Entities
{
    /// <summary>The Portal IDs of a return's published files, by file name; stored in the return file.</summary>
    [CollectionDataContract]
    public class PortalBinderMap : Dictionary<string, PortalBinderData>
    {
    }
}
