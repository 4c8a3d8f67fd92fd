// Stands in for the publishing service's (PSI) contracts: the service and the per-file data it answers in.
using System;
using MELRILIX.Pfx.PSI.Infrastructure.Constants.Publishing;
using MELRILIX.Pfx.PSI.Infrastructure.Consumer.Publishing;

namespace MELRILIX.Pfx.PSI.Infrastructure.Interfaces.Publishing
{
    /// <summary>Sends files to Document, Engagement or Portal; the answer for each file is written into its data contract.</summary>
    public interface IPublishServiceContract
    {
        PublishStatus Publish(int interfaceAttachmentType, PublishToDocDataContract dataContract);

        PublishStatus Publish(int interfaceAttachmentType, PublishToEngDataContract dataContract);

        PublishStatus Publish(int interfaceAttachmentType, PublishToPortalDataContract dataContract);
    }

    /// <summary>One file to publish and the service's answer for it.</summary>
    public interface IFileInfoDataContract
    {
        string FileName { get; set; }

        /// <summary>The file to upload.</summary>
        string FilePath { get; set; }

        bool IsPublishSuccessful { get; set; }

        /// <summary>Why the file failed; null when it went up.</summary>
        PublishErrorInfo? ErrorInfo { get; set; }
    }

    public interface IDocFileInfoDataContract : IFileInfoDataContract
    {
        /// <summary>The document's ID: given to update a published document, set by the service.</summary>
        Guid Id { get; set; }
    }

    public interface IEngFileInfoDataContract : IFileInfoDataContract
    {
        string DocumentName { get; set; }

        Guid BinderGuid { get; set; }

        Guid WorkPaperGuid { get; set; }
    }

    public interface IPortalFileInfoDataContract : IFileInfoDataContract
    {
        /// <summary>The file's ID on the portal: given to replace a published file, set by the service.</summary>
        Guid Id { get; set; }
    }

    public struct PublishErrorInfo
    {
        public int ErrorCode { get; set; }
    }
}
