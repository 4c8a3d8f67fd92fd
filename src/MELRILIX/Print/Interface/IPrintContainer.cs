namespace MELRILIX.Print.Interface
{
    /// <summary>The container of the print destinations registered for the supported outputs.</summary>
    public interface IPrintContainer
    {
    }
}
