namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// A form that a release of the tax system deleted: one line of the deleted-forms report.
    /// </summary>
    public class DeletedForms
    {
        public string DeletedFromRelease { get; set; }

        public string TaxAuthority { get; set; }

        public string Form { get; set; }
    }
}
