// Stands in for the publishing service's (PSI) data contracts: what is sent to Document, Engagement and Portal.
using System;
using System.Collections.Generic;
using MELRILIX.Pfx.PSI.Infrastructure.Interfaces.Publishing;

namespace MELRILIX.Pfx.PSI.Infrastructure.Consumer.Publishing
{
    public abstract class FileInfoDataContract : IFileInfoDataContract
    {
        public string FileName { get; set; }

        public string FilePath { get; set; }

        public bool IsPublishSuccessful { get; set; }

        public PublishErrorInfo? ErrorInfo { get; set; }
    }

    public class DocFileInfoDataContract : FileInfoDataContract, IDocFileInfoDataContract
    {
        public Guid Id { get; set; }
    }

    public class EngFileInfoDataContract : FileInfoDataContract, IEngFileInfoDataContract
    {
        public string DocumentName { get; set; }

        public Guid BinderGuid { get; set; }

        public Guid WorkPaperGuid { get; set; }
    }

    public class PortalFileInfoDataContract : FileInfoDataContract, IPortalFileInfoDataContract
    {
        public Guid Id { get; set; }
    }

    public class PublishToDocDataContract
    {
        public Guid TransactionID { get; set; }

        public string ClientID { get; set; }

        public string CountryCode { get; set; }

        public int EntityType { get; set; }

        public string TaxSystem { get; set; }

        public string TaxYear { get; set; }

        public Guid EntityGuid { get; set; }

        public Guid WorkObjectGuid { get; set; }

        public List<IDocFileInfoDataContract> FileList { get; set; }
    }

    public class PublishToEngDataContract
    {
        public Guid TransactionID { get; set; }

        public string ApplicationName { get; set; }

        /// <summary>Set by the service: true when every file went up.</summary>
        public bool IsBatchSuccessful { get; set; }

        public List<IEngFileInfoDataContract> FileList { get; set; }
    }

    public class PublishToPortalDataContract
    {
        public Guid TransactionID { get; set; }

        public Guid ClientGuid { get; set; }

        public Guid WorkObjectGuid { get; set; }

        public List<IPortalFileInfoDataContract> FileList { get; set; }
    }
}
