using System.Drawing;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;

namespace MELRILIX.Print.FxControlLibrary.Lite.Model
{
    /// <summary>
    /// A filled and/or outlined rectangle. Lines of the layout are read as thin filled rectangles.
    /// An empty colour draws nothing.
    /// </summary>
    public class Rectangle : ShapeElement
    {
        public Color FillColor { get; set; }

        public Color StrokeColor { get; set; }

        public double StrokeThickness { get; set; }
    }
}
