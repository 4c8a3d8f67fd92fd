// Stands in for the product's tax UI: reads parts of the open return's file package.
using System.IO;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Tax.UI.Return.Package
{
    public static class PackageManager
    {
        /// <summary>A stream over the stored part; null when the return file has no such part.</summary>
        public static Stream Read(IReturn taxReturn, string partPath)
        {
            return taxReturn.ReturnFile == null ? null : taxReturn.ReturnFile.ReadPart(partPath);
        }
    }
}
