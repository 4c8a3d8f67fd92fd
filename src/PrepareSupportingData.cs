/*
 * Prepares a return for printing by attaching supporting data to it. UpdatePrintData runs three
 * steps in order: it stores the billable form list on the return, starts form downloading (client
 * side only), and updates the supporting-statement counts using the flag from
 * IsFidGrantorOrCustodial. A separate overflow path groups forms by overflow parent, unit and
 * entity. For each group it works out how many overflow pages the linked rows need and appends
 * copies of the last overflow form for any shortfall. Exceptions in the statement and overflow
 * steps are logged and then passed to PrintExceptionHelper.HandleApplicationException.
 */
using MELRILIX.Print.Common;
using MELRILIX.Print.Core;
using MELRILIX.Print.Entities;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Print.ShellServices;
using MELRILIX.Tax.Library.ServerRuntime.View;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.ViewMeta;
using MELRILIX.Tax.UI.ViewBinder.Interview;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Holds only static helpers, so every call works on the return and form list passed in rather
    /// than on instance state.
    /// </summary>
    public class PrepareSupportingData
    {

        /// <summary>
        /// A null form list ends the call before any step runs. Cast&lt;PrintForm&gt; throws
        /// InvalidCastException if any item is not a PrintForm. The download step receives the
        /// original list, while the billing and statement steps share the cast copy, which holds
        /// the same form objects.
        /// </summary>
        public static void UpdatePrintData(IReturn returnObject, List<IPrintForm> listPrintForm, params object[] formDownloadHelper)
        {
            if (listPrintForm == null)
            {
                return;
            }

            var forms = listPrintForm.Cast<PrintForm>().ToList();

            AddBillingFormsToReturn(returnObject, forms);

            // Downloading starts only off the server; server-side runs skip straight to the
            // supporting statements.
            if (!Util.IsServerSide())
                FormDownloadHelper.IntiateFormDownloading(formDownloadHelper, returnObject.ReturnInfo.TaxSystemInfo.ShortCode, returnObject.ReturnInfo.TaxSystemInfo.Country, returnObject.ReturnInfo.TaxSystemInfo.Year, listPrintForm);

            AddSupportingStatements(returnObject, forms);
        }

        public static void AddBillingFormsToReturn(IReturn returnObject, List<PrintForm> listPrintForm)
        {
            if (listPrintForm == null) { return; }
            // The name test ignores case, so "cinvoice" also matches. When neither condition
            // holds, the named property is left untouched rather than cleared.
            if (listPrintForm.Exists(form=>string.Compare(form.Name, "CINVOICE", true) == 0) || InvoiceData.IsSendInvoiceAmountEnabled(returnObject))
            {
                returnObject.SetNamedProperty("BillablePrintForms", listPrintForm);
            }          
        }

        /// <summary>
        /// Unlike AddBillingFormsToReturn, a CINVOICE form alone does not trigger anything here;
        /// only the send-invoice-amount setting does.
        /// </summary>
        public static void PrepareBillingInvoice(IReturn returnObject, List<PrintForm> listPrintForm)
        {
            if (listPrintForm == null || returnObject == null)
                return;

            if (InvoiceData.IsSendInvoiceAmountEnabled(returnObject))
            {
                returnObject.SetNamedProperty("BillablePrintForms", listPrintForm);

                // The using block disposes the billing manager even if the report call throws.
                using (var billingMgr = new BillingManager(returnObject, false))
                {
                    billingMgr.GetFxBillingReport();
                }
            }
        }

        /// <summary>
        /// Returns false for any return whose tax system short code is not exactly "F", since
        /// Equals here is case-sensitive. It also returns false when the PERMCOM binder is missing.
        /// </summary>
        public static bool IsFidGrantorOrCustodial(IReturn returnObject)
        {
            bool found = false;
            FormHelper formHelper = null;
            try
            {
                if (returnObject.ReturnInfo.TaxSystemInfo.ShortCode.Equals("F"))
                {
                    formHelper = new FormHelper(returnObject);
                    IViewBinder2 permcomBinder = formHelper.GetFormViewBinder("PERMCOM", false);
                    if (permcomBinder != null)
                    {
                        // Field 192 must be a StringField or the cast throws. Upper-casing lets
                        // lower-case "a" and "g" match as well.
                        var value = ((StringField)permcomBinder.GetValue(192)).ToString().ToUpper();
                        if (value == "A" || value == "G")
                        {
                            found = true;
                        }
                    }
                }
            }
            finally
            {
                // The finally block disposes the helper even when the field read throws.
                if (formHelper != null) formHelper.Dispose();
            }
            return found;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        static void AddSupportingStatements(IReturn returnObject, List<PrintForm> listPrintForm)
        {
            try
            {
                // The flag is computed first, so a failure reading PERMCOM is caught and logged by
                // the same handler.
                PrintSupportingStatements.UpdateStatementsCount(returnObject,listPrintForm, IsFidGrantorOrCustodial(returnObject));
            }
            catch (Exception x)
            {
                LoggingHelper.LogException(x, "PrepareSupportingData-AddSupportingStatements");
                PrintExceptionHelper.HandleApplicationException(x);
            }
        }

        /// <summary>
        /// Each link in the chain is checked in turn, and a null at any level returns quietly
        /// without changing anything.
        /// </summary>
        public static void TurnOffInvoiceCalc(IReturn taxReturn)
        {
            if (taxReturn == null) { return; }
            if (taxReturn.CDSData == null) { return; }
            if (taxReturn.CDSData.TaxPreparerInfo == null) { return; }
            if (taxReturn.CDSData.TaxPreparerInfo.PracticeInvoiceAmount == null) { return; }

            taxReturn.CDSData.TaxPreparerInfo.PracticeInvoiceAmount.NeedInvoiceCalc = false;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        static void UpdateVirtualOverflows(IReturn returnObject, List<PrintForm> listPrintForm)
        {
            try
            {
                // The early return happens when OverflowsPresentInReturn finds no form with an
                // empty OverflowParentFormName, including when the list is empty.
                if (!OverflowsPresentInReturn(listPrintForm))
                {
                    return;
                }

                // Keeps forms that have a parent name and at least one positive copy order number.
                // It nests them by parent form, then UnitCode, then CurrentEntity, splitting each
                // entity group into non-attachment and fed-attachment lists. GroupBy reads the
                // whole list when the outer foreach starts, so copies that AdjustOverflows appends
                // are not regrouped in this pass.
                var overflowFormsParentGroups = (from ovPForms in listPrintForm.Where(pForm => !String.IsNullOrEmpty(pForm.OverflowParentFormName) &&
                    CanPrintInEntireReturn(pForm)).GroupBy(pForm => pForm.OverflowParentFormName)
                                                 select new
                                                 {
                                                     Key = ovPForms.Key,
                                                     UnitGrouing = (from ovTForms in ovPForms.GroupBy(taxGroup => taxGroup.UnitCode)
                                                                    select new
                                                                    {
                                                                        key = ovTForms.Key,
                                                                        Entity = (from ovEntityGroup in ovTForms.GroupBy(entity => entity.CurrentEntity)
                                                                                  select new
                                                                                  {
                                                                                      key = ovEntityGroup.Key,
                                                                                      ovForms = ovEntityGroup.Where(p => !p.IsFedAttachmentForm).ToList(),
                                                                                      ovFdsForms = ovEntityGroup.Where(q => q.IsFedAttachmentForm).ToList(),
                                                                                      all = ovEntityGroup.ToList()
                                                                                  })
                                                                    })
                                                 });

                foreach (var p in overflowFormsParentGroups)
                {
                    foreach (var u in p.UnitGrouing)
                    {
                        foreach (var e in u.Entity)
                        {
                            if(e.ovForms.Count>0)
                                AdjustOverflows(returnObject, listPrintForm, p.Key, e.ovForms);

                            if (e.ovFdsForms.Count > 0)
                            {
                                // Fed-attachment forms are adjusted once per SubScriptIntID, so
                                // each subscript keeps its own page count and sheet numbering.
                                var subFormGroups = e.ovFdsForms
                            .GroupBy(x => x.SubScriptIntID);
                                foreach (var subFormGrpItem in subFormGroups)
                                {
                                    AdjustOverflows(returnObject, listPrintForm, p.Key, subFormGrpItem.ToList());
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                LoggingHelper.LogException(x, "PrepareSupportingData-UpdateVirtualOverflows");
                PrintExceptionHelper.HandleApplicationException(x);
            }
        }

        /// <summary>
        /// True when any one of the four copy order numbers is positive; forms with all four at
        /// zero or below are left out of the overflow work.
        /// </summary>
        private static bool CanPrintInEntireReturn(PrintForm pForm)
        {
            return pForm.AccountantCopyOrderNumber > 0 || pForm.GovernmentCopyOrderNumber > 0 || pForm.ClientCopyOrderNumber > 0
                || pForm.K1CopyOrderNumber > 0;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        static void AdjustOverflows(IReturn returnObj, List<PrintForm> listPrintForm, string parentFormName, List<PrintForm> ovForms)
        {
            // ovForms must be non-empty, because First and [0] throw on an empty list. The callers
            // only pass lists whose Count is above zero.
            InterviewBinder interviewBinder = null;
            try
            {
                int currentPrintedForms = ovForms.Count();
                string ovFormName = ovForms.First().Name; // Name is same irrespective of instance ID

                // The binder is opened on the parent form, because the rows that overflow live in
                // the parent's link collections.
                interviewBinder = new InterviewBinder(returnObj.GetTaxSystem(), returnObj,
                    parentFormName);
                interviewBinder.SetCurrentEntity(ovForms[0].CurrentEntity);
                interviewBinder.EnabledFormattedDataSetForEntity(ovForms[0].CurrentEntity);

                LinkCollectionMeta[] linkCollectionMetas = interviewBinder.ViewBinder.GetViewMeta().LinkCollections;
                if (linkCollectionMetas == null || linkCollectionMetas.Length == 0)
                {
                    return;
                }

                for (int index = 0; index < linkCollectionMetas.Length; index++)
                {
                    // The match on overflow form name ignores case.
                    if (string.Compare(linkCollectionMetas[index]._overflowFormName, ovFormName, true) == 0)
                    {
                        // This is the link collection for current overflow form
                        int occurrances = interviewBinder.ViewBinder.GetOccCountWithVirtuals(index);

                        // Get PageSize of Overflow form
                        int ovPageSize = GetOverflowPageCount(returnObj,
                            ovForms.First().Name, linkCollectionMetas[index]);
                        // A zero page size means no matching collection was found in the overflow
                        // form's meta, and skipping it avoids division by zero.
                        if (ovPageSize != 0)
                        {
                            // Calculate pages needed for given counter items
                            int oveFormsNeeded = ((occurrances - linkCollectionMetas[index].PageSize) / ovPageSize) + (((occurrances - linkCollectionMetas[index].PageSize) % ovPageSize > 0) ? 1 : 0);
                            // Sheets are added only when too few are printed; surplus sheets are
                            // never removed.
                            if (currentPrintedForms < oveFormsNeeded)
                            {
                                UpdateOV(listPrintForm, ovForms.Last(), currentPrintedForms, oveFormsNeeded - currentPrintedForms);
                                // The loop stops only after adding sheets. Otherwise it keeps
                                // scanning any later collection with the same overflow name.
                                break; // We found link collection for overflow
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                LoggingHelper.LogException(x, "PrepareSupportingData-AdjustOverflows");
                PrintExceptionHelper.HandleApplicationException(x);
            }
            finally
            {
                // Runs on the early return and on exceptions too, so the binder is always released
                // once created.
                if (interviewBinder != null) interviewBinder.Dispose();
            }
        }

        /// <summary>
        /// Reads the overflow form's own view meta from the tax system's "ViewMeta" named property.
        /// It returns the PageSize of the link collection with the same form name and data set
        /// letter, both compared ignoring case. It returns 0 when the meta or its collections are
        /// missing.
        /// </summary>
        static int GetOverflowPageCount(IReturn returnObj, string ovForm, LinkCollectionMeta lcMeta)
        {
            int pageSize = 0;

            var viewMeta = ((IViewMetaProvider)returnObj.GetTaxSystem().TaxSystemInfo.GetNamedProperty("ViewMeta")).GetViewMeta(ovForm);

            if (viewMeta != null && viewMeta.LinkCollections != null)
            {
                pageSize = viewMeta.LinkCollections.ToList<LinkCollectionMeta>().Find(lc => string.Compare(lc.Form.Name, lcMeta.Form.Name, true) == 0 && string.Compare(lc._dsetLetter, lcMeta._dsetLetter, true) == 0).PageSize;
            }

            return pageSize;
        }

        /// <summary>
        /// Appends copies to the end of the list. Because the sheet number is pre-incremented,
        /// numbering continues from newSheetNo: with 1 sheet printed and 3 needed, the two copies
        /// get sheets 2 and 3.
        /// </summary>
        static void UpdateOV(List<PrintForm> printForms, PrintForm overflowForm, int newSheetNo, int numberOfForms)
        {
            for (int i = 0; i < numberOfForms; i++)
            {
                // Each copy is built from the last overflow form, so it inherits that form's
                // entity, unit and parent settings.
                PrintForm printForm = new PrintForm(overflowForm);
                printForm.CurrentSheet = ++newSheetNo;
                printForms.Add(printForm);
            }
        }

        static bool OverflowsPresentInReturn(List<PrintForm> listPrintForm)
        {
            // Counts forms whose OverflowParentFormName is null or empty, and returns true when at
            // least one exists.
            if (listPrintForm.Where(overflowForm=>string.IsNullOrEmpty(overflowForm.OverflowParentFormName)).Count() <=0)
            {
                return false;
            }
            return true;
        }
    }
}
