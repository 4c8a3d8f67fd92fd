namespace MELRILIX.Print.Entities
{
    /// <summary>How a practice print is printed. PracticeValidation names it in an alias only; no file uses a value of it.</summary>
    public enum PrintMethod
    {
    }
}
