// Stands in for the product's tax engine: the print runtime's access to the streams stored in a return file.
using System.IO;

namespace MELRILIX.Tax.Library.Shared
{
    public static class PrintRuntimeListener
    {
        /// <summary>The stream stored at <paramref name="path"/>, or null when there is none.</summary>
        public static Stream ReadStream(ReturnFile returnFile, string path)
        {
            return returnFile.ReadPart(path);
        }

        /// <summary>Stores the rest of <paramref name="stream"/> at <paramref name="path"/>, replacing what was there.</summary>
        public static void WriteStream(ReturnFile returnFile, MemoryStream stream, string path)
        {
            returnFile.WritePart(path, stream);
        }
    }
}
