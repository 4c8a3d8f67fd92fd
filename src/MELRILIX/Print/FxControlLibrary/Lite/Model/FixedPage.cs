using System.Collections.Generic;
using System.IO;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;

namespace MELRILIX.Print.FxControlLibrary.Lite.Model
{
    /// <summary>
    /// One page. Children hold the elements of the page's layout; processing by a writer turns
    /// them into ProcessedElements (bound text, static shapes, print canvas), which is what the
    /// writers draw. Images are drawn beneath the elements.
    /// </summary>
    public class FixedPage : Element
    {
        public FixedPage()
        {
            Fonts = new Dictionary<string, string>();
            Images = new List<Image>();
            DrawingImages = new Dictionary<string, Stream>();
        }

        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary>Name shown for the page in outlines, when it differs from the document's.</summary>
        public string LongMenuName { get; set; }

        /// <summary>Font families used by the page, with the location they come from (may be empty).</summary>
        public Dictionary<string, string> Fonts { get; set; }

        public List<Image> Images { get; set; }

        /// <summary>Image bytes by name, for images that are not files.</summary>
        public Dictionary<string, Stream> DrawingImages { get; set; }

        /// <summary>The elements to draw; null until the page has been processed.</summary>
        public List<Element> ProcessedElements { get; set; }

        public override void Dispose()
        {
            base.Dispose();
            Children.Clear();
            if (ProcessedElements != null)
            {
                ProcessedElements.Clear();
            }
            if (Images != null)
            {
                Images.Clear();
            }
        }
    }
}
