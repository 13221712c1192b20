/*
 * Carries a DataSet through binary serialization as two XML strings, its schema and a diffgram of
 * its rows, and rebuilds an equivalent DataSet from them. SerializationLib turns a binary payload
 * back into an object.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace cyviRix.Framework.NeoWrapper
{
    /// <summary>A data set in serializable form (schema and rows with their changes, as a diffgram).</summary>
    [Serializable]
    public class DataSetSurrogate
    {
        readonly string schema;
        readonly string diffGram;

        public DataSetSurrogate(DataSet dataSet)
        {
            using (var writer = new StringWriter())
            {
                dataSet.WriteXmlSchema(writer);
                schema = writer.ToString();
            }
            using (var writer = new StringWriter())
            {
                // DiffGram mode keeps each row's current and original values and its row state, so
                // pending changes survive the round trip.
                dataSet.WriteXml(writer, XmlWriteMode.DiffGram);
                diffGram = writer.ToString();
            }
        }

        public DataSet ConvertToDataSet()
        {
            var dataSet = new DataSet();
            // The schema is read before the diffgram, so the tables and columns exist when the
            // rows are loaded.
            dataSet.ReadXmlSchema(new StringReader(schema));
            dataSet.ReadXml(new StringReader(diffGram), XmlReadMode.DiffGram);
            return dataSet;
        }
    }

    /// <summary>Binary serialization of the objects servers send each other.</summary>
    public static class SerializationLib
    {
        public static object Deserialize(byte[] data)
        {
            using (var stream = new MemoryStream(data))
                return new BinaryFormatter().Deserialize(stream);
        }
    }
}
