// Stands in for the product's tax engine: reads objects stored as parts of a return file.
using System.IO;
using System.Runtime.Serialization;

namespace MELRILIX.Tax.Library.Shared
{
    public static class ReturnHelper
    {
        /// <summary>The part deserialized as a data contract of type T; default(T) when the return file has no such part.</summary>
        public static T GetObjectFromReturnPart<T>(string partPath, IReturn taxReturn)
        {
            if (taxReturn == null || taxReturn.ReturnFile == null || !taxReturn.ReturnFile.PartExists(partPath))
            {
                return default(T);
            }

            using (Stream part = taxReturn.ReturnFile.ReadPart(partPath))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(part);
            }
        }
    }
}
