using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MELRILIX.Print.Entities
{
    /// <summary>The Engagement binder and workpaper of a return's published documents, by document name; stored in the return file.</summary>
    [CollectionDataContract]
    public class EngagementBinderMap : Dictionary<string, EngBinderData>
    {
    }
}
