namespace MELRILIX.Print.FxControlLibrary.Lite.Model
{
    /// <summary>Encoding of an image's bytes.</summary>
    public enum ImageType
    {
        PNG,
        JPEG,
        BMP
    }
}
