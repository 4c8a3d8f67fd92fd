// Stand-in for the tax service entities: a return's record in the return store.
using System;

namespace MELRILIX.Pfx.Tax.Entities
{
    public class TaxReturnInfo
    {
        public Guid ReturnGuid { get; set; }

        /// <summary>The return file's path in the return store.</summary>
        public string ReturnURI { get; set; }

        public bool IsConsolidatedOrKiddieParent { get; set; }

        public string LastActivityCode { get; set; }

        public string PulseType { get; set; }
    }
}
