using System;
using System.Windows;
using System.Windows.Threading;
using MELRILIX.Print.Entities;
using Microsoft.Practices.CompositeUI;
using MELRILIX.Tax.UI.Shared.Entities;
using System.Diagnostics.CodeAnalysis;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Events, delegates, and methods to assist with updating the status bar
    /// on the progress dialog box.
    /// </summary>
    public class PrintingStatusUpdateHelper
    {
        /// <summary>
        /// Same priority used by WPF dispatcher for printing.
        /// </summary>
        public const DispatcherPriority PrintingDispatcherPriority = DispatcherPriority.Input;

        private object m_lockObject = new object();
        /// <summary>
        /// The lock object can be replaced, so code that locks on it must read the property each
        /// time instead of caching the instance.
        /// </summary>
        public object LockObject
        {
            get { return m_lockObject; }
            set { m_lockObject = value; }
        }

        private bool m_masterCopyCompletedEventRaised = false;

        /// <summary>
        /// Indicates whether or not the MasterCopyCompleted event has been raised.
        /// Set this accessor to false in order to raise the event again.
        /// </summary>
        public bool MasterCopyCompletedEventRaised
        {
            get { return m_masterCopyCompletedEventRaised; }
            set { m_masterCopyCompletedEventRaised = value; }
        }

        private WorkItem m_WorkItem = null;
        
        /// <summary>
        /// Sets the local work item.  This is used to update the ESIGN status.
        /// </summary>
        public WorkItem LocalWorkItem
        {
            set
            {
                m_WorkItem = value;
            }
        }

        /// <summary>
        /// Event that is triggered when the copy type and processing unit have changed.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification="This event declaration is intended. No plan to change the parameters.")]
        public event SetCopyTypeAndProcessingUnit CopyTypeAndProcessingUnitChanged;

        /// <summary>
        /// Raises the master copy completed event.
        /// </summary>
        public void RaiseMasterCopyCompletedEvent()
        {
            // Dispatcher.Invoke is synchronous, so the printing thread blocks until the UI handler
            // returns.
            if (MasterCopyCompletedEvent != null)
            {
                Application.Current.Dispatcher.Invoke(
                    PrintingDispatcherPriority,
                    (System.Threading.SendOrPostCallback)delegate
                    {
                        MasterCopyCompletedEvent();
                    },
                    null
                    );
            }
        }

        /// <summary>
        /// Sets the currently processing unit and form name to display in the status form.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        /// <param name="printForm">The print form.</param>
        public void SetCurrentlyProcessingUnitAndObjectStatus(CopyTypeOptions copyType, IPrintForm printForm)
        {
            SetCurrentlyProcessingUnitAndObjectStatus(copyType, GetFormNameToDisplay(printForm));
        }

        /// <summary>
        /// Sets the currently processing unit and form name to display in the status form.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        /// <param name="printFormName">Name of the print form.</param>
        public void SetCurrentlyProcessingUnitAndObjectStatus(CopyTypeOptions copyType, string printFormName)
        {
            // The dialog path is taken only when both events have subscribers; with just one
            // subscribed, the method falls through to the ESIGN branch.
            if (this.ProcessingUnitChanged != null && this.CopyTypeAndProcessingUnitChanged != null)
            {
                String funcName = GetEntireReturnPrintObjectName(copyType);
                // Example: a client copy produces "Preparing <<Entire Return - " followed by the
                // copy type name and ">> Forms".
                String statusCopyType = String.Format("Preparing <<{0}>> Forms", funcName);
                Application.Current.Dispatcher.Invoke(
                    PrintingDispatcherPriority,
                    (System.Threading.SendOrPostCallback)delegate
                    {
                        CopyTypeAndProcessingUnitChanged(statusCopyType, printFormName);
                    }, null
                    );
            }
            else if (m_WorkItem != null)
            {
                Application.Current.Dispatcher.Invoke(
                            PrintingDispatcherPriority,
                            (System.Threading.SendOrPostCallback)delegate
                            {
                                // This uses the work item's grandparent, so the work item must sit
                                // at least two levels deep.
                                ESignHelper.UpdateESignEvent(m_WorkItem, this, m_WorkItem.Parent.Parent, string.Empty, ESignStatus.Printing, printFormName, string.Empty);
                            }, null
                            );
            }
        }

        /// <summary>
        /// Sets the currently processing form name to display in the status form.
        /// </summary>
        /// <param name="printForm">The print form.</param>
        public void SetCurrentlyProcessingObjectStatus(IPrintForm printForm)
        {            
            SetCurrentlyProcessingObjectStatus(GetFormNameToDisplay(printForm));
        }


        /// <summary>
        /// Sets the currently processing form name to display in the status form.
        /// </summary>
        /// <param name="status">Name of the print form.</param>
        public void SetCurrentlyProcessingObjectStatus(string status)
        {
            if (this.ProcessingUnitChanged != null)
            {
                Application.Current.Dispatcher.Invoke(PrintingDispatcherPriority, (System.Threading.SendOrPostCallback)delegate { ProcessingUnitChanged(status); }, null);
            }
        }

        /// <summary>
        /// Sets the copy type status to display in the status form.
        /// </summary>
        /// <param name="status">The copy type status.</param>
        public void SetCopyTypeStatus(string status)
        {
            if (this.ProcessingCopyTypeChanged != null)
            {
                Application.Current.Dispatcher.Invoke(PrintingDispatcherPriority, (System.Threading.SendOrPostCallback)delegate { ProcessingCopyTypeChanged(status); }, null);
            }
        }

        /// <summary>
        /// Raises the print completed event.
        /// </summary>
        public void RaisePrintCompletedEvent()
        {
            if (this.ProcessPrintingCompletedEvent != null)
            {
                Application.Current.Dispatcher.Invoke(PrintingDispatcherPriority, (System.Threading.SendOrPostCallback)delegate { ProcessPrintingCompletedEvent(); }, null);
            }
        }

        /// <summary>
        /// Updates the printing status.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        /// <param name="printDestination">The print destination.</param>
        public void UpdatePrintingStatus(CopyTypeOptions copyType, string printDestination)
        {
            UpdatePrintingStatus(GetEntireReturnPrintObjectName(copyType), printDestination);
        }

        /// <summary>
        /// Updates the printing status.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        /// <param name="printDestination">The print destination.</param>
        public void UpdatePrintingStatus(string copyType, string printDestination)
        {
            if (CopyTypeAndProcessingUnitChanged != null)
            {
                // An empty copy type produces just "Printing to", followed by the destination
                // passed separately.
                String status = string.IsNullOrEmpty(copyType) ? "Printing to" : "Printing <<" + copyType + ">> Forms to";
                Application.Current.Dispatcher.Invoke(
                                PrintingDispatcherPriority,
                                (System.Threading.SendOrPostCallback)delegate
                                {
                                    CopyTypeAndProcessingUnitChanged(status, printDestination);
                                }
                                , null
                                );
            }
        }

        public void ShowOtherPrintObjectsStatus(String printCategory)
        {
            // An empty category falls back to the generic "Preparing Forms for Printing ..." text.
            String status = string.IsNullOrEmpty(printCategory) ? "Preparing Forms for Printing ..." : String.Format("Preparing <<{0}>> Forms", printCategory);
            SetCopyTypeStatus(status);
        }

        /// <summary>
        /// Method to update status bar for entire return print printing the Accountant's Copy
        /// </summary>
        public void SetEntireReturnObjectStatus(CopyTypeOptions copyType)
        {
            // Sets a generic message for each unit
            String funcName = GetEntireReturnPrintObjectName(copyType);
            String status = String.Format("Preparing <<{0}>> Forms", funcName);

            SetCopyTypeStatus(status);
        }

        /// <summary>
        /// Reports true only when the dialog has subscribed to unit updates, which is the condition
        /// the status methods use to choose the dialog over ESIGN.
        /// </summary>
        public bool IsPrintDispatch()
        {
            return (ProcessingUnitChanged != null);
        }

        #region Handling Event

        /// <summary>
        /// Event to tell the user inteface that the master copy processing
        /// has been completed and there is a new printer queue to allow user
        /// to choose from.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "This event declaration is intended. No plan to change the parameters.")]
        public event NotifyMasterCopyCompleted MasterCopyCompletedEvent;
        public delegate void NotifyMasterCopyCompleted();

        /// <summary>
        /// Event that is triggered when the processing unit has changed.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "This event declaration is intended. No plan to change the parameters.")]
        public event SetProcessingUnit ProcessingUnitChanged;
        public delegate void SetProcessingUnit(string processingUnit);

        /// <summary>
        /// Event that is triggered when the process copy type has changed.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "This event declaration is intended. No plan to change the parameters.")]
        public event SetProcessingCopyType ProcessingCopyTypeChanged;
        public delegate void SetProcessingCopyType(string copyType);

        /// <summary>
        /// Event that is handed once printing is completes
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "This event declaration is intended. No plan to change the parameters.")]
        public event ProcessPrintingCompleted ProcessPrintingCompletedEvent;
        public delegate void ProcessPrintingCompleted();

        public delegate void SetCopyTypeAndProcessingUnit(string copyType, string processingUnit);

        #endregion

        #region Private Methods
        /// <summary>
        /// Gets the name of the print status object. For entire return, this will be "Entire Return - " followed by the copy type name.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        /// <returns></returns>
        private string GetEntireReturnPrintObjectName(CopyTypeOptions copyType)
        {
            return "Entire Return" + " - " + PrintDocument2.GetCopyTypeName(copyType);
        }

        /// <summary>
        /// Gets the name of the form to display in the status form.
        /// </summary>
        /// <param name="pForm">The p form.</param>
        /// <returns></returns>
        private string GetFormNameToDisplay(IPrintForm pForm)
        {
            string output;
            // The name falls back from LongMenuName to MenuName to Name, skipping null or empty
            // values; Name itself may still be empty.
            if (!String.IsNullOrEmpty(pForm.LongMenuName))
            {
                output = pForm.LongMenuName;
            }
            else if (!String.IsNullOrEmpty(pForm.MenuName))
            {
                output = pForm.MenuName;
            }
            else
            {
                output = pForm.Name;
            }
            return output;
        }
        #endregion
    }
}
