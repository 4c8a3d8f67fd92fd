using System.Collections.Generic;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// The return's billing form (the customer master, form 7): its field values by field index, as
    /// the memo bill reads them, and the same fields by name for the invoice and statement.
    /// </summary>
    public class BillingFormData
    {
        private readonly Dictionary<int, string> _fieldValues;

        public BillingFormData(Dictionary<int, string> fieldValues)
        {
            _fieldValues = fieldValues;
            BillFormInvoiceOptions = new BillFormInvoiceOptions(this);
            TaxPayersAddress = new TaxPayersAddress(this);
        }

        public BillFormInvoiceOptions BillFormInvoiceOptions { get; private set; }

        public TaxPayersAddress TaxPayersAddress { get; private set; }

        /// <summary>The field's value; empty when the form has no such field or it is blank.</summary>
        public string GetFieldValue(int fieldIndex)
        {
            string value;
            return _fieldValues.TryGetValue(fieldIndex, out value) && value != null ? value : string.Empty;
        }
    }
}
