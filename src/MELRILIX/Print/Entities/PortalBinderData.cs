using System;
using System.Runtime.Serialization;

namespace MELRILIX.Print.Entities
{
    /// <summary>The Portal's ID of a published file, so that publishing it again replaces the same file.</summary>
    [DataContract]
    public class PortalBinderData
    {
        public PortalBinderData(Guid fileGuid)
        {
            FileGuid = fileGuid;
        }

        [DataMember]
        public Guid FileGuid { get; private set; }
    }
}
