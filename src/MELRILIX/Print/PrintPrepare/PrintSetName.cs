namespace MELRILIX.Print.PrintPrepare
{
    /// <summary>
    /// A custom print set, named by the user, whose forms the print-set report lists.
    /// </summary>
    public class PrintSetName
    {
        public string Name { get; set; }
    }
}
