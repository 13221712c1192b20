/*
 * Carries a table name, key column, SQL text and its SqlParameter array across serialization.
 * Because the parameter array is marked NonSerialized, the OnSerializing hook copies each
 * parameter's nine settings into the serializable _parmState jagged array. The OnDeserialized hook
 * then builds new SqlParameter objects from that array on the receiving side.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace cyviRix.Framework.Replication
{
    [Serializable]
    public class ReplicationDataViaSyncTaskParameterData
        : IReplicationDataViaSyncTaskParameterData
    {
        private string _tableName;
        private string _keyColumn;
        private string _sql;
        /// <summary>
        /// Not written by the formatter, so it travels only through _parmState.
        /// </summary>
        [NonSerialized]
        private SqlParameter[] _parms;
        /// <summary>
        /// Holds one object[] per parameter slot, in the fixed order name, type, size, direction,
        /// nullable, precision, scale, source column, value; both hooks depend on that exact order
        /// and those types when casting.
        /// </summary>
        private object[][] _parmState;

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            _parmState = null;
            if (_parms == null)
                return;
            _parmState = new object[_parms.Length][];
            for (int i = 0; i < _parms.Length; i++)
            {
                SqlParameter p = _parms[i];
                // A null slot stays null in _parmState, so a three-slot array with a gap in the
                // middle comes back as three slots with the same gap.
                if (p != null)
                    _parmState[i] = new object[] { p.ParameterName, p.SqlDbType, p.Size, p.Direction,
                        p.IsNullable, p.Precision, p.Scale, p.SourceColumn, p.Value };
            }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _parms = null;
            if (_parmState == null)
                return;
            _parms = new SqlParameter[_parmState.Length];
            for (int i = 0; i < _parmState.Length; i++)
            {
                object[] s = _parmState[i];
                if (s == null)
                    continue;
                SqlParameter p = new SqlParameter();
                p.ParameterName = (string)s[0];
                p.SqlDbType = (SqlDbType)s[1];
                p.Size = (int)s[2];
                p.Direction = (ParameterDirection)s[3];
                p.IsNullable = (bool)s[4];
                p.Precision = (byte)s[5];
                p.Scale = (byte)s[6];
                p.SourceColumn = (string)s[7];
                // Value is restored as the boxed object that was serialized, so the formatter must
                // be able to serialize whatever was stored there.
                p.Value = s[8];
                _parms[i] = p;
            }
            // Cleared after rebuilding, so the temporary copy is dropped once _parms holds the
            // result.
            _parmState = null;
        }

        public ReplicationDataViaSyncTaskParameterData()
        {
            _tableName = string.Empty;
            _keyColumn = string.Empty;
            _sql = string.Empty;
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
