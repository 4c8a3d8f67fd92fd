/*
 * Fetches form metadata in the background for a list of print form names, so that the caller is
 * not blocked while it runs. Start hands the names to a BackgroundWorker, which asks the tax
 * system's FormMeta access for laser views in batches. For names that come back missing, it then
 * tries facsimile views with an F prefix. IntiateFormDownloading either reuses a helper passed in
 * by the caller or creates a throwaway one, which disposes itself through the completion handler
 * when PerformDispose is set.
 */
using MELRILIX.Print.Entities;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.TaxSysProvider;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace MELRILIX.Print.Printing
{
    public sealed class FormDownloadHelper : IDisposable
    {
        #region Constant fields
        /// <summary>
        /// Batch size for every DownloadMeta request; for example, 250 names go out as requests of
        /// 100, 100 and 50.
        /// </summary>
        private const int MAXSIZE = 100;
        #endregion

        #region Private fields
        private int m_Taxyear;
        private string m_ProductCode;
        private readonly string m_CountryCode;
        private BackgroundWorker m_BackgroundWorker = new BackgroundWorker();
        private bool _disposed;
        #endregion

        #region Constructor
        public FormDownloadHelper(int taxYear, string productCode, string country)
        {
            m_Taxyear = taxYear;
            m_ProductCode = productCode;
            m_CountryCode = country;
            m_BackgroundWorker.WorkerSupportsCancellation = true;
            m_BackgroundWorker.DoWork += m_BackgroundWorker_DoWork;
            m_BackgroundWorker.RunWorkerCompleted += m_BackgroundWorker_RunWorkerCompleted;
        }
        #endregion

        /// <summary>
        /// When true, the worker's completion handler disposes this helper, which lets a caller
        /// start a download and drop the reference to the helper.
        /// </summary>
        public bool PerformDispose { get; set; }

        #region Private methods
        /// <summary>
        /// Looks up the tax system for the year, country and product given to the constructor, and
        /// casts its FormMeta named property; an exception from a missing system or a wrong type is
        /// raised on the worker thread.
        /// </summary>
        private IFormMetaAccess GetFormMetaAccess()
        {
            return (IFormMetaAccess)TaxSysProvider.GetTaxSystem(m_Taxyear, m_CountryCode, m_ProductCode).TaxSystemInfo.GetNamedProperty("FormMeta");
        }

        /// <summary>
        /// Runs on the worker thread. Any exception, including a failed cast of the argument to
        /// List&lt;string&gt;, is logged and swallowed, so the completion handler never sees an
        /// error.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        void m_BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                List<string> formNames = (List<string>)e.Argument;

                var formNamesBatch = Chunk(formNames, MAXSIZE);

                IFormMetaAccess iFormMetaAccess = GetFormMetaAccess();
                List<string> missingViews = new List<string>();
                foreach (var formNameList in formNamesBatch)
                {
                    // Cancellation is checked only between batches, so a DownloadMeta call already
                    // in progress finishes first. Missing results gathered so far are dropped, and
                    // the facsimile pass is skipped.
                    if (m_BackgroundWorker.CancellationPending)
                    {
                        missingViews.Clear();
                        e.Cancel = true;
                        break;
                    }

                    // Forces a .xaml extension, so both 1040.pdf and 1040 become 1040.xaml.
                    // Duplicates are removed only within this batch, not across batches.
                    var distinctNames = formNameList.Select(i => Path.ChangeExtension(i, ".xaml")).Distinct().ToList();
                    List<string> missingList = iFormMetaAccess.DownloadMeta(distinctNames, FormMetaTypeEnum.Metadata);
                    if (missingList != null && missingList.Count > 0)
                    {
                        LogHelper.LogWarning("LaserView accessed: " + string.Join(",", distinctNames.ToArray()));
                        LogHelper.LogWarning("LaserView missing: " + string.Join(",", missingList.ToArray()));

                        missingViews.AddRange(missingList);
                    }
                }
                // The second pass requests facsimile documents only for names the laser-view pass
                // reported missing. Missing results from this pass are logged but not passed on
                // anywhere.
                if (missingViews.Count > 0)
                {
                    foreach (var formNameList in Chunk(missingViews, MAXSIZE))
                    {
                        // Adds an F prefix before setting the extension; for example, a missing
                        // 1040.xaml becomes F1040.xaml.
                        var distinctNames = formNameList.Select(i => Path.ChangeExtension("F" + i, ".xaml")).Distinct().ToList();
                        List<string> missingListFXView = iFormMetaAccess.DownloadMeta(distinctNames, FormMetaTypeEnum.XamlDocument);
                        if (missingListFXView != null && missingListFXView.Count > 0)
                        {
                            LogHelper.LogWarning("FacsimileView accessed: " + string.Join(",", distinctNames.ToArray()));
                            LogHelper.LogWarning("FacsimileView missing: " + string.Join(",", missingListFXView.ToArray()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.LogException(ex, "FormDownloadHelper-m_BackgroundWorker_DoWork");
            }
        }

        void m_BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (PerformDispose)
            {
                Dispose(true);
            }
        }

        /// <summary>
        /// Yields lazy slices of the source. Each loop step wraps the remaining sequence in one
        /// more Skip, so the slices for 250 items are 100, 100 and 50, and an empty source yields
        /// nothing.
        /// </summary>
        IEnumerable<IEnumerable<string>> Chunk(IEnumerable<string> source, int chunksize)
        {
            while (source.Any())
            {
                yield return source.Take(chunksize);
                source = source.Skip(chunksize);
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// BackgroundWorker.RunWorkerAsync throws InvalidOperationException if the worker is still
        /// busy, so a reused helper must finish its previous run before Start is called again.
        /// </summary>
        public void Start(List<string> printFormNames)
        {
            m_BackgroundWorker.RunWorkerAsync(printFormNames);
        }


        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static void IntiateFormDownloading(object[] formDownloadHelper, string productCode, string country,
            int taxyear, List<IPrintForm> listPrintForm)
        {
            if (listPrintForm != null && listPrintForm.Count > 0)
            {
                // The form type is taken from the first item alone. If the first item is an
                // OrganizerPrintForm, only organizer forms are kept; otherwise only regular forms
                // are kept.
                PrintFormType formType = listPrintForm[0] is OrganizerPrintForm ? PrintFormType.OrganizerForm : PrintFormType.Form;
                List<string> printformNames = listPrintForm.Where(f => f.FormType == formType).Select<IPrintForm, string>(f => f.Name).ToList();
                // A helper supplied in the first slot of the array is reused and left undisposed,
                // because its PerformDispose value is not changed here.
                if (formDownloadHelper != null && formDownloadHelper.Count() > 0 && formDownloadHelper[0] is FormDownloadHelper)
                {
                    (formDownloadHelper[0] as FormDownloadHelper).Start(printformNames);
                }
                else
                {
                    // Leaving the using block calls the parameterless Dispose, which does nothing,
                    // so the worker keeps running, and PerformDispose makes the completion handler
                    // call Dispose(true) once the download ends.
                    using (FormDownloadHelper formDwnLoadHelper = new FormDownloadHelper(taxyear, productCode, country))
                    {
                        formDwnLoadHelper.PerformDispose = true;
                        formDwnLoadHelper.Start(printformNames);
                    }
                }
            }
        }
        #endregion

        public void Dispose()
        {

        }

        /// <summary>
        /// The _disposed flag makes repeat calls do nothing. A busy worker is asked to cancel
        /// before it is disposed, and the field is set to null whether or not disposing is true.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    //dispose managed resources
                    if (m_BackgroundWorker != null)
                    {
                        if (m_BackgroundWorker.IsBusy)
                        {
                            m_BackgroundWorker.CancelAsync();
                        }
                        m_BackgroundWorker.Dispose();
                    }
                }

                m_BackgroundWorker = null;

                _disposed = true;
            }
        }
    }
}
