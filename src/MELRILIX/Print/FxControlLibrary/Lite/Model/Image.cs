using MELRILIX.Print.FxControlLibrary.Lite.Shared;

namespace MELRILIX.Print.FxControlLibrary.Lite.Model
{
    /// <summary>
    /// An image placed on a page. ImageFileName names the bytes: a key of the page's
    /// DrawingImages, a key of the LFO cache, or a file.
    /// </summary>
    public class Image : ShapeElement
    {
        public string ImageFileName { get; set; }

        public ImageType ImageType { get; set; }
    }
}
