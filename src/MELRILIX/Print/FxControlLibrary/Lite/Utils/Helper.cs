using System;
using System.IO;

namespace MELRILIX.Print.FxControlLibrary.Lite.Utils
{
    public static class Helper
    {
        /// <summary>
        /// A new, unused file name in the user's temp folder with the given extension (".xps" or
        /// "xps"). The file is not created.
        /// </summary>
        public static string GetTempFileName(string extension)
        {
            string name = Guid.NewGuid().ToString("N");
            return Path.Combine(Path.GetTempPath(), Path.ChangeExtension(name, extension));
        }
    }
}
