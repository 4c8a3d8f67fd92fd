/*
 * Builds and runs a print job for a whole return. The constructor keeps the return, a settings
 * object that this class changes in place, and the source form list. UpdateEntireReturnSettings
 * fills a description and a collated form list for the accountant, government, client, K1 and
 * prepared copies. It can also merge federal attachment forms into the K1 copy and prefix partner
 * identifiers on exception forms, and it decides whether a master copy is needed. Run calls that
 * update first, then passes the filled settings to ProcessPrintObjects2, so processing never sees
 * unfilled copy lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Core;
using MELRILIX.Print.Entities;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Tax.Library.Shared;
using Unity;
using MELRILIX.Print.Settings.Classes;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// This class holds print related job information.
    /// </summary>
    public class EntireReturnJob
    {
        #region "Private Variables"
        /// <summary>
        /// Only the references are readonly; UpdateEntireReturnSettings writes many properties on
        /// the settings object.
        /// </summary>
        private readonly IReturn m_returnObject;
        private readonly EntireReturnPrintSettings m_entireReturnPrintSettings;
        /// <summary>
        /// Source list shared by every collation call; nothing here filters it in place, because
        /// FindAll returns a new list.
        /// </summary>
        private List<IPrintForm> m_listPrintForm;
        #endregion
        //---------------------------------------------------------------------

        public EntireReturnJob(IReturn returnObject, EntireReturnPrintSettings entireReturnPrintSettings, List<IPrintForm> listPrintForm)
        {
            m_returnObject = returnObject;
            m_entireReturnPrintSettings = entireReturnPrintSettings;
            m_listPrintForm = listPrintForm;
        }

        /// <summary>
        /// To work out how many copies of a report need to be printed and set some options
        /// </summary>
        public void UpdateEntireReturnSettings()
        {
            // These two flags are read once, and the same values are passed to each per-copy
            // collation controller below.
            bool printOneStatementPerPage = m_entireReturnPrintSettings.PrintOneStatementPerPage;
            bool statementBehindFormsOption = m_entireReturnPrintSettings.Statement_Behind_Forms;
            string returnName = FileUtils.GetFileName(m_returnObject);
            // The description is the file name with a suffix and no separator, so a return file
            // named R gives "RAccountant".
            m_entireReturnPrintSettings.AccountantCopy.Description = returnName + "Accountant";
            m_entireReturnPrintSettings.AccountantCopy.PrintForms =
                PrintFormHelper.GetPrintableFormsList(CopyTypeOptions.Accountant, m_listPrintForm);
            
            // A fresh controller is built for each copy type from the full source list, so one
            // copy's collation does not feed into another's.
            IFormStatementCollationController formStatementCollationController =
                FormStatementCollationFactory.GetStatementCollationFactory(m_returnObject,
                    m_listPrintForm, printOneStatementPerPage, statementBehindFormsOption);
            m_entireReturnPrintSettings.AccountantCopy.PrintForms =
                formStatementCollationController.CollateAccountantCopy(false);

            m_entireReturnPrintSettings.GovernmentCopy.Description = returnName + "Government";
            m_entireReturnPrintSettings.GovernmentCopy.PrintForms =
                PrintFormHelper.GetPrintableFormsList(CopyTypeOptions.Government, m_listPrintForm);

            IFormStatementCollationController govtFormStatementCollationController =
                 FormStatementCollationFactory.GetStatementCollationFactory(m_returnObject,
                    m_listPrintForm, printOneStatementPerPage, statementBehindFormsOption);
            m_entireReturnPrintSettings.GovernmentCopy.PrintForms =
                govtFormStatementCollationController.CollateGovernmentCopy(false);

            m_entireReturnPrintSettings.ClientCopy.Description = returnName + "Client";
            m_entireReturnPrintSettings.ClientCopy.PrintForms =
                PrintFormHelper.GetPrintableFormsList(CopyTypeOptions.Client, m_listPrintForm);

            IFormStatementCollationController clientPrintForms =
                FormStatementCollationFactory.GetStatementCollationFactory(m_returnObject,
                    m_listPrintForm, printOneStatementPerPage, statementBehindFormsOption);

            m_entireReturnPrintSettings.ClientCopy.PrintForms = clientPrintForms.CollateClientCopy(false);

            m_entireReturnPrintSettings.K1Copy.Description = returnName + "K1P";
            m_entireReturnPrintSettings.K1Copy.PrintForms =
                PrintFormHelper.GetPrintableFormsList(CopyTypeOptions.K1Participant, m_listPrintForm);

            IFormStatementCollationController K1ParticipantCopyFC =
                FormStatementCollationFactory.GetStatementCollationFactory(m_returnObject,
                    m_listPrintForm, printOneStatementPerPage, statementBehindFormsOption);

            m_entireReturnPrintSettings.K1Copy.PrintForms =
               K1ParticipantCopyFC.CollateK1Copy(false);

            // Runs only after both the government and K1 collations, because it reads
            // GovernmentCopy.PrintForms and rewrites K1Copy.PrintForms.
            if (PrintFormHelper.ValidateFedUnitToK1PrintingOption(m_returnObject, m_returnObject.ReturnInfo.TaxSystemInfo.ShortCode))
            {
                var fedAttachmentforms = PrintOptionHelper.GetFederalAttachmentGovernemntForms(m_returnObject, m_entireReturnPrintSettings.GovernmentCopy.PrintForms);
                // Cast throws InvalidCastException if any returned element is not a PrintForm.
                var fedAttachmentforms_PF = fedAttachmentforms.Cast<PrintForm>().ToList();
                PrintSupportingStatements.UpdateStatementsCount(m_returnObject, fedAttachmentforms_PF, PrepareSupportingData.IsFidGrantorOrCustodial(m_returnObject));
                // This collation forces one statement per page and turns off statements behind
                // forms, whatever the user settings are, and passes true to CollateK1Copy.
                var fedAttachmentK1ParticipantCopyFC = FormStatementCollationFactory.GetStatementCollationFactory(m_returnObject,
                                                        fedAttachmentforms, true, false).CollateK1Copy(true);
                // The collated federal attachment forms are combined with the existing K1 list
                // rather than replacing it.
                m_entireReturnPrintSettings.K1Copy.PrintForms
                                = PrintFormHelper.UpdateK1CopyWithFedUnitGForms(fedAttachmentK1ParticipantCopyFC, m_entireReturnPrintSettings.K1Copy.PrintForms);

            }

            m_entireReturnPrintSettings.PreparedCopyType.Description = returnName;
            m_entireReturnPrintSettings.PreparedCopyType.PrintForms = m_listPrintForm;
            // FindAll keeps forms with a nonzero PrepareCopyOrderNumber in a new list, leaving
            // m_listPrintForm untouched.
            m_entireReturnPrintSettings.PreparedCopyType.PrintForms =
                m_entireReturnPrintSettings.PreparedCopyType.PrintForms.FindAll(
                pFrom => ((PrintForm)pFrom).PrepareCopyOrderNumber != 0);

            IFormStatementCollationController collatePrepareCopyPrintForms = FormStatementCollationFactory.GetStatementCollationFactory(m_returnObject,
                m_listPrintForm, printOneStatementPerPage, statementBehindFormsOption);
            m_entireReturnPrintSettings.PreparedCopyType.PrintForms = collatePrepareCopyPrintForms.CollatePrepareCopy(false);

            // Must follow the prepared-copy collation, because it searches
            // PreparedCopyType.PrintForms for exception forms.
            UpdatePartnerIdentificationForEXCCategory();

            // Counts the selected copy types among accountant, government, client and K1; the
            // prepared copy is not counted.
            int countOfTypeSelected = 0;

            if (m_entireReturnPrintSettings.AccountantCopy.IsCopyTypeSelected)
                countOfTypeSelected++;

            if (m_entireReturnPrintSettings.GovernmentCopy.IsCopyTypeSelected)
                countOfTypeSelected++;

            if (m_entireReturnPrintSettings.ClientCopy.IsCopyTypeSelected)
                countOfTypeSelected++;

            if (m_entireReturnPrintSettings.K1Copy.IsCopyTypeSelected)
                countOfTypeSelected++;

            // RTC ref Defect # 177756 , IsJoin should always set to true.
            m_entireReturnPrintSettings.IsJoin = true;

            // For example, accountant and client selected gives 2, which sets PrepareMasterCopy to
            // true. Only government gives 1, and none gives 0, and both of those set it to false.
            if (countOfTypeSelected > 1)
            {
                m_entireReturnPrintSettings.PrepareMasterCopy = true;
            }
            else
            {
                m_entireReturnPrintSettings.PrepareMasterCopy = false;
            }
        }

        /// <summary>
        /// Update the Partner Identification value in available print forms in Exception Report
        /// </summary>
        private void UpdatePartnerIdentificationForEXCCategory()
        {
            // Only QC printing changes the forms; otherwise this method does nothing.
            if (m_entireReturnPrintSettings.IsQCPrinting)
            {
                var exceptionForms = m_entireReturnPrintSettings.PreparedCopyType.PrintForms.FindAll(pFrom => ((PrintForm)pFrom).PrintCategories == ("EXC"));
                if (exceptionForms != null && exceptionForms.Count > 0)
                {
                    int returnYear = m_returnObject.ReturnInfo.TaxSystemInfo.Year;
                    foreach (PrintForm selectedPrintForm in exceptionForms)
                    {
                        // The identifier depends on the return's tax year. A null or empty result
                        // leaves LongMenuName unchanged.
                        string returnPn = PrintFormHelper.GetPartnerIdentifier(selectedPrintForm, returnYear);
                        if (!string.IsNullOrEmpty(returnPn))
                        {
                            // The identifier is put in front of the existing menu name with no
                            // separator, and it changes the form object itself.
                            selectedPrintForm.LongMenuName = returnPn + selectedPrintForm.LongMenuName;
                        }
                    }
                }
            }
        }

        //---------------------------------------------------------------------
        public void Run()
        {
            // The log ID is taken before any settings work, so the end message names the same
            // return.
            string returnID = ConstantData.GetReturnIDForLogging(m_returnObject);
            // Print the full return
            UpdateEntireReturnSettings();
            
            // Sets a shared static flag, and this method never resets it.
            ConstantData.IsLitePrinting = true;
            // The using block disposes the processor even if PrepareMasterCopy or
            // ProcessEntireReturn throws; the end-trace log line runs only if no exception occurs.
            using (ProcessPrintObjects2 processPrintObjects = new ProcessPrintObjects2())
            {
                // When more than one copy type is selected, the master copy is built from the
                // unique prepared-copy forms. WaitForThreadsToEnd is set before that call, and the
                // full return is processed afterward in either case.
                if (m_entireReturnPrintSettings.PrepareMasterCopy)
                {
                    processPrintObjects.WaitForThreadsToEnd = true;
                    processPrintObjects.PrepareMasterCopy(m_entireReturnPrintSettings, m_returnObject,
                        PrintDocument2.GetUniquePreparerCopyPrintFormsList(m_entireReturnPrintSettings.PreparedCopyType.PrintForms), null);
                }
                processPrintObjects.ProcessEntireReturn(m_entireReturnPrintSettings, m_returnObject);
            }
            LoggingHelper.LogTraceMessageOnly(returnID, "EntireReturnJob Run end");
        }
        //---------------------------------------------------------------------
    }
}
