using System.Collections.Generic;
using MELRILIX.Tax.UI.Shared.Entities;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Helper class for ELF operations
    /// </summary>
    public static class ElfHelper
    {
        /// <summary>
        /// Fires an event for the print starter class to update the autogen status
        /// </summary>
        /// <param name="wi">The WorkItem initiating the update.</param>
        /// <param name="sender">Any objects that may call this method.</param>
        /// <param name="targetWi">The TargetWorkItem</param>
        /// <param name="errCode">The Error Code from Autogen</param>
        /// <param name="progressStatus">The Progress of Autogen</param>
        /// <param name="progressMsg">Progress message.</param>
        /// <param name="pdfFilePath">The name of the PDF file to autogen status update for.</param>
        /// <param name="irsFilename">The name of the IRS Form</param>
        public static void UpdateAutogenStatus(WorkItem wi, object sender, WorkItem targetWi, string errCode,
            AutogenStatus progressStatus, string progressMsg, string pdfFilePath, string irsFilename)
        {
            // The form-name key always has three slots, with only the first filled by irsFilename.
            // It is a new array on every call, so dictionary lookups by another array with the
            // same contents will not match it.
            var theFormNames = new[] { irsFilename, string.Empty, string.Empty};

            // Define event arguments
            ElfAutogenEventArgs e = new ElfAutogenEventArgs
            {
                PdfFiles = new Dictionary<string[], List<string>>() { { theFormNames, new List<string>() { pdfFilePath } } },
                ErrorCode = errCode,
                ProgressStatus = progressMsg,
                Status = progressStatus
            };
            // The event is published only to targetWi and its descendants. It throws if wi is
            // null, and the topic string must match the subscriber's exactly.
            wi.EventTopics["topic://UpdateAutogenPdfStatus"].Fire(sender, e, targetWi, PublicationScope.Descendants);
        }
    }
}
