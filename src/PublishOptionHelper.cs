/*
 * Sends finished print output on to email and to publishing work items. SendEmail snapshots
 * PrintDestinations.FilesToEmail, builds a MAPI message with a client recipient and those files,
 * sends it, restores the current directory and clears the list. PublishQuickPrint and
 * PublishEntireReturn email first, then build PublishParameters from the return and, for each
 * chosen destination (engagement, document, portal), run the matching work item and fire its
 * initialize topic. PublishBlankOrganizer does the same for document and portal only, using
 * parameters the caller supplies. After each destination step its PrintDestinations file list is
 * cleared whether or not that destination was chosen.
 */
using MELRILIX.CommonUIFramework.Controls;
using MELRILIX.Pfx.MDS.DataContracts;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Settings;
using MELRILIX.Print.Settings.Classes;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Entities;
using MELRILIX.Tax.UI.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using System;
using System.Collections;
using System.IO;

namespace MELRILIX.Print.Printing.Classes
{
    public class PublishOptionHelper
    {
        /// <summary>
        /// Named-property key used to read the client GUID from the return.
        /// </summary>
        const string CLIENT_GUID_ID = "ClientGuid";
        /// <summary>
        /// Every member is static, so instances carry no state.
        /// </summary>
        public PublishOptionHelper()
        {
        }

        /// <summary>
        /// Send Email with the files to email attached
        /// </summary>
        /// <param name="iCDS"></param>
        /// <param name="isPublishToPublisher"></param>
        public static void SendEmail(ICDSData iCDS, bool isPublishToPublisher)
        {
            // CR: Quickprint send multiple PDFs in one Email
            var pdfFilesToEmail = new ArrayList(PrintDestinations.FilesToEmail);
            // With an empty list no message is built, and neither the directory restore nor the
            // list clear runs.
            if (pdfFilesToEmail.Count > 0)
            {
                // Saved before sending and written back after the message is disposed, so any
                // change to the working directory made while mailing does not persist.
                var currentFolder = System.Environment.CurrentDirectory;
                using (MapiMailMessage message = new MapiMailMessage())
                {
                    AddRecipients(iCDS, message);
                    AddAttachments(isPublishToPublisher, message, pdfFilesToEmail);
                    message.SendMail();         // Send the email
                }

                System.Environment.CurrentDirectory = currentFolder;
                // Only the live list is cleared; the snapshot used for attachments is a separate
                // ArrayList. Clearing stops the next call from resending the same files.
                PrintDestinations.ClearFilesToEmailContents();
            }
        }

        /// <summary>
        /// Each file is attached as is, unless publishing is on and a file exists at the path
        /// PublishHelper.GetPublishingTempFolderPath gives for it; then that temp copy is attached
        /// instead. With publishing off, originals are always used.
        /// </summary>
        private static void AddAttachments(bool isPublishToPublisher, MapiMailMessage message, ArrayList pdfFilesToEmail)
        {
            foreach (string fileName in pdfFilesToEmail)
            {
                var attachmentToEmail = fileName;
                if (isPublishToPublisher)
                {
                    var publishTempFile = PublishHelper.GetPublishingTempFolderPath(fileName);
                    if (File.Exists(publishTempFile))
                    {
                        attachmentToEmail = publishTempFile;
                    }
                }

                message.Files.Add(attachmentToEmail);
            }
        }

        /// <summary>
        /// Picks one recipient: the return-specific profile's PrimaryEMail if it is non-blank, else
        /// the last-known profile's; if neither is usable no recipient is added.
        /// </summary>
        private static void AddRecipients(ICDSData iCDS, MapiMailMessage message)
        {
            if (null != iCDS)          // CR: Non-Client return
            {
                if (null != iCDS.ReturnSpecificCommonClientProfile || null != iCDS.LastKnownCommonClientProfile)
                {
                    if (null != iCDS.ReturnSpecificCommonClientProfile && !string.IsNullOrWhiteSpace(iCDS.ReturnSpecificCommonClientProfile.PrimaryEMail))
                    {
                        message.Recipients.Add(iCDS.ReturnSpecificCommonClientProfile.PrimaryEMail);
                    }
                    else if (null != iCDS.LastKnownCommonClientProfile && !string.IsNullOrWhiteSpace(iCDS.LastKnownCommonClientProfile.PrimaryEMail))
                    {
                        message.Recipients.Add(iCDS.LastKnownCommonClientProfile.PrimaryEMail);
                    }
                }
            }
            else
            {
                // A return with no CDS data gets a single-space recipient entry instead of none.
                message.Recipients.Add(" ");
            }
        }

        /// <summary>
        /// Nothing happens unless sender is a WorkItem and publishOption is non-null; iReturn is
        /// used without a null check.
        /// </summary>
        public static void PublishQuickPrint(PublishOption publishOption, IReturn iReturn, object sender, PrintItem printItem, object publisher)
        {
            var workItem = sender as WorkItem;
            if (workItem == null)
                return;

            if (publishOption == null)
                return;

            // True when any of the three destinations is chosen, which makes SendEmail prefer
            // publishing temp copies.
            bool isPublish = publishOption.IsPublishToDocument || publishOption.IsPublishToEngagement || publishOption.IsPublishToPortal;
            SendEmail(iReturn.CDSData, isPublish);

            PublishParameters parameters = new MELRILIX.Print.Settings.Classes.PublishParameters();
            parameters.CurrentWorkItemId = (sender as WorkItem).ID;
            parameters.ReturnId = workItem.Services.Get<IIOCContainer>().ReturnManager.ReturnGuid;
            parameters.ClientId = iReturn.ReturnInfo.GetClientID();
            parameters.CountryCode = iReturn.ReturnInfo.TaxSystemInfo.Country;
            parameters.TaxYear = iReturn.ReturnInfo.TaxSystemInfo.Year.ToString();
            parameters.TaxSystem = iReturn.ReturnInfo.TaxSystemInfo.ShortCode;
            // Both GUIDs are parsed from the text of named properties; new Guid throws
            // FormatException if the text is not in a GUID format.
            parameters.EntityGuid = new Guid(iReturn.GetNamedProperty(CLIENT_GUID_ID).ToString());
            parameters.WorkObjectGuid = new Guid(iReturn.GetNamedProperty("ReturnGuid").ToString());
            
            if (publishOption.IsPublishToEngagement)
            {
                // The work item is run before its topic fires; Descendants scope delivers the
                // event to this work item and its descendants.
                WorkItemHelper.RunWorkItem<PrintEngagementWorkItem>(sender as WorkItem);
                (sender as WorkItem).EventTopics["topic://InitializePrintEngagement"].Fire(publisher, new PublisherEventArgument(PrintType.QuickPrint, parameters, printItem), sender as WorkItem, PublicationScope.Descendants);
            }
            // Cleared even when engagement was not chosen, so those files do not carry into a
            // later publish.
            PrintDestinations.FilesToEngagement.Clear();

            if (publishOption.IsPublishToDocument)
            {
                WorkItemHelper.RunWorkItem<PrintDocumentWorkItem>(sender as WorkItem);
                (sender as WorkItem).EventTopics["topic://InitializePrintDocument"].Fire(publisher, new PublisherEventArgument(PrintType.QuickPrint, parameters, printItem), sender as WorkItem, PublicationScope.Descendants);
            }
            PrintDestinations.FilesToDocument.Clear();

            if (publishOption.IsPublishToPortal)
            {
                WorkItemHelper.RunWorkItem<PrintPortalWorkItem>(sender as WorkItem);
                (sender as WorkItem).EventTopics["topic://InitializePrintPortal"].Fire(publisher, new PublisherEventArgument(PrintType.QuickPrint, parameters, printItem), sender as WorkItem, PublicationScope.Descendants);
            }
            PrintDestinations.FilesToPortal.Clear();
        }

        /// <summary>
        /// The publish choice comes from workItem.State["SendFileToPublisher"]; if it is missing or
        /// not a PublishOption, nothing is sent. The print type and publisher come from the caller.
        /// </summary>
        public static void PublishEntireReturn(WorkItem workItem, PrintObjectSettings printItem, object sender, PrintType printType) 
        {
            if (workItem == null)
                return;

            PublishOption  publishOption = workItem.State["SendFileToPublisher"] as PublishOption;
            if (publishOption == null)
                return;

            // The return and its GUID are taken from the work item's return manager rather than
            // from a passed-in return.
            var taxReturn = workItem.Services.Get<IIOCContainer>().ReturnManager.Get();
            var iCDS = taxReturn.CDSData;
            var returnId = workItem.Services.Get<IIOCContainer>().ReturnManager.ReturnGuid;
            bool isPublish = publishOption.IsPublishToDocument || publishOption.IsPublishToEngagement || publishOption.IsPublishToPortal;
            SendEmail(iCDS, isPublish);

            PublishParameters parameters = new MELRILIX.Print.Settings.Classes.PublishParameters();
            parameters.CurrentWorkItemId = workItem.ID;
            parameters.ReturnId = returnId;
            parameters.ClientId = taxReturn.ReturnInfo.GetClientID();
            parameters.CountryCode = taxReturn.ReturnInfo.TaxSystemInfo.Country;
            parameters.TaxYear = taxReturn.ReturnInfo.TaxSystemInfo.Year.ToString();
            parameters.TaxSystem = taxReturn.ReturnInfo.TaxSystemInfo.ShortCode;
            parameters.EntityGuid = new Guid(taxReturn.GetNamedProperty(CLIENT_GUID_ID).ToString());
            parameters.WorkObjectGuid = new Guid(taxReturn.GetNamedProperty("ReturnGuid").ToString());

            if (publishOption.IsPublishToEngagement)
            {
                WorkItemHelper.RunWorkItem<PrintEngagementWorkItem>(workItem);
                workItem.EventTopics["topic://InitializePrintEngagement"].Fire(sender, new PublisherEventArgument(printType, parameters, printItem), workItem, PublicationScope.Descendants);
            }
            PrintDestinations.FilesToEngagement.Clear();

            if (publishOption.IsPublishToDocument)
            {                
                WorkItemHelper.RunWorkItem<PrintDocumentWorkItem>(workItem);
                workItem.EventTopics["topic://InitializePrintDocument"].Fire(sender, new PublisherEventArgument(printType, parameters, printItem), workItem, PublicationScope.Descendants);
            }
            PrintDestinations.FilesToDocument.Clear();

            if (publishOption.IsPublishToPortal)
            {                
                WorkItemHelper.RunWorkItem<PrintPortalWorkItem>(workItem);
                workItem.EventTopics["topic://InitializePrintPortal"].Fire(sender, new PublisherEventArgument(printType, parameters, printItem), workItem, PublicationScope.Descendants);
            }
            PrintDestinations.FilesToPortal.Clear();
        }

        /// <summary>
        /// Needs a work item, parameters and a PublishOption in state, or it returns. There is no
        /// email and no engagement step, the print type is always BlankOrganizer, and
        /// FilesToEngagement is left untouched.
        /// </summary>
        public static void PublishBlankOrganizer(WorkItem workItem, PrintObjectSettings settings, PublishParameters publishParameters, object sender)
        {
            if (workItem == null)
                return;

            if (publishParameters == null)
                return;

            PublishOption publishOption = workItem.State["SendFileToPublisher"] as PublishOption;
            if (publishOption == null)
                return;

            if (publishOption.IsPublishToDocument)
            {
                WorkItemHelper.RunWorkItem<PrintDocumentWorkItem>(workItem);
                workItem.EventTopics["topic://InitializePrintDocument"].Fire(sender, new PublisherEventArgument(PrintType.BlankOrganizer, publishParameters, settings), workItem, PublicationScope.Descendants);
            }
            PrintDestinations.FilesToDocument.Clear();

            if (publishOption.IsPublishToPortal)
            {
                WorkItemHelper.RunWorkItem<PrintPortalWorkItem>(workItem);
                workItem.EventTopics["topic://InitializePrintPortal"].Fire(sender, new PublisherEventArgument(PrintType.BlankOrganizer, publishParameters, settings), workItem, PublicationScope.Descendants);
            }
            PrintDestinations.FilesToPortal.Clear();
        }
    }
}
