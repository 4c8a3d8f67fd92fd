using System.IO;
using System.Runtime.Serialization;

namespace MELRILIX.Print.ShellServices
{
    /// <summary>
    /// Turns the module's stored maps (binder maps, hash totals) into a stream and back, with the
    /// data contract serializer, so they can be kept as parts of the return file.
    /// </summary>
    public static class StreamHelper
    {
        /// <summary>The serialized object, in a stream positioned at its start.</summary>
        public static Stream ConvertObjectToStream(object value)
        {
            MemoryStream stream = new MemoryStream();
            new DataContractSerializer(value.GetType()).WriteObject(stream, value);
            stream.Position = 0;
            return stream;
        }

        /// <summary>The object read from <paramref name="stream"/>, from its current position.</summary>
        public static T ConvertStreamToObject<T>(Stream stream)
        {
            return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
        }
    }
}
