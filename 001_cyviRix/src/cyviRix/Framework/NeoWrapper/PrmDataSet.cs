using System;
using System.Data;
using System.Runtime.Serialization;

namespace cyviRix.Framework.NeoWrapper
{
    /// <summary>
    /// The product's data set: an ADO.NET DataSet that travels between servers in binary form.
    /// </summary>
    [Serializable]
    public class PrmDataSet : DataSet
    {
        public PrmDataSet()
        {
            RemotingFormat = SerializationFormat.Binary;
        }

        protected PrmDataSet(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
