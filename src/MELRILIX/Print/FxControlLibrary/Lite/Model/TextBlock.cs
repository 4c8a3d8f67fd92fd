using MELRILIX.Print.FxControlLibrary.Lite.Shared;

namespace MELRILIX.Print.FxControlLibrary.Lite.Model
{
    /// <summary>
    /// A text block of a page. A text block whose name is "f" followed by a field number (for
    /// example "f12") is a field: the writers fill it with that field's value.
    /// </summary>
    public class TextBlock : TextBlockBase
    {
        /// <summary>"Left" (or empty), "Center" or "Right" within Width.</summary>
        public string HorizontalAlignment { get; set; }

        /// <summary>True for a field that carries a tick mark in the return; documents that apply tick marks print one beside it.</summary>
        public bool TickMark { get; set; }
    }
}
