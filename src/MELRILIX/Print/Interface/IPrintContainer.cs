using MELRILIX.Print.Entities;

namespace MELRILIX.Print.Interface
{
    /// <summary>Hands out the print destination registered for a supported output.</summary>
    public interface IPrintContainer
    {
        IPrintDestination GetPrintDestination(SupportedPrintDestination printDestination);
    }
}
