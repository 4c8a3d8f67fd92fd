using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using MELRILIX.Tax.UI.Shared.Entities;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Sends e-sign package results to the workitem that asked for them, through the Composite UI
    /// event broker.
    /// </summary>
    public static class ESignHelper
    {
        /// <summary>
        /// This helper function updates a targetWorkitem about the generation of the e-Sign package, and whether the 
        /// generation succeeded or failed, along with related information.
        /// Targeted at the e-File workitem asking for this.
        /// </summary>
        /// <param name="wi">workitem firing the event</param>
        /// <param name="sender">sender object originating the call</param>
        /// <param name="targetWI">the workitem requesting the esign package</param>
        /// <param name="errCode">e-Sign error code as a string</param>
        /// <param name="progressStatus">e-Sign status</param>
        /// <param name="progressMsg">e-Sign progress message, pertaining to the error code or success</param>
        /// <param name="pdfFilePath">where the pdf is stored, the e-File workitem verifies the existence and updates its states</param>
        public static void UpdateESignEvent(WorkItem wi, object sender, WorkItem targetWI, string errCode, ESignStatus progressStatus, string progressMsg, string pdfFilePath)
        {
            ESignEventArgs eSignArgs = new ESignEventArgs();
            eSignArgs.ESignPDFFilePath = pdfFilePath;
            eSignArgs.ErrorCode = errCode;
            // The message text goes into ProgressStatus, and the status enum goes into Status.
            eSignArgs.ProgressStatus = progressMsg;
            eSignArgs.Status = progressStatus;

            // The event is scoped to the target workitem and its descendants, so other subscribers
            // do not receive it.
            wi.EventTopics["topic://CreateESignPkgCompleted"].Fire(sender, eSignArgs, targetWI, PublicationScope.Descendants);
        }
    }
}
