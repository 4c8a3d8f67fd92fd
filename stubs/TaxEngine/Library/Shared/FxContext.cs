// Stands in for the product's tax engine: the library context a host gives the tax engine, and its interview engine.
namespace MELRILIX.Tax.Library.Shared
{
    public interface IFxLibraryContext
    {
    }

    public interface IInterviewEngine
    {
    }
}
