namespace MELRILIX.Print.Entities
{
    /// <summary>Which identifiers masked text hides.</summary>
    public class MaskingOptions
    {
        /// <summary>Social security numbers (and ITINs), shown as "XXX-XX-1234".</summary>
        public bool MaskSSN { get; set; }

        /// <summary>Employer identification numbers, shown as "XX-XXX1234".</summary>
        public bool MaskEIN { get; set; }
    }
}
