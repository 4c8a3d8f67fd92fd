// Stands in for the product's tax engine: reads objects stored as parts of a return file, and keeps each return's history in the return store.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Linq;
using MELRILIX.Pfx.Tax.Entities;
using MELRILIX.Tax.Library.ReturnStorage.ReturnSource;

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

        /// <summary>
        /// Adds an activity, with the time it was recorded (UTC), to the return's history: the file
        /// "History\&lt;return GUID&gt;.xml" of the return store, beside the return records of the return source.
        /// </summary>
        public static void SaveTaxReturnHistory(Guid returnGuid, ReturnHistoryActivityStatusCd activity)
        {
            string file = Path.Combine(RTNStoreHelper.StoreRoot, "History", returnGuid + ".xml");
            XDocument history = File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("ReturnHistory", new XAttribute("returnGuid", returnGuid)));
            history.Root.Add(new XElement("Activity", new XAttribute("status", activity), new XAttribute("time", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture))));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            history.Save(file);
        }
    }
}
