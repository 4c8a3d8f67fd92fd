using MELRILIX.Print.FxControlLibrary.Lite.Shared;

namespace MELRILIX.Print.FxControlLibrary.Lite.IO
{
    public static class PrintSerializeHelper
    {
        /// <summary>
        /// A deep copy of a page or document made through the lite file format, so the copy can be
        /// changed without touching the original (for example a shared laser mask page).
        /// </summary>
        public static T DeepClone<T>(T element) where T : Element
        {
            return LiteModelSerializer.Clone(element);
        }
    }
}
