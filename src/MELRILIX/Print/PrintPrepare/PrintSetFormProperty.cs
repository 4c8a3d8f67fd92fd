namespace MELRILIX.Print.PrintPrepare
{
    /// <summary>
    /// How a custom print set treats a form, as the report shows it (e.g. "Print").
    /// </summary>
    public class PrintSetFormProperty
    {
        public string Description { get; set; }
    }
}
