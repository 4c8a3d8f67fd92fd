/*
 * Assigns supporting-statement number ranges to print forms and flags, for each copy type, which
 * form ends a run of main forms. UpdateStatementsCount gives every form a fresh StatementInfo,
 * groups the sorted Input forms by form number for a parallel extraction step, and then runs
 * PostProcessNumbering: once for non-K3 forms, and again for K3 forms when the return is eligible.
 * That pass walks the list in order with running counters passed by ref. It resets them at unit or
 * issue-type boundaries and buffers entity-sequence-letter groups so they are numbered together.
 * Afterwards, overflow forms, landscape siblings and grantor-custodial K1 twins take copies of
 * their main form's numbering. SetLastMainForm and SetLastK1FormByEachEntity then sort the shared
 * list in place and set end-of-copy flags, so later callers see the list in the new order.
 */
using System.Collections.Generic;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Core;
using System.Text.RegularExpressions;
using System.Linq;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.ServerRuntime.K3Print;
using MELRILIX.Pfx.Tax;
using System.Collections;
using System;
using System.Diagnostics;
using System.Reflection;
using MELRILIX.Tax.UI.Statements;
using MELRILIX.Tax.UI.Shared;
using MELRILIX.Print.Printing.Classes;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// The class holds no fields; all shared state lives on the PrintForm objects, their
    /// StatementInfo objects and counters passed by ref between methods.
    /// </summary>
    public static class PrintSupportingStatements
    {
        /// <summary>
        /// Builds a UI statement descriptor from the form's entity, sheet, partner and K1-range
        /// flag. The numbering code reads only its IsLandscape value, to decide whether sibling
        /// forms should reference the same statements.
        /// </summary>
        private static IUIStatementInfo CreateUIStatementInfo(PrintForm printForm)
        {
            IUIStatementInfo stmtInfo = new UIStatementInfo();
            stmtInfo.FormNumber = (int)printForm.FormNumber;
            stmtInfo.Entity = printForm.CurrentEntity;
            stmtInfo.Sheet = printForm.CurrentSheet;
            stmtInfo.IsK1Form = printForm.IsBetweenStartAndEndK1S;
            stmtInfo.SetEntity = true;
            stmtInfo.PartnerId = printForm.PartnerID;
            // An overflow form is described under its parent's name, so it shares the parent's
            // statement identity.
            if (!string.IsNullOrEmpty(printForm.OverflowParentFormName))
            {
                stmtInfo.IsAOverFlowform = true;
                stmtInfo.FormName = printForm.OverflowParentFormName;
            }
            else
            {
                stmtInfo.IsAOverFlowform = false;
                stmtInfo.FormName = printForm.Name;
            }
            return stmtInfo;
        }

        /// <summary>
        /// Returns the unit code that counts as the "last unit" after this form. Only Input or
        /// PreparerInput forms whose UnitCode contains at least one letter move it, and
        /// federal-attachment FedAttach forms and ByF1040Locator forms still keep the previous
        /// value. Example: an Input ByUnit form with unit "CA" returns "CA", while a form with unit
        /// "12" returns strCurUnit unchanged.
        /// </summary>
        private static string GetCurrentUnitCode(PrintForm pForm, string strCurUnit)
        {
            string strReturnUnitCode;

            if ((pForm.FormType == PrintFormType.Input || pForm.FormType == PrintFormType.PreparerInput))
            {
                // The pattern is unanchored, so any single letter anywhere in the code matches. A
                // null UnitCode makes Regex.IsMatch throw.
                if (Regex.IsMatch(pForm.UnitCode, "[A-Za-z]+"))
                {
                    if (pForm.IsFedAttachmentForm && pForm.FormIssueStmtType == IssueStatementType.FedAttach)
                        strReturnUnitCode = strCurUnit;
                    else if (pForm.FormIssueStmtType == IssueStatementType.ByF1040Locator)
                        strReturnUnitCode = strCurUnit;
                    else
                        strReturnUnitCode = pForm.UnitCode;
                }
                else
                    strReturnUnitCode = strCurUnit;
            }
            else
                strReturnUnitCode = strCurUnit;

            return strReturnUnitCode;
        }

        /// <summary>
        /// Requests a counter reset only for Input or PreparerInput forms that are either ordinary
        /// ByUnit forms or FedAttach attachment forms, and whose unit differs from the tracked one.
        /// The comparison is exact and untrimmed, unlike the trimmed comparison used for end flags.
        /// </summary>
        private static bool RequireResetByUnitCode(PrintForm pForm, string lastUnitCode)
        {
            bool reset = false;
            if ((pForm.FormType == PrintFormType.Input || pForm.FormType == PrintFormType.PreparerInput))
            {
                if ((!pForm.IsFedAttachmentForm && pForm.FormIssueStmtType == IssueStatementType.ByUnit)
                    || (pForm.IsFedAttachmentForm && pForm.FormIssueStmtType == IssueStatementType.FedAttach))
                    if (pForm.UnitCode != lastUnitCode)
                        reset = true;
            }

            return reset;
        }

        /// <summary>
        /// Seeds the federal-attachment counter from the first form, in list order, that has the
        /// same Name and unit "FD". It falls back to 1 when there is no such form or when that
        /// form's start number is still 0.
        /// </summary>
        private static int GetFedAttachmentFormNumber(PrintForm printForm, List<PrintForm> listPrintForm)
        {
            int fedAttFormNumber = 1;

            List<PrintForm> fedAttachmentPForm = listPrintForm.FindAll(p => p.Name.Equals(printForm.Name) && p.UnitCode.Equals("FD"));
            if (fedAttachmentPForm != null && fedAttachmentPForm.Count > 0)
            {
                fedAttFormNumber = fedAttachmentPForm.First().StatementInfo.StartStatementNumber;
                if (fedAttFormNumber == 0)
                    fedAttFormNumber = 1;
            }
            return fedAttFormNumber;
        }

        /// <summary>
        /// Copies the numbering of each main-copy form onto its K1-only twins, matched by form
        /// number, unit, GSet, entity and sheet. Each twin takes the main form's range.
        /// </summary>
        private static void UpdateNonK1Form4GrantorCustodial(List<PrintForm> listPrintForm, Dictionary<PrintForm, List<int>> listNonK1Forms4GrantorCustodial)
        {
            // Keys are the forms recorded during numbering as grantor-custodial main copies with
            // no K1 order number.
            foreach (var item in listNonK1Forms4GrantorCustodial.Keys)
            {
                // A twin must be K1-only: a positive K1 order and zero accountant, government and
                // client orders. The prepare order is not checked.
                List<PrintForm> printForms = listPrintForm.FindAll(p => p.FormNumber == item.FormNumber && p.K1CopyOrderNumber > 0 && p.AccountantCopyOrderNumber == 0 && p.GovernmentCopyOrderNumber == 0 && p.ClientCopyOrderNumber == 0  && p.UnitCode == item.UnitCode && p.UnitGSet == item.UnitGSet && p.CurrentEntity == item.CurrentEntity && p.CurrentSheet == item.CurrentSheet);
                foreach (PrintForm k1Twin in printForms)
                {
                    k1Twin.StatementInfo.Entity = item.StatementInfo.Entity;
                    k1Twin.StatementInfo.FormName = item.StatementInfo.FormName;
                    k1Twin.StatementInfo.FormNumber = item.StatementInfo.FormNumber;
                    k1Twin.StatementInfo.IsAOverFlow = item.StatementInfo.IsAOverFlow;
                    k1Twin.StatementInfo.IsFormEndPerOccK1Copy = item.StatementInfo.IsFormEndPerOccK1Copy;
                    k1Twin.StatementInfo.IsK1Form = true;
                    // Partner id and name come from the twin itself, not the main form, so each K1
                    // copy keeps its own partner.
                    k1Twin.StatementInfo.K1PartnerId = k1Twin.PartnerID;
                    k1Twin.StatementInfo.K1PartnerName = k1Twin.PartnerName;
                    k1Twin.StatementInfo.IsMainFormEndAcctCopy = item.StatementInfo.IsMainFormEndAcctCopy;
                    k1Twin.StatementInfo.IsMainFormEndClientCopy = item.StatementInfo.IsMainFormEndClientCopy;
                    k1Twin.StatementInfo.IsMainFormEndGvtCopy = item.StatementInfo.IsMainFormEndGvtCopy;
                    k1Twin.StatementInfo.PrintFlag = item.StatementInfo.PrintFlag;
                    k1Twin.StatementInfo.SetStatementReference = item.StatementInfo.SetStatementReference;
                    k1Twin.StatementInfo.Sheet = item.StatementInfo.Sheet;
                    // The main form's range is always taken, so the twin's numbers match it.
                    k1Twin.StatementInfo.StartStatementNumber = item.StatementInfo.StartStatementNumber;
                    k1Twin.StatementInfo.EndStatementNumber = item.StatementInfo.EndStatementNumber;
                    k1Twin.StatementInfo.StatementCount = item.StatementInfo.StatementCount;
                }
            }
        }

        /// <summary>
        /// Public entry point, run before printing so every form ends up with a range and end
        /// flags. All earlier StatementInfo content is discarded first, so the method is not
        /// incremental.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public static void UpdateStatementsCount(IReturn returnObj, List<PrintForm> printFormList, bool isGrantorCustodial)
        {
            // Every form gets a new StatementInfo, including the non-Input forms that are not sent
            // to the parallel step.
            foreach (PrintForm printForm in printFormList)
            {
                printForm.StatementInfo = new StatementInfo();
            }
            // Only Input forms go to the parallel step. PreparerInput forms are excluded here but
            // are still walked by PostProcessNumbering.
            List<PrintForm> printFormListFlt = printFormList.FindAll(printForm => printForm.FormType == PrintFormType.Input);

            // Only the filtered copy is sorted. The order of printFormList is left as the caller
            // gave it until SetLastMainForm sorts it.
            printFormListFlt.Sort(new PrintFormSorter());

            List<IUIStatementInfo> formList = new List<IUIStatementInfo>();
            int j = printFormListFlt != null ? printFormListFlt.Count : 0;
            // With no Input forms the method returns here, so no numbering or end flags are
            // computed and every StatementInfo stays at its defaults.
            if (j == 0) return;

            Stopwatch sw = new Stopwatch(); sw.Start();
            var pp = new TPLParallelPrint<IList<TPLTaskInfo>, TPLTaskInfo>(new TPLExtractStatementInfoFactory { ListPrintForm = printFormListFlt, IsGrantorCustodial = isGrantorCustodial, ReturnObject = returnObj }, 2);

            // Consecutive forms sharing a FormNumber form one task list. Example: form numbers 5,
            // 5, 7 give the groups [0, 1] and [2]. A first form numbered 0 simply joins the
            // initial empty list.
            ushort lastFormNumbering = 0;
            IList<TPLTaskInfo> tplTaskInfoList = new List<TPLTaskInfo>();
            for (int i = 0; i < j; i++)
            {
                TPLTaskInfo tplTaskInfo = new TPLTaskInfo();

                // Idx indexes printFormListFlt, the sorted filtered list handed to the factory,
                // not the caller's list. The "Last" fields are snapshots of this form's own
                // values.
                tplTaskInfo.Idx = i;
                tplTaskInfo.LastUnitCode = printFormListFlt[i].UnitCode;

                tplTaskInfo.LastFormIssueStmtType = printFormListFlt[i].FormIssueStmtType;
                tplTaskInfo.LastFedAttachmentForm = printFormListFlt[i].IsFedAttachmentForm;
                tplTaskInfo.LastPrepareOrderNumberZero = printFormListFlt[i].PrepareCopyOrderNumber == 0;
                // All tasks share this one formList instance, while each task gets its own
                // dictionary.
                tplTaskInfo.FormList = formList;
                tplTaskInfo.ListNonK1FormInGrantorCustodial = new Dictionary<PrintForm, List<int>>();

                if (lastFormNumbering == printFormListFlt[i].FormNumber)
                {
                    tplTaskInfoList.Add(tplTaskInfo);
                }
                else
                {
                    // Skips the initial empty list, so only groups holding forms are queued.
                    if (tplTaskInfoList.Count > 0)
                    {
                        pp.Add(tplTaskInfoList);
                    }
                    tplTaskInfoList = new List<TPLTaskInfo>();
                    tplTaskInfoList.Add(tplTaskInfo);

                    lastFormNumbering = printFormListFlt[i].FormNumber;
                }
            }
            // The final group is queued after the loop. Since j is above 0 here, it always holds
            // at least one task.
            pp.Add(tplTaskInfoList);

            pp.Process();
            sw.Stop();

            // Numbering reads the StatementCount values on each StatementInfo as they stand after
            // Process returns.
            PostProcessNumbering(returnObj, printFormList, isGrantorCustodial, false);

            // If the return currently open has K3 statements print.
            if (K3PrintManager.IsReturnEligible(returnObj))
                PostProcessNumbering(returnObj, printFormList, isGrantorCustodial, true);

            bool isShortCode = false;
            // Short code "F" is passed as bIgnoreK1Form, so K1 forms are treated like main forms
            // when end flags are set.
            if (returnObj.ReturnInfo.TaxSystemInfo.ShortCode.Equals("F"))
            {
                isShortCode = true;
            }
            // End flags are also computed at the end of each PostProcessNumbering pass. They are
            // only ever set to true, so repeated runs add flags and never clear any.
            SetLastMainForm(printFormList, CopyTypeOptions.Accountant, isShortCode);
            SetLastMainForm(printFormList, CopyTypeOptions.Government, isShortCode);
            SetLastMainForm(printFormList, CopyTypeOptions.Client, isShortCode);
            SetLastK1FormByEachEntity(printFormList);
        }

        /// <summary>
        /// Walks listPrintForm in its current order, handling only forms whose IsK3Form equals
        /// isK3Forms. One counter numbers ordinary forms and another numbers federal-attachment
        /// forms. Forms in an entity-sequence-letter group are buffered and numbered together when
        /// the group ends.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        private static void PostProcessNumbering(IReturn returnObj, List<PrintForm> listPrintForm, bool isGrantorCustodial, bool isK3Forms)
        {
            // Both counters are 1-based. A form with 3 statements starting at 1 takes 1 to 3.
            int lastStatementNumber = 1;
            int lastFedAttachmentFormNumber = 1;
            string lastUnitCode = string.Empty;
            bool lastFedAttachmentForm = false;
            // Assigned from the first form below. The empty-list return comes first, so it is
            // never read unassigned.
            IssueStatementType lastFormIssueStmtType;

            #region Initialize Variables
            int j = 0;
            if (listPrintForm != null)
                j = listPrintForm.Count;
            if (j == 0)
                return;

            // The K3 pass continues after the highest end number among all numbered "FD" forms,
            // whether K3 or not. Example: if those forms end at 7, K3 numbering starts at 8.
            if (isK3Forms)
            {
                IEnumerable<PrintForm> k3PrintForms = listPrintForm.Where(x => x.StatementInfo != null && x.StatementInfo.StartStatementNumber >= 1 && x.UnitCode == "FD");

                if (k3PrintForms.Any())
                {
                    lastStatementNumber = k3PrintForms.Max(x => x.StatementInfo.EndStatementNumber) + 1;
                }
            }

            // The tracked values are seeded from the first form of the whole list, even when that
            // form belongs to the other pass.
            lastUnitCode = listPrintForm[0].UnitCode;
            lastFedAttachmentForm = listPrintForm[0].IsFedAttachmentForm;
            lastFormIssueStmtType = listPrintForm[0].FormIssueStmtType;
            bool lastPrepareOrderNumberZero = listPrintForm[0].PrepareCopyOrderNumber == 0;
            // Dictionary.Add throws on a duplicate key. Inside the try below, that is caught per
            // form, but during the final flush after the loop it propagates.
            Dictionary<PrintForm, List<int>> listNonK1FormInGrantorCustodial = new Dictionary<PrintForm, List<int>>();

            // True while the current form is being buffered into the entity group instead of
            // numbered immediately.
            bool setEntityGroup = false;

            #endregion
            using (EntityGroup entityGroup = new EntityGroup())
            {
                for (int i = 0; i < j; i++)
                {
                    PrintForm printForm = listPrintForm[i];
                    // If is K3 form filter form list else continue
                    if (printForm.IsK3Form == isK3Forms)
                    {
                        // The previous form in the list, even if it was skipped by this pass.
                        PrintForm lastPrintForm = i > 0 ? listPrintForm[i - 1] : null;
                        // backup refers to the same StatementInfo object as the form, so writes
                        // through it are writes to the form. The catch only restores this
                        // reference and does not undo partial changes.
                        StatementInfo backup = printForm.StatementInfo;

                        #region Passing the GSet to the printFormShell due to GSet used for logic del ue to trigger a CAR process for the CurrentEntity.
                        PrintDocument2.SetGSet(returnObj, printForm);
                        #endregion

                        // Forms whose Name equals their OverflowParentFormName, ignoring case, are
                        // not numbered here; they receive a clone later in
                        // UpdateStatementReferenceForOverflows. A form with no parent name
                        // compares unequal and proceeds.
                        if (string.Compare(printForm.Name, printForm.OverflowParentFormName, StringComparison.CurrentCultureIgnoreCase) != 0)
                        {
                            try
                            {
                                if (FormHelper.IsEntitySequenceLetterType(printForm.EntityGroupSeq))
                                {
                                    // The buffered group is flushed when the sequence letter
                                    // changes, or when the letter stays the same but the form
                                    // number changes on a form whose PrepPrintWP is "S". The flush
                                    // happens before the current form is added, so the current
                                    // form starts the new group.
                                    if ((entityGroup.CurEntitySequenceLetterType != printForm.EntityGroupSeq)
                                        || ((entityGroup.CurEntitySequenceLetterType == printForm.EntityGroupSeq)
                                        && (entityGroup.CurFormNumber != printForm.FormNumber) && (printForm.PrepPrintWP == "S")))
                                    {
                                        AssignStatementNumber2EntityGroup(listPrintForm, isGrantorCustodial, ref lastStatementNumber, ref lastFedAttachmentFormNumber, listNonK1FormInGrantorCustodial, entityGroup);
                                        entityGroup.CurEntitySequenceLetterType = printForm.EntityGroupSeq;
                                        entityGroup.CurFormNumber = (int)printForm.FormNumber;
                                        if (entityGroup.EntityGroupFormList != null)
                                            entityGroup.EntityGroupFormList.Clear();
                                    }
                                    setEntityGroup = true;
                                }
                                else
                                {
                                    // A form outside any letter group first flushes whatever is
                                    // buffered, so those forms are numbered before it.
                                    AssignStatementNumber2EntityGroup(listPrintForm, isGrantorCustodial, ref lastStatementNumber, ref lastFedAttachmentFormNumber, listNonK1FormInGrantorCustodial, entityGroup);
                                    entityGroup.CurEntitySequenceLetterType = string.Empty;
                                    if (entityGroup.EntityGroupFormList != null)
                                        entityGroup.EntityGroupFormList.Clear();
                                    setEntityGroup = false;
                                }
                                // The reset is checked after the flush, so the flushed group is
                                // numbered from the old counters and only forms from here on
                                // restart at 1.
                                if (ResetStatementNumber(lastUnitCode, lastFormIssueStmtType, lastPrintForm, printForm))
                                {
                                    lastStatementNumber = 1;
                                    lastFedAttachmentFormNumber = 1;
                                }
                                // When the attachment status changes on a FedAttach form, the
                                // attachment counter is reseeded. The tracked status is updated
                                // only in this branch.
                                if (printForm.IsFedAttachmentForm != lastFedAttachmentForm)
                                    if (printForm.FormIssueStmtType == IssueStatementType.FedAttach)
                                    {
                                        lastFedAttachmentFormNumber = GetFedAttachmentFormNumber(printForm, listPrintForm);
                                        lastFedAttachmentForm = printForm.IsFedAttachmentForm;
                                    }
                                if ((printForm.PrepareCopyOrderNumber == 0) != lastPrepareOrderNumberZero)
                                    lastPrepareOrderNumberZero = (printForm.PrepareCopyOrderNumber == 0);

                                // Only Input forms receive numbers. PreparerInput forms still get
                                // the unit and print properties copied further down.
                                if (printForm.FormType == PrintFormType.Input)
                                {
                                    // A PrepPrintWP of "N" blocks numbering unless the flag was
                                    // reset on a K1 form.
                                    if (printForm.PrepPrintWP != "N" || (printForm.IsWPFlagResetByModForte && printForm.IsK1Form))
                                    {
                                        if (printForm.AccountantCopyOrderNumber > 0 || printForm.GovernmentCopyOrderNumber > 0 || printForm.ClientCopyOrderNumber > 0 || printForm.K1CopyOrderNumber > 0 || printForm.PrepareCopyOrderNumber > 0 || printForm.FedCityStateOrderNumber > 0)
                                        {
                                            IUIStatementInfo stmtInfo = CreateUIStatementInfo(printForm);

                                            // These descriptors are written whenever some copy
                                            // order is positive, even when the form has no
                                            // statements.
                                            printForm.StatementInfo.FormNumber = (int)printForm.FormNumber;
                                            printForm.StatementInfo.Entity = printForm.CurrentEntity;
                                            printForm.StatementInfo.Sheet = printForm.CurrentSheet;
                                            printForm.StatementInfo.IsK1Form = printForm.IsBetweenStartAndEndK1S;
                                            printForm.StatementInfo.FormName = string.IsNullOrEmpty(printForm.OverflowParentFormName) ? printForm.Name : printForm.OverflowParentFormName;
                                            printForm.StatementInfo.IsAOverFlow = string.IsNullOrEmpty(printForm.OverflowParentFormName)? false : true;

                                            printForm.StatementInfo.FormIssueStmtType = printForm.FormIssueStmtType;
                                            int stmtCount = printForm.StatementInfo.StatementCount;
                                            if (stmtCount > 0)
                                            {
                                                // && binds tighter than ||, so the last clause is K1
                                                // order > 0 with a zero prepare order. Example:
                                                // prepare 0, K1 3 and no "Z" flags gives true.
                                                // Prepare 0, K1 0 and no "Z" flags gives false, and
                                                // the form keeps a 0 to 0 range.
                                                if (printForm.PrepareCopyOrderNumber > 0 || printForm.AccountantForm == "Z" || printForm.GovernmentForm == "Z" || printForm.ClientForm == "Z" || printForm.K1CopyOrderNumber > 0 && printForm.PrepareCopyOrderNumber == 0)
                                                {
                                                    if (setEntityGroup)
                                                    {
                                                        // Buffered forms are keyed by their entity and sheet
                                                        // attachment info. Forms with an equal key share one
                                                        // list and are numbered at the next flush.
                                                        EntityKeyInfo entityKeyInfo = PrintFormHelper.GetAttachmentInfo(printForm.CurrentEntity, (ushort)printForm.CurrentSheet, returnObj);
                                                        if (entityGroup.EntityGroupFormList.ContainsKey(entityKeyInfo))
                                                        {
                                                            entityGroup.EntityGroupFormList[entityKeyInfo].Add(printForm);
                                                        }
                                                        else
                                                        {
                                                            List<IPrintForm> iPrintFormList = new List<IPrintForm>();
                                                            iPrintFormList.Add(printForm);
                                                            entityGroup.EntityGroupFormList.Add(entityKeyInfo, iPrintFormList);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (printForm.IsFedAttachmentForm && printForm.FormIssueStmtType == IssueStatementType.FedAttach)
                                                        {
                                                            // The parent is the first non-attachment form with
                                                            // the same entity, sheet and name. It reseeds the
                                                            // counter only if it already has a start number from
                                                            // this or an earlier pass.
                                                            var parentPrintForm = listPrintForm.Find(form => 
                                                                !form.IsFedAttachmentForm &&
                                                                form.CurrentEntity == printForm.CurrentEntity &&
                                                                form.CurrentSheet == printForm.CurrentSheet &&
                                                                form.Name == printForm.Name
                                                            );
                                                            if (parentPrintForm != null && parentPrintForm.StatementInfo != null && parentPrintForm.StatementInfo.StartStatementNumber > 0)
                                                                lastFedAttachmentFormNumber = parentPrintForm.StatementInfo.StartStatementNumber;

                                                            // The attachment range starts at a numbered parent
                                                            // form's start number, so a federal
                                                            // attachment reuses its main form's numbering
                                                            // instead of continuing the running count. With a
                                                            // parent starting at 4 and 2 statements, this form
                                                            // gets 4 to 5 and the next attachment starts at 6.
                                                            backup.StartStatementNumber = lastFedAttachmentFormNumber;
                                                            backup.EndStatementNumber = stmtCount + lastFedAttachmentFormNumber - 1;
                                                            lastFedAttachmentFormNumber = stmtCount + lastFedAttachmentFormNumber;
                                                        }
                                                        else
                                                        {
                                                            // Example: with the counter at 3 and 4 statements,
                                                            // the form takes 3 to 6 and the counter moves to 7.
                                                            backup.StartStatementNumber = lastStatementNumber;
                                                            backup.EndStatementNumber = stmtCount + lastStatementNumber - 1;

                                                            // Grantor-custodial main copies without a K1 order
                                                            // are remembered so their K1-only twins can copy the
                                                            // range afterwards. Every branch here advances the
                                                            // counter by the same count.
                                                            if (isGrantorCustodial)
                                                            {
                                                                if (printForm.AccountantCopyOrderNumber > 0 || printForm.GovernmentCopyOrderNumber > 0 || printForm.ClientCopyOrderNumber > 0)
                                                                {
                                                                    if (printForm.K1CopyOrderNumber == 0)
                                                                    {
                                                                        List<int> positions = new List<int>();
                                                                        positions.Add(backup.StartStatementNumber);
                                                                        positions.Add(backup.EndStatementNumber);
                                                                        listNonK1FormInGrantorCustodial.Add(printForm, positions);
                                                                    }
                                                                    lastStatementNumber = stmtCount + lastStatementNumber;
                                                                }
                                                                else
                                                                    lastStatementNumber = printForm.StatementInfo.StatementCount + lastStatementNumber;
                                                            }
                                                            else
                                                                lastStatementNumber = stmtCount + lastStatementNumber;
                                                        }
                                                        // Landscape forms share their range with
                                                        // same-numbered siblings through cloned references.
                                                        // Buffered forms get this in
                                                        // AssignStatementNumber2EntityGroup instead.
                                                        if (stmtInfo.IsLandscape)
                                                            UpdateLandScapeReferences(listPrintForm, backup, printForm);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Unit, GSet and per-copy print properties are copied for every
                                // form that reaches this point, numbered or not.
                                printForm.StatementInfo.UnitCode = printForm.UnitCode;
                                printForm.StatementInfo.GSet = printForm.UnitGSet;
                                printForm.StatementInfo.AcctPFProperty = printForm.AcctPrintProperty;
                                printForm.StatementInfo.GovtPFProperty = printForm.GovtPrintProperty;
                                printForm.StatementInfo.ClientPFProperty = printForm.ClientPrintProperty;
                                printForm.StatementInfo.K1PrintProperty = printForm.K1PrintProperty;

                                // Tracked values are updated after numbering, so the reset check
                                // for the next form compares against this form.
                                lastUnitCode = GetCurrentUnitCode(printForm, lastUnitCode);

                                if (printForm.FormIssueStmtType != lastFormIssueStmtType)
                                    lastFormIssueStmtType = printForm.FormIssueStmtType;
                            }
                            catch (Exception)
                            {
                                printForm.StatementInfo = backup;
                            }
                            #region Release GSet
                            // The GSet set before the try is released whether or not the try
                            // succeeded.
                            PrintDocument2.ClearGSet(returnObj);
                            #endregion
                        }
                    }
                }

                // After the final form, whatever is still buffered in the entity group is
                // numbered. Otherwise the last group would keep start and end numbers of 0.
                if (entityGroup.EntityGroupFormList != null && entityGroup.EntityGroupFormList.Count > 0)
                    AssignStatementNumber2EntityGroup(listPrintForm, isGrantorCustodial, ref lastStatementNumber, ref lastFedAttachmentFormNumber, listNonK1FormInGrantorCustodial, entityGroup);

                // The buffer is emptied and dropped before EntityGroup is disposed.
                if (entityGroup != null && entityGroup.EntityGroupFormList != null)
                {
                    entityGroup.EntityGroupFormList.Clear();
                    entityGroup.EntityGroupFormList = null;
                }
            }

            // Twins are copied only after all numbering, including flushed groups, has finished.
            if (isGrantorCustodial)
                UpdateNonK1Form4GrantorCustodial(listPrintForm, listNonK1FormInGrantorCustodial);

            UpdateStatementReferenceForOverflows(listPrintForm);

            // Sorting here reorders the caller's list in place. The K3 pass that may follow
            // therefore walks the list in the comparer's order, not the original order.
            bool isBlockCopies = false;
            if (returnObj.ReturnInfo.TaxSystemInfo.ShortCode.Equals("F"))
            {
                isBlockCopies = true;
            }
            SetLastMainForm(listPrintForm, CopyTypeOptions.Accountant, isBlockCopies);
            SetLastMainForm(listPrintForm, CopyTypeOptions.Government, isBlockCopies);
            SetLastMainForm(listPrintForm, CopyTypeOptions.Client, isBlockCopies);
            SetLastK1FormByEachEntity(listPrintForm);
        }

        /// <summary>
        /// Gives overflow forms their main form's numbering as a reference. The main form is the
        /// first form named as the overflow's parent, with the same entity and a positive count. A
        /// clone is made only when the overflow has no StatementInfo, or has a zero count and the
        /// same name as its parent; these are the self-named forms skipped during numbering.
        /// </summary>
        private static void UpdateStatementReferenceForOverflows(List<PrintForm> listPrintForm)
        {
            List<PrintForm> overFlows = listPrintForm.FindAll(form => !string.IsNullOrEmpty(form.OverflowParentFormName));
            if (overFlows.Count > 0)
            {
                foreach (PrintForm ovForm in overFlows)
                {
                    PrintForm mainForm = listPrintForm.Find(form => form.Name == ovForm.OverflowParentFormName && form.StatementInfo != null && form.StatementInfo.StatementCount > 0 && form.CurrentEntity == ovForm.CurrentEntity);
                    if (mainForm != null)
                    {
                        if (ovForm.StatementInfo == null || (ovForm.StatementInfo.StatementCount == 0 && ovForm.Name == mainForm.Name))
                        {
                            ovForm.StatementInfo = (StatementInfo)mainForm.StatementInfo.Clone();
                            ovForm.StatementInfo.IsAOverFlow = true;
                            ovForm.StatementInfo.SetStatementReference = true;
                            // The clone refers to the main form's statements instead of producing
                            // its own.
                            ovForm.StatementInfo.CreateStatement = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Numbers every buffered form with statements, using the caller's counters by ref, so
        /// numbering after the flush continues without a gap.
        /// </summary>
        private static void AssignStatementNumber2EntityGroup(List<PrintForm> listPrintForm, bool isGrantorCustodial, ref int lastStatementNumber, ref int lastFedAttachmentFormNumber, Dictionary<PrintForm, List<int>> listNonK1FormInGrantorCustodial, EntityGroup oEntityGroup)
        {
            foreach (EntityKeyInfo key in oEntityGroup.EntityGroupFormList.Keys)
            {
                foreach (PrintForm printForm in oEntityGroup.EntityGroupFormList[key])
                {
                    if (printForm.StatementInfo.StatementCount > 0)
                    {
                        IUIStatementInfo stmtInfo = CreateUIStatementInfo(printForm);
                        // Unlike inline numbering, attachment forms here take the running
                        // attachment counter with no parent reseed.
                        if (printForm.IsFedAttachmentForm && printForm.FormIssueStmtType == IssueStatementType.FedAttach)
                        {
                            printForm.StatementInfo.StartStatementNumber = lastFedAttachmentFormNumber;
                            printForm.StatementInfo.EndStatementNumber = printForm.StatementInfo.StatementCount + lastFedAttachmentFormNumber - 1;
                            lastFedAttachmentFormNumber = printForm.StatementInfo.StatementCount + lastFedAttachmentFormNumber;
                        }
                        else
                        {
                            printForm.StatementInfo.StartStatementNumber = lastStatementNumber;
                            printForm.StatementInfo.EndStatementNumber = printForm.StatementInfo.StatementCount + lastStatementNumber - 1;

                            if (isGrantorCustodial)
                            {
                                if (printForm.AccountantCopyOrderNumber > 0 || printForm.GovernmentCopyOrderNumber > 0 || printForm.ClientCopyOrderNumber > 0)
                                {
                                    if (printForm.K1CopyOrderNumber == 0)
                                    {
                                        List<int> positions = new List<int>();
                                        positions.Add(printForm.StatementInfo.StartStatementNumber);
                                        positions.Add(printForm.StatementInfo.EndStatementNumber);
                                        listNonK1FormInGrantorCustodial.Add(printForm, positions);
                                    }
                                    lastStatementNumber = printForm.StatementInfo.StatementCount + lastStatementNumber;
                                }
                                else if (!printForm.PrintCategories.Contains("K1P"))
                                    lastStatementNumber = printForm.StatementInfo.StatementCount + lastStatementNumber;
                            }
                            else
                                lastStatementNumber = printForm.StatementInfo.StatementCount + lastStatementNumber;
                        }
                        if (stmtInfo.IsLandscape)
                            UpdateLandScapeReferences(listPrintForm, printForm.StatementInfo, printForm);
                    }
                }
            }
        }

        /// <summary>
        /// Gives every other form with the same form number, form type, attachment flag and entity
        /// (any sheet) its own clone of the range, marked as a reference. Such a sibling that is
        /// numbered later in the pass writes into its clone.
        /// </summary>
        private static void UpdateLandScapeReferences(List<PrintForm> listPrintForm, StatementInfo statementInfo, PrintForm curPForm)
        {
            List<PrintForm> pForms = listPrintForm.FindAll(form => form.FormNumber == statementInfo.FormNumber && form.FormType == curPForm.FormType && form.IsFedAttachmentForm == curPForm.IsFedAttachmentForm && form.CurrentEntity == curPForm.CurrentEntity);
            foreach (PrintForm printForm in pForms)
            {
                if (!printForm.Equals(curPForm))
                {
                    printForm.StatementInfo = (StatementInfo)statementInfo.Clone();
                    printForm.StatementInfo.SetStatementReference = true;
                }
            }
        }

        /// <summary>
        /// Decides whether both counters restart at 1 before the current form. Example: the
        /// previous form is ByUnit "CA" and the current form is ByForm "NY", so it resets. A ByForm
        /// form on the same unit does not.
        /// </summary>
        private static bool ResetStatementNumber(string lastUnitCode, IssueStatementType lastFormIssueStmtType, PrintForm lastPrintForm, PrintForm curPrintForm)
        {
            if (RequireResetByUnitCode(curPrintForm, lastUnitCode))
                return true;
            // Entering ByF1040Locator from any other type always resets. Entering ByForm resets
            // only when the previous form's unit differs.
            if (curPrintForm.FormIssueStmtType != lastFormIssueStmtType)
            {
                if (curPrintForm.FormIssueStmtType == IssueStatementType.ByF1040Locator && lastFormIssueStmtType != IssueStatementType.ByF1040Locator)
                    return true;
                else if (curPrintForm.FormIssueStmtType == IssueStatementType.ByForm && lastFormIssueStmtType != IssueStatementType.ByForm && lastPrintForm != null && lastPrintForm.UnitCode != curPrintForm.UnitCode)
                    return true;
            }
            // Consecutive ByF1040Locator forms restart numbering when their unit codes differ.
            // This uses the previous form's own unit, not the tracked last unit.
            if (curPrintForm.FormIssueStmtType == IssueStatementType.ByF1040Locator && lastFormIssueStmtType == IssueStatementType.ByF1040Locator && lastPrintForm != null && lastPrintForm.UnitCode != curPrintForm.UnitCode)
                return true;
            return false;
        }

        /// <summary>
        /// Sets the end flag belonging to one copy type. It is only called with true here, so flags
        /// only ever go from false to true.
        /// </summary>
        private static void SetMainFormEndPropertyByCopyType(CopyTypeOptions copyType, PrintForm printForm, bool value)
        {
            switch (copyType)
            {
                case CopyTypeOptions.Accountant:
                    printForm.StatementInfo.IsMainFormEndAcctCopy = value;
                    break;
                case CopyTypeOptions.Government:
                    printForm.StatementInfo.IsMainFormEndGvtCopy = value;
                    break;
                case CopyTypeOptions.Client:
                    printForm.StatementInfo.IsMainFormEndClientCopy = value;
                    break;
                case CopyTypeOptions.K1:
                    printForm.StatementInfo.IsFormEndPerOccK1Copy = value;
                    break;
            }
        }
        /// <summary>
        /// Scans backward from curIdx for the nearest earlier form whose order property for this
        /// copy type is positive. It returns -1 when none exists, which is always the case for
        /// curIdx 0.
        /// </summary>
        private static int GetLastFormIndexByCopyType(CopyTypeOptions copyType, List<PrintForm> lstMainForms, int curIdx)
        {
            int retVal = -1;
            string prop = PrintFormHelper.GetCopyTypeOrder(copyType);
            PropertyInfo orderInfo = GetProperty(typeof(PrintForm), prop);
            for (int i = curIdx - 1; i >= 0; i--)
            {
                if ((int)orderInfo.GetValue(lstMainForms[i], null) > 0)
                {
                    retVal = i;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns true when a main-form run ends before the current form. That happens when a
        /// ByUnit Input or PreparerInput form changes the trimmed unit, when the issue type
        /// switches into or out of ByForm relative to the previous form of this copy type, or when
        /// two ByF1040Locator forms have different trimmed units.
        /// </summary>
        private static bool IsThisRightPlaceToSetMainFormEnd(int lastFormIndexByCopyType, string lastUnitCode, int curFormIdx, List<PrintForm> lstMainForms)
        {
            bool retVal = false;

            if (lstMainForms[curFormIdx].FormIssueStmtType == IssueStatementType.ByUnit && lstMainForms[curFormIdx].UnitCode.Trim() != lastUnitCode.Trim())
            {
                if (lstMainForms[curFormIdx].FormType == PrintFormType.Input || lstMainForms[curFormIdx].FormType == PrintFormType.PreparerInput)
                {
                    retVal = true;
                    return retVal;
                }
            }

            if (lastFormIndexByCopyType >= 0 && lstMainForms[curFormIdx].FormIssueStmtType == IssueStatementType.ByForm &&
                lstMainForms[lastFormIndexByCopyType].FormIssueStmtType != IssueStatementType.ByForm)
            {
                retVal = true;
            }

            else if (lastFormIndexByCopyType >= 0 && lstMainForms[curFormIdx].FormIssueStmtType != IssueStatementType.ByForm &&
                        lstMainForms[lastFormIndexByCopyType].FormIssueStmtType == IssueStatementType.ByForm)
            {
                retVal = true;
            }

            else if (lastFormIndexByCopyType >= 0 && lstMainForms[curFormIdx].FormIssueStmtType == IssueStatementType.ByF1040Locator &&
                     lstMainForms[lastFormIndexByCopyType].FormIssueStmtType == IssueStatementType.ByF1040Locator &&
                     lstMainForms[curFormIdx].UnitCode.Trim() != lstMainForms[lastFormIndexByCopyType].UnitCode.Trim())
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Sorts the list in place for this copy type, then walks forms with a nonzero order.
        /// curFormIdx tracks the latest candidate main form; when a boundary is found at form i,
        /// the flag is set on that earlier candidate. curFormIdx starts at 0, so a boundary found
        /// before any candidate marks the form at index 0.
        /// </summary>
        private static void SetLastMainForm(List<PrintForm> lstMainForms, CopyTypeOptions copyType, bool bIgnoreK1Form)
        {
            #region Create default variable values
            int frmNumCnt = lstMainForms.Count;
            if (frmNumCnt == 0)
                return;

            int lastFrmIdx = frmNumCnt - 1;
            string lastUnitCode = string.Empty;
            int curFormIdx = 0;
            #endregion

            #region Sort the List of PrintForm (Based on form number, unit code and statemetnt number) and get all the print forms with the copy order number greater than one.
            lstMainForms.Sort(new PrintFormComparer(GetPrintFormType(copyType)));
            PropertyInfo copyTypeFlagInfo = GetProperty(typeof(PrintForm), PrintFormHelper.GetPrintFormPropertyNameByCopyType(copyType));
            PropertyInfo orderInfo = GetProperty(typeof(PrintForm), PrintFormHelper.GetCopyTypeOrder(copyType));
            #endregion

            for (int i = 0; i < frmNumCnt; i++)
            {
                if ((int)orderInfo.GetValue(lstMainForms[i], null) != 0)
                {
                    // The tracked unit is seeded from the first form of this copy type whose unit
                    // contains a letter.
                    if (string.IsNullOrEmpty(lastUnitCode) && Regex.IsMatch(lstMainForms[i].UnitCode.Trim(), "[A-Za-z]+"))
                        lastUnitCode = lstMainForms[i].UnitCode.Trim();

                    if (String.Compare(lstMainForms[i].Name, lstMainForms[i].OverflowParentFormName, StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        // Self-named overflow forms become the candidate without a boundary check.
                        curFormIdx = i; continue;
                    }

                    int lastFrmIdxByCpyType = GetLastFormIndexByCopyType(copyType, lstMainForms, i);
                    if (lastFrmIdxByCpyType >= 0)
                        lastUnitCode = GetCurrentUnitCode(lstMainForms[lastFrmIdxByCpyType], lastUnitCode);
                    if (IsThisRightPlaceToSetMainFormEnd(lastFrmIdxByCpyType, lastUnitCode, i, lstMainForms))
                    {
                        SetMainFormEndPropertyByCopyType(copyType, lstMainForms[curFormIdx], true);
                    }

                    // Unless K1 forms are ignored, a K1 form never becomes a candidate; instead
                    // the previous form of this copy type is flagged as an end.
                    if (!lstMainForms[i].IsK1Form || bIgnoreK1Form)
                    {
                        string copyTypeFlagValue = (string)copyTypeFlagInfo.GetValue(lstMainForms[i], null);
                        // Forms whose copy flag is "N" or "1" are not candidates.
                        if (copyTypeFlagValue != "N" && copyTypeFlagValue != "1")
                        {
                            curFormIdx = i;
                        }
                    }
                    else
                    {
                        if (i > 0 && lastFrmIdxByCpyType >= 0)
                            SetMainFormEndPropertyByCopyType(copyType, lstMainForms[lastFrmIdxByCpyType], true);
                    }

                    // The last form in the sorted list is flagged only when it has an order for
                    // this copy type.
                    if (i == lastFrmIdx)
                        SetMainFormEndPropertyByCopyType(copyType, lstMainForms[lastFrmIdx], true);
                }
            }
        }

        /// <summary>
        /// Sorts by the K1 comparer and flags the last K1 form for each partner. The previous K1
        /// form is flagged when PartnerID changes. Example: partners A, A, A give one flag, on the
        /// final form.
        /// </summary>
        private static void SetLastK1FormByEachEntity(List<PrintForm> lstMainForms)
        {
            #region Create default variable values
            int frmNumCnt = lstMainForms.Count;
            if (frmNumCnt == 0)
                return;

            int lastFrmIdx = frmNumCnt - 1;
            CopyTypeOptions copyType = CopyTypeOptions.K1;
            string lastK1EntityName = string.Empty;
            #endregion

            lstMainForms.Sort(new PrintFormComparer(GetPrintFormType(copyType)));
            PropertyInfo copyTypeFlagInfo = GetProperty(typeof(PrintForm), PrintFormHelper.GetPrintFormPropertyNameByCopyType(copyType));
            PropertyInfo orderInfo = GetProperty(typeof(PrintForm), PrintFormHelper.GetCopyTypeOrder(copyType));

            for (int i = 0; i < frmNumCnt; i++)
            {
                if ((int)orderInfo.GetValue(lstMainForms[i], null) != 0)
                {
                    if (string.IsNullOrEmpty(lastK1EntityName))
                        lastK1EntityName = lstMainForms[i].PartnerID.Trim();

                    // Self-named overflow forms are skipped here entirely, unlike in
                    // SetLastMainForm.
                    if (String.Compare(lstMainForms[i].Name, lstMainForms[i].OverflowParentFormName, StringComparison.CurrentCultureIgnoreCase) != 0)
                    {
                        int lastFrmIdxByCpyType = GetLastFormIndexByCopyType(copyType, lstMainForms, i);
                        if (lastFrmIdxByCpyType >= 0 && !string.IsNullOrEmpty(lstMainForms[lastFrmIdxByCpyType].PartnerID))
                            lastK1EntityName = lstMainForms[lastFrmIdxByCpyType].PartnerID;

                        if (lstMainForms[i].PartnerID != lastK1EntityName && !string.IsNullOrEmpty(lastK1EntityName))
                        {
                            SetMainFormEndPropertyByCopyType(copyType, lstMainForms[lastFrmIdxByCpyType], true);
                        }

                        if (lastFrmIdx == i && lastK1EntityName == lstMainForms[lastFrmIdx].PartnerID)
                            SetMainFormEndPropertyByCopyType(copyType, lstMainForms[lastFrmIdx], true);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the order property for the copy type, passed to PrintFormComparer to choose the
        /// sort key. Type.GetProperty returns null when no property has that name.
        /// </summary>
        private static PropertyInfo GetPrintFormType(CopyTypeOptions copyType)
        {
            Type t = typeof(PrintForm);
            string propName = PrintFormHelper.GetCopyTypeOrder(copyType);
            return t.GetProperty(propName);
        }

        /// <summary>
        /// The lookup always uses PrintForm regardless of the type argument; every call here passes
        /// typeof(PrintForm).
        /// </summary>
        private static PropertyInfo GetProperty(Type type, string propertyName)
        {
            return typeof(PrintForm).GetProperty(propertyName);
        }
    }
}
