using System;
using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.Shared;
using FxModel = MELRILIX.Print.FxControlLibrary.Lite.Model;

namespace MELRILIX.Print.Printing.Classes
{
    //this class is responsible for creating Invoice, Statement and Memo bill 
    public class BillingManager : IDisposable
    {
        #region Local Variables

        private IReturn m_taxReturn;
        private InvoiceReportBuilder m_invoiceReportBuilder;
        private BillingFormData m_billingFormData;
        private bool _memoBill;
        private bool _disposed;

        #endregion Local Variables

        #region Public Methods

        /// <summary>
        ///  Initializes a new instance of the <see cref="BillingManager" /> class.
        /// </summary>
        /// <param name="taxReturn">
        ///  The tax return.
        /// </param>
        /// <param name="memoBill">
        ///  if set to <c>true</c> [memo bill].
        /// </param>
        public BillingManager(IReturn taxReturn, bool memoBill)
        {
            m_taxReturn = taxReturn;
            m_invoiceReportBuilder = null;
            m_billingFormData = null;
            _memoBill = memoBill;
        }



        /// <summary>
        ///  Gets billing date and intializes member variables.
        /// </summary>
        private void InitializeInvoiceOptions()
        {
            // Billing data is fetched again on each report call, and a new builder replaces the
            // earlier one. The earlier builder is not disposed here.
            m_billingFormData = BillingHelper.GetBillingInformation(m_taxReturn);

            // Without billing data the builder stays as it was. On a first call that leaves it
            // null, and the Get methods then return null.
            if (m_billingFormData == null)
                return;

            if (_memoBill)
            {
                //always memo bill
                m_invoiceReportBuilder = new MemoBillInvoiceBuilder(m_taxReturn, m_billingFormData, InvoiceType.Memobill);
            }
            else
            {
                string billType;
                // An empty statement option falls back to "D", which produces the invoice.
                if (string.IsNullOrEmpty(m_billingFormData.BillFormInvoiceOptions.ClientStatementOption))
                {
                    billType = "D";
                }
                else
                {
                    billType = m_billingFormData.BillFormInvoiceOptions.ClientStatementOption;
                }

                //create output based on the tax system type
                switch (billType)
                {
                    //these all create the Invoice (Form 2)
                    case "D":
                    case "1":
                    case "3":
                    case "4":
                    case "6":
                    case "8":

                        m_invoiceReportBuilder = new BillingInvoiceBuilder(m_taxReturn, m_billingFormData, InvoiceType.Invoice);
                        break;
                    case "2":
                    case "7":
                    case "S":
                        m_invoiceReportBuilder = new BillingStatementBuilder(m_taxReturn, m_billingFormData, InvoiceType.Statement);
                        break;
                    // An unknown option produces an invoice only when sending the invoice amount
                    // is enabled. The option is then forced to "3" for the computer-charge rules.
                    default:
                            bool isSendInvoiceAmount;
                            // The chain up to PracticeInvoiceAmount is not checked for null. Only
                            // the final value is.
                            IPracticeInvoiceAmount practiceInvoiceAmount = m_taxReturn.CDSData.TaxPreparerInfo.PracticeInvoiceAmount;
                            if (practiceInvoiceAmount == null)
                            {
                                break;
                            }

                            // Locking on the shared amount object keeps the enabled check and the
                            // reset of the last-generated status together as one step against
                            // other threads that lock the same object.
                            lock (practiceInvoiceAmount)
                            {
                                isSendInvoiceAmount = InvoiceData.IsSendInvoiceAmountEnabled(m_taxReturn);
                                IPracticeInvoiceAmountStatus status = new MELRILIX.Tax.Library.ServerRuntime.CDSData.PracticeInvoiceAmountStatus(0,
                                                  PracticeInvoiceAmountStatusEnum.Default,
                                                  string.Empty,
                                                  DateTime.Now);

                                practiceInvoiceAmount.SetStatus(
                                    PracticeInvoiceAmountStatusTypeEnum.LastInvoiceGenerated,
                                    status);
                            }

                            if (isSendInvoiceAmount)
                            {
                                // This changes the shared billing options object itself, not a
                                // copy, so the "3" stays in it after this call.
                                m_billingFormData.BillFormInvoiceOptions.ClientStatementOption = "3";
                                m_invoiceReportBuilder = new BillingInvoiceBuilder(m_taxReturn, m_billingFormData, InvoiceType.Invoice);
                            }
                        break;
                }
            }
        }

        /// <summary>
        ///  Gets the fx billing report.
        /// </summary>
        /// <returns>
        ///  A Fixed document for the Invoice view.
        /// </returns>
        public FxModel.FixedDocument GetFxBillingReport()
        {
            InitializeInvoiceOptions();
            if (m_invoiceReportBuilder == null)
            {
                return null;
            }
            return m_invoiceReportBuilder.GetFxReport();
        }

        /// <summary>
        ///  Gets the fx memo bill report.
        /// </summary>
        /// <returns>
        ///  A Fixed document for the Invoice view.
        /// </returns>
        public FxModel.FixedDocument GetFxMemoBillReport()
        {
            // This is the same path as GetFxBillingReport. The memo flag given to the constructor
            // is what selects the memo bill.
            InitializeInvoiceOptions();
            if (m_invoiceReportBuilder == null)
            {
                return null;
            }
            return m_invoiceReportBuilder.GetFxReport();
        }

        #endregion Public Methods

        #region Implementation of IDispose

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (m_invoiceReportBuilder != null)
                    {
                        m_invoiceReportBuilder.Dispose();
                    }
                }
                // The builder is cleared even when called from a finalizer, so it is never
                // disposed twice.
                m_invoiceReportBuilder = null;
                _disposed = true;
            }
        }

        #endregion
    }
}
