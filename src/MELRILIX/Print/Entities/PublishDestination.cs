namespace MELRILIX.Print.Entities
{
    /// <summary>The systems printed files are published to; each has its own queue of files.</summary>
    public enum PublishDestination
    {
        Engagement,
        Document,
        Portal
    }
}
