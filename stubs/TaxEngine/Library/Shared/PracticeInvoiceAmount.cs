// Stands in for the product's tax engine: the practice invoice amount kept in the preparer's CDS data, with its status history.
using System.Collections.Generic;

namespace MELRILIX.Tax.Library.Shared
{
    public enum PracticeInvoiceAmountStatusTypeEnum
    {
        LastInvoiceGenerated,
        TransmittalLetterAmount
    }

    public interface IPracticeInvoiceAmountStatus
    {
    }

    public interface IPracticeInvoiceAmount
    {
        PracticeInvoiceAmountConfig Config { get; }

        bool NeedInvoiceCalc { get; set; }

        void SetStatus(PracticeInvoiceAmountStatusTypeEnum statusType, IPracticeInvoiceAmountStatus status);
    }

    public class PracticeInvoiceAmountConfig
    {
        /// <summary>"T" when the invoice amount is sent on.</summary>
        public string IsSendInvoiceAmountEnabled { get; set; }

        public string BillingTrnDesc { get; set; }
    }

    public class PracticeInvoiceAmount : IPracticeInvoiceAmount
    {
        private readonly Dictionary<PracticeInvoiceAmountStatusTypeEnum, IPracticeInvoiceAmountStatus> _statuses = new Dictionary<PracticeInvoiceAmountStatusTypeEnum, IPracticeInvoiceAmountStatus>();

        public PracticeInvoiceAmount(PracticeInvoiceAmountConfig config, bool needInvoiceCalc)
        {
            Config = config;
            NeedInvoiceCalc = needInvoiceCalc;
        }

        public PracticeInvoiceAmountConfig Config { get; private set; }

        public bool NeedInvoiceCalc { get; set; }

        /// <summary>The last status set of each type.</summary>
        public IReadOnlyDictionary<PracticeInvoiceAmountStatusTypeEnum, IPracticeInvoiceAmountStatus> Statuses
        {
            get { return _statuses; }
        }

        public void SetStatus(PracticeInvoiceAmountStatusTypeEnum statusType, IPracticeInvoiceAmountStatus status)
        {
            _statuses[statusType] = status;
        }
    }
}
