// Placeholder for the print data model (area B): the tax-engine stand-in only names the type.
namespace MELRILIX.Print.Entities
{
    public interface IPrintForm
    {
    }
}
