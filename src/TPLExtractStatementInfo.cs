/*
 * Computes statement counts for print forms, handling one task at a time. Each task names a form
 * by its index in ListPrintForm. For a qualifying form, a UI statement description is built, the
 * form's settings package is set, and the statement engine counts statements from the task's last
 * statement number. The count is stored on the form's StatementInfo before the settings are
 * cleared. A landscape form that has statements shares copies of its StatementInfo with matching
 * forms, and failures are logged per task without stopping the batch.
 */
using System.Collections.Generic;
using MELRILIX.Print.Common.TPLPrint;
using MELRILIX.Print.Entities;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.UI.Shared;
using System;
using System.Globalization;
using MELRILIX.Tax.UI.Statements;

namespace MELRILIX.Print.Printing.Classes
{
    public class TPLExtractStatementInfo : IParallelProcessor<IList<TPLTaskInfo>>, IExtractStatementInfoConsumerProcessorEntities
    {
        public IReturn ReturnObject { get; set; }
        public bool IsGrantorCustodial { get; set; }
        public List<PrintForm> ListPrintForm { get; set; }


        readonly IStatementEngine _mStatementEngine;

        public TPLExtractStatementInfo(IReturn returnObject)
        {
            ReturnObject = returnObject;
            // The engine is resolved once per instance for its return and reused by every task.
            _mStatementEngine = StatementEngineProvider.GetStatementEngine(ReturnObject);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ProcessTask(TPLTaskInfo ti)
        {
            // Set gSet per print form.
            PrintForm pForm = ListPrintForm[ti.Idx];
            StatementInfo pFormStatementInfo = pForm.StatementInfo;
            // A form whose own name equals its overflow parent name, compared case-insensitively,
            // is skipped unchanged.
            if (string.Compare(pForm.Name, pForm.OverflowParentFormName, true, CultureInfo.InvariantCulture) == 0)
            {
                return;
            }

            try
            {
                // K-1 forms whose print flag was reset are counted even when PrepPrintWP is "N".
                bool projectedPrint = pForm.IsK1Form && pForm.IsWPFlagResetByModForte;

                if (pForm.FormType == PrintFormType.Form && ((pForm.PrepPrintWP != "N") || projectedPrint)) //14.2 projected print changes
                {
                    // Fill up dummy IUIStatementInfo and kickoff calculation
                    IUIStatementInfo statementInfo = CreateUIStatementInfo(pForm);

                    ti.FormList = new List<IUIStatementInfo>();
                    ti.FormList.Add(statementInfo);
                    GSetPackage gSet = PrintDocument2.SetGSet(ReturnObject, pForm);
                    // The count is written to the form before it is tested, so a zero count is
                    // stored as well; numbering starts from the task's LastStatementNumber.
                    if ((pForm.StatementInfo.StatementCount = GetStatementList(ti.FormList, ti.LastStatementNumber, gSet)) > 0)
                    {
                        if (statementInfo.IsLandscape)
                        {
                            UpdateLandScapeReferences(pFormStatementInfo, pForm);
                        }
                    }
                    // clean up
                    ti.FormList.Clear();
                    // The task's form list and the form's settings package are cleared after each
                    // form, so nothing carries into the next task.
                    PrintDocument2.ClearGSet(ReturnObject, pForm);
                }
            }
            catch (Exception ex)
            {
                // Puts back the StatementInfo reference taken at the start, logs the error, and
                // moves on to the next task without rethrowing.
                pForm.StatementInfo = pFormStatementInfo;
                LoggingHelper.LogException(ex, "ExtractStatementInfo");
            }
        }

        private int GetStatementList(List<IUIStatementInfo> formList, int startStatementNumber, GSetPackage gOverrides)
        {
            return _mStatementEngine.GetStatementCount(formList, false, startStatementNumber, true, gOverrides);
        }

        private void UpdateLandScapeReferences(StatementInfo statementInfo, PrintForm curPForm)
        {
            //This replaces looping through every form, but the number of forms to update should never be more than 1.
            List<PrintForm> luFormsToUpdate = ListPrintForm.FindAll(
                delegate(PrintForm form)
                {
                    // Matches forms with the same form number as the statement info, the same form
                    // type, the same federal attachment flag and the same entity; the current form
                    // itself is excluded below.
                    return form.FormNumber == statementInfo.FormNumber
                           && form.FormType == curPForm.FormType
                           && form.IsFedAttachmentForm == curPForm.IsFedAttachmentForm
                           && form.CurrentEntity == curPForm.CurrentEntity;
                });
            foreach (PrintForm form in luFormsToUpdate)
            {
                if (!form.Equals(curPForm))
                {
                    // Each other match gets its own clone, flagged with SetStatementReference.
                    form.StatementInfo = (StatementInfo)statementInfo.Clone();
                    form.StatementInfo.SetStatementReference = true;
                }
            }
        }

        private IUIStatementInfo CreateUIStatementInfo(PrintForm printForm)
        {
            if (printForm == null)
            {
                throw (new ArgumentNullException("PrintForm", "PrintForm object is null"));
            }

            IUIStatementInfo uiStatementInfo = new UIStatementInfo();
            uiStatementInfo.FormNumber = (int)printForm.FormNumber;
            uiStatementInfo.Entity = printForm.CurrentEntity;
            uiStatementInfo.Sheet = printForm.CurrentSheet;
            // A form counts as a K-1 when it lies between the K-1 start and end forms, or when it
            // prints only as a K-1 copy: its K-1 copy order number is above zero and its
            // accountant, government and client copy order numbers are all zero.
            uiStatementInfo.IsK1Form = printForm.IsBetweenStartAndEndK1S ||
                                       (printForm.K1CopyOrderNumber > 0 &&
                                       printForm.AccountantCopyOrderNumber == 0 &&
                                       printForm.GovernmentCopyOrderNumber == 0 &&
                                       printForm.ClientCopyOrderNumber == 0);
            uiStatementInfo.SetEntity = true;
            uiStatementInfo.unitGSetName = printForm.GetUnitGSetCode();
            uiStatementInfo.PartnerId = printForm.PartnerID;
            // Overflow forms report their parent's name and are flagged as overflow; other forms
            // use their own name.
            if (!string.IsNullOrEmpty(printForm.OverflowParentFormName))
            {
                uiStatementInfo.IsAOverFlowform = true;
                uiStatementInfo.FormName = printForm.OverflowParentFormName;
            }
            else
            {
                uiStatementInfo.IsAOverFlowform = false;
                uiStatementInfo.FormName = printForm.Name;
            }

            return uiStatementInfo;
        }

        #region Implementation of IParallelProcessor


        public void Process(IList<TPLTaskInfo> items, string currentStatementName = "")
        {
            // Tasks run one after another on the calling thread, in list order;
            // currentStatementName is not used.
            foreach (var ti in items)
            {
                ProcessTask(ti);
            }
        }

        public void Print(IList<TPLTaskInfo> item)
        {
        }

        public void NotifyExitThreadEvent()
        {
        }
        #endregion

    }
}
