// Stands in for the tax library's return source: return records (TaxReturnInfo) kept as XML files, named by return GUID, in the "Returns" folder of the return store.
using System.IO;
using System.Xml.Serialization;
using MELRILIX.Pfx.Tax.Entities;
using MELRILIX.Tax.Library.Shared.ReturnSource;

namespace MELRILIX.Tax.Library.Shared.ReturnSource
{
    public interface IReturnSource
    {
        /// <summary>The return's record; null when the store has none.</summary>
        TaxReturnInfo GetReturn(string returnGuid);

        void SaveReturn(TaxReturnInfo returnInfo);
    }
}

namespace MELRILIX.Tax.Library.ReturnStorage.ReturnSource
{
    public class ReturnSourceFactory
    {
        public static ReturnSourceFactory GetDefaultReturnSource()
        {
            return new ReturnSourceFactory();
        }

        public IReturnSource ReturnSource
        {
            get { return new FolderReturnSource(); }
        }
    }

    internal class FolderReturnSource : IReturnSource
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(TaxReturnInfo));

        public TaxReturnInfo GetReturn(string returnGuid)
        {
            string file = FileOf(returnGuid);
            if (!File.Exists(file))
            {
                return null;
            }
            using (FileStream stream = File.OpenRead(file))
            {
                return (TaxReturnInfo)Serializer.Deserialize(stream);
            }
        }

        public void SaveReturn(TaxReturnInfo returnInfo)
        {
            string file = FileOf(returnInfo.ReturnGuid.ToString());
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (FileStream stream = File.Create(file))
            {
                Serializer.Serialize(stream, returnInfo);
            }
        }

        private static string FileOf(string returnGuid)
        {
            return Path.Combine(RTNStoreHelper.StoreRoot, "Returns", returnGuid + ".xml");
        }
    }
}
