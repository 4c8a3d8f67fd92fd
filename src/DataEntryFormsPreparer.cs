/*
 * Gathers the data-entry forms of a tax return that hold field data and turns each populated sheet
 * into an InterviewPrintForm. Each one carries formatted and masked field strings; the list is
 * then sorted and stored in the print cache. UpdateForms walks the federal unit and then the
 * resident state and city units, setting the shared m_taxUnit before each pass of
 * UpdateDataEntryForms. That pass narrows the record list to forms with used sheets and descends
 * through AddToListIfFormHasData, AddEntities and AddSheets: entity, then sheet, then field. The
 * work runs on the caller's thread or through the delegate's BeginInvoke, and
 * CompleteDataEntryPreparation waits on that call. CancelDataEntryPreparation sets a flag that
 * each loop level checks. All state the work reads is set by the IReturn constructor.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Core;
using MELRILIX.Print.PrintTaxIntegration;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.ServerRuntime.View;
using MELRILIX.Tax.Library.SheetManager;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Entities.FormDef;

#endregion

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// To Prepare Interview and Organizer Data
    /// </summary>
    public sealed class DataEntryFormsPreparer : IDisposable
    {
        #region Delegate

        /// <summary>
        /// Delegate for Generate Interview Form
        /// </summary>
        /// <param name="listPrintForm">Print Id</param>
        private delegate void GenerateDataEntry(List<InterviewPrintForm> listPrintForm);

        #endregion

        #region Members
        /// <summary>
        /// Return Object
        /// </summary>
        private IReturn m_return = null;

        /// <summary>
        /// Form Name Alias
        /// </summary>
        private IAliasFormNumberMapper m_aliasMapper;

        /// <summary>
        /// To Stop Interview Form
        /// </summary>
        private bool m_stopDataEntry;

        /// <summary>
        /// Delegate Object
        /// </summary>
        private GenerateDataEntry generateDataEntryDelegate;

        /// <summary>
        /// Result of AysnCall
        /// </summary>
        private IAsyncResult generateDataEntryResult;

        /// <summary>
        /// Form Helper
        /// </summary>
        private FormHelper m_formHelper = null;

        /// <summary>
        /// Tax Unit
        /// </summary>
        private string m_taxUnit = null;

        /// <summary>
        /// Masking Options
        /// </summary>
        private MaskingOptions m_maskingOptions;

        /// <summary>
        /// Whether the object has been disposed
        /// </summary>
        private bool _disposed;
        #endregion

        #region Constructor

        /// <summary>
        /// Interview Printer Helper
        /// </summary>
        public DataEntryFormsPreparer()
        {
        }

        /// <summary>
        /// Interview Printer Helper
        /// </summary>
        /// <param name="returnObject">Return Object</param>
        public DataEntryFormsPreparer(IReturn returnObject):this()
        {
            // The alias mapper comes from the tax system's "AliasMap" named property through an
            // as-cast, so it is null when that property holds another type.
            m_return = returnObject;
            m_aliasMapper = returnObject.GetTaxSystem().TaxSystemInfo.GetNamedProperty("AliasMap") as IAliasFormNumberMapper;
            m_formHelper = new FormHelper(m_return);
            // Masking options are read once here and reused for every field of every sheet.
            m_maskingOptions = MaskingHelper.GetMaskingOptions(m_return);
        }

        #endregion

        #region Private
        /// <summary>
        /// Update Interview Data
        /// </summary>
        ///<param name="listPrintForm">List of Interview Data</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        private void UpdateDataEntryForms(List<InterviewPrintForm> listPrintForm)
        {
            // The helper is built for whatever unit UpdateForms last stored in m_taxUnit, so
            // records are fetched per tax unit.
            ForteHelper helper = new ForteHelper(m_return, "I", m_taxUnit);
            List<ForteRecordDTO> forms = helper.GetForteRecordsDTO();
            // No record list means this unit adds nothing to the output list.
            if (forms == null)
            {
                return;
            }

            //// Form Sheet Values
            SheetManager sheetManager = m_return.GetNamedProperty("SheetManager") as SheetManager;
            // Without a sheet manager the fetched records are cleared and this unit contributes
            // nothing.
            if (sheetManager == null)
            {
                forms.Clear();
                return;
            }

            // The keys are the form numbers that have sheets in use; the lookup below tests form
            // numbers against them.
            System.Collections.Generic.SortedList<ushort, ushort> usedSheetNumbers = sheetManager.GetAllSheetNumbers();

            //// Exit If forms is empty
            if (usedSheetNumbers == null || usedSheetNumbers.Count == 0)
            {
                return;
            }

            // Keeps a record only if its output form name maps to a used form number. For example,
            // with used keys {5, 12}, a record mapping to 7 is dropped.
            List<ForteRecordDTO> sheetMatchedForms = forms.FindAll((form) => usedSheetNumbers.Keys.Contains(m_aliasMapper.GetFormNumber(form.OutputFormName)));

            //// Exit if sheet Matched Forms is empty
            if (sheetMatchedForms == null || sheetMatchedForms.Count == 0)
            {
                return;
            }

            foreach (ForteRecordDTO form in sheetMatchedForms)
            {
                // Cancellation is checked before each form, so a cancel leaves the entries already
                // appended in the list.
                if (m_stopDataEntry)
                {
                    return;
                }

                PrintForm dataEntryForm = new PrintForm();
                dataEntryForm.FormType = PrintFormType.InterviewScreenForm;
                // The record's values fill the PrintForm, including the Name used for the form
                // number lookup below.
                ForteHelper.AssignDataRowDTOValuesToPrintForm(dataEntryForm, form);
                dataEntryForm.PrintCategories = "DEN";
                dataEntryForm.PrintSubCategories = "IVF";
                // The form number is looked up again from the assigned Name; it need not equal the
                // number used in the filter above.
                dataEntryForm.FormNumber = this.m_aliasMapper.GetFormNumber(dataEntryForm.Name);
                // A mapped number of zero skips the form entirely.
                if (dataEntryForm.FormNumber > 0)
                {
                    //// Include in print Flag
                    try
                    {
                        // Any exception while walking one form is swallowed so the remaining forms
                        // still run. Entries that form appended before the exception stay in the
                        // list.
                        AddToListIfFormHasData(dataEntryForm, listPrintForm);
                    }
                    catch
                    {
                        //// CSBR-128999                        
                    }
                }
            }

            forms.Clear();
            forms = null;
        }

        /// <summary>
        /// To All Interview Form and add to list
        /// </summary>
        /// <param name="dataEntryForm">Print Id</param>
        /// <param name="listPrintForm">List of Interview Print</param>
        private void AddToListIfFormHasData(PrintForm dataEntryForm, List<InterviewPrintForm> listPrintForm)
        {
            // The using block disposes the view binder once every entity and sheet of this form
            // has been visited.
            using (IViewBinder2 viewBinder = m_formHelper.GetFormViewBinder(dataEntryForm.Name, false))
            {
                // The binder is positioned on the form's current entity and sheet 0 before the
                // entity list is read.
                viewBinder.SetCurrent(dataEntryForm.CurrentEntity, 0);
                this.AddEntities(dataEntryForm, viewBinder, listPrintForm);
                viewBinder.ClearViewMeta();
            }
        }

        /// <summary>
        /// To Add Entities
        /// </summary>
        /// <param name="dataEntryForm">Print Id</param>
        /// <param name="viewBinder">View Binder</param>
        /// <param name="listPrintForm">List of Interview Form</param>
        private void AddEntities(PrintForm dataEntryForm, IViewBinder2 viewBinder, List<InterviewPrintForm> listPrintForm)
        {
            // An empty entity array ends the walk for this form with nothing added.
            uint[] entities = viewBinder.GetEntities();
            if (entities.Length == 0)
            {
                return;
            }

            for (int entIndex = 0; entIndex < entities.Length; ++entIndex)
            {
                if (m_stopDataEntry)
                {
                    return;
                }

                viewBinder.SetCurrent(entities[entIndex], 0);
                // The form's CurrentEntity is updated together with the binder, so sheets built in
                // AddSheets are built while this entity is current.
                dataEntryForm.CurrentEntity = entities[entIndex];
                this.AddSheets(dataEntryForm, viewBinder, listPrintForm);
            }
        }

        /// <summary>
        /// To add Sheets
        /// </summary>
        /// <param name="dataEntryForm">Print Id</param>
        /// <param name="viewBinder">ViewBinder</param>
        /// <param name="listPrintForm">List of Interview Print</param>
        private void AddSheets(PrintForm dataEntryForm, IViewBinder2 viewBinder, List<InterviewPrintForm> listPrintForm)
        {
            // A null or empty sheet array adds nothing for this entity.
            int[] sheets = viewBinder.GetSheetsForCurrentEntity();
            if (sheets == null || sheets.Length < 1)
            {
                return;
            }

            for (int sheetIndex = 0; sheetIndex < sheets.Length; ++sheetIndex)
            {
                if (m_stopDataEntry)
                {
                    return;
                }

                // The current entity is kept and only the sheet changes, so field reads below see
                // this entity's sheet.
                viewBinder.SetCurrent(viewBinder.GetCurrentEntity(), sheets[sheetIndex]);

                List<FormFieldInfo> fieldInfoCollection = null;
                FieldProperties[] fieldPropList = null;

                // The helper lives only long enough to read field info and properties; both are
                // used after it is disposed.
                using (PrintViewBinderHelper viewBinderHelper = new PrintViewBinderHelper(viewBinder, m_return))
                {
                    fieldInfoCollection = viewBinderHelper.GetViewBinderKeyedFieldInfo(viewBinder);
                    fieldPropList = viewBinderHelper.GetFieldProperties(m_taxUnit);
                }

                // A sheet with no keyed field info produces no InterviewPrintForm.
                if (fieldInfoCollection == null || fieldInfoCollection.Count <= 0)
                {
                    continue;
                }

                InterviewPrintForm interviewForm = new InterviewPrintForm(dataEntryForm);
                interviewForm.CurrentSheet = sheets[sheetIndex];

                List<FieldValue> fields = new List<FieldValue>();

                // The loop runs backwards, but the order does not matter because the fields are
                // sorted by box number afterward.
                for (int i = fieldInfoCollection.Count - 1; i >= 0; i--)
                {
                    FormFieldInfo fieldInfo = fieldInfoCollection[i];
                    FieldValue value = new FieldValue();

                    value.BoxNumber = fieldInfo.CellName;
                    value.BoxValue = fieldInfo.FieldValue;
                    value.FieldType = fieldInfo.FieldType;
                    value.FxDecimal = fieldInfo.FxDecimal;

                    if (fieldPropList != null)
                    {
                        // The property array is indexed by the field's FieldIndex. Its redact
                        // flags and data type decide the masked value, using the masking options
                        // read in the constructor.
                        FieldProperties prop = fieldPropList[Convert.ToInt32(fieldInfo.FieldIndex)];
                        ushort redactFlags = MaskingHelper.GetRedActMaskFlag(prop);
                        value.MaskedBoxValue = MaskingHelper.MaskDataIfSSNMatch(value.BoxValue, redactFlags, prop.DataType, m_maskingOptions);
                    }

                    fields.Add(value);
                }

                //// Check if it's a class attached
                if ("G" == viewBinder.GetViewMeta().AttachMode)
                {
                    Form form = viewBinder.GetHomeForm() as Form;

                    if (null != form)
                    {
                        Form attachedTo = form.AttachedTo as Form;
                        if (null != attachedTo)
                        {
                            AttachForm attachForm = new AttachForm();
                            attachForm.Occurrence = attachedTo.Occurrence;
                            attachForm.Name = attachedTo.FormName;

                            //// Set it to interview form
                            interviewForm.AttachFormInfo = attachForm;
                        }
                    }
                }

                //Sort Box Fields
                fields.Sort(delegate(FieldValue f1, FieldValue f2) { return Convert.ToInt32(f1.BoxNumber).CompareTo(Convert.ToInt32(f2.BoxNumber)); });

                // The fields above were sorted numerically with Convert.ToInt32, so "10" follows
                // "9". A box number that does not parse throws, which the catch in
                // UpdateDataEntryForms absorbs, ending that form's walk.
                bool determinePennies = false;
                if (m_return.SysVars._pennies == 1)
                {
                    determinePennies = true;
                }

                List<DataEntryString> strings = new List<DataEntryString>(fields.Count);

                foreach (FieldValue fv in fields)
                {
                    fv.PrintPennies = determinePennies;
                    // Each field yields both a plain and a masked string, in ascending box order,
                    // with the return's pennies setting applied first.
                    strings.Add(new DataEntryString() { BoxValue = fv.ToString(), MaskedBoxValue = fv.ToMaskedString() });
                }

                interviewForm.FieldInfo = strings;
                // One entry is appended per sheet that has field data.
                listPrintForm.Add(interviewForm);
                fieldInfoCollection.Clear();
                fieldInfoCollection = null;
            }
        }
        #endregion

        #region Public

        /// <summary>
        /// Prepare Interview Forms asynchronously
        /// </summary>
        /// <param name="listPrintForm">List PrintView Binder</param>
        public void PrepareataEntryFormsAsync(List<InterviewPrintForm> listPrintForm)
        {
            generateDataEntryDelegate = new GenerateDataEntry(UpdateForms);
            // The async result is kept so CompleteDataEntryPreparation can block on it.
            generateDataEntryResult = generateDataEntryDelegate.BeginInvoke(listPrintForm, null, null);
        }

        /// <summary>
        /// Prepare Interview Forms synchronously
        /// </summary>
        /// <param name="listPrintForm">List PrintView Binder</param>
        public void PrepareataEntryForms(List<InterviewPrintForm> listPrintForm)
        {
            // This path never sets generateDataEntryResult, so CompleteDataEntryPreparation
            // returns at once afterward.
            this.UpdateForms(listPrintForm);
        }

        /// <summary>
        /// To Complete the Interview Report Preparation
        /// </summary>
        private void UpdateForms(List<InterviewPrintForm> listPrintForm)
        {
            // The federal unit is always processed first, followed by the units the return reports
            // as resident state and city units.
            List<ushort> usedUnitNumbers = new List<ushort>()
            {
                 Util.Unit2Num("FD")
            };

            usedUnitNumbers.AddRange(m_return.GetResidentStateAndCityUnitsInReturn());

            foreach (ushort unitNum in usedUnitNumbers)
            {
                // A cancel returns before the sort and cache steps, so no cache entry is written
                // for this run.
                if (m_stopDataEntry)
                {
                    return;
                }

                // m_taxUnit is shared state read later by UpdateDataEntryForms and by AddSheets
                // for field properties.
                m_taxUnit = Util.Num2Unit(unitNum);

                //// Do not include Trust Account Federal Form
                if (!m_taxUnit.ToUpper().Equals("BNA"))
                {
                    // A unit named "BNA", compared case-insensitively, is skipped.
                    this.UpdateDataEntryForms(listPrintForm);
                }
            }

            // The cache key is the return's GUID in its default string form followed by
            // "DataEntryKey". The GUID constructor throws if the named property is not a GUID
            // string.
            string key = string.Format("{0}{1}", new Guid(m_return.GetNamedProperty("ReturnGuid").ToString()), "DataEntryKey");

            // Sorting happens once, after every unit has appended its entries.
            OrderDataEntryForms(listPrintForm);

            MELRILIX.Print.Common.Classes.PrintCacheManager.LoadDataIntoCache(key, listPrintForm);
        }

        /// <summary>
        /// To Complete Data Entry Preparation
        /// </summary>
        public void CompleteDataEntryPreparation()
        {
            // Null when only the synchronous path ran or after Dispose.
            if (generateDataEntryResult != null)
            {
                // Blocks until the async UpdateForms finishes. EndInvoke is not called, so no
                // result or exception is taken from the call here.
                generateDataEntryResult.AsyncWaitHandle.WaitOne();
            }
        }

        /// <summary>
        /// To ensure Interview Forms are in order
        /// </summary>
        /// <param name="listPrintForms">List Print Forms</param>
        private static void OrderDataEntryForms(List<InterviewPrintForm> listPrintForms)
        {
            // Entries are ordered by form number, then entity, then sheet. For example (5,1,2)
            // comes before (5,2,0), which comes before (7,0,0). List.Sort is not stable, so
            // entries equal in all three keys may swap.
            listPrintForms.Sort(delegate(InterviewPrintForm p1, InterviewPrintForm p2)
            {
                if (p1.FormNumber != p2.FormNumber)
                {
                    return p1.FormNumber.CompareTo(p2.FormNumber);
                }
                if (p1.CurrentEntity != p2.CurrentEntity)
                {
                    return p1.CurrentEntity.CompareTo(p2.CurrentEntity);
                }

                return p1.CurrentSheet.CompareTo(p2.CurrentSheet);
            });
        }

        /// <summary>
        /// To Cancel
        /// </summary>
        public void CancelDataEntryPreparation()
        {
            // Only sets the flag; running work stops at its next check and keeps what it already
            // added.
            this.m_stopDataEntry = true;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Dispose Method
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose Method with boolean reference
        /// </summary>
        /// <param name="disposing">Whether the call is managed or unmanaged</param>
        private void Dispose(bool disposing)
        {
            // A second call does nothing because _disposed is already true.
            if (!_disposed)
            {
                // The form helper is disposed only on the managed path.
                if (disposing && m_formHelper != null)
                {
                    m_formHelper.Dispose();
                }

                m_return = null;
                m_aliasMapper = null;
                m_formHelper = null;
                generateDataEntryDelegate = null;
                // Clearing the async result makes a later CompleteDataEntryPreparation return
                // without waiting.
                generateDataEntryResult = null;

                _disposed = true;
            }
        }
        #endregion
    }
}
