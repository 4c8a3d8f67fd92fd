/*
 * Gives the memo bill, invoice and statement named access to the billing form's invoice fields.
 * Each property except ClientStatementOption calls BillingFormData.GetFieldValue whenever it is
 * read, so it always shows the form's current values. Amount properties turn the text into a
 * number and give 0 when it is blank or cannot be read. Each of the ten add-on items uses three
 * fields in a row, and AddOnField works out where they are.
 */
using System.Globalization;
using System.Linq;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// The invoice options of the billing form, read from its fields: the statement option (field
    /// 62, which the memo bill reads as "summary or detail"), the computer charge override (28),
    /// the invoice date (35), the preparation fee (46), the amount paid (47), the custom letterhead
    /// (75) and border (94) flags, the include-in-client-fee flag (98), the form line (99, 100),
    /// the adjustment (101, 102) and ten add-on items from field 140 on (description, amount, and
    /// "X" for an add-on form, else an adjustment).
    /// </summary>
    public class BillFormInvoiceOptions
    {
        /// <summary>
        /// The ten add-on items use fields 140 through 169: item 10's flag is 140 + 9 * 3 + 2 =
        /// 169.
        /// </summary>
        private const int FirstAddOnField = 140;

        private readonly BillingFormData _form;

        public BillFormInvoiceOptions(BillingFormData form)
        {
            _form = form;
            // BillingFormData stores its field values before it builds this object, so the field
            // can be read here. From then on this is a settable copy, so later changes to field 62
            // do not show up, and a caller may set a different option.
            ClientStatementOption = form.GetFieldValue(62);
        }

        /// <summary>Chooses the document: "D", 1, 3, 4, 6, 8 an invoice; 2, 7, "S" a statement; 5 the fee only.</summary>
        public string ClientStatementOption { get; set; }

        /// <summary>
        /// Read on every access rather than cached, so it follows the form's current field 28.
        /// </summary>
        public double ComputerCharge { get { return Amount(28); } }

        public string SupressClientInvoiceDate { get { return _form.GetFieldValue(35); } }

        public double TaxPrepareationFee { get { return Amount(46); } }

        public double TaxPayerPrePaid { get { return Amount(47); } }

        public string SuppressCustomLetterHead { get { return _form.GetFieldValue(75); } }

        public string PrintInvoiceWithBorder { get { return _form.GetFieldValue(94); } }

        public string IncludeInClientFee { get { return _form.GetFieldValue(98); } }

        public string FormDesc { get { return _form.GetFieldValue(99); } }

        public double FormAmount { get { return Amount(100); } }

        public string AdjustmentDesc { get { return _form.GetFieldValue(101); } }

        public double AdjustmentAmount { get { return Amount(102); } }

        public bool HasAddOnItems
        {
            // Only each item's description field counts here (140, 143, up to 167). An item that
            // has an amount or flag but no description does not make this true.
            get { return Enumerable.Range(0, 10).Any(item => !string.IsNullOrEmpty(_form.GetFieldValue(FirstAddOnField + item * 3))); }
        }

        public string AddOnDesc1 { get { return _form.GetFieldValue(AddOnField(1, 0)); } }
        public string AddOnDesc2 { get { return _form.GetFieldValue(AddOnField(2, 0)); } }
        public string AddOnDesc3 { get { return _form.GetFieldValue(AddOnField(3, 0)); } }
        public string AddOnDesc4 { get { return _form.GetFieldValue(AddOnField(4, 0)); } }
        public string AddOnDesc5 { get { return _form.GetFieldValue(AddOnField(5, 0)); } }
        public string AddOnDesc6 { get { return _form.GetFieldValue(AddOnField(6, 0)); } }
        public string AddOnDesc7 { get { return _form.GetFieldValue(AddOnField(7, 0)); } }
        public string AddOnDesc8 { get { return _form.GetFieldValue(AddOnField(8, 0)); } }
        public string AddOnDesc9 { get { return _form.GetFieldValue(AddOnField(9, 0)); } }
        public string AddOnDesc10 { get { return _form.GetFieldValue(AddOnField(10, 0)); } }

        public double AddOnAmt1 { get { return Amount(AddOnField(1, 1)); } }
        public double AddOnAmt2 { get { return Amount(AddOnField(2, 1)); } }
        public double AddOnAmt3 { get { return Amount(AddOnField(3, 1)); } }
        public double AddOnAmt4 { get { return Amount(AddOnField(4, 1)); } }
        public double AddOnAmt5 { get { return Amount(AddOnField(5, 1)); } }
        public double AddOnAmt6 { get { return Amount(AddOnField(6, 1)); } }
        public double AddOnAmt7 { get { return Amount(AddOnField(7, 1)); } }
        public double AddOnAmt8 { get { return Amount(AddOnField(8, 1)); } }
        public double AddOnAmt9 { get { return Amount(AddOnField(9, 1)); } }
        public double AddOnAmt10 { get { return Amount(AddOnField(10, 1)); } }

        public string AddOnFormFlag1 { get { return _form.GetFieldValue(AddOnField(1, 2)); } }
        public string AddOnFormFlag2 { get { return _form.GetFieldValue(AddOnField(2, 2)); } }
        public string AddOnFormFlag3 { get { return _form.GetFieldValue(AddOnField(3, 2)); } }
        public string AddOnFormFlag4 { get { return _form.GetFieldValue(AddOnField(4, 2)); } }
        public string AddOnFormFlag5 { get { return _form.GetFieldValue(AddOnField(5, 2)); } }
        public string AddOnFormFlag6 { get { return _form.GetFieldValue(AddOnField(6, 2)); } }
        public string AddOnFormFlag7 { get { return _form.GetFieldValue(AddOnField(7, 2)); } }
        public string AddOnFormFlag8 { get { return _form.GetFieldValue(AddOnField(8, 2)); } }
        public string AddOnFormFlag9 { get { return _form.GetFieldValue(AddOnField(9, 2)); } }
        public string AddOnFormFlag10 { get { return _form.GetFieldValue(AddOnField(10, 2)); } }

        /// <summary>
        /// Item is 1 to 10 and part is 0 for the description, 1 for the amount and 2 for the add-on
        /// form flag. For example, item 3, part 1 gives 140 + 2 * 3 + 1 = 147. Nothing checks the
        /// range, so item 11 would reach into field 170.
        /// </summary>
        private static int AddOnField(int item, int part)
        {
            return FirstAddOnField + (item - 1) * 3 + part;
        }

        private double Amount(int field)
        {
            double amount;
            // With NumberStyles.Any and the invariant culture, "1,250.50" reads as 1250.5 and
            // "(25)" as -25. A blank or unreadable value gives 0, so a missing amount looks the
            // same as an amount of zero.
            return double.TryParse(_form.GetFieldValue(field), NumberStyles.Any, CultureInfo.InvariantCulture, out amount) ? amount : 0;
        }
    }
}
