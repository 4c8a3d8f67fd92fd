// Placeholder (area D, deleted at merge): the Lite page-model element the print cache holds.
namespace MELRILIX.Print.FxControlLibrary.Lite.Shared
{
    public class Element
    {
        public string Name { get; set; }
    }
}
