// Stand-in for the tax service entities: a practice's return configuration set, with its stationery options.
namespace MELRILIX.Pfx.Tax.Entities
{
    public class TaxReturnConfigurationMaster
    {
        public TaxStationeryOptions StationeryOptions { get; set; }
    }

    /// <summary>The practice's letterhead: header, side margin and footer images and when they print.</summary>
    public class TaxStationeryOptions
    {
        public bool IsuseCCHletterhead { get; set; }

        public bool Isuseletterheadonallpages { get; set; }

        public byte[] StationeryHeader { get; set; }

        public string HeaderFileType { get; set; }

        public byte[] StationerySidemargin { get; set; }

        public string SideMarginFileType { get; set; }

        public byte[] StationeryFooter { get; set; }

        public string FooterFileType { get; set; }
    }
}
