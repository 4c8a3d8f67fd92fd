namespace MELRILIX.Print.Entities
{
    /// <summary>An option of the print dialog: whether it can be chosen and whether it is chosen.</summary>
    public class PrintSettingOption
    {
        public bool IsOptionEnabled { get; set; }

        public bool IsOptionSelected { get; set; }
    }
}
