namespace MELRILIX.Print.Entities
{
    /// <summary>The print operation a saved printer setup belongs to.</summary>
    public enum PrinterSetupType
    {
        Print,
        PrintObject,
        Correspondence
    }
}
