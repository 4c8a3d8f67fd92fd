using System;
using System.Runtime.Serialization;

namespace MELRILIX.Print.Entities
{
    /// <summary>Where a published document sits in Engagement: its binder and its workpaper.</summary>
    [DataContract]
    public class EngBinderData
    {
        public EngBinderData(Guid binderGuid, Guid workpaperGuid)
        {
            BinderGuid = binderGuid;
            WorkpaperGuid = workpaperGuid;
        }

        [DataMember]
        public Guid BinderGuid { get; private set; }

        [DataMember]
        public Guid WorkpaperGuid { get; private set; }
    }
}
