namespace MELRILIX.Print.Entities
{
    /// <summary>A group entry of a practice print. PracticeValidation names it in an alias only; no file uses a member of it.</summary>
    public class GroupEntry
    {
    }
}
