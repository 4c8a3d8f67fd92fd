namespace MELRILIX.Print.PrintPrepare
{
    /// <summary>
    /// One page of a laser form's layout: its page name and, for estimate vouchers, the voucher it
    /// prints.
    /// </summary>
    public class LaserPage
    {
        public string Name { get; set; }

        public string Voucher { get; set; }
    }
}
