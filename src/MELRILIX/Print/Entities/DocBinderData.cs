using System;
using System.Runtime.Serialization;

namespace MELRILIX.Print.Entities
{
    /// <summary>The Document system's ID of a published file, so that publishing it again updates the same document.</summary>
    [DataContract]
    public class DocBinderData
    {
        public DocBinderData(Guid fileGuid)
        {
            FileGuid = fileGuid;
        }

        [DataMember]
        public Guid FileGuid { get; private set; }
    }
}
