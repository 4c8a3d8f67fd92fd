// Stands in for the product's tax engine: access to form metadata (XAML form layouts and laser-mask pages).
using System.Collections.Generic;
using System.IO;

namespace MELRILIX.Tax.Library.Shared
{
    public enum FormMetaTypeEnum
    {
        Form,
        Laser,
        Facsimile,
        Simple,
        Metadata,
        XamlDocument
    }

    public interface IFormMetaAccess
    {
        /// <summary>Opens the named metadata file; throws FileNotFoundException when it does not exist.</summary>
        Stream GetMeta(string name, FormMetaTypeEnum metaType);

        /// <summary>Makes the named files available locally and returns the names that could not be found.</summary>
        List<string> DownloadMeta(List<string> names, FormMetaTypeEnum metaType);
    }
}
