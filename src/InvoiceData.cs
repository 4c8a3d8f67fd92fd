/*
 * Builds the data behind a client invoice (memo bill) for one tax return. The constructor sorts
 * the pricing records into federal and state/city display lists. ProcessReturn then counts filled
 * boxes, maps each billable form number to its occurrences, reads record pricing and the billing
 * form's numbered fields, and calls ProcessMemoBill. ProcessMemoBill walks an invoice template up
 * to three times and sends each line by Code / 10 to a ProcessPrintType method that prices one
 * charge, appends formatted text and returns the amount. Shared state lives in
 * FormNumberToOccurrenceMap, the Quantity, Package and ExcludeFromMemoBill fields of the pricing
 * records, and NumLinesPrinted, which drives page breaks.
 */
namespace MELRILIX.Print.Printing.Classes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
    using System.Globalization;
    using MELRILIX.Print.DataAccess.Classes;
    using MELRILIX.Print.Entities;
    using Pfx.Tax.ReturnHelper;
    using Tax.Library.Shared;
    using Tax.Library.ServerRuntime.View;
    using MELRILIX.Print.Core;
    using Pfx.Tax.Entities;
/// <summary>
/// Holds the inputs and results of one invoice build. Constructing an instance runs the whole
/// pipeline, so each return needs its own instance. The public setters let callers adjust flags and
/// totals after construction.
/// </summary>
public class InvoiceData
    {
        /// <summary>
        /// Requires non-null ret, pricingHelper, pricingRecords and form12Data, each checked with
        /// ArgumentNullException; formNumberToOccurrenceMap may be null. Fields are assigned first
        /// because InitBillableForms reads PricingRecords and TaxReturn, and ProcessReturn needs
        /// the lists, BillConfig and the occurrence map in place before it builds the memo bill.
        /// </summary>
        public InvoiceData(IReturn ret, CciPricingHelper pricingHelper, List<BigTableData> pricingRecords, BillingFormData form12Data, Dictionary<uint, List<uint>> formNumberToOccurrenceMap)
        {
            if (ret == null) throw new ArgumentNullException("ret");
            if (pricingHelper == null) throw new ArgumentNullException("pricingHelper");
            if (pricingRecords == null) throw new ArgumentNullException("pricingRecords");
            if (form12Data == null) throw new ArgumentNullException("form12Data");

            TaxReturn = ret;
            System = TaxReturn.ReturnInfo.TaxSystemInfo.ShortCode;
            Year = TaxReturn.ReturnInfo.TaxSystemInfo.Year;
            Country = TaxReturn.ReturnInfo.TaxSystemInfo.Country;
            // The named property is cast directly. A missing property gives null, and the return
            // is then treated as not consolidated. IsConsolidatedReturn later adds 3.75 per
            // occurrence to the main federal line in ProcessPrintType102.
            var taxReturnInfo = (TaxReturnInfo)TaxReturn.GetNamedProperty("TaxReturnInfo");
            IsConsolidatedReturn = taxReturnInfo != null && taxReturnInfo.IsConsolidatedOrKiddieParent;

            PricingHelper = pricingHelper;
            PricingRecords = pricingRecords;
            Form12Data = form12Data;

            // Starting values before processing. RecordCharge, AssetCharge and K1Charge may be
            // replaced in ProcessReturn by the custom invoice record pricing.
            FormsTotal = 0;
            RecordCharge = 0;
            AssetCharge = 0;
            K1Charge = 0;
            ChargesTotal = 0;
            DisplayComputerCharge = true;
            DisplayTotal = true;

            // BillConfig supplies the mini/midi/maxi thresholds, the cutoff date and most per-unit
            // add-on rates used by the print methods.
            BillConfig = PricingHelper.DPC.BillConfig;			
            // The caller's map is copied into a new dictionary, so entries that ProcessReturn adds
            // do not reach the caller's instance; the List values are shared references, not
            // copies. Entries supplied here take precedence, because ProcessReturn only adds form
            // numbers that are not yet present.
            FormNumberToOccurrenceMap = formNumberToOccurrenceMap != null ? new Dictionary<uint, List<uint>>(formNumberToOccurrenceMap) : new Dictionary<uint, List<uint>>();
            // InitBillableForms must run before ProcessReturn, which fills the occurrence map and
            // the form-12 properties that ProcessMemoBill reads.
            InitBillableForms();
            ProcessReturn();
        }//end-ctor

        public string System { get; private set; }
        public string Country { get; private set; }
        public int Year { get; private set; }
        /// <summary>
        /// Set by ProcessNetFee to the subtotal of the pass that reaches template code 902 or 903;
        /// the last such pass decides the value.
        /// </summary>
        public double NetFee { get; private set; }
        public bool DisplayComputerCharge { get; set; }
        public bool DisplayTotal { get; set; }
        public bool IsConsolidatedReturn { get; private set; }
        public double RcsAddonFormsTotal { get; set; }
        public double RcsAdjustmentsTotal { get; set; }
        public double ReturnAddonFormsTotal { get; set; }
        public double ReturnAdjustmentsTotal { get; set; }
        public double FormsTotal { get; set; }
        /// <summary>
        /// Number of box-audit entries that passed the filters in ProcessReturn;
        /// ProcessPrintType252 prices it per box.
        /// </summary>
        public int RecordCount { get; set; }
        public double RecordCharge { get; set; }
        public double AssetCharge { get; set; }
        public double K1Charge { get; set; }
        public BillingFormData Form12Data { get; private set; }
        /// <summary>
        /// This counter and those that follow are parsed from fixed field indexes of Form12Data in
        /// ProcessReturn. A field that fails to parse becomes 0.
        /// </summary>
        public int ExtraCopies { get; set; }
        public int AddFinancial { get; set; }
        public int DTXSchedEK1 { get; set; }
        public int NameList { get; set; }
        public int NumberOfExtraK1 { get; set; }
        public int DepletionPer { get; set; }
        public int FedConsols { get; set; }
        public int StateConsols { get; set; }
        public int DeprAssetsCount { get; set; }
        public int NumberOfPartners { get; set; }
        public int DTXSpecialAlloc { get; set; }
        public int DTXDepletionRecords { get; set; }
        public int NextYrFedDeprRecordCount { get; set; }
        public double OverrideComputer { get; set; }
        public int NumberOfStates { get; set; }
        public int CurrYrFedDeprRecordCount { get; set; }
        public int NextYrStaDeprRecordCount { get; set; }
        public int CurrYrStaDeprRecordCount { get; set; }
        public int ElfRequested { get; set; }
        public double DTXUTXComputerCharge { get; set; }
        public double DTXUTXProfessionalFee { get; set; }
        public double DTXUTXAmountPrePaid { get; set; }
        public int LabelCount { get; set; }
        public int Organizer { get; set; }
        public int Proforma { get; set; }
        public int MultiStateCombo { get; set; }
        public int Transmittal { get; set; }
        public int EstimateReminders { get; set; }
        public string Flag1040 { get; set; }
        /// <summary>
        /// Parsed from field 89 and then possibly replaced in ProcessMemoBill from a pricing
        /// record's Fee1. When it is positive and below the section total, template group 47 prints
        /// a discount that brings the total down to it.
        /// </summary>
        public double MaximumReturnPrice { get; set; }
        public string ResidentState { get; set; }
        public string FilingStatus { get; set; }
        public int BorderPrint { get; set; }
        public double NCElfCharge { get; set; }
        public string UTXSuppressBillJet { get; set; }
        public string ControlNumber { get; set; }
        public string CenterCode { get; set; }
        public string TransactionCode { get; set; }
        public string AccountantNumber { get; set; }
        public string TaxPayerLastName { get; set; }
        public string TaxPayerFirstNames { get; set; }
        public string HeritageBrand { get; set; }
        public string LaserCheck { get; set; }
        public string CollatedProformaRequested { get; set; }
        public string ConfidentialReturn { get; set; }
        public string UTXInvoiceDateExpanded { get; set; }
        public string ReturnType { get; set; }
        public string UTXOverrideAddress { get; set; }
        public string UTXSummaryOrDetail { get; set; }
        public string DTXChargeGrossNet { get; set; }
        public string AccountantClientNumber { get; set; }
        public string UTXDTXCustomLetterHead { get; set; }
        public string CourierRoute { get; set; }
        public string GrantorTrust { get; set; }
        public string LongName1 { get; set; }
        public string LongName2 { get; set; }
        public string CombinedGrantor { get; set; }
        public string UnrelatedIncome { get; set; }
        /// <summary>
        /// Read by GetMiniMidiMaxi together with DTXSchedEK1: above 1 selects variant 4, above 0
        /// selects variant 2.
        /// </summary>
        public int MMMStockChk { get; set; }
        public double ChargesTotal { get; set; }
        public FormHelper FormHelper { get; private set; }
        public IReturn TaxReturn { get; private set; }
        public BillConfigProvider BillConfig { get; private set; }
        public CciPricingHelper PricingHelper { get; private set; }
        public List<BigTableData> PricingRecords { get; private set; }
        public InvoiceReportBuilder InvoiceReportBullder { get; private set; }
        /// <summary>
        /// Key is a form number; the value lists the occurrence identifiers found in the return.
        /// The list's Count is the billed quantity for regular forms.
        /// </summary>
        public Dictionary<uint, List<uint>> FormNumberToOccurrenceMap { get; private set; }
        /// <summary>
        /// Numeric unit codes in the return, with FD first, followed by the resident state and city
        /// units.
        /// </summary>
        public List<ushort> UnitsInReturn { get; private set; }
        public List<string> UnitsInReturnByName { get; private set; }
        /// <summary>
        /// ASCII form feed (12). It is written into the assembled text when a PAGE template line
        /// finds the page full.
        /// </summary>
        public const char PageBreakChar = (char)12;
        /// <summary>
        /// Upper bound for the numeric part of a field name in IsPriorYearAmountField.
        /// </summary>
        private const int MAX_FIELD_BOX_NUMBER = 999;
        /// <summary>
        /// Form numbers whose box-audit entries ProcessReturn leaves out of RecordCount, so they
        /// are not billed per box.
        /// </summary>
        private const ushort Form_DP1_Repeater = 21022;
        private const ushort Form_DP2_Repeater = 28462;
        private const ushort Form_DP3_Repeater = 21027;
        private const ushort Form_CustMast = 7;
        private const ushort Form_CommonData = 20626;
        private const ushort Form_PA_CITIES = 29050;
        private const ushort Form_FORM_FOR_2848 = 31718;
        private const ushort Form_PREPARER_CODE_DATA = 21284;
        /// <summary>
        /// Line counts at which a PAGE template line starts a new page: the short limit applies to
        /// template code 111 and the long limit to any other code.
        /// </summary>
        private const int HotZoneShort = 53;
        private const int HotZoneLong = 43;
        /// <summary>
        /// Invoice figures chosen on the final pass of ProcessMemoBill and adjusted by
        /// ProcessPrintType472; no property exposes them.
        /// </summary>
        private string pbillMiniMidiMaxi;
        private string pbillMinMidiMaxiSch1;
        private double pbillNetAmtSch1;
        private double pbillNetAmtSch0;
        private double pbillNetFee;
        private double pbillMaximumReturnDiscount;
        private double clientInvoiceGross;
        private double pbillTlsFee;
        private double pbillGrossFee;
        /// <summary>
        /// Set in ProcessMemoBill when forms 11059 or 11315 occur in the return. They select the
        /// '-H' and '-B' suffixes in ProcessPrintType102.
        /// </summary>
        private bool f1120H;
        private bool f1065B;
        /// <summary>
        /// Pad width used for the state name column in ProcessPrintType887 and as the comparison
        /// window in BillSortForms.
        /// </summary>
        private const ushort FORMNAMESIZE = 25;
        /// <summary>
        /// Form numbers at or above this value are input-list items. They sort first in
        /// BillSortForms and are excluded from the quantity test in GetMiniMidiMaxi.
        /// </summary>
        private const int FORMNUMBERINPUTLIST = 60000;
        /// <summary>
        /// These unit charges are in hundredths and are divided by 100 where used; e.g. 130 becomes
        /// 1.30 per additional financial statement in ProcessPrintType224.
        /// </summary>
        private const ushort CHARGE_DEPLETION_PERPARTNER = 30;
        private const ushort CHARGE_DEPLETION_PERPARTNERPS = 35;
        private const ushort CHARGE_FORNAMELIST = 110;
        private const ushort CHARGE_FORNAMELISTPSF = 115;
        private const ushort CHARGE_PERADDITIONALFINANCIAL = 130;
        /// <summary>
        /// These amounts are already in currency units rather than hundredths, e.g. the extra
        /// report charges read by ProcessPrintType369.
        /// </summary>
        private const double CHARGE_MMM_FOREXTRAREPORT = 1.75;
        private const double CHARGE_FOREXTRAREPORT = 1.6;
        private const double CHARGE_FOREXTRAREPORTI = 1.65;
        private const double CHARGE_PERNUMBEROFSTATESI = 5.5;
        private const double CHARGE_PERNUMBEROFSTATESx990 = 5.5;
        private const double CHARGE_PENNIESON1STSTATEx990 = 0.15;
        private const double CHARGE_PERNUMBEROFSTATESFid = 5.5;
        private const double CHARGE_PERNUMBEROFSTATESBUS = 5.5;
        private const double CHARGE_PERNUMBEROFSTATESP = 5.55;
        private const ushort CHARGE_ON1STSTATEFid = 550;
        /// <summary>
        /// Form number of the add-on whose unit price ProcessPrintType354 replaces with
        /// AMENDED1040ADDONAMOUNT when System is I.
        /// </summary>
        private const ushort AMENDED1040 = 11070;
        private const double AMENDED1040ADDONAMOUNT = 1.85;
        /// <summary>
        /// Count of entries in elfStates. ProcessPrintType887 loops over exactly this many, so the
        /// constant must change whenever the table changes.
        /// </summary>
        private const ushort numberOfStates = 47;

        /// <summary>
        /// Pairs a signed 16-bit unit number with the name printed on the e-file lines of
        /// ProcessPrintType887.
        /// </summary>
        private class StateDesc
        {
            public short UnitNumber;
            public string Name;
        }
        /// <summary>
        /// E-file units in print order. A negative UnitNumber becomes a value above 32767 when
        /// ProcessPrintType887 casts it to ushort before converting it to a unit name.
        /// </summary>
        private StateDesc[] elfStates = {
			new StateDesc {UnitNumber = 15873, Name = "Alabama"},
			new StateDesc {UnitNumber = 16391, Name = "Arizona"},
			new StateDesc {UnitNumber = 16095, Name = "Arkansas"},
			new StateDesc {UnitNumber = 18204, Name = "California"},
			new StateDesc {UnitNumber = 18722, Name = "Colorado"},
			new StateDesc {UnitNumber = 18907, Name = "Conn."},
			new StateDesc {UnitNumber = 19721, Name = "Delaware"},
			new StateDesc {UnitNumber = 19647, Name = "D.C."},
			new StateDesc {UnitNumber = 22718, Name = "Florida"},
			new StateDesc {UnitNumber = 23680, Name = "Georgia"},
			new StateDesc {UnitNumber = 25345, Name = "Hawaii"},
			new StateDesc {UnitNumber = 26529, Name = "Idaho"},
			new StateDesc {UnitNumber = 26825, Name = "Illinois"},
			new StateDesc {UnitNumber = 26899, Name = "Indiana"},
			new StateDesc {UnitNumber = 26418, Name = "Iowa"},
			new StateDesc {UnitNumber = 29822, Name = "Kansas"},
			new StateDesc {UnitNumber = 30044, Name = "Kentucky"},
			new StateDesc {UnitNumber = 30525, Name = "Louisiana"},
			new StateDesc {UnitNumber = 32042, Name = "Maine"},
			new StateDesc {UnitNumber = 32005, Name = "Maryland"},
			new StateDesc {UnitNumber = 31894, Name = "Mass."},
			new StateDesc {UnitNumber = 32190, Name = "Michigan"},
			new StateDesc {UnitNumber = -25361, Name = "MI SBT"},
			new StateDesc {UnitNumber = 32375, Name = "Minnesota"},
			new StateDesc {UnitNumber = 32560, Name = "Mississippi"},
			new StateDesc {UnitNumber = 32412, Name = "Missouri"},
			new StateDesc {UnitNumber = 32597, Name = "Montana"},
			new StateDesc {UnitNumber = -32125, Name = "Nebraska"},
			new StateDesc {UnitNumber = -31940, Name = "New Jersey"},
			new StateDesc {UnitNumber = -31829, Name = "New Mexico"},
			new StateDesc {UnitNumber = -32199, Name = "N.Carolina"},
			new StateDesc {UnitNumber = -32162, Name = "N.Dakota"},
			new StateDesc {UnitNumber = -30645, Name = "Ohio"},
			new StateDesc {UnitNumber = -30534, Name = "Oklahoma"},
			new StateDesc {UnitNumber = -30275, Name = "Oregon"},
			new StateDesc {UnitNumber = -29535, Name = "Penn."},
			new StateDesc {UnitNumber = -26501, Name = "R.I."},
			new StateDesc {UnitNumber = -25354, Name = "S.Carolina"},
			new StateDesc {UnitNumber = -23578, Name = "Tennessee"},
			new StateDesc {UnitNumber = -21987, Name = "Utah"},
			new StateDesc {UnitNumber = -20618, Name = "Vermont"},
			new StateDesc {UnitNumber = -21321, Name = "Virginia"},
			new StateDesc {UnitNumber = -19175, Name = "W.Va."},
			new StateDesc {UnitNumber = -19656, Name = "Wisconsin"},
			new StateDesc {UnitNumber = 20309, Name = "Detroit City"},
			new StateDesc {UnitNumber = -30672, Name = "Ohio City"},
			new StateDesc {UnitNumber = -31372, Name = "New York City"}
		};

        /// <summary>
        /// Rebuilt at the start of each template pass, so after ProcessMemoBill it holds only the
        /// last pass's text.
        /// </summary>
        public StringBuilder MemoBillContent { get; private set; }
        /// <summary>
        /// Lines written since the last page break. Each appended line increments it, and a PAGE
        /// line that inserts a break resets it to 0.
        /// </summary>
        protected int NumLinesPrinted { get; set; }
        /// <summary>
        /// The six lists below are filled once by InitBillableForms. ProcessPrintType102 and
        /// ProcessPrintType103to106 price the last entry of FederalBasicForms.
        /// </summary>
        public List<BigTableData> FederalBasicForms { get; private set; }
        public List<BigTableData> FederalFormsAndSchedules { get; private set; }
        public List<BigTableData> FederalAddonForms { get; private set; }
        public List<BigTableData> StateAndCityBasicForms { get; private set; }
        public List<BigTableData> StateAndCityFormsAndSchedules { get; private set; }
        public List<BigTableData> StateAndCityAddonForms { get; private set; }
        /// <summary>
        /// Builds the six display lists from PricingRecords. For each name in UnitsInReturnByName,
        /// a two-letter name is handled with main bill type S and schedule type E, and a longer
        /// name with C and D. Type F records are gathered for every name as well.
        /// </summary>
        private void InitBillableForms()
        {
            // Util.Unit2Num gives the numeric code for a unit name. FD is placed first so federal
            // records pass the UnitsInReturn check in ProcessReturn.
            UnitsInReturn = new List<ushort> { Util.Unit2Num("FD") };
            UnitsInReturn.AddRange(TaxReturn.GetResidentStateAndCityUnitsInReturn());

            UnitsInReturnByName = new List<string>();
            foreach (ushort stateOrCityUnit in UnitsInReturn)
            {
                UnitsInReturnByName.Add(Util.Num2Unit(stateOrCityUnit));
            }

            FederalBasicForms = new List<BigTableData>();			// form 11, etc, does not include mmm 1041, 112, etc
            FederalFormsAndSchedules = new List<BigTableData>();	// forms and schedules
            FederalAddonForms = new List<BigTableData>();			// addons
            StateAndCityBasicForms = new List<BigTableData>();		// form 11, etc, doesn't include mmm 1041, 112, etc
            StateAndCityFormsAndSchedules = new List<BigTableData>();	// mainform
            StateAndCityAddonForms = new List<BigTableData>();		// addons

            InitBasicForms("FD", "M");
            InitFormsAndSchedules("FD", string.Empty);
            InitAddOnItems("FD");

            foreach (string taxUnit in UnitsInReturnByName)
            {
                string billFormTypeForMainForm = taxUnit.Length == 2 ? "S" : "C"; 
                InitBasicForms(taxUnit, billFormTypeForMainForm);

                string billFormTypeForFormsSchedules = taxUnit.Length == 2 ? "E" : "D"; 
                InitFormsAndSchedules(taxUnit, billFormTypeForFormsSchedules);
                InitFormsAndSchedules(taxUnit, "F"); // city forms

                InitAddOnItems(taxUnit);
            }           
        }

        /// <summary>
        /// Main forms
        /// </summary>
        /// <param name="taxUnit"></param>
        /// <param name="billFormType"></param>
        private void InitBasicForms(string taxUnit, string billFormType)
        {
            if (taxUnit == "FD")
            {
                FederalBasicForms.AddRange
                    (
                        PricingRecords.FindAll(form => (form.UnitCode == taxUnit) && String.Compare(form.BillFormType, billFormType, StringComparison.OrdinalIgnoreCase) == 0)
                                      .OrderBy(x => x.FormDescription)
                                      .Distinct()
                    );
            }
            else
            {
                StateAndCityBasicForms.AddRange
                    (
                        PricingRecords.FindAll(form => (form.UnitCode == taxUnit) && String.Compare(form.BillFormType, billFormType, StringComparison.OrdinalIgnoreCase) == 0)
                                      .OrderBy(x => x.FormDescription)
                                      .Distinct()
                    );
            }
        }

        /// <summary>
        /// Schedules column
        /// </summary>
        /// <param name="taxUnit"></param>
        /// <param name="billFormType"></param>
        private void InitFormsAndSchedules(string taxUnit, string billFormType)
        {
            //schedules
            List<BigTableData> forms = PricingRecords.FindAll(form => (form.UnitCode == taxUnit) && !String.IsNullOrEmpty(form.FormName) &&
               String.IsNullOrEmpty(form.AddOnOption) && String.Compare(form.BillFormType, billFormType, StringComparison.OrdinalIgnoreCase) == 0);

            // StartsWith with ignoreCase true and a null culture uses the current culture, so the
            // prefix match is culture-sensitive.
            IEnumerable<BigTableData> schedules = forms.FindAll(x => !String.IsNullOrEmpty(x.FormDescription) && x.FormDescription.StartsWith("SCHEDULE", true, null))
                                              .OrderBy(c => c.FormDescription)
                                              .Distinct();

            //forms
            IEnumerable<BigTableData> forms1040 = forms.FindAll(x => !String.IsNullOrEmpty(x.FormDescription) && x.FormDescription.StartsWith("FORM", true, null))
                                               .OrderBy(c => c.FormDescription)
                                               .Distinct();

            // Except removes records already placed in the first two groups. Records with an empty
            // description or any other prefix end up here.
            IEnumerable<BigTableData> elses = forms.Except(schedules.Concat(forms1040))
                                            .OrderBy(c => c.FormDescription)
                                            .Distinct();

            if (taxUnit == "FD")
            {
                FederalFormsAndSchedules.AddRange(schedules);
                FederalFormsAndSchedules.AddRange(forms1040);
                FederalFormsAndSchedules.AddRange(elses);
            }
            else
            {
                StateAndCityFormsAndSchedules.AddRange(schedules);
                StateAndCityFormsAndSchedules.AddRange(forms1040);
                StateAndCityFormsAndSchedules.AddRange(elses);
            }
        }

        /// <summary>
        /// Addon column
        /// </summary>
        /// <param name="taxUnit"></param>
        private void InitAddOnItems(string taxUnit)
        {
            if (taxUnit == "FD")
            {
                FederalAddonForms.AddRange
                    (
                      PricingRecords.FindAll(form => (form.UnitCode == taxUnit) && !String.IsNullOrEmpty(form.AddOnOption))
                                    .OrderBy(c => c.FormDescription)
                                    .ToList()                                    
                    );
            }
            else
            {
                StateAndCityAddonForms.AddRange
                    (
                      PricingRecords.FindAll(form => (form.UnitCode == taxUnit) && !String.IsNullOrEmpty(form.AddOnOption))
                                    .OrderBy(c => c.FormDescription)
                                    .ToList()                                    
                    );
            }            
        }

        /// <summary>
        /// Second stage of construction: counts billable boxes, fills FormNumberToOccurrenceMap,
        /// reads record pricing and the form-12 fields, then builds the memo bill. It is public,
        /// but a repeat call resets only RecordCount and FormHelper; the occurrence map keeps its
        /// earlier entries.
        /// </summary>
        public void ProcessReturn()
        {         
            FormHelper = new FormHelper(TaxReturn);            
            var boxAuditData = TaxReturn.GetBoxAuditData();
            RecordCount = 0;
            if (boxAuditData != null && boxAuditData.Count > 0)
            {
                // When the NGBOXAUDIT environment variable names a file, a fixed-width table of
                // the counted entries is appended to that file. Otherwise nothing is written.
                string boxdathfile = Environment.GetEnvironmentVariable("NGBOXAUDIT");
                bool isBoxDataEnabled = !string.IsNullOrEmpty(boxdathfile);
                var boxdatcontent = new StringBuilder();
                if (isBoxDataEnabled)
                {
                    boxdatcontent.AppendLine("");
                    boxdatcontent.AppendLine(TaxReturn.ReturnInfo.GetReturnID());
                    boxdatcontent.AppendLine("");
                    boxdatcontent.AppendFormat("{0, 10} {1, 10} {2, 10} {3, 10} {4, 10} {5, 100} {6}", "FORMNUM", "OCC", "NAME", "OFFSET", "COUNT", "VALUE", Environment.NewLine);
                    boxdatcontent.AppendFormat("{0, 10} {1, 10} {2, 10} {3, 10} {4, 10} {5, 100} {6}", "-------", "-------", "-------", "-------", "-------", "-------", Environment.NewLine);
                }
                try
                {
                    foreach (var entry in boxAuditData)
                    {
                        // An entry counts when it is not on one of the eight excluded forms, is
                        // not a prior-year amount field, and has a value that is not blank after
                        // trimming. Trim is called on entry.Value, so the value must be non-null.
                        if (entry.FormNumber != Form_CustMast
                            && entry.FormNumber != Form_DP1_Repeater
                            && entry.FormNumber != Form_DP2_Repeater
                            && entry.FormNumber != Form_DP3_Repeater
                            && entry.FormNumber != Form_CommonData
                            && entry.FormNumber != Form_PREPARER_CODE_DATA
                            && entry.FormNumber != Form_FORM_FOR_2848
                            && entry.FormNumber != Form_PA_CITIES
                            && !IsPriorYearAmountField(entry.Name)
                            && entry.Value.Trim() != string.Empty)
                        {
                            // RecordCount also serves as the running number shown in the COUNT
                            // column of the audit table.
                            RecordCount += 1;
                            if (isBoxDataEnabled)
                            {
                                boxdatcontent.AppendFormat("{0, 10} {1, 10} {2, 10} {3, 10} {4, 10} {5, 100} {6}", entry.FormNumber, entry.FormOcc, entry.Name, entry.Offset, RecordCount, entry.Value, Environment.NewLine);
                            }
                        }
                    }
                    if (isBoxDataEnabled)
                    {
                        global::System.IO.File.AppendAllText(boxdathfile, boxdatcontent.ToString());
                    }
                }
                catch (Exception exc)
                {
                    // Only an exception with an empty message is rethrown. Any other exception is
                    // swallowed, which leaves RecordCount at the count reached before the failure
                    // and skips the file write.
                    if (exc.Message == string.Empty) throw;
                }
            }
            // Builds the occurrence map from the pricing records whose unit is in the return;
            // records for other units are ignored.
            foreach (var billingForm in PricingRecords)
            {                
                ushort unitNum = Util.Unit2Num(billingForm.UnitCode);

                if (UnitsInReturn.Contains(unitNum))
                {
                    uint[] occs;
                    if (!billingForm.IsCmOrSpecialForm)
                    {                       
                        // A form with no view binder is skipped. It gets no map entry and
                        // therefore prices to zero later.
                        IViewBinder2 formViewBinder = FormHelper.GetFormViewBinder(billingForm.ForteFormName, true);
                        if (formViewBinder == null) continue;
                        // GetEntities includes empty occurrences, so a form that was added but
                        // left blank still counts toward its quantity.
                        occs = formViewBinder.GetEntities(); // get occurrences of the form, these include empty occurrences
                    }
                    else
                    {                        
                        // CM and special forms get a single occurrence here. Their billed quantity
                        // comes from Quantity and Fee1 instead; see the BigTableData overload of
                        // GetFormInfoForMemoBill.
                        occs = new uint[] { 1 }; //CM forms                       
                    }
                    // The first record for a form number wins, and a number supplied through the
                    // constructor map is never replaced.
                    if (occs != null && occs.Length != 0 && !FormNumberToOccurrenceMap.ContainsKey(((uint)billingForm.FormNumber)))
                    {
                        FormNumberToOccurrenceMap.Add((uint)billingForm.FormNumber, new List<uint>(occs));
                    }
                }
            }
            // Custom invoice record pricing can replace the per-field, per-asset and per-K1
            // charges, matched by exact description text.
            if (PricingHelper.CciPricingDetail != null && PricingHelper.CciPricingDetail.CustomClientInvoiceRecordPricingGreeting != null &&
                PricingHelper.CciPricingDetail.CustomClientInvoiceRecordPricingGreeting.CCIRecordPricing != null &&
                PricingHelper.CciPricingDetail.CustomClientInvoiceRecordPricingGreeting.CCIRecordPricing.Any())
            {
                foreach (var ccipRec in PricingHelper.CciPricingDetail.CustomClientInvoiceRecordPricingGreeting.CCIRecordPricing)
                {
                    if (ccipRec != null)
                    {
                        double price = 0;
                        // A positive override wins, 0 means the catalog price is used, and -1
                        // forces zero. Any other negative override leaves price at 0; e.g. -2
                        // gives 0.
                        if (ccipRec.CIDRPOverride > 0)
                        {
                            price = (double)ccipRec.CIDRPOverride;
                        }
                        if (ccipRec.CIDRPOverride == 0)
                        {
                            price = (double)ccipRec.CIDRPCatalog;
                        }
                        if (ccipRec.CIDRPOverride == -1)
                        {
                            price = 0;
                        }

                        if (ccipRec.CIDRPDescription == "Field Input Charge") RecordCharge = price;
                        if (ccipRec.CIDRPDescription == "Asset Charge") AssetCharge = price;
                        if (ccipRec.CIDRPDescription == "K1 Charge") K1Charge = price;

                    }
                }
            }


            // Fields are read by position. int.TryParse sets v to 0 on failure, so a blank or
            // non-numeric field becomes 0; v is reused for each field.
            int v;
            int.TryParse(Form12Data.GetFieldValue(10), out v); ExtraCopies = v;
            int.TryParse(Form12Data.GetFieldValue(12), out v); AddFinancial = v;
            int.TryParse(Form12Data.GetFieldValue(13), out v); DTXSchedEK1 = v;
            int.TryParse(Form12Data.GetFieldValue(14), out v); NameList = v;
            int.TryParse(Form12Data.GetFieldValue(15), out v); NumberOfExtraK1 = v;
            int.TryParse(Form12Data.GetFieldValue(16), out v); DepletionPer = v;
            int.TryParse(Form12Data.GetFieldValue(17), out v); FedConsols = v;
            int.TryParse(Form12Data.GetFieldValue(18), out v); StateConsols = v;
            int.TryParse(Form12Data.GetFieldValue(19), out v); DeprAssetsCount = v;
            // NumberOfPartners changes only when the field parses to a positive number; otherwise
            // it keeps its current value, which is 0 on a new instance. It multiplies per-partner
            // form prices in GetFormTotal and GetFormInfoForMemoBill.
            int numPartners = 0;
            if (int.TryParse(Form12Data.GetFieldValue(21), out numPartners))
                if (numPartners > 0)
                {
                    NumberOfPartners = numPartners;
                }
            int.TryParse(Form12Data.GetFieldValue(23), out v); DTXSpecialAlloc = v;
            int.TryParse(Form12Data.GetFieldValue(25), out v); DTXDepletionRecords = v;
            int.TryParse(Form12Data.GetFieldValue(26), out v); NextYrFedDeprRecordCount = v;

            double ov;
            // Doubles follow the same rule: a failed parse yields 0.
            double.TryParse(Form12Data.GetFieldValue(28), out ov); OverrideComputer = ov;
            int.TryParse(Form12Data.GetFieldValue(29), out v); NumberOfStates = v;
            int.TryParse(Form12Data.GetFieldValue(30), out v); CurrYrFedDeprRecordCount = v;
            int.TryParse(Form12Data.GetFieldValue(31), out v); NextYrStaDeprRecordCount = v;
            int.TryParse(Form12Data.GetFieldValue(32), out v); CurrYrStaDeprRecordCount = v;
            int.TryParse(Form12Data.GetFieldValue(34), out v); ElfRequested = v;
            double.TryParse(Form12Data.GetFieldValue(40), out ov); DTXUTXComputerCharge = ov;
            double.TryParse(Form12Data.GetFieldValue(46), out ov); DTXUTXProfessionalFee = ov;
            double.TryParse(Form12Data.GetFieldValue(47), out ov); DTXUTXAmountPrePaid = ov;
            int.TryParse(Form12Data.GetFieldValue(67), out v); LabelCount = v;
            int.TryParse(Form12Data.GetFieldValue(68), out v); Organizer = v;
            int.TryParse(Form12Data.GetFieldValue(69), out v); Proforma = v;
            int.TryParse(Form12Data.GetFieldValue(70), out v); MultiStateCombo = v;
            int.TryParse(Form12Data.GetFieldValue(71), out v); Transmittal = v;
            int.TryParse(Form12Data.GetFieldValue(72), out v); EstimateReminders = v;
            // String fields are copied as they are, so any value, including null, may reach the
            // comparisons in ProcessMemoBill and the print methods.
            Flag1040 = Form12Data.GetFieldValue(83);
            double.TryParse(Form12Data.GetFieldValue(89), out ov); MaximumReturnPrice = ov;
            ResidentState = Form12Data.GetFieldValue(90);
            FilingStatus = Form12Data.GetFieldValue(91);
            int.TryParse(Form12Data.GetFieldValue(94), out v); BorderPrint = v;
            double.TryParse(Form12Data.GetFieldValue(97), out ov); NCElfCharge = ov;
            UTXSuppressBillJet = Form12Data.GetFieldValue(37);
            ControlNumber = Form12Data.GetFieldValue(0);
            CenterCode = Form12Data.GetFieldValue(1);
            TransactionCode = Form12Data.GetFieldValue(2);
            AccountantNumber = Form12Data.GetFieldValue(3);
            TaxPayerLastName = Form12Data.GetFieldValue(4);
            TaxPayerFirstNames = Form12Data.GetFieldValue(5);
            HeritageBrand = Form12Data.GetFieldValue(6);
            LaserCheck = Form12Data.GetFieldValue(8);
            CollatedProformaRequested = Form12Data.GetFieldValue(9);
            ConfidentialReturn = Form12Data.GetFieldValue(11);
            UTXInvoiceDateExpanded = Form12Data.GetFieldValue(35);
            ReturnType = Form12Data.GetFieldValue(27);
            // Defaults to two spaces so that ReturnType[0], read throughout the memo bill code,
            // never indexes an empty string.
            if (string.IsNullOrEmpty(ReturnType)) ReturnType = "  ";
            UTXOverrideAddress = Form12Data.GetFieldValue(58);
            UTXSummaryOrDetail = Form12Data.GetFieldValue(62);
            DTXChargeGrossNet = Form12Data.GetFieldValue(63);
            AccountantClientNumber = Form12Data.GetFieldValue(74);
            UTXDTXCustomLetterHead = Form12Data.GetFieldValue(75);
            CourierRoute = Form12Data.GetFieldValue(77);
            GrantorTrust = Form12Data.GetFieldValue(73);
            // Likewise, '0' keeps GrantorTrust[0] valid in ProcessPrintType103to106.
            if (string.IsNullOrEmpty(GrantorTrust)) GrantorTrust = "0";
            LongName1 = Form12Data.GetFieldValue(95);
            LongName2 = Form12Data.GetFieldValue(96);
            CombinedGrantor = Form12Data.GetFieldValue(129);
            UnrelatedIncome = Form12Data.GetFieldValue(130);
            int.TryParse(Form12Data.GetFieldValue(137), out v); MMMStockChk = v;

            // Must come last, because the memo bill reads every property assigned above.
            ProcessMemoBill();
        }

        #region Methods


        /// <summary>
        /// Reads and writes the return's _GROSSFEE system variable directly, so setting it on the
        /// final pass of ProcessMemoBill changes the return itself.
        /// </summary>
        double grossFee
        {
            get { return TaxReturn.SysVars._GROSSFEE; }
            set { TaxReturn.SysVars._GROSSFEE = value; }
        }

        /// <summary>
        /// Prepares the pricing records, then renders the loaded template up to three times. Passes
        /// 0 and 1 compute two pricing variants, indexed by i, and store their subtotals in
        /// grandGross. Pass 2 picks the cheaper variant, with ties going to index 1, and renders it
        /// as the final text. When GetMiniMidiMaxi returns 4, pass 1 is skipped and pass 0's
        /// figures are copied into slot 1.
        /// </summary>
        private void ProcessMemoBill()
        {
            InvoiceTemplateLoader loader = new InvoiceTemplateLoader(Country, Year, System);
            
            // Mini, midi and maxi thresholds in hundredths. Groups 30 and 32 compare the subtotal
            // with range[0] / 100 and range[1] / 100.
            double[] range = {
                                 BillConfig.DtxMini,
                                 BillConfig.DtxMidi,
                                 BillConfig.DtxMaxi
            };
            // Indexed by the variant i: grandGross holds each pass's final subtotal and passGross
            // what template code 400 added.
            double[] grandGross = new double[4];
            string mmmWhite = " ";
            bool tryMmm = false;
            double[] passGross = new double[4];
            int[] passFormCount = new int[4];
            bool zeroInvoiced = false;
            // A nonzero TLS fee is copied into pbillNetAmtSch0 on the final pass.
            pbillTlsFee = TaxReturn.SysVars._TLSFEEAMOUNT;
            bool printAmmendedNote = false;
            bool printReminderNote = false;
            bool maxReturnPriceSet = false;
            bool includeGrandTotal = false;
            bool stateOrCountyForms = false;
            bool miniMidiMaxiLineFive = false;
            bool stateAddonLine = false;
            // The reminder flag blocks the maximum-price lookup below. It is set for more than 100
            // depreciable assets, a consolidated corporate return, several states without
            // multistate combination, or a return type starting with 5 or 8 with more than 50
            // extra K-1s.
            if (DeprAssetsCount > 100 || TaxReturn.isConsolidatedCorpReturn() ||
                (MultiStateCombo == 0 && NumberOfStates > 1) ||
                ((ReturnType[0] == '5' || ReturnType[0] == '8') && NumberOfExtraK1 > 50)
              )
            {
                printReminderNote = true;
            }
            // ToDictionary throws ArgumentException on a repeated FormNumber, so the pricing
            // records must have unique form numbers. The dictionary holds the same record objects,
            // so edits made through it change PricingRecords.
            Dictionary<ushort, BigTableData> formDictionary = PricingRecords.ToDictionary(rec => rec.FormNumber);

            // First pass over the records. It copies occurrence counts into Quantity and sets the
            // flags that decide which template groups print. Only records with at least one
            // occurrence in the map are touched.
            for (int a = 0; a < PricingRecords.Count; a++)
            {
                BigTableData billingForm = PricingRecords[a];
                if (FormNumberToOccurrenceMap.ContainsKey((uint)billingForm.FormNumber) &&
                    FormNumberToOccurrenceMap[(uint)billingForm.FormNumber] != null &&
                    FormNumberToOccurrenceMap[(uint)billingForm.FormNumber].Count >= 1)
                {
                    if (!billingForm.IsCmOrSpecialForm)
                    {
                        // Regular forms bill per occurrence. CM and special forms keep their
                        // Quantity, except 60002 and 60007, which take the Transmittal and
                        // EstimateReminders counts when those are positive.
                        billingForm.Quantity = FormNumberToOccurrenceMap[(uint)billingForm.FormNumber].Count;

                        if (billingForm.FormNumber == (ushort)11315) f1065B = true;
                        if (billingForm.FormNumber == (ushort)11059) f1120H = true;
                    }
                    else if (billingForm.FormNumber == 60002 && Transmittal > 0)
                    {
                        billingForm.Quantity = Transmittal;
                    }
                    else if (billingForm.FormNumber == 60007 && EstimateReminders > 0)
                    {
                        billingForm.Quantity = EstimateReminders;
                    }
                    // Runs for the first record reached while neither flag is set. The inner loop
                    // runs five times (61111 through 61115) on the same billingForm: it assigns
                    // Fee1 once and adds it four more times. Dividing by 100 then gives 5 × Fee1 /
                    // 100; e.g. Fee1 2000 gives 100.
                    if (!maxReturnPriceSet && !printReminderNote)
                    {
                        for (int FormNum = 61111; FormNum <= 61115; FormNum++)
                        {
                            if (!maxReturnPriceSet)
                            {
                                MaximumReturnPrice = billingForm.Fee1;
                                maxReturnPriceSet = true;
                            }
                            else
                            {
                                MaximumReturnPrice += billingForm.Fee1;
                            }
                        }
                        if (maxReturnPriceSet)
                        {
                            MaximumReturnPrice = MaximumReturnPrice / 100;
                        }
                    }
                    // With grantor type 3 and no unrelated income, forms 12402 and 13941 move to
                    // bill type M, which changes which template groups list them. The change is
                    // written to the shared record.
                    if (GrantorTrust == "3")
                    {
                        if (UnrelatedIncome != "X")
                        {
                            if (billingForm.FormNumber == 12402 || billingForm.FormNumber == 13941)
                            {
                                billingForm.BillFormType = "M"; // current fed is back to mains
                            }
                        }
                    }

                    // State, city and X types get package A, which the ampersand pairing and
                    // GetMiniMidiMaxi read. Every type here except X, plus form 13941 under M,
                    // turns on the state/city group 20.
                    if (billingForm.BillFormType == "S" || billingForm.BillFormType == "E" || billingForm.BillFormType == "F"
                    || billingForm.BillFormType == "C" || billingForm.BillFormType == "D" || billingForm.BillFormType == "X")
                    {
                        billingForm.Package = "A";
                        if (billingForm.BillFormType != "X")
                        {
                            stateOrCountyForms = true;
                        }
                    }
                    if (billingForm.BillFormType == "M" && billingForm.FormNumber == 13941)
                    {
                        stateOrCountyForms = true;
                    }
                    // Add-on A turns on the add-on groups 22, 35 and 36. Add-on T lets group 35
                    // print when freeConsolation holds.
                    if (billingForm.AddOnOption == "A")
                    {
                        stateAddonLine = true;
                    }
                    if (billingForm.AddOnOption == "T")
                    {
                        tryMmm = true;
                    }
                }
            }
            // A ShortFormName like 'ABC&12345' links this record to form 12345: the text before
            // the ampersand becomes this record's name, and the partner's name becomes the number
            // text. If either record has special handling S, both lose their package and neither
            // is excluded. Otherwise the record with the smaller Quantity is excluded (the partner
            // on a tie), after the kept record's Package is adjusted from the dropped one.
            foreach (var rec in PricingRecords)
            {
                if (!rec.ExcludeFromMemoBill)
                {
                    int i = rec.ShortFormName.IndexOf('&');
                    if (i >= 0 && i < rec.ShortFormName.Length)
                    {
                        string shortName = rec.ShortFormName.Substring(0, i);
                        ushort extraForm;
                        // When the text after the ampersand is not a number, the record is left
                        // unchanged.
                        if (ushort.TryParse(rec.ShortFormName.Substring(i + 1).Trim(), out extraForm))
                        {
                            rec.ShortFormName = shortName;
                            if (formDictionary.ContainsKey(extraForm))
                            {
                                var compar = formDictionary[extraForm];
                                compar.ShortFormName = extraForm.ToString(CultureInfo.InvariantCulture);
                                if (rec.SpecialHandling == "S" || compar.SpecialHandling == "S")
                                {
                                    rec.Package = "";
                                    compar.Package = "";
                                }
                                else if (rec.Quantity < compar.Quantity)
                                {
                                    // This record is dropped and compar is kept. Compar's package
                                    // A or B is cleared when this record has no package and is not
                                    // an A or T add-on; compar's A becomes B when this record has
                                    // B.
                                    if (string.IsNullOrEmpty(rec.Package) && rec.AddOnOption != "A" && rec.AddOnOption != "T" && ((compar.Package == "A") || (compar.Package == "B")))
                                        compar.Package = string.Empty;
                                    if (rec.Package == "B" && compar.Package == "A")
                                        compar.Package = "B";
                                    rec.ExcludeFromMemoBill = true;
                                }
                                else
                                {
                                    // Mirror of the branch above: compar is dropped and this
                                    // record's package is adjusted from it.
                                    if (string.IsNullOrEmpty(compar.Package) && compar.AddOnOption != "A" && compar.AddOnOption != "T" && ((rec.Package == "A") || (rec.Package == "B")))
                                        rec.Package = string.Empty;
                                    else if (compar.Package == "B" && rec.Package == "A")
                                        rec.Package = "B";
                                    compar.ExcludeFromMemoBill = true;
                                }
                            }
                        }
                    }
                }
            }
            // Computed after the pairing loop because the packages changed there feed
            // GetMiniMidiMaxi. The value steers the pass loop, groups 25, 30 and 32, and
            // ProcessPrintType369.
            short miniMidiMaxi = GetMiniMidiMaxi();
            // Any extra service or count turns on the add-on groups. ExtraCopies counts only when
            // the return type does not start with 4.
            if (!string.IsNullOrEmpty(UTXSuppressBillJet) ||
                NumberOfStates > 1 ||
                NextYrFedDeprRecordCount > 0 ||
                NextYrStaDeprRecordCount > 0 ||
                CurrYrFedDeprRecordCount > 0 ||
                CurrYrStaDeprRecordCount > 0 ||
                LabelCount > 0 ||
                DTXDepletionRecords > 0 ||
                DepletionPer > 0 ||
                AddFinancial > 0 ||
                NumberOfExtraK1 > 0 ||
                NameList > 0 ||
                FedConsols > 0 ||
                StateConsols > 0 ||
                ElfRequested > 0 ||
                NCElfCharge > 0 ||
                (ReturnType[0] != '4' && ExtraCopies > 0))
            {
                stateAddonLine = true;
            }

            // Pass is changed inside the loop, so with miniMidiMaxi 4 the loop runs only passes 0
            // and 2.
            for (short Pass = 0; Pass < 3; Pass++)
            {
                if (miniMidiMaxi == 4)
                {
                    if (Pass == 1)
                    {
                        Pass = 2;
                        grandGross[1] = grandGross[0];
                        passGross[1] = passGross[0];
                        passFormCount[1] = passFormCount[0];
                    }
                }

                includeGrandTotal = false;

                // i selects the pricing variant: 0 or 1 on the first two passes, and on the last
                // pass the index of the smaller grandGross; e.g. 120 and 95 give i = 1.
                short i;
                if (Pass < 2)
                {
                    i = Pass;
                }
                else
                {
                    pbillMinMidiMaxiSch1 = " ";
                    if (grandGross[0] < grandGross[1])
                    {
                        i = 0;
                        pbillNetAmtSch1 = grandGross[0];
                    }
                    else
                    {
                        i = 1;
                        // mmmWhite holds '2' when ProcessPrintType322 ran with method 1 on an
                        // earlier pass. It is recorded only when the second variant is chosen.
                        pbillMiniMidiMaxi = mmmWhite;
                        pbillMinMidiMaxiSch1 = mmmWhite;
                        pbillNetAmtSch1 = grandGross[1];
                    }
                    pbillNetFee = grandGross[i];
                    if (Math.Abs(pbillTlsFee - 0.0) > Double.Epsilon)
                    {
                        pbillNetAmtSch0 = pbillTlsFee;
                    }
                    if (zeroInvoiced)
                    {
                        pbillNetFee = 0;
                    }
                    pbillGrossFee = passGross[i];
                    // Writes the chosen gross into the return's _GROSSFEE through the grossFee
                    // property.
                    grossFee = pbillGrossFee;
                }

                bool freeConsolation;
                // True whenever i is 1 and miniMidiMaxi is not 4, which includes the final pass
                // when the second variant wins. It gates discount groups 30 and 32 and T add-ons
                // in group 35, and it is passed as the try flag to ProcessPrintType152.
                if (i == 1 && miniMidiMaxi != 4)
                {
                    freeConsolation = true;
                }
                else
                {
                    freeConsolation = false; 
                    
                }
                // DtxCutOffDate is read as MMDD. When that date falls later in the current year
                // than today, printAmmendedNote is set; e.g. '0415' on 1 March sets it. Once set,
                // it stays set for later passes. A part that does not parse counts as 0.
                if (!string.IsNullOrEmpty(this.BillConfig.DtxCutOffDate) && this.BillConfig.DtxCutOffDate.Length >= 4)
                {
                    //set cut off date
                    int day, month;
                    int.TryParse(this.BillConfig.DtxCutOffDate.Substring(0, 2), out month);
                    int.TryParse(this.BillConfig.DtxCutOffDate.Substring(2, 2), out day);
                    if ((month > DateTime.Now.Month) || (month == DateTime.Now.Month && day > DateTime.Now.Day)) { printAmmendedNote=true; }
                }

                // Each pass starts with fresh output and totals. subsubtotal collects one block,
                // total a section, and subtotal the running invoice amount; only text built on the
                // last pass survives.
                MemoBillContent = new StringBuilder();
                StringBuilder complete = new StringBuilder();
                StringBuilder content = new StringBuilder();
                double subsubtotal = 0;
                double subtotal = 0;
                double total = 0;
                NumLinesPrinted = 0;

                // Template lines are handled in order, so the template decides where each charge
                // block, subtotal and page break appears.
                foreach (TemplateLine line in loader.Lines)
                {
                    string value;
                    // Header and fyi lines are formatted with no arguments, so their text must
                    // escape braces as {{ and }}. They go straight to MemoBillContent, ahead of
                    // the assembled body.
                    if (line.Section == "header" || line.Section == "fyi")
                    {
                        value = string.Format(line.Value);
                        MemoBillContent.AppendLine(value);
                        NumLinesPrinted++;
                        continue;
                    }
                    // A PAGE line inserts a form feed into the assembled text once at least 53
                    // lines (code 111) or 43 lines (any other code) have been written since the
                    // last break. With 45 lines, for example, only a non-111 PAGE line breaks.
                    if (line.Value == " PAGE")
                    {
                        if ((line.Code == 111 && NumLinesPrinted >= HotZoneShort) || (line.Code != 111 && NumLinesPrinted >= HotZoneLong))
                        {
                            complete.Append(PageBreakChar); NumLinesPrinted = 0;
                        }
                        continue;
                    }
                    // Info lines and code -10 are never printed.
                    if (line.Section == "info" || line.Code == -10) continue;
                   
                    // Codes are grouped by tens; e.g. 152 and 153 both fall in group 15. Each case
                    // tests its group's condition first and then the exact code.
                    int val = line.Code / 10;
                    switch (val)
                    {
                        case 12://schedules generate by the function and only if stateCounty is true
                            continue;
                        case 10:
                            if (line.Code == 101)
                            {
                                complete.AppendLine(); NumLinesPrinted++;
                                continue;
                            }
                            else if (line.Code == 102)
                            {
                                // The main federal form line; its amount goes straight into total.
                                total += ProcessPrintType102(line, ref complete);
                                continue;
                            }
                            else if (line.Code >= 103 && line.Code <= 106)
                            {
                                total += ProcessPrintType103to106(line, ref complete);
                                continue;
                            }
                            continue;
                        case 15:
                            if (line.Code == 151)
                            {
                                value = string.Format(line.Value, line.Format);
                                content.AppendLine(value); NumLinesPrinted++;
                                continue;
                            }
                            else if (line.Code == 152) // federal forms, not including MMM forms
                            {
                                // Federal form lines are built in content. Code 153 copies them
                                // into complete only when their sum is positive, so a block with
                                // no priced forms leaves nothing behind.
                                subsubtotal = ProcessPrintType152(line, freeConsolation, ref content);
                                total += subsubtotal;
                                continue;
                            }
                            else if (line.Code == 153)
                            {
                                if (subsubtotal > 0)
                                {
                                    ProcessSubSubtotal(line, ref content, ref subsubtotal);
                                    complete.Append(content); complete.AppendLine(); NumLinesPrinted++;
                                }
                                content.Clear();
                                continue;
                            }
                            else if (line.Code == 154)
                            {
                                // Passes total and then subtotal; see
                                // FinalizeMemoBillSectionProcessing for how the two are combined.
                                FinalizeMemoBillSectionProcessing(line, ref complete, ref total, ref subtotal);
                                continue;
                            }
                            continue;
                        case 20:
                            // The whole state/city group prints only if a state, city or county
                            // form, or form 13941 under M, was found in the first record pass.
                            if (!stateOrCountyForms) continue;
                            if (line.Code == 201)
                            {
                                value = string.Format(line.Value, line.Format);
                                content.AppendLine(value); NumLinesPrinted++;
                                continue;
                            }
                            else if (line.Code == 202) // state and city forms, not including MMM forms
                            {
                                // printAmmendedNote is passed as isBeforeCharge, which zeroes the
                                // unit price of forms with special handling C before the cutoff
                                // date.
                                subsubtotal = ProcessPrintType202(line, printAmmendedNote, ref content);
                                total += subsubtotal;
                                continue;
                            }
                            else if (line.Code == 204)
                            {
                                if (subsubtotal > 0)
                                {
                                    ProcessSubSubtotal(line, ref content, ref subsubtotal);
                                    complete.Append(content); complete.AppendLine(); NumLinesPrinted++;
                                }
                                content.Clear();
                                continue;
                            }
                            else if (line.Code == 205)
                            {
                                FinalizeMemoBillSectionProcessing(line, ref complete, ref total, ref subtotal);
                                continue;
                            }
                            continue;
                        case 25:
                            // Per-box and per-asset charges print only when miniMidiMaxi is above
                            // 1.
                            if (miniMidiMaxi <= 1) continue;
                            if (line.Code == 251)
                            {
                                complete.AppendLine(); NumLinesPrinted++;
                                continue;
                            }
                            else if (line.Code == 252)
                            {
                                total += ProcessPrintType252(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 253)
                            {
                                total += ProcessPrintType253(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 258)
                            {
                                FinalizeMemoBillSectionProcessing(line, ref complete, ref total, ref subtotal);
                                continue;
                            }
                            continue;
                        case 22:
                            // Add-on group 22 prints only when stateAddonLine was set by a record
                            // or by one of the counters checked earlier.
                            if (!stateAddonLine) continue;
                            if (line.Code == 222)
                            {
                                // These add-on lines go directly into complete and accumulate in
                                // subsubtotal, which a later 355, 783 or 883 line prints and adds
                                // to total.
                                subsubtotal += ProcessPrintType222(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 223)
                            {
                                subsubtotal += ProcessPrintType223(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 224)
                            {
                                subsubtotal += ProcessPrintType224(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 225)
                            {
                                subsubtotal += ProcessPrintType225(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 226 && NameList > 0)
                            {
                                subsubtotal += ProcessPrintType226(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 227)
                            {
                                subsubtotal += ProcessPrintType227(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 228 && StateConsols > 0)
                            {
                                subsubtotal += ProcessPrintType228(line, ref complete);
                                continue;
                            }
                            continue;
                        case 32:
                            // && binds tighter than ||. The midi discount prints when miniMidiMaxi
                            // is 2, the subtotal has reached DtxMidi / 100 and freeConsolation
                            // holds, or while miniMidiMaxiLineFive is already set. For example,
                            // DtxMidi 6000 with subtotal 72 qualifies on the second variant.
                            if (!((miniMidiMaxi == 2 && subtotal >= range[1] / 100.0) && freeConsolation || miniMidiMaxiLineFive)) continue;
                            if (line.Code == 321)
                            {
                                value = string.Format(line.Value, line.Format);
                                complete.AppendLine(value); NumLinesPrinted++;
                                continue;
                            }
                            else if (line.Code == 322)
                            {
                                // Adds the negative amount that brings the subtotal down to the
                                // midi price and sets miniMidiMaxiLineFive, so code 323 still
                                // passes the gate. No continue follows, so execution falls through
                                // to the 323 test.
                                total += ProcessPrintType322(line, i, range[1], subtotal, ref mmmWhite, ref miniMidiMaxiLineFive, ref complete);
                            }
                            if (line.Code == 323)
                            {
                                // Clearing the flag here ends the discount block, so later group
                                // 30 and 32 lines depend on the subtotal test again.
                                miniMidiMaxiLineFive = false;
                                FinalizeMemoBillSectionProcessing(line, ref complete, ref total, ref subtotal);
                                continue;
                            }
                            continue;
                        case 30:
                            // Same gate as group 32, but with miniMidiMaxi 1 and the mini
                            // threshold range[0] / 100.
                            if (!((miniMidiMaxi == 1 && subtotal >= range[0] / 100.0) && freeConsolation || miniMidiMaxiLineFive)) continue;
                            if (line.Code == 301)
                            {
                                value = string.Format(line.Value, line.Format);
                                complete.AppendLine(value); NumLinesPrinted++;
                                continue;
                            }
                            else if (line.Code == 302)
                            {
                                total += ProcessPrintType302(line, i, range[0], subtotal, ref mmmWhite, ref miniMidiMaxiLineFive, ref content);
                            }
                            if (line.Code == 303)
                            {
                                miniMidiMaxiLineFive = false;
                                FinalizeMemoBillSectionProcessing(line, ref complete, ref total, ref subtotal);
                                continue;
                            }
                            continue;
                        case 35:
                            // Prints when stateAddonLine is set, or when T add-ons exist and
                            // freeConsolation holds.
                            if (!(stateAddonLine || (tryMmm && freeConsolation))) continue;
                            if (line.Code == 351)
                            {
                                value = string.Format(line.Value, line.Format);
                                complete.AppendLine(value); NumLinesPrinted++;
                                continue;
                            }
                            else if (line.Code == 354)
                            {
                                // freeConsolation lets T add-ons print, and printAmmendedNote
                                // skips add-ons with special handling C before the cutoff.
                                subsubtotal += ProcessPrintType354(line, freeConsolation, printAmmendedNote, ref complete);
                                continue;
                            }
                            else if (line.Code == 357)
                            {
                                subsubtotal += ProcessPrintType357(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 355)
                            {
                                // The block sum joins total before ProcessSubSubtotal prints it
                                // and resets subsubtotal to 0.
                                total += subsubtotal;
                                ProcessSubSubtotal(line, ref complete, ref subsubtotal);
                                continue;
                            }
                            else if (line.Code == 356)
                            {
                                FinalizeMemoBillSectionProcessing(line, ref complete, ref total, ref subtotal);
                                continue;
                            }
                            continue;
                        case 36:
                            if (!stateAddonLine) continue;
                            if (line.Code == 363)
                            {
                                subsubtotal += ProcessPrintType363(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 364)
                            {
                                subsubtotal += ProcessPrintType364(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 365)
                            {
                                subsubtotal += ProcessPrintType365(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 366)
                            {
                                subsubtotal += ProcessPrintType366(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 367)
                            {
                                subsubtotal += ProcessPrintType367(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 368)
                            {
                                subsubtotal += ProcessPrintType368(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 369)
                            {
                                // miniMidiMaxi chooses between the variant-1 rate and the regular
                                // extra report rate.
                                subsubtotal += ProcessPrintType369(line, miniMidiMaxi, ref complete);
                                continue;
                            }
                            continue;
                        case 40:
                            // Only the first two passes record gross amounts. The subtotal at this
                            // line is added to passGross for the variant, and pass 2 later writes
                            // it to the gross fee.
                            if (line.Code == 400 && Pass < 2)
                            {
                                passGross[i] += subtotal;
                            }
                            continue;
                        case 47:
                            // Prints the cap discount when a positive MaximumReturnPrice is below
                            // the section total; includeGrandTotal is false on every pass here.
                            if (!(MaximumReturnPrice > 0 && (MaximumReturnPrice < total || includeGrandTotal))) continue;
                            if (line.Code == 471)
                            {
                                complete.AppendLine(); NumLinesPrinted++;
                                continue;
                            }
                            else if (line.Code == 472)
                            {
                                // Adding the negative difference brings total down to
                                // MaximumReturnPrice; e.g. a cap of 100 with total 130 adds -30.
                                total += ProcessPrintType472(line, Pass, total, ref complete);
                                continue;
                            }
                            else if (line.Code == 473)
                            {
                                FinalizeMemoBillSectionProcessing(line, ref complete, ref total, ref subtotal);
                                continue;
                            }
                            continue;
                        case 78:
                            // Prints only when the return is confidential or uses the courier
                            // route, each marked by 'X'.
                            if (!(ConfidentialReturn == "X" || CourierRoute == "X")) continue;
                            if (line.Code == 781)
                            {
                                value = string.Format(line.Value, line.Format);
                                complete.AppendLine(value); NumLinesPrinted++;
                                continue;
                            }
                            else if (line.Code == 782)
                            {
                                // Assignment rather than +=, so the confidential charge starts a
                                // new block and replaces any amount still in subsubtotal.
                                subsubtotal = ProcessPrintType782(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 785)
                            {
                                subsubtotal += ProcessPrintType785(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 783)
                            {
                                total += subsubtotal;
                                ProcessSubSubtotal(line, ref complete, ref subsubtotal);
                                continue;
                            }
                            else if (line.Code == 784)
                            {
                                FinalizeMemoBillSectionProcessing(line, ref complete, ref total, ref subtotal);
                                continue;
                            }
                            continue;
                        case 88:
                            if (line.Code == 886)
                            {
                                subsubtotal += ProcessPrintType886(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 887) // NC electronic
                            {
                                subsubtotal += ProcessPrintType887(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 888)
                            {
                                subsubtotal += ProcessPrintType888(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 881)
                            {
                                value = string.Format(line.Value, line.Format);
                                complete.AppendLine(value); NumLinesPrinted++;
                                continue;
                            }
                            else if (line.Code == 882)
                            {
                                // Also an assignment: the organizer charge starts the block that
                                // 885 and 883 continue.
                                subsubtotal = ProcessPrintType882(line, ref complete);
                                continue;
                            }
                            else if (line.Code == 885)
                            {
                                // The passGross array is passed as the grandGross parameter and
                                // indexed by i.
                                subsubtotal += ProcessPrintType885(line, passGross, i, ref complete);
                                continue;
                            }
                            else if (line.Code == 883)
                            {
                                total += subsubtotal;
                                ProcessSubSubtotal(line, ref complete, ref subsubtotal);
                                continue;
                            }
                            else if (line.Code == 884) // gross tax price
                            {
                                // Rolls the section total into subtotal, which feeds the net fee
                                // line and grandGross; total is not reset here.
                                subtotal += total;
                                continue;
                            }
                            continue;
                        case 90:// net tax price
                            if (line.Code == 902 || line.Code == 903)
                            {
                                // Both codes go to ProcessNetFee, which decides by the subtotal
                                // which of the two prints.
                                ProcessNetFee(line, subtotal, ref complete);
                            }
                            continue;
                    }
                }
                // On passes 0 and 1 this stores the variant result that pass 2 compares. On pass 2
                // it overwrites grandGross[i] with the final subtotal.
                grandGross[i] = subtotal;
            }
        }

        /// <summary>
        /// Callers pass their running total as the third argument and their subtotal as the fourth,
        /// so here subtotal holds the caller's total and total holds the caller's subtotal. If the
        /// caller's total is zero, the pending text is discarded. Otherwise it is added into the
        /// caller's subtotal, that cumulative figure is formatted into the line, the pending text
        /// and the line go to MemoBillContent, and the caller's total restarts at 0. E.g. total 25
        /// with subtotal 100 prints 125.
        /// </summary>
        private void FinalizeMemoBillSectionProcessing(TemplateLine line, ref StringBuilder content, ref double subtotal, ref double total)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (content == null) content = new StringBuilder();
            if (Math.Abs(subtotal) < double.Epsilon)
            {
                content.Clear();
                subtotal = 0;
                return;
            }
            total = total + subtotal;
            string temp = InvoiceFormatHelper.sprintf(line.Format, total);
            temp = string.Format(line.Value, temp);
            subtotal = 0;
            MemoBillContent.Append(content); MemoBillContent.AppendLine(temp); NumLinesPrinted++;
            content.Clear();
        }

        /// <summary>
        /// Appends one formatted subtotal line for the block and resets the block sum. A zero sum
        /// instead clears content and prints nothing.
        /// </summary>
        private void ProcessSubSubtotal(TemplateLine line, ref StringBuilder content, ref double subsubtotal)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (content == null) content = new StringBuilder();
            if (Math.Abs(subsubtotal) < double.Epsilon)
            {
                content.Clear();
                subsubtotal = 0;
                return;
            }
            string temp = InvoiceFormatHelper.sprintf(line.Format, subsubtotal);
            temp = string.Format(line.Value, temp);
            content.AppendLine(temp); NumLinesPrinted++;
            subsubtotal = 0;
        }

        /// <summary>
        /// Prices the main federal form, which is the last entry of FederalBasicForms, and prints
        /// one upper-cased line with its count and amount. With no main form, return type 7 still
        /// yields the alternate base price (DtxAlternantBasePrice / 100, rounded) but prints
        /// nothing. A zero price returns 0 without printing.
        /// </summary>
        private double ProcessPrintType102(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 102) return 0;
            if (content == null) content = new StringBuilder();
            double fedPrice = 0;
            double alternatePrice;
            if (FederalBasicForms.Count < 1)
            {
                if (ReturnType[0] == '7')
                {
                    alternatePrice = PricingHelper.DPC.BillConfig.DtxAlternantBasePrice / 100.0;
                    alternatePrice = BillRound(alternatePrice);
                    fedPrice += alternatePrice;
                }
                return fedPrice;

            }
            BigTableData form = FederalBasicForms[FederalBasicForms.Count - 1];
            int count;
            GetFormInfoForMemoBill(form, false, out count, out alternatePrice, out fedPrice);
            if (Math.Abs(fedPrice - 0.0) < Double.Epsilon) return 0;
            // Consolidated returns add 3.75 per occurrence; e.g. 50.00 with 2 occurrences becomes
            // 57.50.
            if (IsConsolidatedReturn) fedPrice = fedPrice + count * 3.75;
            fedPrice = BillRound(fedPrice);
            if (Math.Abs(fedPrice - 0.0) > Double.Epsilon)
            {
                int powerPack = (int)TaxReturn.SysVars._powerPack;
                // Depending on return type, Flag1040, power pack and the 1120H/1065B flags, a
                // suffix is spliced into the template at column 32, overwriting as many characters
                // as it adds. For example, power pack 2 replaces characters 32 to 35 with '-RIC'.
                string alternate = line.Value;
                string replacement = line.Value;
                switch (ReturnType[0])
                {
                    case '0': //fid
                        if (Flag1040 == "1")
                        {
                            alternate = GetSubstring(replacement, 0, 32) + "EZ" + GetSubstring(replacement, 34);
                        }
                        else if (Flag1040 == "2")
                        {
                            alternate = GetSubstring(replacement, 0, 32) + "A" + GetSubstring(replacement, 33);

                        }
                        break;
                    case '4': //corp
                        if (powerPack == 1) alternate = GetSubstring(replacement, 0, 32) + "-F" + GetSubstring(replacement, 34);
                        else if (powerPack == 2) alternate = GetSubstring(replacement, 0, 32) + "-RIC" + GetSubstring(replacement, 36);
                        else if (powerPack == 3) alternate = GetSubstring(replacement, 0, 32) + "-FSC" + GetSubstring(replacement, 36);
                        else if (powerPack == 4) alternate = GetSubstring(replacement, 0, 32) + "-REIT" + GetSubstring(replacement, 37);
                        else if (powerPack == 5) alternate = GetSubstring(replacement, 0, 32) + "-PC" + GetSubstring(replacement, 35);
                        else if (powerPack == 6) alternate = GetSubstring(replacement, 0, 32) + "-L" + GetSubstring(replacement, 34);
                        else if (powerPack == 7) alternate = GetSubstring(replacement, 0, 32) + "-POL" + GetSubstring(replacement, 36);
                        else if (powerPack == 8) alternate = GetSubstring(replacement, 0, 32) + "-IC-DISC" + GetSubstring(replacement, 40);
                        else if (powerPack == 9) alternate = GetSubstring(replacement, 0, 32) + "-SF" + GetSubstring(replacement, 35);
                        else if (f1120H) alternate = GetSubstring(replacement, 0, 32) + "-H" + GetSubstring(replacement, 34);
                        break;
                    case '5': //1065
                        if (f1065B == true) alternate = GetSubstring(replacement, 0, 32) + "-B" + GetSubstring(replacement, 34);
                        break;
                    case '7': //estate and trust
                        if (Flag1040 == "2") alternate = GetSubstring(replacement, 0, 32) + "-EZ" + GetSubstring(replacement, 35);
                        if (Flag1040 == "3") alternate = GetSubstring(replacement, 0, 32) + "-SF" + GetSubstring(replacement, 35);
                        break;
                }
                // sprintf formats count and price with line.Format, and string.Format then inserts
                // the result into the possibly modified template.
                replacement = InvoiceFormatHelper.sprintf(line.Format, count, fedPrice);
                replacement = string.Format(alternate, replacement);
                content.AppendLine(replacement.ToUpper()); NumLinesPrinted++;
            }
            return fedPrice;
        }

        /// <summary>
        /// Prices the last main federal form on one of four lines, chosen by the first characters
        /// of ReturnType and GrantorTrust. The count comes from GetFormInfoForMemoBill, is
        /// multiplied by the unit price and rounded. For type Y, GrantorTrust 2 and 4 match both
        /// 103 and 104, so both lines print. A line that matches nothing returns 0.
        /// </summary>
        private double ProcessPrintType103to106(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code < 103 || line.Code > 106) return 0;
            if (content == null) content = new StringBuilder();
            if (FederalBasicForms.Count < 1) return 0;
            BigTableData form = FederalBasicForms[FederalBasicForms.Count - 1];
            double fedPrice = 0;
            double fedUnitPrice = 0;
            int count = 0;
            if (ReturnType[0] == 'Y')
            {
                if (
                (line.Code == 103 && ((GrantorTrust[0] <= '0') || (GrantorTrust[0] == '2') || (GrantorTrust[0] == '4') || (GrantorTrust[0] == '5')))
                || (line.Code == 104 && ((GrantorTrust[0] >= '1') && (GrantorTrust[0] <= '4')))
                || (line.Code == 105 && ((GrantorTrust[0] == '5') || (GrantorTrust[0] == '6')))
                    )
                {
                    GetFormInfoForMemoBill(form, true, out count, out fedUnitPrice, out fedPrice);
                    if (Math.Abs(fedPrice) < Double.Epsilon) return 0;
                    if (line.Code == 104)
                    {
                        if (GrantorTrust[0] == '3' || GrantorTrust[0] == '4')
                        {
                            count = 2;
                        }
                    }
                    fedPrice = count * fedUnitPrice;
                    fedPrice = BillRound(fedPrice);
                }
            }
            else if (ReturnType[0] == '9')
            {
                // Type 9 maps GrantorTrust 0 to 3 onto codes 103 to 106 in order.
                if (line.Code == 103 && (GrantorTrust[0] == '0') || line.Code == 104 && (GrantorTrust[0] == '1') || (line.Code == 105 && (GrantorTrust[0] == '2')) || (line.Code == 106 && (GrantorTrust[0] == '3')))
                {
                    GetFormInfoForMemoBill(form, true, out count, out fedUnitPrice, out fedPrice);
                    if (Math.Abs(fedPrice) < Double.Epsilon) return 0;
                    fedPrice = count * fedUnitPrice;
                    fedPrice = BillRound(fedPrice);
                }
            }
            else if (line.Code == 103 && (GrantorTrust[0] == '0') || line.Code == 104 && (GrantorTrust[0] == '1') || (line.Code == 105 && (GrantorTrust[0] == '2')) || ((line.Code == 103 && GrantorTrust[0] == '3' && UnrelatedIncome == "X") || (line.Code == 106 && (GrantorTrust[0] == '3' && UnrelatedIncome != "X"))))
            {
                GetFormInfoForMemoBill(form, true, out count, out fedUnitPrice, out fedPrice);
                if (Math.Abs(fedPrice) < Double.Epsilon) return 0;
                fedPrice = count * fedUnitPrice;
                fedPrice = BillRound(fedPrice);
            }

            if (Math.Abs(fedPrice - 0.0) > Double.Epsilon)
            {
                string temp = InvoiceFormatHelper.sprintf(line.Format, count, fedUnitPrice, fedPrice);
                temp = string.Format(line.Value, temp);
                content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            }
            return fedPrice;
        }

        /// <summary>
        /// Lists the federal forms that ampersand pairing did not exclude, as decided by
        /// IsFederalForm, priced per occurrence. The tryMmm parameter receives freeConsolation, so
        /// T add-ons are left out on the second variant.
        /// </summary>
        private double ProcessPrintType152(TemplateLine line, bool tryMmm, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 152) return 0;
            if (content == null) content = new StringBuilder();
            double total = 0;
            foreach (var form in PricingRecords)
            {
                if (IsFederalForm(form, tryMmm) && !form.ExcludeFromMemoBill)
                {
                    int count;
                    double fedUnitPrice;
                    double fedPrice;
                    GetFormInfoForMemoBill(form, false, out count, out fedUnitPrice, out fedPrice);
                    if (Math.Abs(fedPrice) < Double.Epsilon) continue;
                    if (Math.Abs(fedPrice - 0.0) > Double.Epsilon)
                    {
                        // The unit price is passed as 0 for a single occurrence so that
                        // RemoveZeroPricePerUnit can blank that column; e.g. 1 × 25.00 shows only
                        // the amount.
                        string temp = InvoiceFormatHelper.sprintf(line.Format, form.ShortFormName, count, count > 1 ? fedUnitPrice : 0, fedPrice);
                        if (count == 1) temp = RemoveZeroPricePerUnit(temp);
                        temp = string.Format(line.Value, temp);
                        content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
                        total += fedPrice;
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Lists state, city and county forms, plus form 13941 under M, that ampersand pairing did
        /// not exclude. A line prints only when its unit price is nonzero, and its catalog amount
        /// is added to the block total.
        /// </summary>
        private double ProcessPrintType202(TemplateLine line, bool isBeforeCharge, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 202) return 0;
            if (content == null) content = new StringBuilder();
            double total = 0;
            bool tryOverrides = TaxReturn.MemoBillOverrides != null && TaxReturn.MemoBillOverrides.Count > 0;
            foreach (var form in PricingRecords)
            {
                if (!form.ExcludeFromMemoBill && form.FormNumber != 0)
                {
                    if (form.BillFormType == "S" || form.BillFormType == "F" ||
                        form.BillFormType == "E" || form.BillFormType == "C" ||
                        form.BillFormType == "D" || (form.BillFormType == "M" && form.FormNumber == 13941))
                    {
                        string shortFormName = form.ShortFormName;
                        int count;
                        double unitPrice, price;
                        GetFormInfoForMemoBill(form, false, out count, out unitPrice, out price);
                        if (form.SpecialHandling == "C" && isBeforeCharge) unitPrice = 0;
                        string formIndex = form.FormNumber.ToString(CultureInfo.InvariantCulture);
                        // An override array with at least two entries replaces the printed name
                        // and unit price; if the price fails to parse it becomes 0, which hides
                        // the line. The amount added to total is still price from the catalog
                        // lookup.
                        if (tryOverrides && TaxReturn.MemoBillOverrides.ContainsKey(formIndex) && TaxReturn.MemoBillOverrides[formIndex] != null && TaxReturn.MemoBillOverrides[formIndex].Length > 1)
                        {
                            shortFormName = TaxReturn.MemoBillOverrides[formIndex][0];
                            double.TryParse(TaxReturn.MemoBillOverrides[formIndex][1], out unitPrice);
                        }
                        if (Math.Abs(unitPrice - 0.0) >= Double.Epsilon)
                        {
                            string temp = InvoiceFormatHelper.sprintf(line.Format, shortFormName, count, count > 1 ? unitPrice : 0, price);
                            if (count == 1) temp = RemoveZeroPricePerUnit(temp);
                            temp = string.Format(line.Value, temp);
                            content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
                            total += price;
                        }
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Charges RecordCount × DPC.BoxCharge; e.g. 200 boxes at 0.05 gives 10.00. Nothing prints
        /// when the count or the charge is zero.
        /// </summary>
        private double ProcessPrintType252(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 252) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (RecordCount > 0)
            {
                cost = RecordCount * PricingHelper.DPC.BoxCharge;
                if (Math.Abs(cost - 0.0) > Double.Epsilon)
                {
                    string temp = InvoiceFormatHelper.sprintf(line.Format, RecordCount, PricingHelper.DPC.BoxCharge, cost);
                    temp = string.Format(line.Value, temp);
                    content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
                }
            }
            return cost;
        }

        /// <summary>
        /// Returns the negative amount that caps total at mmmAmount / 100; e.g. total 72 with
        /// mmmAmount 6000 returns -12.00. mmmApplies is set even when the amount rounds to zero,
        /// and mmmWhite becomes '2' only for method 1.
        /// </summary>
        private double ProcessPrintType322(TemplateLine line, short method, double mmmAmount, double total, ref string mmmWhite, ref bool mmmApplies, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 322) return 0;
            if (content == null) content = new StringBuilder();
            if (method == 1)
                mmmWhite = "2";
            double whiteAmount = -(total - mmmAmount / 100.0);
            whiteAmount = BillRound(whiteAmount);
            mmmApplies = true;
            if (Math.Abs(whiteAmount - 0.0) > Double.Epsilon)
            {
                string temp = InvoiceFormatHelper.sprintf(line.Format, whiteAmount);
                temp = string.Format(line.Value, temp);
                content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            }
            return whiteAmount;
        }

        private double ProcessPrintType302(TemplateLine line, short method, double mmmAmount, double total, ref string mmmWhite, ref bool mmmApplies, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 322) return 0;
            if (content == null) content = new StringBuilder();
            if (method == 1)
                mmmWhite = "1";
            double whiteAmount = -(total - mmmAmount / 100.0);
            whiteAmount = BillRound(whiteAmount);
            mmmApplies = true;
            if (Math.Abs(whiteAmount - 0.0) > Double.Epsilon)
            {
                string temp = InvoiceFormatHelper.sprintf(line.Format, whiteAmount);
                temp = string.Format(line.Value, temp);
                content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            }
            return whiteAmount;
        }

        /// <summary>
        /// Charges DeprAssetsCount × DPC.AssetCharge and prints only a nonzero result.
        /// </summary>
        private double ProcessPrintType253(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 253) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (DeprAssetsCount > 0)
            {
                cost = DeprAssetsCount * PricingHelper.DPC.AssetCharge;
                if (Math.Abs(cost - 0.0) > Double.Epsilon)
                {
                    string temp = InvoiceFormatHelper.sprintf(line.Format, DeprAssetsCount, PricingHelper.DPC.AssetCharge, cost);
                    temp = string.Format(line.Value, temp);
                    content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
                }
            }
            return cost;
        }

        /// <summary>
        /// DtxPropertyCharge is in hundredths; e.g. 15 with 4 depletion records gives 0.15 each and
        /// 0.60 in total.
        /// </summary>
        private double ProcessPrintType222(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 222) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (DTXDepletionRecords > 0 && BillConfig.DtxPropertyCharge > 0)
            {
                double unitCost = BillConfig.DtxPropertyCharge * 0.01;
                cost = DTXDepletionRecords * unitCost;
                if (Math.Abs(cost - 0.0) > Double.Epsilon)
                {
                    string temp = InvoiceFormatHelper.sprintf(line.Format, DTXDepletionRecords, DTXDepletionRecords > 1 ? unitCost : 0, cost);
                    if (DTXDepletionRecords == 1) temp = RemoveZeroPricePerUnit(temp);
                    temp = string.Format(line.Value, temp);
                    content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
                }
            }
            return cost;
        }

        /// <summary>
        /// Per-partner depletion for return type 5 costs 30 hundredths, or 35 under systems P and
        /// S; any other type costs 25. For example, 3 partners at 0.35 give 1.05.
        /// </summary>
        private double ProcessPrintType223(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 223) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (DepletionPer > 0)
            {
                double unitCost;
                if (System == "P" || System == "S")
                {
                    unitCost = ReturnType[0] == '5' ? CHARGE_DEPLETION_PERPARTNERPS : 25;
                }
                else
                {
                    unitCost = ReturnType[0] == '5' ? CHARGE_DEPLETION_PERPARTNER : 25;
                }
                unitCost *= 0.01;
                cost = DepletionPer * unitCost;
                if (Math.Abs(cost - 0.0) > Double.Epsilon)
                {
                    string temp = InvoiceFormatHelper.sprintf(line.Format, DepletionPer, DepletionPer > 1 ? unitCost : 0, cost);
                    if (DepletionPer == 1) temp = RemoveZeroPricePerUnit(temp);
                    temp = string.Format(line.Value, temp);
                    content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
                }
            }
            return cost;
        }

        /// <summary>
        /// 1.30 per additional financial statement; e.g. 2 give 2.60.
        /// </summary>
        private double ProcessPrintType224(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 224) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (AddFinancial > 0)
            {
                cost = AddFinancial * (CHARGE_PERADDITIONALFINANCIAL / 100.0);
                if (Math.Abs(cost - 0.0) > Double.Epsilon)
                {
                    string temp = InvoiceFormatHelper.sprintf(line.Format, AddFinancial, AddFinancial > 1 ? CHARGE_PERADDITIONALFINANCIAL / 100.0 : 0, cost);
                    if (AddFinancial == 1) temp = RemoveZeroPricePerUnit(temp);
                    temp = string.Format(line.Value, temp);
                    content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
                }
            }
            return cost;
        }

        /// <summary>
        /// K1Charge is used as a currency amount without division; e.g. 3 extra K-1s at 2.00 give
        /// 6.00.
        /// </summary>
        private double ProcessPrintType225(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 225) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (NumberOfExtraK1 > 0)
            {
                cost = NumberOfExtraK1 * PricingHelper.DPC.K1Charge;
                if (Math.Abs(cost - 0.0) > Double.Epsilon)
                {
                    string temp = InvoiceFormatHelper.sprintf(line.Format, NumberOfExtraK1, NumberOfExtraK1 > 1 ? PricingHelper.DPC.K1Charge : 0, cost);
                    if (NumberOfExtraK1 == 1) temp = RemoveZeroPricePerUnit(temp);
                    temp = string.Format(line.Value, temp);
                    content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
                }
            }
            return cost;
        }

        /// <summary>
        /// The unit price is 1.00 for return type 4; otherwise it is 1.15 under systems P, S and F
        /// and 1.10 under other systems.
        /// </summary>
        private double ProcessPrintType226(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 226) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (NameList > 0)
            {
                double unitCost;
                if (System == "P" || System == "S" || System == "F")
                {
                    unitCost = ReturnType[0] == '4' ? 100 : CHARGE_FORNAMELISTPSF;
                }
                else
                {
                    unitCost = ReturnType[0] == '4' ? 100 : CHARGE_FORNAMELIST;
                }
                unitCost *= 0.01;
                cost = NameList * unitCost;
                string temp = InvoiceFormatHelper.sprintf(line.Format, NameList, NameList > 1 ? unitCost : 0, cost);
                if (NameList == 1) temp = RemoveZeroPricePerUnit(temp);
                temp = string.Format(line.Value, temp);
                content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            }
            return cost;
        }

        /// <summary>
        /// 14.00 per federal consolidation; a single one prints without the unit column.
        /// </summary>
        private double ProcessPrintType227(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 227) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (FedConsols > 0)
            {
                cost = FedConsols * 14.0;
                string temp = InvoiceFormatHelper.sprintf(line.Format, FedConsols, FedConsols > 1 ? 14.0 : 0, cost);
                if (FedConsols == 1) temp = RemoveZeroPricePerUnit(temp);
                temp = string.Format(line.Value, temp);
                content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            }
            return cost;
        }

        /// <summary>
        /// 6.00 per state consolidation; group 22 calls this only when StateConsols is positive.
        /// </summary>
        private double ProcessPrintType228(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 228) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (StateConsols > 0)
            {
                cost = StateConsols * 6.0;
                string temp = InvoiceFormatHelper.sprintf(line.Format, StateConsols, StateConsols > 1 ? 6.0 : 0, cost);
                if (StateConsols == 1) temp = RemoveZeroPricePerUnit(temp);
                temp = string.Format(line.Value, temp);
                content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            }
            return cost;
        }

        /// <summary>
        /// Lists A add-ons, and T add-ons when tryMmmm is set. Each line's amount is count ×
        /// unitPrice rather than the lookup total. Add-ons with special handling C are skipped
        /// before the cutoff date.
        /// </summary>
        private double ProcessPrintType354(TemplateLine line, bool tryMmmm, bool isBeforeCharge, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 354) return 0;
            if (content == null) content = new StringBuilder();
            double total = 0;
            foreach (var form in PricingRecords)
            {
                if (!form.ExcludeFromMemoBill)
                {
                    //print addOnItems after basic forms
                    if (form.AddOnOption == "A" || (form.AddOnOption == "T" && tryMmmm))
                    {
                        string shortFormName = form.ShortFormName;
                        int count;
                        double unitPrice, price;
                        GetFormInfoForMemoBill(form, false, out count, out unitPrice, out price);
                        // The amended form's unit price is replaced with 1.85 only under system I.
                        if (System == "I" && form.FormNumber == AMENDED1040)
                        {
                            unitPrice = AMENDED1040ADDONAMOUNT;
                        }

                        if (form.SpecialHandling == "C" && isBeforeCharge) continue;

                        double total2 = count * unitPrice;

                        if (Math.Abs(total2 - 0.0) >= Double.Epsilon)
                        {
                            total += total2;
                            string temp = InvoiceFormatHelper.sprintf(line.Format, shortFormName, count, count > 1 ? unitPrice : 0, total2);
                            if (count == 1) temp = RemoveZeroPricePerUnit(temp);
                            temp = string.Format(line.Value, temp);
                            content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
                        }
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// DtxXtraCopyFed is in hundredths; e.g. 300 with 2 copies gives 3.00 each and 6.00 in
        /// total.
        /// </summary>
        private double ProcessPrintType357(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 357) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (ExtraCopies > 0 && BillConfig.DtxXtraCopyFed > 0)
            {
                double unitCost = BillConfig.DtxXtraCopyFed * 0.01;
                cost = ExtraCopies * unitCost;
                string temp = InvoiceFormatHelper.sprintf(line.Format, ExtraCopies, ExtraCopies > 1 ? unitCost : 0, cost);
                if (ExtraCopies == 1) temp = RemoveZeroPricePerUnit(temp);
                temp = string.Format(line.Value, temp);
                content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            }
            return cost;
        }

        /// <summary>
        /// The unit charge is half of DtxNextYearDeprPerAsset, rounded up, in hundredths: 25 gives
        /// trunc(13) = 13, or 0.13, so 10 records cost 1.30. The three methods that follow use the
        /// same rate for the other record counts.
        /// </summary>
        private double ProcessPrintType363(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 363) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (NextYrFedDeprRecordCount > 0 && BillConfig.DtxNextYearDeprPerAsset > 0)
            {
                double unitCost = Math.Truncate((BillConfig.DtxNextYearDeprPerAsset + 1) / 2.0) * 0.01;
                cost = NextYrFedDeprRecordCount * unitCost;
                string temp = InvoiceFormatHelper.sprintf(line.Format, NextYrFedDeprRecordCount, NextYrFedDeprRecordCount > 1 ? unitCost : 0, cost);
                if (NextYrFedDeprRecordCount == 1) temp = RemoveZeroPricePerUnit(temp);
                temp = string.Format(line.Value, temp);
                content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            }
            return cost;
        }

        /// <summary>
        /// Same half rate as 363, applied to next-year state depreciation records.
        /// </summary>
        private double ProcessPrintType364(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 364) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (NextYrStaDeprRecordCount > 0 && BillConfig.DtxNextYearDeprPerAsset > 0)
            {
                double unitCost = Math.Truncate((BillConfig.DtxNextYearDeprPerAsset + 1) / 2.0) * 0.01;
                cost = NextYrStaDeprRecordCount * unitCost;
                string temp = InvoiceFormatHelper.sprintf(line.Format, NextYrStaDeprRecordCount, NextYrStaDeprRecordCount > 1 ? unitCost : 0, cost);
                if (NextYrStaDeprRecordCount == 1) temp = RemoveZeroPricePerUnit(temp);
                temp = string.Format(line.Value, temp);
                content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            }
            return cost;
        }

        /// <summary>
        /// Same half rate, applied to current-year federal depreciation records.
        /// </summary>
        private double ProcessPrintType365(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 365) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (CurrYrFedDeprRecordCount > 0 && BillConfig.DtxNextYearDeprPerAsset > 0)
            {
                double unitCost = Math.Truncate((BillConfig.DtxNextYearDeprPerAsset + 1) / 2.0) * 0.01;
                cost = CurrYrFedDeprRecordCount * unitCost;
                string temp = InvoiceFormatHelper.sprintf(line.Format, CurrYrFedDeprRecordCount, CurrYrFedDeprRecordCount > 1 ? unitCost : 0, cost);
                if (CurrYrFedDeprRecordCount == 1) temp = RemoveZeroPricePerUnit(temp);
                temp = string.Format(line.Value, temp);
                content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            }
            return cost;
        }

        /// <summary>
        /// Same half rate, applied to current-year state depreciation records.
        /// </summary>
        private double ProcessPrintType366(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 366) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (CurrYrStaDeprRecordCount > 0 && BillConfig.DtxNextYearDeprPerAsset > 0)
            {
                double unitCost = Math.Truncate((BillConfig.DtxNextYearDeprPerAsset + 1) / 2.0) * 0.01;
                cost = CurrYrStaDeprRecordCount * unitCost;
                string temp = InvoiceFormatHelper.sprintf(line.Format, CurrYrStaDeprRecordCount, CurrYrStaDeprRecordCount > 1 ? unitCost : 0, cost);
                if (CurrYrStaDeprRecordCount == 1) temp = RemoveZeroPricePerUnit(temp);
                temp = string.Format(line.Value, temp);
                content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            }
            return cost;
        }

        /// <summary>
        /// 0.20 per label; e.g. 5 labels give 1.00.
        /// </summary>
        private double ProcessPrintType367(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 367) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (LabelCount > 0)
            {
                cost = LabelCount * 0.2;
                string temp = InvoiceFormatHelper.sprintf(line.Format, LabelCount, LabelCount > 1 ? 0.2 : 0, cost);
                if (LabelCount == 1) temp = RemoveZeroPricePerUnit(temp);
                temp = string.Format(line.Value, temp);
                content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            }
            return cost;
        }

        /// <summary>
        /// Charges for states beyond the first. Type 0: DtxStateAddOn / 100 + (states − 2) × 5.5;
        /// e.g. add-on 550 with 3 states gives 11.00. Types 4, 5 and 6: (states − 1) × 5.55 under
        /// system P, else 5.5. Any other type: (states − 1) × 5.0. The result is rounded before
        /// printing.
        /// </summary>
        private double ProcessPrintType368(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 368) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (NumberOfStates > 1)
            {
                ushort add = BillConfig.DtxStateAddOn;
                if (ReturnType[0] == '0') //indivdual
                {
                    cost = add / 100.0 + (NumberOfStates - 2) * 5.5; // the first state is free
                }
                else if (ReturnType[0] == '9') //estates and trust
                {
                    // True when add is a whole multiple of 100; e.g. 500 starts the cost at 0.15
                    // and then adds 5.00 for 2 states, while 550 adds no 0.15.
                    if ((ushort)(add / 100) * 100 == add) cost = CHARGE_PENNIESON1STSTATEx990;
                    cost += add / 100.0 + (NumberOfStates - 2) * 5.5;
                }
                else if (ReturnType[0] == '4' || ReturnType[0] == '5' || ReturnType[0] == '6') //corp, part, trust
                {
                    if (System == "P") cost = (NumberOfStates - 1) * CHARGE_PERNUMBEROFSTATESP;
                    else cost = (NumberOfStates - 1) * CHARGE_PERNUMBEROFSTATESBUS;
                }
                else
                {
                    cost = (NumberOfStates - 1) * 5.0;
                }
                if (Math.Abs(cost - 0.0) > Double.Epsilon)
                {
                    cost = BillRound(cost);
                    string temp = InvoiceFormatHelper.sprintf(line.Format, cost);
                    temp = string.Format(line.Value, temp);
                    content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
                }
            }
            return cost;
        }

        private double ProcessPrintType369(TemplateLine line, short miniMidiMaxi, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 369) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (!string.IsNullOrEmpty(UTXSuppressBillJet))
            {
                if (System == "I")
                {
                    cost = miniMidiMaxi == 1 ? CHARGE_MMM_FOREXTRAREPORT : CHARGE_FOREXTRAREPORTI;
                }
                else
                {
                    cost = miniMidiMaxi == 1 ? CHARGE_MMM_FOREXTRAREPORT : CHARGE_FOREXTRAREPORT;
                }
                string temp = InvoiceFormatHelper.sprintf(line.Format, cost);
                temp = string.Format(line.Value, temp);
                content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            }
            return cost;
        }

        /// <summary>
        /// Returns the negative difference that lowers total to MaximumReturnPrice, rounded; e.g. a
        /// cap of 100 with total 130.004 returns -30.00. A total at or below the cap returns 0.
        /// </summary>
        private double ProcessPrintType472(TemplateLine line, short pass, double total, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 472) return 0;
            if (content == null) content = new StringBuilder();
            double difference = 0;
            if (MaximumReturnPrice < total)
            {
                difference = -(total - MaximumReturnPrice);
                difference = BillRound(difference);
                if (pass == 2)
                {
                    // On the final pass the discount is also recorded in the invoice fields.
                    // Earlier passes only print the line and return the amount.
                    pbillMaximumReturnDiscount = -difference;
                    clientInvoiceGross += difference;
                    pbillGrossFee -= difference;
                }
                if (Math.Abs(difference - 0.0) > Double.Epsilon)
                {
                    string temp = InvoiceFormatHelper.sprintf(line.Format, difference);
                    temp = string.Format(line.Value, temp);
                    content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
                }
            }
            return difference;
        }

        /// <summary>
        /// A flat 3.50 charge, applied only when ConfidentialReturn is 'X'.
        /// </summary>
        private double ProcessPrintType782(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 782 || ConfidentialReturn != "X") return 0;
            if (content == null) content = new StringBuilder();
            double cost = 3.50;
            string temp = InvoiceFormatHelper.sprintf(line.Format, cost);
            temp = string.Format(line.Value, temp);
            content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            return cost;
        }

        /// <summary>
        /// A flat 2.50 charge, applied only when CourierRoute is 'X'.
        /// </summary>
        private double ProcessPrintType785(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 785 || CourierRoute != "X") return 0;
            if (content == null) content = new StringBuilder();
            double cost = 2.50;
            string temp = InvoiceFormatHelper.sprintf(line.Format, cost);
            temp = string.Format(line.Value, temp);
            content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            return cost;
        }

        /// <summary>
        /// A flat 2.55 charge when any e-file request count was entered.
        /// </summary>
        private double ProcessPrintType886(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 886) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (ElfRequested > 0)
            {
                cost = 2.55;
                string temp = InvoiceFormatHelper.sprintf(line.Format, cost);
                temp = string.Format(line.Value, temp);
                content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            }

            return cost;
        }
        private double ProcessPrintType887(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 887 || Math.Abs(NCElfCharge - 0.0) <= Double.Epsilon) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            double averageCost = System == "I" || System == "P" || System == "C" || System == "S" || System == "F"?1.30:1.25; 

            var elfSettings = TaxReturn.ElfSettingsManager.ElfSettings;
            var returnOnlyStates = elfSettings.GetEfiStateUnits(EfiMenu.Efi, EfiState.Required);
            var combinedStates = elfSettings.GetEfiStateUnits(EfiMenu.Efi, EfiState.AlwaysTransmits);
            var nonCombinedStates = new List<string>();
            if (returnOnlyStates != null && returnOnlyStates.Count > 0)
            {
                nonCombinedStates.AddRange(returnOnlyStates);
            }
            if (combinedStates != null && combinedStates.Count > 0)
            {
                nonCombinedStates.AddRange(combinedStates);
            }

            if (nonCombinedStates.Count < 1) return 0;

            int lineCutIndex = 0;
            // lineCutIndex is the number of leading spaces in the template value; it is reused to
            // indent each state name.
            for (int i = 0; i < line.Value.Length; i++)
            {
                if (line.Value[i] != ' ')
                {
                    lineCutIndex = i;
                    break;
                }
            }
           
           // The template value must contain ELECTRONIC. Otherwise IndexOf returns -1 and
           // Substring throws.
           var endOfLine = line.Value.Substring(line.Value.IndexOf("ELECTRONIC", StringComparison.Ordinal));
            for (uint i = 0; i < numberOfStates; i++)
            {
                var unitName = Util.Num2Unit((ushort)elfStates[i].UnitNumber);
                if (nonCombinedStates.Contains(unitName))
                {
                    cost += averageCost;

                    string temp = InvoiceFormatHelper.sprintf(line.Format, averageCost);
                    var name = elfStates[i].Name.ToUpper();
                    // Each line is the state name, indented and padded to 25 characters, followed
                    // by the template text from ELECTRONIC, formatted with the charge and
                    // upper-cased.
                    temp = string.Format(name.PadLeft(name.Length + lineCutIndex).PadRight(FORMNAMESIZE) + " " + endOfLine, temp);
                    content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
                }
            }
            return cost;
        }

        /// <summary>
        /// A 1.25 charge for system K with an e-file request, applied only when the named view
        /// binder has data to print; a missing provider gives 0.
        /// </summary>
        private double ProcessPrintType888(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 888 || TaxReturn == null || System != "K" || ElfRequested <= 0) return 0;
            if (content == null) content = new StringBuilder();

            var tSystem = TaxReturn.GetTaxSystem();
            var provider = tSystem.TaxSystemInfo.GetNamedProperty("ViewBinder") as IViewBinderProvider;

            //ELECTRONIC FILING SOFTWARE SURCHARGE $1.25
            if (provider != null)
            {
                var vb = provider.GetViewBinder("KFSCHSSA", TaxReturn);
                if (vb.HasDataForPrint())
                {

                    double cost = 1.25;
                    string temp = InvoiceFormatHelper.sprintf(line.Format, cost);
                    temp = string.Format(line.Value, temp);
                    content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
                    return cost;
                }
            }
            return 0;
        }

        private double ProcessPrintType882(TemplateLine line, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 882) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (Organizer <= 0)
            {
                if ((this.System == "I")
                    || (this.System == "F"))
                {
                    cost = 4;
                    string temp = InvoiceFormatHelper.sprintf(line.Format, cost);
                    temp = string.Format(line.Value, temp);
                    content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
                }
            }
            return cost;
        }

        /// <summary>
        /// With no proforma count, charges a tenth of the recorded gross for variant method,
        /// rounded to pennies, with a minimum of 2.00; e.g. 150.00 gives 15.00 and 12.00 gives
        /// 2.00. The grandGross parameter receives passGross from ProcessMemoBill.
        /// </summary>
        private double ProcessPrintType885(TemplateLine line, double[] grandGross, short method, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (line.Code != 885) return 0;
            if (content == null) content = new StringBuilder();
            double cost = 0;
            if (Proforma <= 0)
            {
                if (grandGross != null && grandGross.Length >= method && grandGross[method] > 0)
                {
                    cost = PennyRound(grandGross[method]);
                    cost = PennyRound((cost + 0.00004) * 0.1);
                    if (cost < 2) cost = 2;
                    string temp = InvoiceFormatHelper.sprintf(line.Format, cost);
                    temp = string.Format(line.Value, temp);
                    content.AppendLine(temp.ToUpper()); NumLinesPrinted++;

                }
            }
            return cost;
        }

        /// <summary>
        /// Records total as NetFee on every call. Code 902 prints the amount when it is nonzero,
        /// and code 903 prints the template text when it is zero; any other combination prints
        /// nothing. A printed line moves the accumulated content into MemoBillContent.
        /// </summary>
        private void ProcessNetFee(TemplateLine line, double total, ref StringBuilder content)
        {
            if (line == null) throw new ArgumentNullException("line");
            if (content == null) content = new StringBuilder();

            NetFee = total;
            string temp;
            if (line.Code == 902 && Math.Abs(total - 0.0) > double.Epsilon)
            {
                temp = InvoiceFormatHelper.sprintf(line.Format, total);
            }
            else if (line.Code == 903 && Math.Abs(total - 0.0) <= double.Epsilon)
            {
                temp = line.Value;
            }
            else
            {
                return;
            }
            temp = string.Format(line.Value, temp);
            content.AppendLine(temp.ToUpper()); NumLinesPrinted++;
            MemoBillContent.Append(content); content.Clear();
        }

        /// <summary>
        /// Replaces any existing file at path with the current MemoBillContent; an empty or null
        /// path throws.
        /// </summary>
        private void SaveMemoBillToFile(string path)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException("path");
            if (global::System.IO.File.Exists(path)) global::System.IO.File.Delete(path);
            global::System.IO.File.WriteAllText(path, MemoBillContent.ToString());
        }
        #endregion

        /// <summary>
        /// Returns the billed amount for one form, or 0 when the form has no occurrences in the map
        /// or no price entry.
        /// </summary>
        public double GetFormTotal(ushort formNum)
        {
            if (!FormNumberToOccurrenceMap.ContainsKey(formNum)) return 0;
            var cciPricing = PricingHelper.GetFormPrice(formNum.ToString(CultureInfo.InvariantCulture));
            if (cciPricing == null) return 0;
            // An override of -1 makes the form free; otherwise a nonzero override beats the
            // catalog price.
            if (Math.Abs(cciPricing.OverridePrice - (-1)) < double.Epsilon) return 0;
            double price = (Math.Abs(cciPricing.OverridePrice) > double.Epsilon) ? cciPricing.OverridePrice : cciPricing.CatalogPrice;
            // A zero price falls back to BillConfig amounts divided by 10 for the state, state
            // schedule or foreign, county and city schedule types. Any other type stays at 0.
            if (Math.Abs(price - 0.0) < Double.Epsilon)
            {
                if (cciPricing.PricingCatalogRecord.FormType == PricingCatalogFormType.StateForms)
                {
                    price = BillConfig.DtxStateRegular / 10.0;
                }
                else if (cciPricing.PricingCatalogRecord.FormType == PricingCatalogFormType.StateFormSchedules || cciPricing.PricingCatalogRecord.FormType == PricingCatalogFormType.StateForeignForms)
                {
                    price = BillConfig.DtxStateSchedules / 10.0;
                }
                else if (cciPricing.PricingCatalogRecord.FormType == PricingCatalogFormType.CountyForms)
                {
                    price = BillConfig.DtxCityReturn / 10.0;
                }
                else if (cciPricing.PricingCatalogRecord.FormType == PricingCatalogFormType.CitySchedules)
                {
                    price = BillConfig.DtxCitySchedule / 10.0;
                }
            }
            // Once-per-return forms bill a single price. Per-partner forms multiply by
            // NumberOfPartners when it is above 1; e.g. 10.00 with 4 partners gives 40.00. Any
            // other form multiplies by its occurrence count.
            if (cciPricing.PricingCatalogRecord.SpecialHandling == PriceCatelogSpecialHandling.OncePerReturn) return price;
            if (cciPricing.PricingCatalogRecord.SpecialHandling == PriceCatelogSpecialHandling.PerPartner)
            {
                if (NumberOfPartners <= 1) return price;
                return price * NumberOfPartners;
            }
            return price * FormNumberToOccurrenceMap[formNum].Count;
        }

        /// <summary>
        /// Regular forms are priced by form number. CM and special forms bill their stored Quantity
        /// × Fee1, with no rounding.
        /// </summary>
        public void GetFormInfoForMemoBill(BigTableData rec, bool roundTotal, out int count, out double price, out double total)
        {
            if (!rec.IsCmOrSpecialForm)
            {
                GetFormInfoForMemoBill(rec.FormNumber, roundTotal, out count, out price, out total);
                return;
            }
            count = rec.Quantity;
            price = rec.Fee1;
            total = count * price;
        }

        /// <summary>
        /// Unlike GetFormTotal, this uses CatalogPrice only, and a per-partner form with
        /// NumberOfPartners 0 totals 0. The looked-up pricing is used without a null check, so each
        /// mapped form number needs a price entry.
        /// </summary>
        public void GetFormInfoForMemoBill(ushort formNum, bool roundTotal, out int count, out double price, out double total)
        {
            count = 0;
            price = 0;
            total = 0;
            if (!FormNumberToOccurrenceMap.ContainsKey(formNum)) return;
            var cciPricing = PricingHelper.GetFormPrice(formNum.ToString(CultureInfo.InvariantCulture));
            price = cciPricing.CatalogPrice;
            if (Math.Abs(price - 0.0) < Double.Epsilon)
            {
                if (cciPricing.PricingCatalogRecord.FormType == PricingCatalogFormType.StateForms)
                {
                    price = BillConfig.DtxStateRegular / 10.0;
                }
                else if (cciPricing.PricingCatalogRecord.FormType == PricingCatalogFormType.StateFormSchedules || cciPricing.PricingCatalogRecord.FormType == PricingCatalogFormType.StateForeignForms)
                {
                    price = BillConfig.DtxStateSchedules / 10.0;
                }
                else if (cciPricing.PricingCatalogRecord.FormType == PricingCatalogFormType.CountyForms)
                {
                    price = BillConfig.DtxCityReturn / 10.0;
                }
                else if (cciPricing.PricingCatalogRecord.FormType == PricingCatalogFormType.CitySchedules)
                {
                    price = BillConfig.DtxCitySchedule / 10.0;
                }
            }
            if (cciPricing.PricingCatalogRecord.SpecialHandling == PriceCatelogSpecialHandling.OncePerReturn)
            {
                count = 1;
            }
            else if (cciPricing.PricingCatalogRecord.SpecialHandling == PriceCatelogSpecialHandling.PerPartner)
            {
                count = NumberOfPartners;
            }
            else
            {
                count = FormNumberToOccurrenceMap[formNum].Count;
            }
            // roundTotal applies BillRound to the total only; price stays unrounded.
            total = roundTotal ? BillRound(price * count) : price * count;
        }

        /// <summary>
        /// Rounds to cents with halves going up: 1.006 → floor(101.1) = 101 → 1.01; -1.006 →
        /// floor(-100.1) = -101 → -1.01.
        /// </summary>
        public static double BillRound(double amount)
        {
            return Math.Floor((amount) * 100.0 + .5) / 100.0;
        }

        /// <summary>
        /// Rounds up to a multiple of 5 unless the amount is within 0.05 above one: 12 →
        /// floor(3.39) × 5 = 15, 10 → 10, 10.04 → 10.
        /// </summary>
        public static double BillRoundTo5(double amount)
        {
            return Math.Floor((amount / 5.0) + .99) * 5.0;
        }

        // Round halfway
        private static double PennyRound(double dblAmt)
        {
            double dblTemp;
            Boolean isNegative;
            isNegative = (dblAmt < 0);
            if (isNegative) dblAmt *= -1;

            if (dblAmt < 2140000.0)
            {
                return DoubleToPennies(dblAmt) / 100.0;
            }
            else
            {
                if (isNegative) dblAmt *= -1;
                return BillRound(dblAmt);
            }
        }

        // Round halfway
        private static long DoubleToPennies(double dblAmt)
        {
            long lValue;

            Boolean isNegative;
            isNegative = (dblAmt < 0);
            if (isNegative) dblAmt *= -1;

            if (dblAmt < 2140000.0)
            {
                lValue = (long)(dblAmt * 1000.0);
                lValue += 5L;
                lValue /= 10L;
                if (isNegative) lValue *= -1;

            }
            else
            {
                lValue = isNegative ? -214000000 : 214000000;
            }
            return lValue;
        }

        /// <summary>
        /// Matches a field name ending in 'M' whose preceding characters read as a number from 1 to
        /// 999, e.g. '45M'; '0M' and '1000M' do not match. fieldName must be non-empty, because its
        /// last character is read. ProcessReturn uses this test to leave such fields out of
        /// RecordCount.
        /// </summary>
        private static bool IsPriorYearAmountField(string fieldName)
        {
            bool result = false;
            int len = fieldName.Length;
            var allButLast = new char[len];
            if (fieldName[len - 1] == 'M')
            {
                fieldName.CopyTo(0, allButLast, 0, len - 1);
                uint num;
                result = UInt32.TryParse(new string(allButLast), out num) && num > 0 && num <= MAX_FIELD_BOX_NUMBER;
            }
            return result;
        }

        /// <summary>
        /// Catalog-record form of the federal test: federal type, not a state add-on, not a
        /// mini/midi/maxi add-on while tryMmm is set, and not If3520AOrCorp handling.
        /// </summary>
        private bool IsFederalForm(PricingCatalogRecord rec, bool tryMmm)
        {
            if (rec == null) return false;
            if (rec.FormType == PricingCatalogFormType.Federal && rec.AddOnItem != PriceCatelogAddOnItem.StateAddon)
            {
                if (!tryMmm || rec.AddOnItem != PriceCatelogAddOnItem.MiniMidiMaxi)
                {
                    if (rec.SpecialHandling != PriceCatelogSpecialHandling.If3520AOrCorp)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A record counts as federal when it has no bill type, is not add-on A, is not add-on T
        /// while tryMmm is set, and has no special handling X.
        /// </summary>
        private bool IsFederalForm(BigTableData rec, bool tryMmm)
        {
            if (string.IsNullOrEmpty(rec.BillFormType) && rec.AddOnOption != "A")
            {
                if (!tryMmm || rec.AddOnOption != "T")
                {
                    if (rec.SpecialHandling != "X")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Picks the pricing variant from 1 to 4. A K-1 schedule or stock count above 1 gives 4,
        /// and a count above 0 gives 2. Return type 4 then sets 3. The record loop and the state
        /// count can raise the result further.
        /// </summary>
        private short GetMiniMidiMaxi()
        {
            short result = 1;
            if (DTXSchedEK1 > 1 || MMMStockChk > 1)
            {
                result = 4;
            }
            else if (DTXSchedEK1 > 0 || MMMStockChk > 0)
            {
                result = 2;
            }
            // Return type 4 sets 3 regardless of the K-1 and stock checks above; the record loop
            // can still raise it to 4.
            if (!String.IsNullOrEmpty(ReturnType) && ReturnType[0] == '4')
            {
                result = 3;
            }
            // A record with package B lifts 1 to 2, and a record with an empty package that is not
            // an A or T add-on lifts the result to 4. A federal record with Quantity above 1, no
            // special handling 1, not an A, T or B add-on, and numbered below 60000 also forces 4.
            foreach (var form in PricingRecords)
            {
                if (form.Package == "B" && result < 2)
                {
                    result = 2;
                }
                else if (String.IsNullOrEmpty(form.Package) && form.AddOnOption != "A" && form.AddOnOption != "T" && result < 4)
                {
                    result = 4;
                }

                if (form.Quantity > 1 && form.SpecialHandling != "1"
                    && String.IsNullOrEmpty(form.BillFormType) && form.AddOnOption != "A" && form.AddOnOption != "T" && form.AddOnOption != "B"
                    && form.FormNumber < FORMNUMBERINPUTLIST)
                {
                    result = 4;
                }
            }
            // Several states force 4 unless multistate combination is set, in which case only 1 is
            // lifted to 2.
            if (NumberOfStates > 1)
            {
                if (MultiStateCombo > 0)
                {
                    if (result == 1) result = 2;
                }
                else
                {
                    result = 4;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the tail from startIdx, or an empty string for null, empty or out-of-range
        /// input, instead of throwing.
        /// </summary>
        private string GetSubstring(string src, int startIdx)
        {
            if (string.IsNullOrEmpty(src)) return string.Empty;
            if (startIdx < 0 || startIdx >= src.Length) return string.Empty;
            return src.Substring(startIdx);
        }

        /// <summary>
        /// Clamps instead of throwing: a length past the end returns the rest of the string. A
        /// startIdx at or beyond length also yields an empty string; e.g. (src, 40, 32) gives
        /// empty.
        /// </summary>
        private string GetSubstring(string src, int startIdx, int length)
        {
            if (string.IsNullOrEmpty(src)) return string.Empty;
            if (startIdx < 0 || length <= 0) return string.Empty;
            if (startIdx >= src.Length || startIdx >= length) return string.Empty;
            if (length > src.Length - startIdx) return src.Substring(startIdx);
            return src.Substring(startIdx, length);
        }

        /// <summary>
        /// Replaces each ' 0.00 ' with six spaces, so the blank unit-price column keeps the line
        /// width. Null or empty input gives an empty string.
        /// </summary>
        private string RemoveZeroPricePerUnit(string src)
        {
            if (string.IsNullOrEmpty(src) || src.Length < 1) return string.Empty;
            return src.Replace(" 0.00 ", "      ");
        }

        /// <summary>
        /// Comparison for sorting billing records. Form number 0 sorts last; numbers of 60000 or
        /// more sort first, in ascending order. Records with no bill type precede those with one.
        /// State and city types are ordered by prefix length, and the rest by a digit-aware
        /// comparison of names.
        /// </summary>
        public static Int32 BillSortForms(BigTableData x, BigTableData y)
        {
            if (x == null || y == null) return 0;
            if (x.FormNumber == y.FormNumber) return 0;
            if (x.FormNumber == 0)
            {
                if (y.FormNumber == 0) return 0;
                return 1;
            }
            if (y.FormNumber == 0)
            {
                return -1;
            }
            if (x.FormNumber >= FORMNUMBERINPUTLIST)
            {
                if (y.FormNumber < FORMNUMBERINPUTLIST) return -1;
                if (x.FormNumber < y.FormNumber) return -1;
                if (y.FormNumber < x.FormNumber) return 1;
                return 0;
            }
            if (y.FormNumber >= FORMNUMBERINPUTLIST) return 1;
            if (string.IsNullOrEmpty(x.BillFormType))
            {
                if (!string.IsNullOrEmpty(y.BillFormType)) return -1;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(y.BillFormType)) return 1;
            }

            if (x.BillFormType == "S" || x.BillFormType == "E" || x.BillFormType == "F" || x.BillFormType == "C" || x.BillFormType == "D")
            {
                if (y.BillFormType == "S" || y.BillFormType == "E" || y.BillFormType == "F" || y.BillFormType == "C" || y.BillFormType == "D")
                {
                    // xIndex is the position of the first space, or 3 when the fourth character is
                    // '-'. A name with a two-character prefix sorts before one with a three- or
                    // five-character prefix; e.g. 'AB 100' comes before 'ABC-200'. When two names
                    // share the same two-character prefix, bill type S comes first.
                    int xIndex = x.ShortFormName.IndexOf(' ');
                    int yIndex = y.ShortFormName.IndexOf(' ');
                    if (x.ShortFormName.Length > 3 && x.ShortFormName[3] == '-') xIndex = 3;
                    if (y.ShortFormName.Length > 3 && y.ShortFormName[3] == '-') yIndex = 3;
                    if (xIndex == 2 && yIndex == 3) return -1;
                    if (xIndex == 3 && yIndex == 2) return 1;
                    if (xIndex == 2 && yIndex == 2)
                    {
                        if (string.Compare(x.ShortFormName, 0, y.ShortFormName, 0, 2, true) == 0)
                        {
                            if (x.BillFormType == "S")
                            {
                                if (y.BillFormType != "S") return -1;
                            }
                            else
                            {
                                if (y.BillFormType == "S") return 1;
                            }
                        }
                    }

                    if (xIndex == 2 && yIndex == 5) return -1;
                    if (xIndex == 5 && yIndex == 2) return 1;
                }
            }

            // Both names are padded to 25 characters. Digits and hyphens are kept only where both
            // names have one at the same position; elsewhere a digit or hyphen becomes Z, so
            // letters sort before numbers. E.g. '1040' and 'W-2' become 'Z04Z' and 'W-2 ', putting
            // W-2 first. The final String.Compare is culture-sensitive.
            string xFormatted = x.ShortFormName.PadRight(FORMNAMESIZE);
            string yFormatted = y.ShortFormName.PadRight(FORMNAMESIZE);
            string xReplaced = String.Empty;
            string yReplaced = String.Empty;
            for (int i = 0; i < FORMNAMESIZE; i++)
            {
                if ((xFormatted[i] >= '0' && xFormatted[i] <= '9') || xFormatted[i] == '-')
                {
                    if ((yFormatted[i] >= '0' && yFormatted[i] <= '9') || yFormatted[i] == '-')
                    {
                        xReplaced += xFormatted[i];
                        yReplaced += yFormatted[i];
                        continue;
                    }
                }

                if ((xFormatted[i] >= '0' && xFormatted[i] <= '9') || xFormatted[i] == '-')
                {
                    xReplaced += "Z";
                }
                else
                {
                    xReplaced += xFormatted[i];
                }

                if ((yFormatted[i] >= '0' && yFormatted[i] <= '9') || yFormatted[i] == '-')
                {
                    yReplaced += "Z";
                }
                else
                {
                    yReplaced += yFormatted[i];
                }
            }

            return String.Compare(xReplaced, 0, yReplaced, 0, FORMNAMESIZE);
        }

        /// <summary>
        /// Determine whether the Send field will be shown by checking the CDS then check if need update the invoice amount
        /// </summary>
        /// <param name="taxReturn">Tax return</param>
        /// <returns>Whether the Send field will be shown</returns>
        public static bool IsSendInvoiceAmountEnabled(IReturn taxReturn)
        {
            // taxReturn itself must be non-null. The result is true only when each link down to
            // the config is present, the flag equals exactly "T", and NeedInvoiceCalc is set.
            return (taxReturn.CDSData != null &&
                    taxReturn.CDSData.TaxPreparerInfo != null &&
                    taxReturn.CDSData.TaxPreparerInfo.PracticeInvoiceAmount != null &&
                    taxReturn.CDSData.TaxPreparerInfo.PracticeInvoiceAmount.Config != null &&
                    taxReturn.CDSData.TaxPreparerInfo.PracticeInvoiceAmount.Config.IsSendInvoiceAmountEnabled == "T" &&
                    taxReturn.CDSData.TaxPreparerInfo.PracticeInvoiceAmount.NeedInvoiceCalc);
        }
    }
}
