using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using MELRILIX.Print.Core;
using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.ServerRuntime.View;
using Infrastructure.Interface;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// W-9 and PD 3450 print form and statement collation by unit type and print sequence.
    /// </summary>
    public class FiduciaryPrintFormStatement : PrintFormStatement
    {
        /// <summary>
        /// Guards the override so a second Dispose call does not run the base disposal again.
        /// </summary>
        private bool _disposed;

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
                base.Dispose(disposing);
            }
        }

        private string m_EntityType = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="FiduciaryPrintFormStatement"/> class.
        /// </summary>
        /// <param name="returnObject">The return object.</param>
        /// <param name="lstPForm">The LST P form.</param>
        /// <param name="oneStatement">if set to <c>true</c> [one statement].</param>
        /// <param name="behindForm">if set to <c>true</c> [behind form].</param>
        public FiduciaryPrintFormStatement(IReturn returnObject, List<IPrintForm> lstPForm, bool oneStatement, bool behindForm)
            : base(returnObject, lstPForm, oneStatement, behindForm)
        {
            // The view binder is taken out of the helper scope so the helper can be disposed
            // before the binder is read.
            IViewBinder2 vbPERMCOM;
            using (FormHelper formHelper = new FormHelper(returnObject))
            {
                vbPERMCOM = formHelper.GetFormViewBinder("PERMCOM", false);
            }
            // When the PERMCOM form is absent the entity type stays empty, so the "A" comparison
            // in Collate never matches.
            if (vbPERMCOM != null)
            {
                // Upper-cased once here so Collate can compare against "A" without a
                // case-insensitive check.
                m_EntityType = ((StringField)vbPERMCOM.GetValue(192)).ToString().ToUpper();
            }
        }

        /// <summary>
        /// Determines whether the W-9 or PD3450 form need to flush out the already created statement at the end of one W-9 form copy based on the copy type options.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        /// <param name="pForm">The p form.</param>
        /// <returns>
        /// 	<c>true</c> if it is flushing the statement anytime; otherwise, <c>false</c>.
        /// </returns>
        protected override bool FlushStatementByCopyType(CopyTypeOptions copyType, PrintForm pForm)
        {
            bool ret = false;
            // Only K1 forms of type K1WP or MainForm can force a flush; every other form returns
            // false and relies on BehindForm or IsFormEndByCopyType.
            if (pForm.IsK1Form)
            {
                if (pForm.FormType == PrintFormType.K1WP || pForm.FormType == PrintFormType.MainForm)
                {
                    switch (copyType)
                    {
                        case CopyTypeOptions.AccountantCopy:
                        case CopyTypeOptions.PrepareCopy:
                            // A flag counts as set only when it is non-empty, not "N" and not all
                            // whitespace, so " " behaves like an unset flag.
                            if (!string.IsNullOrEmpty(pForm.AccountantWP) && pForm.AccountantWP != "N" && !string.IsNullOrEmpty(pForm.AccountantWP.Trim()))
                            {
                                ret = true;
                            }
                            break;
                        case CopyTypeOptions.ClientCopy:
                            if (!string.IsNullOrEmpty(pForm.ClientWP) && pForm.ClientWP != "N" && !string.IsNullOrEmpty(pForm.ClientWP.Trim()))
                            {
                                ret = true;
                            }
                            break;
                        case CopyTypeOptions.GovernmentCopy:
                        case CopyTypeOptions.LevyCopy:
                            if (!string.IsNullOrEmpty(pForm.GovernmentWP) && pForm.GovernmentWP != "N" && !string.IsNullOrEmpty(pForm.GovernmentWP.Trim()))
                            {
                                ret = true;
                            }
                            break;
                        // For the K1P copy, "S" is excluded as well, because Collate prints "S"
                        // statements immediately through AddStatement2PrintableFormList instead of
                        // buffering and flushing them.
                        case CopyTypeOptions.K1PCopy:
                            if (!string.IsNullOrEmpty(pForm.K1WP) && pForm.K1WP != "N" && pForm.K1WP != "S" && !string.IsNullOrEmpty(pForm.K1WP.Trim()))
                            {
                                ret = true;
                            }
                            break;
                        case CopyTypeOptions.EFilingCopy:
                            if (!string.IsNullOrEmpty(pForm.PrepPrintWP) && pForm.PrepPrintWP != "N" && !string.IsNullOrEmpty(pForm.PrepPrintWP.Trim()))
                            {
                                ret = true;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Determines whether [is form end by copy type] [the specified target P form].
        /// </summary>
        /// <param name="targetPForm">The target P form.</param>
        /// <param name="copyType">Type of the copy.</param>
        /// <returns>
        /// 	<c>true</c> if [is form end by copy type] [the specified target P form]; otherwise, <c>false</c>.
        /// </returns>
        protected override bool IsFormEndByCopyType(PrintForm targetPForm, CopyTypeOptions copyType)
        {
            bool ret = false;
            // A form without StatementInfo never ends a group, which also keeps the property reads
            // below from dereferencing null.
            if (targetPForm.StatementInfo != null)
            {
                if (copyType == CopyTypeOptions.AccountantCopy || copyType == CopyTypeOptions.PrepareCopy)
                {
                    ret = targetPForm.StatementInfo.IsMainFormEndAcctCopy;
                }
                else if (copyType == CopyTypeOptions.GovernmentCopy || CopyTypeOptions.LevyCopy == copyType)
                {
                    ret = targetPForm.StatementInfo.IsMainFormEndGvtCopy;
                }
                else if (copyType == CopyTypeOptions.ClientCopy)
                {
                    ret = targetPForm.StatementInfo.IsMainFormEndClientCopy;
                }
                else if (copyType == CopyTypeOptions.K1PCopy)
                {
                    // K1P copies never end at a main form; their statements are flushed on a unit
                    // change or at the end of collation.
                    ret = false;
                }
            }

            return ret;
        }

        /// <summary>
        /// Moves the buffered K1 statements into the shared list so that K1P copies emit K1 and
        /// non-K1 statements together as one statement form.
        /// </summary>
        private void AddK1CopyStatement(IPrintForm curPForm, List<PrintForm> listUpdatedForms, bool isFedAttachmentForm, string currentUnit)
        {
            //Add all statement forms to LstFormHasStatement, then proceed as usual
            LstFormHasStatement.AddRange(LstK1FormHasStatement);
            // Cleared after the move so the same statements cannot be emitted twice at a later
            // flush.
            LstK1FormHasStatement.Clear();
            AddStatement2PrintableFormList(curPForm, LstFormHasStatement, listUpdatedForms, isFedAttachmentForm, currentUnit);
        }

        /// <summary>
        /// Add the statement to the list of updated print forms.
        /// </summary>
        /// <param name="curPrintForm">The print form object.</param>
        /// <param name="listFormHasStatement">A list of statement attached to the form.</param>
        /// <param name="listUpdatedForms">The list updated forms.</param>
        /// <param name="isFedAttachmentForm">Is it a federal attachment form.</param>
        /// <param name="currentUnit">The current unit.</param>
        protected override void AddStatement2PrintableFormList(IPrintForm curPrintForm, List<StatementInfo> listFormHasStatement, List<PrintForm> listUpdatedForms, bool isFedAttachmentForm, string currentUnit)
        {
            // Does nothing for an empty list, so callers can flush without checking the count
            // first.
            if (listFormHasStatement.Count > 0)
            {
                StatementInfoComparer siComparer = new StatementInfoComparer(typeof(StatementInfo).GetProperty("StartStatementNumber"));
                // The statements are sorted by StartStatementNumber so that element 0, used as the
                // start index below, is the lowest number.
                listFormHasStatement.Sort(siComparer);
                siComparer = null;

                PropertyInfo copyTypeProperty = GetPrintFormProperty(PrintFormHelper.GetPrintFormPropertyNameByCopyType(CopyType));
                PropertyInfo pFormOrderProperty = GetPrintFormProperty(PrintFormHelper.GetCopyTypeOrder(CopyType));

                if (IsValidStatementInfo(listFormHasStatement, isFedAttachmentForm))
                {
                    // The statement form is built from the last form already collated, or from
                    // null when nothing has been added yet.
                    PrintForm lastPrintForm = listUpdatedForms != null && listUpdatedForms.Count() > 0 ? listUpdatedForms.Last() : null;

                    PrintForm statementForm = CreateStatementForm(lastPrintForm, listFormHasStatement, isFedAttachmentForm, currentUnit, listFormHasStatement[0].StartStatementNumber, CopyType);
                    if (statementForm == null)
                    {
                        listFormHasStatement.Clear();
                        return;
                    }
                    //Assign the print order to the statement form & make PrintFormOrder unique
                    PrintFormOrder++;
                    pFormOrderProperty.SetValue(statementForm, PrintFormOrder, null);

                    if (CopyType == CopyTypeOptions.K1PCopy)
                    {
                        statementForm.PrintCategories = "K1P";
                    }
                    else if (CopyType == CopyTypeOptions.EFilingCopy || CopyType == CopyTypeOptions.PrepareCopy)
                    {
                        // E-filing and prepared copies store the preparer order number in the
                        // copy-type property rather than a "Y" flag.
                        copyTypeProperty.SetValue(statementForm, statementForm.PrepareCopyOrderNumber, null);
                    }
                    else
                    {
                        copyTypeProperty.SetValue(statementForm, "Y", null);
                    }

                    listUpdatedForms.Add(statementForm);
                    

                    // With UpdateRequire set, the statement form is also pushed into the master
                    // printable list and cache so later copy types see it.
                    if (UpdateRequire)
                    {
                        OrderPFormListHelper.ReorderMainPrintFormList(statementForm, CopyType, LstPrintableForm.Cast<IPrintForm>().ToList(), true);
                        LstPrintableForm.Add(statementForm);
                        //Update the local copy typeform properties cache
                        UpdateLocalStatementCache(statementForm);
                    }
                }
                // The list is always emptied, even when validation fails, so statements that were
                // skipped are not carried into the next group.
                listFormHasStatement.Clear();
            }
        }


        private bool IsValidStatementInfo(List<StatementInfo> listOFStatementForms, bool isFederalAttachment)
        {
            // The group is invalid only when it is a federal attachment and every statement has
            // print flag "N"; an empty list with a federal attachment also counts as invalid,
            // since 0 == 0.
            bool bInValid = (listOFStatementForms.Where(stmt => stmt.PrintFlag.ToUpper() == "N").Count() == listOFStatementForms.Count() & isFederalAttachment);
            return !bInValid;
        }

        /// <summary>
        /// Creates Statement copy form for given statement info.
        /// </summary>
        /// <param name="pForm">The p form.</param>
        /// <param name="statementFormList">The NIS.</param>
        /// <param name="isFedAttachment">if set to <c>true</c> [is fed attachment].</param>
        /// <param name="UnitCode">The unit code.</param>
        /// <param name="statementStartIdx">Index of the statement start.</param>
        /// <returns></returns>
        protected override PrintForm CreateStatementForm(PrintForm pForm, List<StatementInfo> statementFormList, bool isFedAttachment, string UnitCode, int statementStartIdx, CopyTypeOptions copyType)
        {
            PrintForm statementForm = base.CreateStatementForm(pForm, statementFormList, isFedAttachment, UnitCode, statementStartIdx, copyType);

            if (statementForm != null)
            {
                //Setting statement Partner Key/ Name for custom statements to DMS
                if (string.IsNullOrWhiteSpace(statementForm.PartnerID) && string.IsNullOrWhiteSpace(statementForm.PartnerName))
                {
                    if (statementFormList != null && statementFormList.Count > 0)
                    {
                        statementForm.PartnerID = statementFormList[0].K1PartnerId;
                        statementForm.PartnerName = statementFormList[0].K1PartnerName;
                    }
                }

                // Levy, Prepare and E-filing copies get no form flag here;
                // AddStatement2PrintableFormList sets their copy-type property instead.
                switch (copyType)
                {
                    case CopyTypeOptions.AccountantCopy:
                        statementForm.AccountantForm = "Y";
                        break;
                    case CopyTypeOptions.ClientCopy:
                        statementForm.ClientForm = "Y";
                        break;
                    case CopyTypeOptions.GovernmentCopy:
                        statementForm.GovernmentForm = "Y";
                        break;
                    case CopyTypeOptions.K1PCopy:
                        statementForm.K1Form = "Y";
                        break;
                    default:
                        break;
                }
            }

            return statementForm;
        }

        /// <summary>
        /// Collates the specified copy type.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        /// <returns>The list of print form documents including the statement.</returns>
        /// <remarks>
        /// Sorting criteria.
        /// - 1.	W-9 and PD3450 forms
        /// - 2.	Will have associated statement forms. Statement forms need to be printed in the order of the lines (Statement forms under Line 9, line 10 and so on).
        /// - 3.	The statement forms need to print in the unit order. The top line in the 3450 will be Unit Number1 and the next in line after that will be Unit Number 2.
        /// - 4.	W-9 will have only one unit and Unit Information should have 1 entries and associated statement forms will follow.
        /// - 5.	Standalone statement forms will have the respective form information and will be sorted by form sequence number and printed.
        /// - 6.	Main form will have the information as below: a.	The type of forms – W-9 or PD3450.
        ///     b.	Current PartnerNumber,
        ///     c.	PartnerTIN
        ///     d.	PreviousPartnerNumber, and
        ///     e.	PreviousPartnerTIN
        /// <example>
        /// W-9 form 
        /// 	W-9 statement 1 for Unit 1
        /// 	W-9 statement 2 for Unit 2
        /// </example>
        /// There will be required to print the attached statement when a statement is flagged for print at main form level in UI.
        /// - 7. Both Federal and State return UI has *Print Setup *list under Print tab menu. There will be a check box *Print Statements at Main Form*.
        /// The main form printing logic when *Print Statements at Main Form* option is turned on:
        /// - 8.The main forms that can have the attached statement forms such as Fiduciary entity will have a hidden field (system field) that manipulates the behavior of the printing/submission of the main form.
        /// - 9.The system field is multi-option item and has three options.
        ///     - Off: user interface will display an unchecked check box.
        ///     - On: printed all printable statement forms right below the main form, and user interface will display a an enable checked check box.
        ///     - Always On: The hidden field value remains “On” at all times for this particular main form.
        /// - 10. System field labels are:
        ///     - OMB500
        ///     - PD3450
        ///     - W-9
        ///     - CTGEN_BLOCKEVERB Name Calif 593-E_CTGEN_BLOCKEV
        ///     - CT M-8000
        ///     - CTGEN_BLOCKLICCERTH-ENT Form 8202_CTGEN_BLOCKLI
        ///     - LA IT-540B_CST_UNTILELEVEN_08312016_LA IT-540B
        ///     - MA PC_CST_UNTILELEVEN_08312016_MA PC
        ///     - MI 4884 STATEMENTS WITH MAIN FORM *SWITCH*
        ///     - MI 4882 STATEMENTS WITH MAIN FORM *SWITCH*
        ///     - MI MICH-4882 STATEMENTS WITH MAIN FORMCST_SWITCH_05311637
        ///     - NJ 417_CST_UNTILELEVEN_08312216_NJ 417
        ///     - NC DC-417
        /// - 11.If PD3450 form has “Include attached form statement with form” setting on while the W-9 has a statement, the PD3450 will print with the statement as illustrated.
        /// <example>
        /// 	- PD3450 main form without attached statement 
        /// 	- W-9 Statement form for Unit 1
        /// 	- W-9 Statement form for Unit 2
        /// </example>
        /// - 12.	If PD3450 has a statement and W-9 has a statement, then with the “Include attached form statement with form” settings left off will print.
        /// <example>
        /// 	- All W-9 Main forms and its attached statements
        /// 	- All PD3450 main forms and its attached statements
        /// </example>
        /// - 13.	If PD3450 form has “Include attached form statement with form” setting on that attaches a statement to a unit.
        /// This setting overrides the statement flag setting of its attached unit.
        /// For example, if the PD3450 form is attached to Unit 1 And has its statement flag set to “Yes” and the Unit has its statement flag set to “No”, this means Unit 1 has a statement, but the flag is turned off.
        /// Print both forms with its statement.
        /// </remarks>
        protected override List<PrintForm> Collate(CopyTypeOptions copyType)
        {
            // Returns null rather than an empty list when there is nothing to collate, so callers
            // must check for null.
            if (LstPrintableFormCopy == null || LstPrintableFormCopy.Count() == 0)
            {
                return null;
            }
            List<PrintForm> listUpdatedPForms = new List<PrintForm>();

            LstFormHasStatement = new List<StatementInfo>();
            LstK1FormHasStatement = new List<StatementInfo>();
            CopyType = copyType;
            // Sorting by this copy type's order must happen before the loop, because unit-change
            // detection compares each form with the one before it.
            LstPrintableFormCopy.Sort(new PrintFormComparer(GetPrintFormType(copyType)));
            //Pre-cache the form copytype properties
            foreach (PrintForm pForm in LstPrintableFormCopy)
            {
                // The cache is filled before the loop so that the statement forms created during
                // the loop can be merged into it.
                UpdateLocalStatementCache(pForm);
            }

            PropertyInfo copyTypeProperty = GetPrintFormProperty(PrintFormHelper.GetPrintFormPropertyNameByCopyType(copyType));
            PropertyInfo pFormOrderProperty = GetPrintFormProperty(PrintFormHelper.GetCopyTypeOrder(copyType));

            string curUnit = string.Empty;
            string prevUnit = string.Empty;
            string currentFormCategory = string.Empty;
            bool isFedAttachmentFormPrinted = false;

            //Resetting the FormCategory, UnitCode and isPrintableForm values
            InitCollation(copyType, out curUnit, out currentFormCategory, out isFedAttachmentFormPrinted);
            for (int i = 0; i < LstPrintableFormCopy.Count; i++)
            {
                PrintForm pForm = LstPrintableFormCopy[i];
                //Get the type of copy (Client, Accountant, Government, Preparer, K1P, Custom, ...)             
                if (CopyTypeOptions.LevyCopy == copyType)
                {
                    // For a levy copy, Levy forms read the preparer print flag and all other forms
                    // read the levy flag; the property is reselected on every form.
                    if (pForm.FormType == PrintFormType.Levy)
                    {
                        copyTypeProperty = GetPrintFormProperty(PrintFormHelper.GetPrintFormPropertyNameByCopyType(CopyTypeOptions.PrepareCopy));
                    }
                    else
                    {
                        copyTypeProperty = GetPrintFormProperty(PrintFormHelper.GetPrintFormPropertyNameByCopyType(copyType));
                    }
                }

                string printFlag = PrintFormHelper.GetPrintFlagByCopyType(copyType, pForm, copyTypeProperty);

                if (printFlag != null)
                {
                    printFlag = printFlag.Trim();
                }
                else
                {
                    printFlag = string.Empty;
                }
                // A form order of 0 or less means the form is not in this copy and is skipped
                // below.
                int formOrder = (int)pFormOrderProperty.GetValue(pForm, null);


                //Check for form type, worksheet or statement form
                if (pForm.FormType != PrintFormType.Worksheets)
                {
                    //Skip this block if it is K1P copy and the form category is not K1
                    if ((copyType != CopyTypeOptions.K1PCopy) || (copyType == CopyTypeOptions.K1PCopy & pForm.PrintCategories.Contains("K1P")))
                    {
                        //Using this block, we can print main form or worksheet or statement form.
                        if (formOrder > 0)
                        {
                            //If the current form is not a federial attachment form and printFlag == N and that form doesn't has statement, then skip
                            if (printFlag != "N" || (pForm.StatementInfo != null && pForm.StatementInfo.StatementCount > 0))
                            {
                                // The previous unit is saved before RequireResetByUnitCode can
                                // change curUnit, so K1P flushes are labelled with the unit that
                                // just ended.
                                prevUnit = curUnit; //Keep prev unit
                                //We should create the statement for prev unit. isFedAttachmentFormPrinted is used here to check 
                                //for consecutive federal attachment form or consecutive state attachment form. Federal and State mixture
                                //is allowed.
                                if (RequireResetByUnitCode(pForm, ref curUnit) ||
                                    (isFedAttachmentFormPrinted != pForm.IsFedAttachmentForm &&
                                    pForm.FormIssueStmtType != IssueStatementType.FedState))
                                {
                                    // For K1P copy type, there must be a copy for each K1 partner affected even if there
                                    // is no a K1 form attached (e.g. K1P only form W-9), so we still need to add the statement
                                    // to print forms even if it does not have a print form
                                    if (copyType == CopyTypeOptions.K1PCopy)
                                    {
                                        // K1P passes prevUnit while the other copies pass curUnit,
                                        // which by now already holds the new unit.
                                        AddK1CopyStatement(pForm, listUpdatedPForms, isFedAttachmentFormPrinted, prevUnit);
                                    }
                                    else
                                    {
                                        if (!pForm.IsK1Form)
                                        {
                                            AddStatement(pForm, listUpdatedPForms, isFedAttachmentFormPrinted, curUnit);
                                        }
                                        else
                                        {
                                            AddK1Statement(pForm, listUpdatedPForms, isFedAttachmentFormPrinted, curUnit);
                                        }
                                    }
                                    isFedAttachmentFormPrinted = pForm.IsFedAttachmentForm;
                                }

                                //This block had to placed after the create statement code to avoid the unit code changed but didn't add 
                                //statement for previous child form bug !!!
                                if (!string.IsNullOrEmpty(printFlag) && !printFlag.Equals("N") && !printFlag.Equals("1"))
                                {
                                    if (!pForm.PrintCategories.Contains("GTR") && !pForm.PrintCategories.Contains("CUS"))
                                    {
                                        //examine the form order and exclude the blank form. These blank forms could have order number to it. However,
                                        //user set it as N 
                                        AddForm2UpdateList(listUpdatedPForms, pForm, pFormOrderProperty);
                                    }
                                }

                                if (pForm.StatementInfo != null && (pForm.StatementInfo.StatementCount > 0 || pForm.StatementInfo.SetStatementReference))
                                {
                                    //W-9 form is the only 'main form' that attaches the statement form without creating the statement form itself.
                                    //Statement forms are federal or state form. W9 form, and main form are FN form or FL form, federal and state
                                    //forms.
                                    if (pForm.FormType == PrintFormType.MainForm)
                                    {
                                        // A statement number is assigned even when CreateStatement
                                        // is false, so reference-only statements still receive
                                        // numbering.
                                        StatementInfo stmtInfo = AssignStatementInfoNumber(pForm, printFlag, copyType);

                                        if (pForm.StatementInfo.CreateStatement) // Create Statement or just Statement Reference
                                        {
                                            if (!pForm.IsK1Form)
                                            {
                                                if (!pForm.PrintCategories.Contains("GTR") && !pForm.PrintCategories.Contains("CUS")) 
                                                {
                                                    // Contains stops a statement from being buffered
                                                    // twice when the same info appears on more than one
                                                    // form.
                                                    if (!LstFormHasStatement.Contains(stmtInfo))
                                                    {
                                                        LstFormHasStatement.Add(stmtInfo);
                                                    }
                                                }
                                                else if ("A" == m_EntityType && pForm.PrintCategories.Contains("CUS") && !LstFormHasStatement.Contains(stmtInfo))
                                                {
                                                    LstFormHasStatement.Add(stmtInfo);
                                                }
                                            }
                                            else if (pForm.K1WP == "S")
                                            {
                                                List<StatementInfo> infoList = new List<StatementInfo>();
                                                infoList.Add(stmtInfo);
                                                AddStatement2PrintableFormList(pForm, infoList, listUpdatedPForms, isFedAttachmentFormPrinted, curUnit);
                                                infoList.Clear();
                                                infoList = null;
                                            }
                                            else if (!LstK1FormHasStatement.Contains(stmtInfo))
                                            {
                                                LstK1FormHasStatement.Add(stmtInfo);
                                            }
                                        }
                                    }
                                }

                                //Check for main form before adding a statement to printform collection which is a W-9. The current W-9 form
                                //doesn't have statement, but it may have printable unit statement subjected to be added to the list 
                                //of updated print forms.
                                if (BehindForm || IsFormEndByCopyType(pForm, copyType) || FlushStatementByCopyType(copyType, pForm))
                                {
                                    if (!pForm.IsK1Form)
                                    {
                                        AddStatement(pForm, listUpdatedPForms, isFedAttachmentFormPrinted, curUnit);
                                    }
                                    else
                                    {
                                        AddK1Statement(pForm, listUpdatedPForms, isFedAttachmentFormPrinted, curUnit);
                                    }
                                }
                            }
                        }
                    }
                }
            }//for loop

            // After the loop, statements still buffered are attached to the last form. Only one
            // list is flushed, and the non-K1 list takes priority.
            if (listUpdatedPForms != null && listUpdatedPForms.Count > 0)
            {
                // Let's write the last statements
                if (LstFormHasStatement.Count > 0)
                {
                    AddStatement(listUpdatedPForms.Last(), listUpdatedPForms, isFedAttachmentFormPrinted, curUnit);
                }
                else if (LstK1FormHasStatement.Count > 0)
                {
                    AddK1Statement(listUpdatedPForms.Last(), listUpdatedPForms, isFedAttachmentFormPrinted, curUnit);
                }
            }

            // This final sort by copy-type order moves each statement form into place by the
            // PrintFormOrder value it was given.
            listUpdatedPForms.Sort(new PrintFormComparer(pFormOrderProperty));

            // Both buffers are set to null after use, so code that runs outside Collate must not
            // expect them to exist.
            if (LstFormHasStatement != null)
            {
                LstFormHasStatement.Clear();
                LstFormHasStatement = null;
            }

            if (LstK1FormHasStatement != null)
            {
                LstK1FormHasStatement.Clear();
                LstK1FormHasStatement = null;
            }
            return listUpdatedPForms;
        }
    }
}
