/*
 * Converts a list of ELF form descriptors into print forms for one return. Each descriptor becomes
 * a PrintForm titled from a menu-name lookup in the offset database. Titled forms with data expand
 * into one copy per matching entity, while forms without a title pass through untouched.
 * GetPrintElfForm, reached through the batch and non-batch entry points, and GetPrintAutogenForm
 * share this flow; the autogen path also numbers the forms, expands overflow sheets, can count and
 * collate statements, and adds no extra data filter. Both paths end in UpdateLetters, which drops
 * forms that have no title and are not letters, and replaces letter forms with one form per
 * generated letter.
 */
using MELRILIX.Print.Core;
using MELRILIX.Print.CMIntegration;
using MELRILIX.Print.Common;
using MELRILIX.Print.DataAccess.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.PrintPrepare.Common;
using MELRILIX.Print.PrintSetUtilities.Classes;
using MELRILIX.Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient;
using CorrespondencePrintService = MELRILIX.Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.ServerRuntime.View;
using MELRILIX.Tax.Library.Shared.PSIComponents;
using MELRILIX.Tax.UI.Shared;
using MELRILIX.Tax.UI.Shared.Entities;
using MELRILIX.Tax.UI.Statements;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Holds one return and reads its tax-system info, binders and correspondence for every
    /// conversion, so a single instance serves only that return.
    /// </summary>
    public class ElfExportHelper
    {
        /// <summary>
        /// Set once by the constructor and used by the footer control line, FormHelper, the title
        /// lookup, statements and correspondence calls.
        /// </summary>
        IReturn m_return;

        public ElfExportHelper(IReturn returnObject)
        {
            this.m_return = returnObject;
        }

        /// <summary>
        /// With batch mode on, the per-form data check is skipped, so every titled form that has a
        /// lite binder is expanded into its entities.
        /// </summary>
        public List<IPrintForm> GetBatchPrintFormsFromElfForms(List<ELFPrintForm> elfForms, CalcELF_Kind elf_Kind)
        {
            return GetPrintElfForm(elfForms, elf_Kind, true);
        }

        /// <summary>
        /// With batch mode off, a titled form is kept only if its binder reports data, using the
        /// check chosen by RequireSpecialELFProcessing.
        /// </summary>
        public List<IPrintForm> GetPrintFormsFromElfForms(List<ELFPrintForm> elfForms, CalcELF_Kind elf_Kind)
        {
            return GetPrintElfForm(elfForms, elf_Kind, false);
        }

        /// <summary>
        /// Shared body of both public entry points; the result keeps the input order, with each
        /// titled form replaced by its per-entity copies.
        /// </summary>
        private List<IPrintForm> GetPrintElfForm(List<ELFPrintForm> elfForms, CalcELF_Kind elf_Kind, bool isBatchMode)
        {
            ControlLineHelper.GetFooterControlLine(m_return);
            // Keyed by form name; CreateNewPrintForm uses it to decide whether a descriptor is a
            // DEFAULT form or NOTFOUND.
            Dictionary<string, StringCollection> dicFormTitles = GetMenuNamesAndTitles();

            List<IPrintForm> elfPrintForms = new List<IPrintForm>();

            // The FormHelper is disposed when the using block ends, after UpdateLetters has run,
            // because the return statement sits inside the block.
            using (FormHelper fH = new FormHelper(m_return))
            {
                bool requireSpecialELFProcessing = RequireSpecialELFProcessing(elf_Kind);

                foreach (ELFPrintForm elfPrintForm in elfForms)
                {
                    PrintForm pForm = CreateNewPrintForm(elfPrintForm, dicFormTitles);
                    pForm.UnitCode = elfPrintForm.TaxUnit; // this is for federal forms.

                    // Only DEFAULT forms are looked up in the binders; every other type falls
                    // through to the else branch and is added as it is.
                    if (pForm.FormType == PrintFormType.DEFAULT)
                    {
                        IViewBinder2 vbHasData = fH.GetLiteViewBinder(pForm.Name);

                        // This may happen in case of letters and annotations, as we get them from a different place
                        if (vbHasData == null)
                        {
                            // Forms without a lite binder are dropped here and never reach the
                            // entity loop.
                            continue;
                        }

                        // Do not process in ELF cases and other cases as well when batch model is false
                        if (!isBatchMode)
                        {
                            // The special ELF kinds ask the binder itself through HasDataForPrint,
                            // while other kinds go through FormHelper.FormHasData.
                            if (requireSpecialELFProcessing)
                            {
                                if (!vbHasData.HasDataForPrint())
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (!fH.FormHasData(vbHasData))
                                {
                                    continue;
                                }
                            }
                        }

                        IViewBinder2 vb = fH.GetFormViewBinder(pForm.Name);
                        // An Entity of zero or less on the descriptor means every entity; a
                        // positive value keeps only that entity. For example, with Entity 3 and
                        // entities 1, 2 and 3, only the copy for entity 3 is made.
                        foreach (uint entity in vb.GetEntities())
                        {
                            if (elfPrintForm.Entity <= 0 || elfPrintForm.Entity == entity)
                            {
                                // The binder must point at this entity before GetCurrentSheet is
                                // read on the next lines; otherwise the copy would carry the
                                // previous entity's sheet.
                                vb.SetCurrent(entity, 1);
                                PrintForm entityForm = new PrintForm(pForm);
                                entityForm.CurrentEntity = entity;
                                entityForm.CurrentSheet = vb.GetCurrentSheet();

                                if (requireSpecialELFProcessing)
                                {
                                    elfPrintForms.Add(entityForm);
                                }
                                else
                                {
                                    // For non-special kinds, an entity is kept only when
                                    // GetFlagByteSetForAForm returns false for its sheet.
                                    bool allFlagsSetForThisEntity = fH.GetFlagByteSetForAForm(vb, entity, entityForm.CurrentSheet);
                                    if (!allFlagsSetForThisEntity)
                                    {
                                        elfPrintForms.Add(entityForm);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // NOTFOUND forms and other non-DEFAULT forms are added without entity
                        // expansion, so UpdateLetters can either turn them into letters or remove
                        // them.
                        elfPrintForms.Add(pForm);
                    }
                }

                dicFormTitles.Clear();
                // UpdateLetters may return a new list, so the variable is reassigned rather than
                // relying on in-place changes.
                elfPrintForms = UpdateLetters(elfPrintForms);
                return elfPrintForms;
            }
        }

        /// <summary>
        /// Like GetPrintElfForm, but each kept copy also gets a running print order and statement
        /// info. Non-special kinds also expand overflow sheets and, when generateStatmemt is set,
        /// number statements and collate the accountant copy.
        /// </summary>
        public List<IPrintForm> GetPrintAutogenForm(List<ELFPrintForm> elfForms, CalcELF_Kind elf_Kind, bool isBatchMode, bool generateStatmemt)
        {
            ControlLineHelper.GetFooterControlLine(m_return);
            Dictionary<string, StringCollection> dicFormTitles = GetMenuNamesAndTitles();

            List<IPrintForm> elfPrintForms = new List<IPrintForm>();

            using (FormHelper fH = new FormHelper(m_return))
            {
                // printOrder runs across every form and overflow sheet in this call, starting at
                // 1. statementOrder runs across every statement numbered by PrepareStatements.
                int printOrder = 1;
                int statementOrder = 1;

                bool requireSpecialELFProcessing = RequireSpecialELFProcessing(elf_Kind);

                foreach (ELFPrintForm elfPrintForm in elfForms)
                {
                    PrintForm pForm = CreateNewPrintForm(elfPrintForm, dicFormTitles);
                    // A non-positive descriptor entity is stored as 0, which the entity filter
                    // below treats as every entity.
                    pForm.CurrentEntity = elfPrintForm.Entity > 0 ? elfPrintForm.Entity : 0;
                    pForm.UnitCode = elfPrintForm.TaxUnit; // this is for federal forms.

                    if (pForm.FormType == PrintFormType.DEFAULT)
                    {
                        IViewBinder2 vbHasData = fH.GetLiteViewBinder(pForm.Name);

                        // This may happen in case of letters and annotations, as we get them from a different place
                        if (vbHasData == null)
                        {
                            continue;
                        }


                        // Do not process in ELF cases and other cases as well when batch model is false
                        if (!isBatchMode)
                        {
                            if (requireSpecialELFProcessing)
                            {
                                if (!vbHasData.HasDataForPrint())
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (!fH.FormHasData(vbHasData))
                                {
                                    continue;
                                }
                            }
                        }

                        IViewBinder2 vb = fH.GetFormViewBinder(pForm.Name);
                        foreach (uint entity in vb.GetEntities())
                        {
                            if (pForm.CurrentEntity <= 0 || pForm.CurrentEntity == entity)
                            {
                                vb.SetCurrent(entity, 1);
                                PrintForm entityForm = new PrintForm(pForm);
                                entityForm.CurrentEntity = entity;
                                entityForm.CurrentSheet = vb.GetCurrentSheet();
                                // An empty overflow parent makes the StatementInfo below report
                                // the form's own name with IsAOverFlow set to false.
                                entityForm.OverflowParentFormName = string.Empty;

                                // All four copy order numbers share one value, and then the
                                // counter advances. The first kept copy gets 1 and leaves
                                // printOrder at 2.
                                entityForm.PrepareCopyOrderNumber = entityForm.GovernmentCopyOrderNumber = entityForm.ClientCopyOrderNumber = entityForm.AccountantCopyOrderNumber = printOrder++;
                                entityForm.StatementInfo = new StatementInfo
                                    {
                                        UnitCode = entityForm.UnitCode,
                                        GSet = entityForm.UnitGSet,
                                        FormIssueStmtType = entityForm.FormIssueStmtType,
                                        FormNumber = (int)entityForm.FormNumber,
                                        Entity = entityForm.CurrentEntity,
                                        Sheet = entityForm.CurrentSheet,
                                        IsK1Form = entityForm.IsBetweenStartAndEndK1S,
                                        FormName = string.IsNullOrEmpty(entityForm.OverflowParentFormName) ? entityForm.Name : entityForm.OverflowParentFormName,
                                        IsAOverFlow = string.IsNullOrEmpty(entityForm.OverflowParentFormName) ? false : true
                                    };

                                // Special ELF kinds add the copy directly, without overflow
                                // expansion or statement numbering.
                                if (requireSpecialELFProcessing)
                                {
                                    elfPrintForms.Add(entityForm);
                                }
                                else
                                {
                                    bool allFlagsSetForThisEntity = fH.GetFlagByteSetForAForm(vb, entity, entityForm.CurrentSheet);
                                    if (!allFlagsSetForThisEntity)
                                    {
                                        // printOrder is passed by reference so that overflow
                                        // sheets continue the same numbering.
                                        List<PrintForm> pForms = GetOverflowFormsListForThisEntity(vb, entityForm, ref printOrder);

                                        foreach (PrintForm overflowForm in pForms)
                                        {
                                            elfPrintForms.Add(overflowForm);
                                            // Statements are counted for every form in the
                                            // overflow list, including the parent, in the order
                                            // they were added.
                                            if (generateStatmemt)
                                            {
                                                PrepareStatements(overflowForm, ref statementOrder);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        elfPrintForms.Add(pForm);
                    }
                }

                // merge the form statements
                if (generateStatmemt && elfPrintForms.Count > 0)
                {
                    // Collation runs only when statements were requested and at least one form
                    // exists; its result replaces the whole list.
                    IFormStatementCollationController statementCollationFactory = FormStatementCollationFactory.GetStatementCollationFactory(m_return, elfPrintForms, true, false);
                    elfPrintForms = statementCollationFactory.CollateAccountantCopy(false);
                }

                dicFormTitles.Clear();
                elfPrintForms = UpdateLetters(elfPrintForms);
                return elfPrintForms;
            }
        }

        /// <summary>
        /// Returns the parent followed or preceded by its overflow sheets. When the overflow binder
        /// is null or belongs to a different form name, compared case-insensitively, the list holds
        /// only the parent.
        /// </summary>
        private List<PrintForm> GetOverflowFormsListForThisEntity(IViewBinder2 vbMainForm, PrintForm parentForm, ref int printOrder)
        {
            List<PrintForm> overflowFormsList = new List<PrintForm>();

            // Wrap-down is applied for the parent's entity before asking whether that entity
            // overflows.
            vbMainForm.ApplyWrapDown(parentForm.CurrentEntity);

            IViewBinder2 vbOverflow = vbMainForm.DoesCurrentEntityOverflow();
            if (vbOverflow != null && string.Compare(parentForm.Name, vbOverflow.FormName, true) == 0)
            {
                ProcessOverflow(vbOverflow, parentForm, vbOverflow.OverflowType, overflowFormsList, ref printOrder);
            }
            else
            {
                overflowFormsList.Add(parentForm);
            }

            return overflowFormsList;
        }

        /// <summary>
        /// The overflow type decides the order. With EXTERNAL_OVERFLOW, the sheets come before the
        /// parent; with OVERFLOW_WITHIN, the parent comes first; any other type adds only the
        /// parent. The parent's order number was assigned earlier, so with external overflow the
        /// sheets, numbered from the current printOrder, are listed ahead of a parent with a lower
        /// number.
        /// </summary>
        private void ProcessOverflow(MELRILIX.Tax.Library.ServerRuntime.View.IViewBinder2 vbOverflow, PrintForm parentForm,
            OverflowType overflowType, List<PrintForm> overflowFormsList, ref int printOrder)
        {
            // The overflow binder is moved to the parent's entity so that
            // GetSheetsForCurrentEntity returns that entity's sheets.
            vbOverflow.SetCurrent(parentForm.CurrentEntity, 1);
            int[] overflowSheets = vbOverflow.GetSheetsForCurrentEntity();
            switch (overflowType)
            {
                case OverflowType.EXTERNAL_OVERFLOW:
                    AddSheetInfo(vbOverflow, overflowSheets, parentForm, overflowFormsList, ref printOrder);
                    overflowFormsList.Add(parentForm);
                    break;

                case OverflowType.OVERFLOW_WITHIN:
                    overflowFormsList.Add(parentForm);
                    AddSheetInfo(vbOverflow, overflowSheets, parentForm, overflowFormsList, ref printOrder);
                    break;

                default:
                    overflowFormsList.Add(parentForm);
                    break;
            }
        }

        /// <summary>
        /// Adds one copy per sheet and nothing when sheets is null or empty. For example, sheets 1
        /// and 2 with printOrder 5 produce copies numbered 5 and 6, leaving printOrder at 7.
        /// </summary>
        private void AddSheetInfo(IViewBinder2 overflowBinder, int[] sheets, PrintForm parentForm, List<PrintForm> overflowFormsList, ref int printOrder)
        {
            if (sheets != null && sheets.Length > 0)
            {
                foreach (var sheet in sheets)
                {
                    PrintForm overflowForm = new PrintForm(parentForm);
                    overflowForm.Name = overflowBinder.FormName;
                    overflowForm.UnitGSet = parentForm.UnitGSet;
                    overflowForm.FormNumber = parentForm.FormNumber;
                    // The entity is taken from the overflow binder, which ProcessOverflow already
                    // pointed at the parent's entity.
                    overflowForm.CurrentEntity = overflowBinder.GetCurrentEntity();
                    overflowForm.CurrentSheet = sheet;
                    // Setting the parent name here makes CreateUIStatementInfo report this copy as
                    // an overflow of the parent.
                    overflowForm.OverflowParentFormName = parentForm.Name;
                    overflowForm.PrepareCopyOrderNumber = overflowForm.GovernmentCopyOrderNumber = overflowForm.ClientCopyOrderNumber = overflowForm.AccountantCopyOrderNumber = printOrder++;
                    // This StatementInfo is built from the parent's fields, so it carries the
                    // parent's sheet, and its name and overflow flag follow the parent's own
                    // OverflowParentFormName.
                    overflowForm.StatementInfo = new StatementInfo
                    {
                        UnitCode = parentForm.UnitCode,
                        GSet = parentForm.UnitGSet,
                        FormIssueStmtType = parentForm.FormIssueStmtType,
                        FormNumber = (int)parentForm.FormNumber,
                        Entity = parentForm.CurrentEntity,
                        Sheet = parentForm.CurrentSheet,
                        IsK1Form = parentForm.IsBetweenStartAndEndK1S,
                        FormName = string.IsNullOrEmpty(parentForm.OverflowParentFormName) ? parentForm.Name : parentForm.OverflowParentFormName,
                        IsAOverFlow = string.IsNullOrEmpty(parentForm.OverflowParentFormName) ? false : true
                    };
                    overflowFormsList.Add(overflowForm);
                }
            }
        }

        /// <summary>
        /// Counts statements for this one form and gives it a consecutive number range. With
        /// statementNumber 4 and a count of 3, the range is 4 to 6 and the counter moves to 7. A
        /// count of zero leaves the range unset and the counter unchanged.
        /// </summary>
        private void PrepareStatements(PrintForm pForm, ref int statementNumber)
        {
            IStatementEngine engine = StatementEngineProvider.GetStatementEngine(m_return);
            // The GSet for this form is set before counting and cleared at the end of the method.
            GSetPackage gsetHolder = PrintDocument2.SetGSet(m_return, pForm);

            IUIStatementInfo uiStat = CreateUIStatementInfo(pForm);
            List<IUIStatementInfo> uiStats = new List<IUIStatementInfo>();
            uiStats.Add(uiStat);
            pForm.StatementInfo.StatementCount = engine.GetStatementCount(uiStats, false, 1, true, gsetHolder);

            if (pForm.StatementInfo.StatementCount > 0)
            {
                pForm.StatementInfo.StartStatementNumber = statementNumber;
                pForm.StatementInfo.EndStatementNumber = statementNumber + pForm.StatementInfo.StatementCount - 1;
                statementNumber = statementNumber + pForm.StatementInfo.StatementCount;
            }

            PrintDocument2.ClearGSet(m_return);
        }

        /// <summary>
        /// Overflow copies are reported under the parent form's name with the overflow flag set;
        /// other forms are reported under their own name.
        /// </summary>
        private IUIStatementInfo CreateUIStatementInfo(PrintForm printForm)
        {
            IUIStatementInfo uiStat = new UIStatementInfo();
            uiStat.FormNumber = (int)printForm.FormNumber;
            uiStat.Entity = printForm.CurrentEntity;
            uiStat.Sheet = printForm.CurrentSheet;
            uiStat.IsK1Form = printForm.IsK1Form;
            uiStat.SetEntity = true;
            if (!string.IsNullOrEmpty(printForm.OverflowParentFormName))
            {
                uiStat.IsAOverFlowform = true;
                uiStat.FormName = printForm.OverflowParentFormName;
            }
            else
            {
                uiStat.IsAOverFlowform = false;
                uiStat.FormName = printForm.Name;
            }
            return uiStat;
        }

        /// <summary>
        /// Letter types are looked up by the upper-cased short code and year. When none are
        /// configured, only NOTFOUND forms are removed. Otherwise the matched letters are sent to
        /// the correspondence service, and the letter forms are either expanded from the returned
        /// metadata or all removed when nothing comes back.
        /// </summary>
        private List<IPrintForm> UpdateLetters(List<IPrintForm> elfPrintForms)
        {
            ITaxSystemInfo taxSysInfo = m_return.ReturnInfo.TaxSystemInfo;
            var letterTypeElements = CorrespondenceHelper.GetLetterTypes(taxSysInfo.ShortCode.ToUpper(), taxSysInfo.Year);

            if (letterTypeElements == null) // no letters configured
            {
                RemoveUnknownForms(elfPrintForms, PrintFormType.NOTFOUND);
            }
            else
            {
                // This must run before NOTFOUND forms are removed. A letter has no menu title, so
                // CreateNewPrintForm marked it NOTFOUND; setting it to CORRLETTER here is what
                // keeps it in the list.
                List<CorrespondencePrintService.LetterTypeElement> IRSelfPrintLetterTypeElements = GetLetterTypeElement(elfPrintForms, letterTypeElements);
                RemoveUnknownForms(elfPrintForms, PrintFormType.NOTFOUND);

                CorrespondencePrintService.PrintMetadata[] printMetaDataCollection = null;
                // The correspondence service is called only when at least one form matched a
                // letter type.
                if (IRSelfPrintLetterTypeElements.Count > 0)
                {
                    printMetaDataCollection = GetPrintMetaDataForLetters(IRSelfPrintLetterTypeElements);
                }
                IRSelfPrintLetterTypeElements.Clear();
                IRSelfPrintLetterTypeElements = null;

                if (printMetaDataCollection != null && printMetaDataCollection.Length > 0)
                {
                    elfPrintForms = GetUpdatedElfForms(printMetaDataCollection, elfPrintForms);
                }
                else
                {
                    // With no metadata, no letter form can be built, so every CORRLETTER form is
                    // removed.
                    RemoveUnknownForms(elfPrintForms, PrintFormType.CORRLETTER);
                }
            }

            return elfPrintForms;
        }

        /// <summary>
        /// Names default to the form name. When the lookup finds at least two titles, titles[0]
        /// becomes the menu name, titles[1] without its leading asterisks becomes the long name
        /// (for example "*Title" becomes "Title"), and the type is DEFAULT. When the name is not
        /// found, or the dictionary is null, the type is NOTFOUND. A name found with fewer than two
        /// titles leaves the type as PrintForm sets it.
        /// </summary>
        private PrintForm CreateNewPrintForm(ELFPrintForm elfPrintForm, Dictionary<string, StringCollection> formTitles)
        {
            PrintForm pForm = new PrintForm();
            pForm.Name = elfPrintForm.FormName;
            pForm.FormNumber = elfPrintForm.FormNumber;
            pForm.TopBottomBothLine = elfPrintForm.ControlLine;
            pForm.MenuName = pForm.LongMenuName = elfPrintForm.FormName;
            StringCollection titles;
            if (formTitles != null && formTitles.TryGetValue(elfPrintForm.FormName, out titles))
            {
                if (titles != null && titles.Count >= 2)
                {
                    pForm.MenuName = titles[0];
                    pForm.LongMenuName = titles[1].TrimStart('*');
                    pForm.FormType = PrintFormType.DEFAULT;
                }
            }
            else
            {
                pForm.FormType = PrintFormType.NOTFOUND;
            }
            // Every created form is marked for the government, accountant and client copies.
            pForm.GovernmentForm = pForm.AccountantForm = pForm.ClientForm = "Y";
            return pForm;
        }


        /// <summary>
        /// Returns true for the five listed kinds and false for any other kind.
        /// </summary>
        private bool RequireSpecialELFProcessing(CalcELF_Kind elf_Kind)
        {
            bool requireSpecialELFProcessing = false;

            switch (elf_Kind)
            {
                case CalcELF_Kind.CALCELF_BUILDELFONLY:
                case CalcELF_Kind.CALCELF_BUILDELFWITHPRINT:
                case CalcELF_Kind.CALCELF_BUILDPRINTWITHELF:
                case CalcELF_Kind.CALCELF_BUILDPRINTWITHOUTELF:
                case CalcELF_Kind.CALCELF_BUILDELFONLYFROMMTM:
                    requireSpecialELFProcessing = true;
                    break;
                default:
                    break;
            }
            return requireSpecialELFProcessing;
        }

        private Dictionary<string, StringCollection> GetMenuNamesAndTitles()
        {
            // The DBComponent is disposed once the lookup by year, country and short code has
            // filled the dictionary.
            using (DBComponent dbComp = new DBComponent())
            {
                ITaxSystemInfo taxSysInfo = m_return.ReturnInfo.TaxSystemInfo;
                int itsuYear = taxSysInfo.Year;
                string country = taxSysInfo.Country;
                string productID = taxSysInfo.ShortCode;
                Dictionary<string, StringCollection> dicFormTitles;
                dbComp.GetMenuNameAndTitlesFromOffsetDB(itsuYear, country, productID, out dicFormTitles);
                return dicFormTitles;
            }
        }

        /// <summary>
        /// This method updates the list of elfPrintForms and retrieves only those forms which had
        /// letter templates configured.
        /// </summary>
        private static List<CorrespondencePrintService.LetterTypeElement> GetLetterTypeElement(List<IPrintForm> elfPrintForms,
            List<CorrespondencePrintService.LetterTypeElement> letterTypeElements)
        {
            List<CorrespondencePrintService.LetterTypeElement> IRSelfPrintLetterTypeElements = new List<CorrespondencePrintService.LetterTypeElement>();

            foreach (IPrintForm elfForm in elfPrintForms)
            {
                // Letter tags are compared with form names case-insensitively and the first match
                // is taken. Forms that share a name each add the same element, so the returned
                // list can hold duplicates.
                var letter = letterTypeElements.Find(x => string.Compare(x.LetterTypeTag.ToString(), elfForm.Name, true) == 0);
                if (letter != null) // form is a letter
                {
                    elfForm.FormType = PrintFormType.CORRLETTER;
                    IRSelfPrintLetterTypeElements.Add(letter);
                }
            }
            return IRSelfPrintLetterTypeElements;
        }

        private void RemoveUnknownForms(List<IPrintForm> elfPrintForms, PrintFormType printFormType)
        {
            // Removes in place, so the caller's list itself shrinks.
            elfPrintForms.RemoveAll(x => x.FormType == printFormType);
        }

        /// <summary>
        /// Sends the matched letter types to the correspondence handler with IsElfLetters set and
        /// returns whatever metadata it generates.
        /// </summary>
        private CorrespondencePrintService.PrintMetadata[] GetPrintMetaDataForLetters(List<CorrespondencePrintService.LetterTypeElement> elfLetterTypeElements)
        {
            CMHandler cHandler = new CMHandler();
            CorrespondencePrintService.ReturnInfo elfReturnInfo = new CorrespondencePrintService.ReturnInfo();
            elfReturnInfo.LetterTypeElementCollection = elfLetterTypeElements.ToArray();
            elfReturnInfo.IsElfLetters = true;
            CorrespondencePrintService.PrintMetadata[] printMetaDataCollection =
                cHandler.GenerateCorrespondenceLetters(m_return, elfReturnInfo);
            return printMetaDataCollection;
        }

        /// <summary>
        /// Builds a new list in the original order. Each letter form is replaced by its generated
        /// letters, a letter with no matching metadata disappears, and every other form is kept.
        /// </summary>
        private List<IPrintForm> GetUpdatedElfForms(CorrespondencePrintService.PrintMetadata[] printMetaDataCollection,
                List<IPrintForm> elfForms)
        {
            List<IPrintForm> updatedElfForms = new List<IPrintForm>();

            foreach (IPrintForm pForm in elfForms)
            {
                if (pForm.FormType == PrintFormType.CORRLETTER)
                {
                    List<IPrintForm> letterFormCollection = GetLetterCollection(pForm, printMetaDataCollection);
                    if (letterFormCollection.Count > 0)
                    {
                        updatedElfForms.AddRange(letterFormCollection);
                    }
                }
                else
                {
                    updatedElfForms.Add(pForm);
                }
            }
            return updatedElfForms;
        }

        /// <summary>
        /// Makes one copy of the letter form for each metadata entry whose letter tag or sub-letter
        /// tag equals the form name. This uses string Equals, which is case-sensitive, unlike the
        /// match in GetLetterTypeElement.
        /// </summary>
        private List<IPrintForm> GetLetterCollection(IPrintForm pForm, CorrespondencePrintService.PrintMetadata[] letterMetadata)
        {
            List<IPrintForm> letters = new List<IPrintForm>();
            //get all the metadata pertaining to the currently iterated letter.
            foreach (CorrespondencePrintService.PrintMetadata metaData in letterMetadata.Where(metaData => metaData.LetterTypeTag.Equals(pForm.Name) ||
                metaData.SubLetterTypeTag.Equals(pForm.Name)).ToList<CorrespondencePrintService.PrintMetadata>())
            {
                PrintForm letter = new PrintForm(pForm as MELRILIX.Print.Entities.PrintForm);
                letter.MenuName = metaData.LetterTypeName;
                // The name is set to the metadata's letter tag even when the match came from the
                // sub-letter tag.
                letter.Name = metaData.LetterTypeTag;
                letter.LongMenuName = metaData.LetterName;
                letter.LetterTemplateGUID = metaData.LetterTemplateGUID;
                letter.TaxUnit = metaData.TaxUnit;
                letter.PartnerID = metaData.PartnerNumber;
                uint entity;
                // A numeric partner number becomes the entity; for example "12" gives entity 12.
                // An empty or non-numeric value keeps the entity copied from the form.
                if (!string.IsNullOrEmpty(metaData.PartnerNumber) && uint.TryParse(metaData.PartnerNumber, out entity))
                    letter.CurrentEntity = entity;
                letters.Add(letter);
            }
            return letters;
        }
    }
}
