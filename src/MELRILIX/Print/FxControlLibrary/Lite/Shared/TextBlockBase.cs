using System.Drawing;

namespace MELRILIX.Print.FxControlLibrary.Lite.Shared
{
    /// <summary>
    /// A text element. MaskedText, when set, is printed instead of Text on masked output.
    /// CustomFontSize is in device-independent units (a WPF FontSize); 0 means the default size.
    /// </summary>
    public class TextBlockBase : ShapeElement
    {
        public string Text { get; set; }

        public string MaskedText { get; set; }

        public string FontType { get; set; }

        public double CustomFontSize { get; set; }

        /// <summary>"Bold" prints the text in the bold face of its font.</summary>
        public string FontWeight { get; set; }

        /// <summary>Text colour; an empty colour prints black.</summary>
        public Color Foreground { get; set; }
    }
}
