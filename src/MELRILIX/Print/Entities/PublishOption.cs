namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// Where the printed files are published: the systems the user chose (and validation let
    /// through). Kept in the work item's state under "SendFileToPublisher".
    /// </summary>
    public class PublishOption
    {
        public bool IsPublishToDocument { get; set; }

        public bool IsPublishToEngagement { get; set; }

        public bool IsPublishToPortal { get; set; }
    }
}
