// Stands in for the product's tax engine: a package of GSet (per-unit print set) overrides applied while printing.
namespace MELRILIX.Tax.Library.Shared
{
    public class GSetPackage
    {
    }
}
