// Stands in for the product's tax UI: the tick-mark manager service a container injects into the reports that ask for it.
namespace MELRILIX.Tax.UI.Shared.Annotate
{
    public interface ITickMarkManager
    {
    }
}
