using System.Collections.Concurrent;
using System.IO;
using MELRILIX.Print.FxControlLibrary.Lite.Utils;
using PdfSharp.Fonts;

namespace MELRILIX.Print.FxControlLibrary.Lite.IO
{
    /// <summary>
    /// PDFsharp font resolver over the system font folders (see FontFileLocator), so PDFsharp finds
    /// fonts on Windows and Linux alike. The face name is the font file's path.
    /// </summary>
    public class LiteFontResolver : IFontResolver
    {
        private static readonly object _sync = new object();
        private readonly ConcurrentDictionary<string, byte[]> m_fonts = new ConcurrentDictionary<string, byte[]>();

        /// <summary>Makes this the PDFsharp font resolver, unless one is set already.</summary>
        public static void EnsureRegistered()
        {
            lock (_sync)
            {
                if (GlobalFontSettings.FontResolver == null)
                {
                    GlobalFontSettings.FontResolver = new LiteFontResolver();
                }
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            bool boldFace = bold;
            string path = FontFileLocator.Find(familyName, ref boldFace);
            return new FontResolverInfo(path, bold && !boldFace, italic);
        }

        public byte[] GetFont(string faceName)
        {
            return m_fonts.GetOrAdd(faceName, File.ReadAllBytes);
        }
    }
}
