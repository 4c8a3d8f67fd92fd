// Placeholder for the Lite page model (area D): only the shape the tax-engine stand-in needs to build statement pages.
using MELRILIX.Print.FxControlLibrary.Lite.Shared;

namespace MELRILIX.Print.FxControlLibrary.Lite.Model
{
    public class FixedPage : Element
    {
        public double Width { get; set; }

        public double Height { get; set; }
    }
}
