using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// What printing from lite files needs of a return when the return itself is not loaded: its
    /// tax system (for form layouts), the control-line setting and the footer control line.
    /// </summary>
    public class LiteFileReturnInfo
    {
        public ITaxSystem TaxSystem { get; set; }

        public string FooterLine { get; set; }

        public double _prtCTLLines { get; set; }
    }
}
