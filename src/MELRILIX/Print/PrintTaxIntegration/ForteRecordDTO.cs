namespace MELRILIX.Print.PrintTaxIntegration
{
    /// <summary>
    /// One print form ("Forte") record of the print offset data: the form that prints and the
    /// names it prints under.
    /// </summary>
    public class ForteRecordDTO
    {
        /// <summary>The alias name of the form that prints.</summary>
        public string OutputFormName { get; set; }

        public string MenuName { get; set; }

        public string LongMenuName { get; set; }

        public string UnitCode { get; set; }
    }
}
