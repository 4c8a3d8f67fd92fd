using MELRILIX.Print.FxControlLibrary.Lite.Shared;

namespace MELRILIX.Print.FxControlLibrary.Lite.IO
{
    /// <summary>Reads a Lite element tree from some source.</summary>
    public interface IElementReader
    {
        Element Read();
    }
}
