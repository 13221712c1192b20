/*
 * Holds the settings for one replicated object: the table and column it belongs to, its Guid, an
 * expiry date, a pair of sync anchors, the server pair and a direction flag. It is a Serializable
 * property bag whose setters store values without any checks.
 */
using cyviRix.Framework.Context;
using System;

namespace cyviRix.Framework.Replication
{
    [Serializable]
    public class ReplicationObjectParameterData : IReplicationObjectParameterData
    {
        private string _tableName;
        private string _columnName;
        private Guid _objectUid;
        private DateTime _expiredDate;
        private Int64 _lastSyncReceivedAnchor;
        private Int64 _newSyncReceivedAnchor;
        /// <summary>
        /// Serialized with the rest of the object, so any PRMServerPairContext assigned here must
        /// itself be serializable by the formatter.
        /// </summary>
        private PRMServerPairContext _servers;
        private bool _isUpload;

        /// <summary>
        /// Defaults are empty strings, Guid.Empty, DateTime.MinValue, a null Servers and a false
        /// IsUpload, with -1 for both anchors; a caller that never sets an anchor will read -1.
        /// </summary>
        public ReplicationObjectParameterData()
        {
            _tableName = string.Empty;
            _columnName = string.Empty;
            _objectUid = Guid.Empty;
            _expiredDate = DateTime.MinValue;
            _lastSyncReceivedAnchor = -1;
            _newSyncReceivedAnchor = -1;
            _servers = null;
            _isUpload = false;
        }

        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        public string ColumnName
        {
            get { return _columnName; }
            set { _columnName = value; }
        }

        public Guid ObjectUid
        {
            get { return _objectUid; }
            set { _objectUid = value; }
        }

        public PRMServerPairContext Servers
        {
            get { return _servers; }
            set { _servers = value; }
        }

        public bool IsUpload
        {
            get { return _isUpload; }
            set { _isUpload = value; }
        }

        public DateTime ExpiredDate
        {
            get { return _expiredDate; }
            set { _expiredDate = value; }
        }

        public Int64 LastSyncReceivedAnchor
        {
            get { return _lastSyncReceivedAnchor; }
            set { _lastSyncReceivedAnchor = value; }
        }

        public Int64 NewSyncReceivedAnchor
        {
            get { return _newSyncReceivedAnchor; }
            set { _newSyncReceivedAnchor = value; }
        }
    }
}
