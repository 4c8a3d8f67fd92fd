// Placeholder for the Lite page model (area D): only the shape the tax-engine stand-in needs to build statement pages.
using MELRILIX.Print.FxControlLibrary.Lite.Shared;

namespace MELRILIX.Print.FxControlLibrary.Lite.Model
{
    public class TextBlock : Element
    {
        public string Text { get; set; }

        public double Left { get; set; }

        public double Top { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double CustomFontSize { get; set; }

        public string FontType { get; set; }
    }
}
