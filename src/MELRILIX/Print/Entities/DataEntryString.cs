namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// One entered box of a data-entry form, as printed: its value, and the value with SSNs and
    /// EINs masked (empty when nothing was masked).
    /// </summary>
    public class DataEntryString
    {
        public DataEntryString()
        {
            BoxValue = string.Empty;
            MaskedBoxValue = string.Empty;
        }

        public string BoxValue { get; set; }

        public string MaskedBoxValue { get; set; }
    }
}
