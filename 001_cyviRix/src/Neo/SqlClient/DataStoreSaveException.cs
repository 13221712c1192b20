using System;
using System.Data;

namespace Neo.SqlClient
{
    /// <summary>A save the database refused; HasErrors when rows of the saved data set carry errors (update/delete conflicts).</summary>
    [Serializable]
    public class DataStoreSaveException : Exception
    {
        public DataStoreSaveException(string message, DataSet dataSet, Exception inner) : base(message, inner) { DataSet = dataSet; }

        public DataSet DataSet { get; private set; }
        public bool HasErrors { get { return DataSet != null && DataSet.HasErrors; } }
    }
}
