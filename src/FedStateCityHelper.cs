/*
 * Decides, for a print tree whose root holds Federal, States and Cities child items, whether state
 * or city letters, issue-statement attachments and user-attached PDFs are present, and filters or
 * reorders forms to match the chosen apply options. Most methods check a tax-year gate first (2013
 * and later, or the user-attach-pdf year rule); before that year, lists pass through unchanged and
 * checks return false. The letter and attachment checks split into a normal path and a
 * large-return path. The normal path looks at a unit's own forms, while the large-return path
 * filters forms by unit-code length. AssignFedCityStateOrderNumber walks the tree recursively and,
 * on leaf items, reorders forms and writes FedCityStateOrderNumber.
 */
using MELRILIX.Print.Entities;
using System.Collections.Generic;
using System.Linq;
using Melrilix.ProSystemFx.TaxSysCommonProvider;
using System;
using MELRILIX.Print.Settings.WPF.ViewModels;
using MELRILIX.Print.Common;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// class used as helper for States,Cities and attachment printing 
    /// </summary>
    public static class FedStateCityHelper
    {
        /// <summary>
        /// This is the large-return form of the letter check. desc picks the unit-code length to
        /// match: "States" gives 2 and "Cities" gives 3. Any other text gives 0, so only forms with
        /// an empty unit code are considered. desc must not be null, since Equals is called on it.
        /// </summary>
        public static bool IsFSCLetterApplicableForLargeReturn(int taxYear, PrintItem fscRootItem, string desc)
        {
            if (taxYear < 2013)
            {
                return false;
            }

            if(fscRootItem==null)
            {
                return false;
            }

            // added check for null as it was throwing null exeception in Tax Tool
            if (fscRootItem.PrintForms == null || fscRootItem.PrintForms.Count == 0)
            {
                return false;
            }

            int descLen = 0;
            if (desc.Equals("States"))
            {
                descLen = 2;
            }
            else if (desc.Equals("Cities"))
            {
                descLen = 3;
            }

            // Example: for "States", a form with a two-character unit code other than FD is kept,
            // while FD and three-character codes are dropped. UnitCode must be non-null on every
            // form, since its Length is read.
            var printForms = fscRootItem.PrintForms.FindAll(f => f.UnitCode != "FD" && f.UnitCode.Length == descLen);
            if (printForms != null)
            {
                // Returns true as soon as one kept form is a business letter; an empty filtered
                // list gives false.
                return printForms.Any(f => f.FormType == PrintFormType.BusinessLetter);
            }

            return false;
        }

        /// <summary>
        /// On the normal path, the child of fscRootPItem named printItemDesc is looked up. True is
        /// returned only when that child has a PrintItems list and at least one business-letter
        /// form outside the FD unit. On the large-return path, the root's own forms are searched by
        /// unit-code length instead.
        /// </summary>
        public static bool IsFSCLetterApplicableForSpecificUnit(int taxYear, PrintItem fscRootPItem, string printItemDesc, bool largeReturn)
        {
            if (taxYear < 2013)
            {
                return false;
            }
            if (fscRootPItem == null)
            {
                return false;
            }
            if (!largeReturn)
            {
                PrintItem pItem = fscRootPItem.PrintItems.Find(item => item.Name.Equals(printItemDesc));
                if (pItem == null)
                {
                    return false;
                }
                // A child with no PrintItems list returns false even if it carries letter forms.
                if (pItem.PrintItems == null)
                {
                    return false;
                }
                else
                {
                    if (pItem != null && pItem.PrintForms != null && pItem.PrintForms.Count > 0)
                    {
                        if (pItem.PrintForms.Any(form => form.FormType == PrintFormType.BusinessLetter && form.UnitCode != "FD"))
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                return FedStateCityHelper.IsFSCLetterApplicableForLargeReturn(taxYear, fscRootPItem, printItemDesc);
            }
            return false;
        }

        // 899586:Print letter option does not availble for states when cities are selected.
        private static bool IsFSCLetterApplicable(int taxYear, PrintItem fscRootPItem, string printItemDesc, bool largeReturn)
        {
            // Unlike the SpecificUnit variant, this checks fscRootPItem's own forms, so callers
            // pass a single state or city item. PrintForms is read without a null check on the
            // normal path, and the caller only passes items whose form list is non-empty.
            if (taxYear < 2013)
            {
                return false;
            }

            if (fscRootPItem == null)
            {
                return false;
            }

            if (!largeReturn)
            {
                // Any business letter on the unit other than the FD unit makes the letter option
                // available.
                if (fscRootPItem.PrintForms.Any(form => (form.FormType == PrintFormType.BusinessLetter && form.UnitCode != "FD")))
                {
                    return true;
                }
            }
            else
            {
                return FedStateCityHelper.IsFSCLetterApplicableForLargeReturn(taxYear, fscRootPItem, printItemDesc);
            }
            return false;
        }

        private static bool IsFSCAttachmentsApplicable(int taxYear, PrintItem fscRootPItem, string printItemDesc, bool largeReturn)
        {
            // A unit counts as having attachments when any of its forms carries one of three
            // issue-statement types: e-sign awareness statement, PaidBox2 or preparer information
            // form. Each form must be a PrintForm, or the cast throws.
            if (taxYear < 2013)
            {
                return false;
            }
            if (fscRootPItem == null)
            {
                return false;
            }
            if (!largeReturn)
            {
                if (fscRootPItem.PrintForms.Any(form => ((((PrintForm)form).FormIssueStmtType == IssueStatementType.ESignAwarenessStatement)
                                                        || (((PrintForm)form).FormIssueStmtType == IssueStatementType.PaidBox2)
                                                        || (((PrintForm)form).FormIssueStmtType == IssueStatementType.PreparerInformationForm))))
                {
                    return true;
                }
            }
            else
            {
                // The large-return path matches the same three statement types among forms
                // filtered by unit-code length.
                return FedStateCityHelper.IsFSCAttachmentsApplicableForLargeReturn(taxYear, fscRootPItem, printItemDesc);
            }
            return false;
        }

        public static void IsLetterOrAttachmentAvailable(PrintItem parentPrintItem, int year
            , out bool cityLetterAvailable, out bool cityAttachmentAvailable
            , out bool stateLetterAvailable, out bool stateAttachmentAvailable, bool isServerPrint)
        {
            // All four flags start false, so every out parameter is assigned even when neither
            // States nor Cities exists.
            cityLetterAvailable = false;
            cityAttachmentAvailable = false;
            stateLetterAvailable = false;
            stateAttachmentAvailable = false;

            // Children are located by exact name, and a missing group leaves its flags false.
            // parentPrintItem and its PrintItems must be non-null.
            var states = parentPrintItem.PrintItems.Find(printItem => printItem.Name == "States");
            var cities = parentPrintItem.PrintItems.Find(printItem => printItem.Name == "Cities");

            if (cities != null)
            {
                // As states can be shown in letters code is kept here.
                foreach (PrintItem cityPrintItem in cities.PrintItems)
                {
                    // Only checked units with at least one form are tested. A flag keeps its last
                    // computed value across units that are skipped, and the loop stops at the
                    // first unit that yields true.
                    if (cityPrintItem.IsSelected == CHKState.Checked && cityPrintItem.PrintForms != null && cityPrintItem.PrintForms.Count > 0)
                    {
                        // isServerPrint is passed as the largeReturn argument, so server prints
                        // use the unit-code-length search on the unit item's own forms.
                        cityLetterAvailable = IsFSCLetterApplicable(year, cityPrintItem, "Cities", isServerPrint);
                    }
                    if (cityLetterAvailable)
                    {
                        break;
                    }
                }


                // A separate pass over the same cities is needed, because the unit with letters
                // need not be the one with attachments.
                foreach (PrintItem cityPrintItem in cities.PrintItems)
                {
                    if (cityPrintItem.IsSelected == CHKState.Checked && cityPrintItem.PrintForms != null && cityPrintItem.PrintForms.Count > 0)
                    {
                        cityAttachmentAvailable = IsFSCAttachmentsApplicable(year, cityPrintItem, "Cities", isServerPrint);
                    }
                    if (cityAttachmentAvailable)
                    {
                        break;
                    }
                }
            }

            if (states != null)
            {
                // States are handled exactly like cities, except that "States" selects
                // two-character unit codes on the large-return path.
                foreach (PrintItem statePrintItem in states.PrintItems)
                {
                    if (statePrintItem.IsSelected == CHKState.Checked && statePrintItem.PrintForms != null && statePrintItem.PrintForms.Count > 0)
                    {
                        stateLetterAvailable = IsFSCLetterApplicable(year, statePrintItem, "States", isServerPrint);
                    }
                    if (stateLetterAvailable)
                    {
                        break;
                    }

                }

                foreach (PrintItem statePrintItem in states.PrintItems)
                {
                    if (statePrintItem.IsSelected == CHKState.Checked && statePrintItem.PrintForms != null && statePrintItem.PrintForms.Count > 0)
                    {
                        stateAttachmentAvailable = IsFSCAttachmentsApplicable(year, statePrintItem, "States", isServerPrint);
                    }
                    if (stateAttachmentAvailable)
                    {
                        break;
                    }
                }
                    
            }
            
        }

        /// <summary>
        /// This has the same normal and large-return split as the letter variant. The normal path
        /// reads fscRootPItem.PrintItems without a null check of its own, so fscRootPItem must be
        /// non-null there.
        /// </summary>
        public static bool IsFSCAttachmentsApplicableForSpecificUnit(int taxYear, PrintItem fscRootPItem, string printItemDesc, bool largeReturn)
        {
            if (taxYear < 2013)
            {
                return false;
            }
            if (!largeReturn)
            {
                PrintItem pItem = fscRootPItem.PrintItems.Find(item => item.Name.Equals(printItemDesc));
                if (pItem != null && pItem.PrintForms != null && pItem.PrintForms.Count > 0)
                {
                    if (pItem.PrintForms.Any(form => ((((PrintForm)form).FormIssueStmtType == IssueStatementType.ESignAwarenessStatement)
                        || (((PrintForm)form).FormIssueStmtType == IssueStatementType.PaidBox2)
                        || (((PrintForm)form).FormIssueStmtType == IssueStatementType.PreparerInformationForm))))
                    {
                        return true;
                    }
                }
            }
            else
            {
                return FedStateCityHelper.IsFSCAttachmentsApplicableForLargeReturn(taxYear, fscRootPItem, printItemDesc);
            }
            return false;
        }

        /// <summary>
        /// Mirrors IsFSCLetterApplicableForLargeReturn but tests for the three attachment statement
        /// types instead of business letters. The same length rule applies: States 2, Cities 3,
        /// otherwise 0.
        /// </summary>
        public static bool IsFSCAttachmentsApplicableForLargeReturn(int taxYear, PrintItem fscRootPItem, string printItemDesc)
        {
            if (taxYear < 2013)
            {
                return false;
            }

            if (fscRootPItem == null)
            {
                return false;
            }
            // added check for null as it was throwing null exeception in Tax Tool
            if (fscRootPItem.PrintForms == null || fscRootPItem.PrintForms.Count == 0)
            {
                return false;
            }

            int descLen = 0;
            if (printItemDesc.Equals("States"))
            {
                descLen = 2;
            }
            else if (printItemDesc.Equals("Cities"))
            {
                descLen = 3;
            }

            List<IPrintForm> printForms = fscRootPItem.PrintForms.FindAll(f => f.UnitCode != "FD" && f.UnitCode.Length == descLen);
            if (printForms != null)
            {
                return printForms.Any(form => ((((PrintForm)form).FormIssueStmtType == IssueStatementType.ESignAwarenessStatement)
                    || (((PrintForm)form).FormIssueStmtType == IssueStatementType.PaidBox2)
                    || (((PrintForm)form).FormIssueStmtType == IssueStatementType.PreparerInformationForm)));
            }
            return false;
        }

        /// <summary>
        /// This method returns the fsc forms as paracel of apply options for citites and states for attachment and letters
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="printItem"></param>
        /// <param name="forms"></param>
        /// <returns></returns>
        public static List<IPrintForm> GetFSCFormsByApplyOptionsForAttachmentAndLetter(PrintSettings settings,
            PrintItem printItem, List<IPrintForm> forms, int taxYear)
        {
            // ret starts as the caller's list, so when no filter applies, the very same list
            // object is returned. Each FindAll builds a new list, so the input list itself is left
            // untouched.
            List<IPrintForm> ret = forms;
            if (taxYear < 2013)
            {
                return ret;
            }
            // Only non-Federal FSC items are filtered. Both the item's name and its parent's name
            // are compared, so ParentPrintItem must be non-null here.
            if (printItem.BelongsToFSCPrintItem(printItem) && !printItem.ParentPrintItem.Name.Equals("Federal")
                && !printItem.Name.Equals("Federal"))
            {
                // Attachments are stripped only when the option is visible, enabled and unchecked;
                // a hidden or disabled option keeps them.
                if (settings.IsFSCAttachmentVisible && settings.IsFSCAttachmentEnabled && !settings.IsFSCAttachmentSelected)

                {
                    //exclude all forms with issue stmt type - ESignAwarenessStatement, PaidBox2, PreparerInformationForm
                    ret = ret.FindAll(form => ((PrintForm)form).FormIssueStmtType != IssueStatementType.ESignAwarenessStatement && ((PrintForm)form).FormIssueStmtType != IssueStatementType.PaidBox2
                                                        && ((PrintForm)form).FormIssueStmtType != IssueStatementType.PreparerInformationForm);

                    // A cumulative prior-year report is also dropped when any of its statement
                    // entries carries one of the three attachment types. Other form types pass
                    // this second filter untouched.
                    ret = ret.FindAll(form => form.FormType != PrintFormType.CumuilativeUsePriorYearReport ||
                        !((PrintForm)form).ListStatementInfo.Any(s => ((s.FormIssueStmtType == IssueStatementType.PaidBox2) 
                        || (s.FormIssueStmtType == IssueStatementType.ESignAwarenessStatement) 
                        || s.FormIssueStmtType == IssueStatementType.PreparerInformationForm)));
                }
                if (settings.IsFSCLetterVisible && settings.IsFSCLetterEnabled && !settings.IsFSCLetterSelected)//exlcude GENMAIL form(i.e form type-BusinessLetter
                {
                    // When the letter option is unchecked, every business letter is removed.
                    ret = ret.FindAll(form => form.FormType != PrintFormType.BusinessLetter);
                }
            }
            return ret;
        }

        /// <summary>
        /// Obtains fsc forms by apply option for user attach pdf based on tax year criteria
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="printItem"></param>
        /// <param name="forms"></param>
        /// <param name="taxYear"></param>
        /// <returns></returns>
        public static List<IPrintForm> GetFSCFormsByApplyOptionsForUserAttachPdf(PrintSettings settings,
            PrintItem printItem, List<IPrintForm> forms, int taxYear)
        {
            // Returns the caller's list as is, unless the year allows user-attached PDFs and the
            // option is off for an FSC item.
            var ret = forms;

            if (!UserAttachPdfHelper.AllowUserAttachPdfByTaxYear(taxYear))
            {
                return ret;
            }

            if (printItem != null && printItem.BelongsToFSCPrintItem(printItem) && settings != null 
                && !settings.UserAttachPdfSelected)
            {
                // Removes user-attach PDF forms and any form named exactly PDFCOPY. The comparison
                // is ordinal, so case matters.
                ret = ret.FindAll(f => f.FormType != PrintFormType.UserAttachPDF &&
                    String.CompareOrdinal(f.Name, "PDFCOPY") != 0);
            }

            return ret;
        }

        /// <summary>
        /// move forms to the end of collection.
        /// </summary>
        /// <param name="pItem"></param>
        /// <param name="others"></param>
        /// <param name="insertIndex"></param>
        private static void Arrange(PrintItem pItem, List<IPrintForm> others, ref int insertIndex)
        {
            // Each form is found at its current index and moved to insertIndex, which then
            // advances by one, so the forms end up contiguous in list order. insertIndex is passed
            // by ref, so the next Arrange call places its forms after these.
            foreach (IPrintForm form in others)
            {

                int from = pItem.PrintForms.IndexOf(form);
                PrintUtility.Move<IPrintForm>(pItem.PrintForms, from, insertIndex);
                insertIndex++;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("MELRILIX.NextGen.Correctness", "NG1002:DirectRecursion", Justification = "TODO: Review suppression.")]
        public static void AssignFedCityStateOrderNumber(PrintItem pItem, int taxYear)
        {
            // Items with children recurse into them; only leaf items get order numbers assigned.
            if (!pItem.HasPrintItems)
            {
                if (taxYear >= 2013)//And 615370
                {
                    // FSC leaves are reordered as copy forms, then business letters, then
                    // everything else, and numbered from that order. Other leaves, and all leaves
                    // before 2013, fall back to AssignOrderNumber.
                    if (pItem.BelongsToFSCPrintItem(pItem))
                    {
                        // index moves to 1 only when copy forms exist, so numbering skips the
                        // first copy form and leaves it at order 1.
                        int index = 0, insertIndex = 0;
                        //process COPYCITY ,COPYST ,COPYFED as formtype is 65,67,69 instead of businesslettter
                        List<IPrintForm> forms = pItem.PrintForms.FindAll(p => (p.Name.Equals("COPYFED")
                          || p.Name.Equals("COPYSTAT")
                          || p.Name.Equals("COPYCITY")));
                        if (forms != null)
                        {
                            if (forms.Count > 0)
                            {
                                ((PrintForm)forms.ElementAt(0)).FedCityStateOrderNumber = 1; //ID#610042 - Bypassing Due date notice
                                // Copy forms move to the front first, starting at position 0.
                                Arrange(pItem, forms, ref insertIndex);
                                index = 1;//(+)Because copy we need to start(0)
                            }
                        }

                        //move business letters to end.
                        List<IPrintForm> letters = pItem.PrintForms.FindAll(p => (p.FormType == PrintFormType.BusinessLetter));
                        if (letters != null)
                        {
                            // Letters land directly after the copy forms, because insertIndex
                            // continues from the previous Arrange call.
                            Arrange(pItem, letters, ref insertIndex);
                        }
                        
                        //process attachments
                        List<IPrintForm> others = pItem.PrintForms.FindAll(p => (p.FormType != PrintFormType.BusinessLetter)
                           && (!p.Name.Equals("COPYFED"))
                          && (!p.Name.Equals("COPYSTAT"))
                          && (!p.Name.Equals("COPYCITY")));
                        if (others != null)
                        {
                            // The remaining forms follow the letters, keeping their relative
                            // order.
                            Arrange(pItem, others, ref insertIndex);
                           
                        }

                        //arrange as per prints.
                        for (int i = index; i < pItem.PrintForms.Count; i++)
                        {
                            // Worked example: with one copy form and two letters, the positions
                            // are copy 0 and letters 1 and 2. The letters get order numbers 2 and
                            // 3, while a qualifying other form with order 4 becomes 6.
                            PrintForm form = pItem.PrintForms[i] as PrintForm;
                            // Entries that are not PrintForm instances are skipped.
                            if (form != null)
                            {
                                //Verify if the form can be generated or not.
                                //CDC - 523980
                                //CDC - 536458 [Decision Tree] Issue in Print Order of IRS 1040X form
                                //CDC - 552661 - 536458 - suboptimal implementation fix
                                //Order number is never set for 1040X forms. To print them always for in some cases,
                                //GovtFormFlag =='A" is considered in the last OR condition
                                if ((form.GovernmentCopyOrderNumber > 0
                                    || (!string.IsNullOrWhiteSpace(form.FullGovtForm) && form.FullGovtForm.Trim() != "N")
                                    || form.FormType == PrintFormType.BusinessLetter))
                                {
                                    if (form.FormType == PrintFormType.BusinessLetter)//move letter at end
                                    {
                                        // A letter's number is its 1-based position in the
                                        // rearranged list.
                                        form.FedCityStateOrderNumber = i+1;
                                    }
                                    else//add number of letters
                                    {
                                        // Other qualifying forms are shifted up by the letter
                                        // count. The shift adds to the value already present
                                        // rather than recomputing it.
                                        form.FedCityStateOrderNumber = form.FedCityStateOrderNumber + letters.Count;
                                    }
                                }
                            }
                        }
                    }
                    //add non fsc form order numbers 615370
                    else
                    {
                        AssignOrderNumber(pItem);
                    }
                }
                else
                {
                    AssignOrderNumber(pItem);
                }
            }
            else
            {
                foreach (PrintItem p in pItem.PrintItems)
                {
                    AssignFedCityStateOrderNumber(p, taxYear);
                }
            }
        }

        private static void AssignOrderNumber(PrintItem pItem)
        {
            // For a child of an extension item, a form whose PrintCategories is exactly EST copies
            // all its order numbers from the parent's form. The parent's form must match on form
            // number, unit code, UnitGSet, entity and sheet. With no match, the form keeps its
            // current numbers.
            bool isExtensionChild = pItem.BelongsToExtensionPrintItem(pItem);
            foreach (PrintForm form in pItem.PrintForms)
            {
                if (isExtensionChild && String.CompareOrdinal(form.PrintCategories, "EST") == 0)
                {
                    IPrintForm completeForm = pItem.ParentPrintItem.PrintForms.Find(p => p.FormNumber == form.FormNumber
                      && p.UnitCode == form.UnitCode && ((PrintForm)p).UnitGSet == form.UnitGSet
                      && p.CurrentEntity == form.CurrentEntity && p.CurrentSheet == form.CurrentSheet);
                    if (completeForm != null)
                    {
                        form.AccountantCopyOrderNumber = ((PrintForm)completeForm).AccountantCopyOrderNumber;
                        // The FSC order takes the parent's accountant-copy order rather than a
                        // separate value.
                        form.FedCityStateOrderNumber = ((PrintForm)completeForm).AccountantCopyOrderNumber;
                        form.GovernmentCopyOrderNumber = ((PrintForm)completeForm).GovernmentCopyOrderNumber;
                        form.ClientCopyOrderNumber = ((PrintForm)completeForm).ClientCopyOrderNumber;
                        form.K1CopyOrderNumber = ((PrintForm)completeForm).K1CopyOrderNumber;
                        form.K1PackageOrderNumber = ((PrintForm)completeForm).K1PackageOrderNumber;

                    }

                }
                else
                {
                    // Every other form uses its accountant-copy order as its
                    // FedCityStateOrderNumber.
                    form.FedCityStateOrderNumber = form.AccountantCopyOrderNumber;
                }
            }
        }

        /// <summary>
        /// Determines whether user attach pdf is present for FSC in the given PrintItem
        /// </summary>
        /// <param name="taxYear"></param>
        /// <param name="fscRootPItem"></param>
        /// <returns></returns>
        private static bool HasUserAttachPdf(int taxYear, PrintItem fscRootPItem)
        {
            // Returns false when the year disallows user-attached PDFs, the item is null or it has
            // no form list. Otherwise it returns true if any form is a UserAttachPDF.
            if (!UserAttachPdfHelper.AllowUserAttachPdfByTaxYear(taxYear))
            {
                return false;
            }

            if (fscRootPItem == null)
            {
                return false;
            }

            if (fscRootPItem.PrintForms == null)
            {
                return false;
            }

            return fscRootPItem.PrintForms.Any(form => form.FormType == PrintFormType.UserAttachPDF);
        }

        /// <summary>
        /// Determines whether to inlcude the UserAttachPdf as part of FSC printing workflow.
        /// </summary>
        /// <param name="parentPrintItem"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public static bool IsUserAttachPdfAvailable(PrintItem parentPrintItem, int year)
        {
            // Scans Federal, then States, then Cities, and returns true at the first checked child
            // with forms that holds a user-attach PDF. It returns false if none does, or if the
            // item or its child list is null.
            if (parentPrintItem == null)
            {
                return false;
            }

            if (parentPrintItem.PrintItems == null)
            {
                return false;
            }

            bool userAttachPdfAvaialble = false;

            // Groups are found by name, skipping null entries, and a group that is not found is
            // skipped.
            var federal = parentPrintItem.PrintItems.Find(printItem => printItem != null && printItem.Name == "Federal");
            var states = parentPrintItem.PrintItems.Find(printItem => printItem != null && printItem.Name == "States");
            var cities = parentPrintItem.PrintItems.Find(printItem => printItem != null && printItem.Name == "Cities");

            if (federal != null)
            {
                foreach (PrintItem fedPrintItem in federal.PrintItems)
                {
                    if (fedPrintItem != null)
                    {
                        if (fedPrintItem.IsSelected == CHKState.Checked && fedPrintItem.PrintForms != null && fedPrintItem.PrintForms.Count > 0)
                        {
                            // The flag is assigned only for checked units with forms. Since a true
                            // result returns at once, the flag is always false when read after a
                            // skipped unit.
                            userAttachPdfAvaialble = HasUserAttachPdf(year, fedPrintItem);
                        }

                        if (userAttachPdfAvaialble)
                        {
                            return true;
                        }
                    }
                }
            }

            if (states != null)
            {
                foreach (PrintItem statePrintItem in states.PrintItems)
                {
                    if (statePrintItem != null)
                    {
                        if (statePrintItem.IsSelected == CHKState.Checked && statePrintItem.PrintForms != null && statePrintItem.PrintForms.Count > 0)
                        {
                            userAttachPdfAvaialble = HasUserAttachPdf(year, statePrintItem);
                        }

                        if (userAttachPdfAvaialble)
                        {
                            return true;
                        }
                    }
                }
            }

            if (cities != null)
            {
                foreach (PrintItem cityPrintItem in cities.PrintItems)
                {
                    if (cityPrintItem != null)
                    {
                        if (cityPrintItem.IsSelected == CHKState.Checked && cityPrintItem.PrintForms != null && cityPrintItem.PrintForms.Count > 0)
                        {
                            userAttachPdfAvaialble = HasUserAttachPdf(year, cityPrintItem);
                        }

                        if (userAttachPdfAvaialble)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

    }
}
