using System.Linq;

namespace cyviRix.Framework.NeoWrapper
{
    /// <summary>Text of data set values for traces and messages.</summary>
    public static class DataSetTracing
    {
        /// <summary>"value" or "value1, value2" for a compound key; "NULL" for a null value.</summary>
        public static string PrimaryKeyToString(object[] pkvalues)
        {
            return pkvalues == null ? "NULL" : string.Join(", ", pkvalues.Select(v => v == null ? "NULL" : v.ToString()));
        }
    }
}
