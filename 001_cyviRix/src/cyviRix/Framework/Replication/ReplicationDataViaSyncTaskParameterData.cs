using System;
using System.Data.SqlClient;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// Serializable so the SQL text and its parameters can be sent as one object; SqlParameter must
    /// survive serialization along with it.
    /// </summary>
    [Serializable]
    public class ReplicationDataViaSyncTaskParameterData
        : IReplicationDataViaSyncTaskParameterData
    {
        private string _tableName;
        private string _keyColumn;
        private string _sql;
        private SqlParameter[] _parms;

        public ReplicationDataViaSyncTaskParameterData()
        {
            _tableName = string.Empty;
            _keyColumn = string.Empty;
            _sql = string.Empty;
            // Null, not an empty array, until a caller assigns it, so readers must check before
            // looping over it.
            _parms = null;
        }

        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        public string KeyColumn
        {
            get { return _keyColumn; }
            set { _keyColumn = value; }
        }

        public string Sql
        {
            get { return _sql; }
            set { _sql = value; }
        }

        public SqlParameter[] Parameters
        {
            get { return _parms; }
            set { _parms = value; }
        }
    }
}
