// Stands in for the product's tax engine: form metadata (XAML layouts and laser masks) served from a folder of the sample data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    /// <summary>
    /// Every kind of metadata is a file of the folder, found by name regardless of case (the
    /// module asks for "SPL_000481.XAML" and "1040.xaml" alike).
    /// </summary>
    public class FolderFormMetaAccess : IFormMetaAccess
    {
        private readonly string _folder;

        public FolderFormMetaAccess(string folder)
        {
            _folder = folder;
        }

        public Stream GetMeta(string name, FormMetaTypeEnum metaType)
        {
            string path = Find(name);
            if (path == null)
            {
                throw new FileNotFoundException("No form metadata " + name + " (" + metaType + ") in " + _folder, name);
            }

            return File.OpenRead(path);
        }

        public List<string> DownloadMeta(List<string> names, FormMetaTypeEnum metaType)
        {
            return names.Where(n => Find(n) == null).ToList();
        }

        private string Find(string name)
        {
            if (!Directory.Exists(_folder))
            {
                return null;
            }

            return Directory.GetFiles(_folder).FirstOrDefault(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
