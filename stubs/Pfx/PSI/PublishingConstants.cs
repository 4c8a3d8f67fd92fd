// Stands in for the publishing service's (PSI) constants and exception.
using System;

namespace MELRILIX.Pfx.PSI.Infrastructure.Constants.Publishing
{
    /// <summary>The overall answer of a publish call.</summary>
    public enum PublishStatus
    {
        None,
        Success,
        Failed
    }

    /// <summary>The attachment types a publish call names (Document and Engagement calls pass 1).</summary>
    public static class InterfaceAttachmentTypes
    {
        public const int Portal = 2;
    }
}

namespace MELRILIX.Pfx.PSI.Infrastructure.Exceptions
{
    /// <summary>A publishing service failure; its error code is numeric text.</summary>
    public class PSIApplicationException : Exception
    {
        public PSIApplicationException(string exceptionErrorCode, string message, Exception innerException)
            : base(message, innerException)
        {
            ExceptionErrorCode = exceptionErrorCode;
        }

        public string ExceptionErrorCode { get; private set; }
    }
}
