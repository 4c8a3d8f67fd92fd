/*
 * Handles the InitializePrintPortal event and publishes printed files to the portal. A handler
 * call goes ahead only when the event targets this work item, the stored publish option asks for
 * the portal, and a publish service is registered. Unless the print type is PRINTED_NORMAL_DOC, it
 * loads the portal binder map from the return into m_binderMap. Each contract built from
 * PrintDestinations.FilesToPortal then carries any Id saved earlier under its file name. After
 * Publish, successful Ids go back into the map, which is saved into the return. The user can then
 * move failed files from the temp folder to their original paths. The fields _printType and
 * m_binderMap are set by ShowPortal and read by the helper methods.
 */
using MELRILIX.CommonUIFramework.Controls;
using MELRILIX.Pfx.PSI.Infrastructure.Constants.Publishing;
using MELRILIX.Pfx.PSI.Infrastructure.Consumer.Publishing;
using MELRILIX.Pfx.PSI.Infrastructure.Exceptions;
using MELRILIX.Pfx.PSI.Infrastructure.Interfaces.Publishing;
using MELRILIX.Print.Entities;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Print.Settings.Classes;
using MELRILIX.Print.ShellServices;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MELRILIX.Print.Printing.Classes
{
    using Printing = MELRILIX.Print.Common.Classes;

    /// <summary>
    /// Represents the Publish Work Item
    /// </summary>
    internal class PrintPortalWorkItem : WorkItem
    {
        #region Private Variables
        /// <summary>
        /// Private WorkitemVariables
        /// </summary>
        private WorkItem m_workItem;
        /// <summary>
        /// Print Type
        /// </summary>
        private Printing.PrintType _printType = Printing.PrintType.ALL;
        /// <summary>
        /// Error code that marks a file the user deselected in the portal. Such failures neither
        /// trigger the save prompt nor get moved.
        /// </summary>
        private int DOC_DESELECT_ERROR_CODE = -13;
        /// <summary>
        /// Stays null for PRINTED_NORMAL_DOC, so no stored Ids are attached and nothing is saved
        /// back.
        /// </summary>
        private PortalBinderMap m_binderMap = null;
        #endregion

        #region Service for the workitem
        /// <summary>
        /// WorkItem property for the Current Work Item
        /// </summary>
        [ServiceDependency]
        public WorkItem WorkItem
        {
            get
            {
                return m_workItem;
            }
            set
            {
                m_workItem = value;
            }
        }

        #endregion

        #region Methods To Override
        /// <summary>
        /// On Run Started,method called at the beginning of the run phase.
        /// </summary>
        protected override void OnRunStarted()
        {
            base.OnRunStarted();
        }
        #endregion

        #region EventTopicSubscribers
        /// <summary>
        /// Api to Perform Publish Operation.
        /// </summary>
        /// <param name="sender">Reference to sender</param>
        /// <param name="publisherEventArg">PublisherEventArgument</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2200:RethrowToPreserveStackDetails")]
        [EventSubscription("topic://InitializePrintPortal")]
        public void ShowPortal(object sender, PublisherEventArgument publisherEventArg)
        {
            try
            {
                // The comparison ignores case. The event is subscribed by topic, so calls meant
                // for another work item return here.
                if ((string.Compare(this.WorkItem.ID, publisherEventArg.PublishParameters.CurrentWorkItemId, true) != 0))
                {
                    return;
                }

                // If the state entry holds another type, the cast throws and the general catch
                // below handles it.
                MELRILIX.Print.Entities.PublishOption option = (MELRILIX.Print.Entities.PublishOption)this.WorkItem.State["SendFileToPublisher"];
                if (option == null || !option.IsPublishToPortal)
                {
                    return;
                }

                // Only proceed if the publish service exists
                if (!this.m_workItem.Services.Contains<MELRILIX.Pfx.PSI.Infrastructure.Interfaces.Publishing.IPublishServiceContract>())
                {
                    return;
                }
                _printType = publisherEventArg.PrintType;
                MELRILIX.Tax.UI.Shared.IReturnManager rm = null;
                // Reset before any reload, so a map from an earlier event is not reused when the
                // print type is PRINTED_NORMAL_DOC.
                m_binderMap = null;
                if (_printType != Printing.PrintType.PRINTED_NORMAL_DOC)
                {
                    // Added check to (Doc ToolArea) to get Return Context.
                    rm = this.Services.Get<MELRILIX.Tax.UI.Shared.IIOCContainer>().ReturnManager;
                    // Must run before GetFileList, because GetPublishDataContract reads
                    // m_binderMap to fill each contract's Id.
                    m_binderMap = GetPortalBinderMapFromReturn();
                }

                // Step 1: Get PublisherFileInfo , these files are from the Publish To ProSystem Fx Tax Portal option.
                List<IPortalFileInfoDataContract> publishList = GetFileList();

                PublishToPortalDataContract publishToPortalDataContract = new PublishToPortalDataContract();
                publishToPortalDataContract.WorkObjectGuid = publisherEventArg.PublishParameters.WorkObjectGuid;
                publishToPortalDataContract.ClientGuid = publisherEventArg.PublishParameters.EntityGuid;
                publishToPortalDataContract.FileList = publishList;
                // Each event gets its own new transaction ID.
                publishToPortalDataContract.TransactionID = Guid.NewGuid();
                // Stays None when the file list is empty, so Publish is not called and the move
                // step below is skipped.
                PublishStatus publishStatus = PublishStatus.None;

                if (publishList.Count > 0)
                {
                    foreach (IPortalFileInfoDataContract file in publishList)
                    {
                        LoggingHelper.LogTraceMessageOnly(publisherEventArg.PublishParameters.EntityGuid.ToString(), file.FileName + "   " + file.FilePath);
                    }
                    // Step 2 Call PublishService Publish Method
                    publishStatus = this.WorkItem.Services.Get<IPublishServiceContract>().Publish(InterfaceAttachmentTypes.Portal, publishToPortalDataContract);
                }

                // rm is set only on the non-normal-document path, so the map is saved only when a
                // return was resolved.
                if (_printType != Printing.PrintType.PRINTED_NORMAL_DOC && rm != null)
                {
                    // Reads IsPublishSuccessful and Id from the same contract objects after
                    // Publish, then writes them into m_binderMap before the save.
                    UpdatePortalGuids(publishList);

                    PublishHelper.SavePortalBinderMap(m_binderMap, rm.Get());
                }

                // Step 3 Move the Failed Files in Temp location to defaultlocation or Path Location if Default location selected.
                if (publishStatus != PublishStatus.None)
                {
                    this.MoveUnpublishedFilesToUserSelectedDestination(publishList);
                }
            }
            catch (PSIApplicationException psiEx)
            {
                // Codes below 5000 and codes from 5000 up both go to the same handler; a true
                // result rethrows with the original stack.
                if (int.Parse(psiEx.ExceptionErrorCode) < 5000)
                {
                    if (PrintExceptionHelper.HandleApplicationException(psiEx))
                        throw;
                }
                else if (int.Parse(psiEx.ExceptionErrorCode) >= 5000)
                {
                    if (PrintExceptionHelper.HandleApplicationException(psiEx))
                        throw;
                }
            }
            catch (Exception ex)
            {
                if (PrintExceptionHelper.HandleApplicationException(ex))
                    throw;
            }
        }

        /// <summary>
        /// Keys are file names. A successful file replaces or adds its entry with the new Id, while
        /// a failed file keeps any older entry. For example, a.pdf published with a new Id
        /// overwrites its old entry, and a failed b.pdf stays as it was.
        /// </summary>
        private void UpdatePortalGuids(List<IPortalFileInfoDataContract> publishList)
        {
            foreach (IPortalFileInfoDataContract file in publishList)
            {
                if (m_binderMap != null && file.IsPublishSuccessful)
                {
                    if (m_binderMap.ContainsKey(file.FileName))
                    {
                        m_binderMap[file.FileName] = new PortalBinderData(file.Id);
                    }
                    else
                        m_binderMap.Add(file.FileName, new PortalBinderData(file.Id));
                }
            }
        }

        /// <summary>
        /// For PRINTED_NORMAL_DOC this returns an empty map without touching the return.
        /// </summary>
        public PortalBinderMap GetPortalBinderMapFromReturn()
        {
            if (_printType != Printing.PrintType.PRINTED_NORMAL_DOC)
            {
                //Get Return from User Context.//
                MELRILIX.Tax.UI.Shared.IReturnManager returnManager = this.WorkItem.Services.Get<MELRILIX.Tax.UI.Shared.IIOCContainer>().ReturnManager;
                return PublishHelper.GetPortalBinderMap(returnManager.Get());
            }
            else
                return new PortalBinderMap();
        }

        /// <summary>
        /// Creates and returns file list
        /// </summary>
        /// <returns></returns>
        public List<IPortalFileInfoDataContract> GetFileList()
        {
            // One contract is added per FilesToPortal entry, in the same order; the list is empty
            // when there are no entries.
            List<IPortalFileInfoDataContract> publishList = new List<IPortalFileInfoDataContract>();

            if (PrintDestinations.FilesToPortal.Count > 0)
            {
                foreach (PrintPublish printPublish in PrintDestinations.FilesToPortal)
                {
                    publishList.Add(GetPublishDataContract(printPublish));
                }
            }
            return publishList;
        }

        /// <summary>
        /// Get publish data contract.
        /// </summary>
        /// <param name="printPublish">File to be published</param>
        /// <returns></returns>
        private IPortalFileInfoDataContract GetPublishDataContract(PrintPublish printPublish)
        {
            PortalFileInfoDataContract fileInfo = new PortalFileInfoDataContract();
            string fileName = Path.GetFileName(printPublish.FilePathName);

            fileInfo.FileName = fileName;
            // FilePath points to a copy in the publishing temp folder, which is created if it is
            // missing, under the same file name. It does not point to the user's destination path.
            fileInfo.FilePath = PublishHelper.GetPublishingTempFolderPath(printPublish.FilePathName);
            // Starts as failed, so only a later success changes how the file is treated in
            // UpdatePortalGuids and in the move step.
            fileInfo.IsPublishSuccessful = false;

            // Reuses the Id saved under this file name from an earlier publish, if the map holds
            // one.
            if (m_binderMap != null && m_binderMap.ContainsKey(fileInfo.FileName))
            {
                PortalBinderData bdata = m_binderMap[fileInfo.FileName] as PortalBinderData;
                fileInfo.Id = bdata.FileGuid;
            }
            return fileInfo;
        }

        /// <summary>
        /// RTC #321011, Move the unpublished files to users specified location (default location or path location).
        /// </summary>
        /// <param name="publishList">List of published files</param>
        private void MoveUnpublishedFilesToUserSelectedDestination(List<IPortalFileInfoDataContract> publishList)
        {
            // This is a deferred query, so each Count() call below runs it over the list again.
            var failureList = from item in publishList
                              where item.IsPublishSuccessful == false
                              select item;

            // Prompts only when some failure is not a deselection. Three failures with one
            // deselected gives 3 > 1, so the prompt shows; two failures that are both deselected
            // gives 2 > 2, which is false. Short-circuiting means the message box is never shown
            // when the earlier checks fail.
            if (failureList.Count() > 0 &&
                failureList.Count() > GetDeselectedCount(failureList) &&
                PFXMessageBox.Show(PFXMessageBoxType.YesNo, "Tax", "Error publishing to Portal. \n\n Do you want to Save file(s) to default location?", false)
                == PFXMessageBoxResult.Yes)
            {
                foreach (IPortalFileInfoDataContract file in failureList)
                {
                    //Individual file deselect from portal we  donot save the file to default destination
                    if (!file.IsPublishSuccessful && (file.ErrorInfo.HasValue ? file.ErrorInfo.Value.ErrorCode : -999) != DOC_DESELECT_ERROR_CODE)
                    {
                        // Matches on file name only. Each FilesToPortal entry with that name gets
                        // its temp copy moved back to that entry's full path.
                        foreach (PrintPublish printPublish in PrintDestinations.FilesToPortal)
                        {
                            if (file.FileName == Path.GetFileName(printPublish.FilePathName))
                            {
                                MoveTo(file.FilePath, printPublish.FilePathName);
                            }
                        }
                    }
                }
            }
        }

        private void MoveTo(string source, string destination)
        {
            // An existing destination is deleted first because File.Move does not overwrite on
            // .NET Framework; only when the source is there to replace it.
            if (File.Exists(destination) && File.Exists(source))
            {
                File.Delete(destination);
            }
            // Move The File using File.Move
            File.Move(source, destination);
        }

        /// <summary>
        /// Counts only failures whose ErrorInfo is present and carries the deselect code; entries
        /// without ErrorInfo are not counted.
        /// </summary>
        private int GetDeselectedCount(IEnumerable<IPortalFileInfoDataContract> failureList)
        {
            int deselctedCount = 0;
            foreach (IPortalFileInfoDataContract file in failureList)
            {
                if (file.ErrorInfo.HasValue)
                {
                    if (file.ErrorInfo.Value.ErrorCode == DOC_DESELECT_ERROR_CODE)
                    {
                        deselctedCount++;
                    }
                }
            }
            return deselctedCount;
        }
        #endregion
    }
}
