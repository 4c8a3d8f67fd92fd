// Stand-in for the master-data service's data contracts: the client data store (CDS) of a return, as the tax engine hands it over.
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Pfx.MDS.DataContracts
{
    public interface ICDSData
    {
        TaxPreparerInfo TaxPreparerInfo { get; }

        CommonClientProfile LastKnownCommonClientProfile { get; }

        CommonClientProfile ReturnSpecificCommonClientProfile { get; }
    }

    public class CDSDataContract : ICDSData
    {
        public TaxPreparerInfo TaxPreparerInfo { get; set; }

        public CommonClientProfile LastKnownCommonClientProfile { get; set; }

        public CommonClientProfile ReturnSpecificCommonClientProfile { get; set; }
    }

    public class TaxPreparerInfo
    {
        public string CiGreeting { get; set; }

        /// <summary>"T" when tick marks print on the accountant copy.</summary>
        public string POFPOPrntTickAccCpy { get; set; }

        public string RcsGuid { get; set; }

        public string TransmittalHeadLine1 { get; set; }

        public string TransmittalHeadLine2 { get; set; }

        public string TransmittalHeadLine3 { get; set; }

        public string TransmittalHeadLine4 { get; set; }

        public IPracticeInvoiceAmount PracticeInvoiceAmount { get; set; }
    }

    public class CommonClientProfile
    {
        public string PrimaryEMail { get; set; }
    }
}
