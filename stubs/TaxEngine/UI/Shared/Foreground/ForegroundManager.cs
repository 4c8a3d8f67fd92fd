// Stands in for the product's tax UI: the foreground manager of a library context (nothing runs in the foreground while printing).
namespace MELRILIX.Tax.UI.Shared.Foreground
{
    public interface IForegroundManager
    {
    }

    public class ForegroundManager : IForegroundManager
    {
    }
}
