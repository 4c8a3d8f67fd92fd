// Stands in for the product's tax engine: the return file with its named parts, kept in memory.
using System;
using System.Collections.Generic;
using System.IO;

namespace MELRILIX.Tax.Library.Shared
{
    public class ReturnFile
    {
        private readonly Dictionary<string, byte[]> _parts = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public ReturnFile(bool isSpecialReturn)
        {
            RetrunFileInfo = new ReturnFileInfo { IsSpecialReturn = isSpecialReturn };
        }

        public ReturnFileInfo RetrunFileInfo { get; private set; }

        public bool PartExists(string path)
        {
            return _parts.ContainsKey(path);
        }

        /// <summary>A fresh stream over the stored part, or null when there is none.</summary>
        public Stream ReadPart(string path)
        {
            byte[] content;
            return _parts.TryGetValue(path, out content) ? new MemoryStream(content, false) : null;
        }

        /// <summary>Stores (or replaces) the part with the rest of the stream.</summary>
        public void WritePart(string path, Stream content)
        {
            using (var copy = new MemoryStream())
            {
                content.CopyTo(copy);
                _parts[path] = copy.ToArray();
            }
        }
    }

    public class ReturnFileInfo
    {
        public bool IsSpecialReturn { get; set; }
    }
}
