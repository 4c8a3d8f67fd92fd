namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// One transmittal text block of the print offset data: its layout (margins, line skips, the
    /// header/footer and page flags), the laser mask it prints on and its data bytes, which
    /// DocumentBase.DecodeDiagText turns into lines.
    /// </summary>
    public class TransDataDTO
    {
        public int BlockIndex { get; set; }

        public int LeftMargin { get; set; }

        public int RightMargin { get; set; }

        public int TopMargin { get; set; }

        public int BottomMargin { get; set; }

        public int nSkipBefore { get; set; }

        public int nSkipAfter { get; set; }

        public bool fNewPage { get; set; }

        public bool fHeader { get; set; }

        public bool fMustFit { get; set; }

        public bool fAllCaps { get; set; }

        public bool fAttachPrev { get; set; }

        public bool fAttachNext { get; set; }

        public bool fHFFirst { get; set; }

        public bool fHFLast { get; set; }

        public bool fHFAll { get; set; }

        public bool fHFSkip { get; set; }

        /// <summary>The laser mask's image name ("ABC" prints on SPL_ABC.XAML); empty for none.</summary>
        public string LaserImg { get; set; }

        public byte[] data { get; set; }

        public int DataLength { get; set; }
    }
}
