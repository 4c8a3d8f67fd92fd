namespace MELRILIX.Print.Entities
{
    /// <summary>A printed file queued for publishing: where the user's copy was written and its document type.</summary>
    public class PrintPublish
    {
        /// <summary>The user's output file; its publishing copy has the same name in the publishing temp folder.</summary>
        public string FilePathName { get; set; }

        /// <summary>The copy type name the file was printed as (e.g. "Accountant"), part of the published document name.</summary>
        public string DocumentType { get; set; }
    }
}
