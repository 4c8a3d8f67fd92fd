using System;

namespace MELRILIX.Print.Settings.Classes
{
    /// <summary>
    /// Who and what is published: the work item that printed (only its publishing work items act on
    /// the event), the return, its client and tax system, and the client's and return's GUIDs.
    /// </summary>
    public class PublishParameters
    {
        public string CurrentWorkItemId { get; set; }

        public Guid ReturnId { get; set; }

        public string ClientId { get; set; }

        public string CountryCode { get; set; }

        public string TaxYear { get; set; }

        public string TaxSystem { get; set; }

        public Guid EntityGuid { get; set; }

        public Guid WorkObjectGuid { get; set; }
    }
}
