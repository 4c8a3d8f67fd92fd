/*
 * Wraps one billing form and exposes seven address lines as read-only properties, each read from
 * the form at the moment the property is accessed.
 */
namespace MELRILIX.Print.Entities
{
    /// <summary>The client's name and address lines on the billing form (fields 170 to 176).</summary>
    public class TaxPayersAddress
    {
        private const int FirstLineField = 170;

        private readonly BillingFormData _form;

        public TaxPayersAddress(BillingFormData form)
        {
            _form = form;
        }

        public string Addr1 { get { return Line(1); } }

        public string Addr2 { get { return Line(2); } }

        public string Addr3 { get { return Line(3); } }

        public string Addr4 { get { return Line(4); } }

        public string Addr5 { get { return Line(5); } }

        public string Addr6 { get { return Line(6); } }

        public string Addr7 { get { return Line(7); } }

        private string Line(int number)
        {
            // Line n maps to field 170 + n - 1, so Addr1 reads field 170 and Addr7 reads field
            // 176. Nothing is cached, so each access asks the form again.
            return _form.GetFieldValue(FirstLineField + number - 1);
        }
    }
}
