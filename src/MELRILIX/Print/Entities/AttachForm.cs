namespace MELRILIX.Print.Entities
{
    /// <summary>The form occurrence a data-entry form is attached to.</summary>
    public class AttachForm
    {
        public string Name { get; set; }

        public uint Occurrence { get; set; }
    }
}
