using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace cyviRix.Framework.NeoWrapper
{
    /// <summary>Fetched or saved rows as a stream of bytes between servers.</summary>
    public interface IPrmDataStream
    {
        /// <summary>The object the stream carries (a PrmDataSetSerializer or PrmDataTableSerializer), read back from its bytes.</summary>
        object GetObject();
    }

    /// <summary>Carries a data set or data table serializer as bytes, taken when created (the serializer may be disposed after).</summary>
    public class PrmDataStream : IPrmDataStream
    {
        readonly byte[] data;

        public PrmDataStream() { }

        public PrmDataStream(object serializer)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, serializer);
                data = stream.ToArray();
            }
        }

        public object GetObject()
        {
            if (data == null)
                return null;
            using (var stream = new MemoryStream(data))
                return new BinaryFormatter().Deserialize(stream);
        }
    }
}
