// Stands in for the product's tax engine: the identity of a return (the type of IReturn.ReturnInfo).
namespace MELRILIX.Tax.Library.Shared
{
    public interface IReturnInfo
    {
        ITaxSystemInfo TaxSystemInfo { get; }

        string GetClientID();

        string GetReturnID();
    }
}
