/*
 * Holds the state exchanged during one replication step: the cache machine and table involved, the
 * upload direction, object identifiers, key values, sync anchors and dates, the master server, and
 * three version strings. Each property reads and writes its field directly, with no validation.
 * The two DataSet methods pass straight through to ReplicationCommon. This lets a holder of the
 * object package a DataSet into a PrmDataSetSerializer and unpack it again without referring to
 * ReplicationCommon.
 */
using cyviRix.Framework.Context;
using cyviRix.Framework.NeoWrapper;
using System;
using System.Data;

namespace cyviRix.Framework.Replication
{
    [Serializable]
    public class ReplicationParameterData : IReplicationParameterData
    {
        private Guid _cacheMachineUid;
        private bool _isUpload;
        private string _tableName;
        private Guid _objectUid;
        private Guid _lastCopiedObjectUid;
        private string _keyValues;
        private bool _syncInitialized;
        private Int64 _lastSyncReceivedAnchor;
        private Int64 _newSyncReceivedAnchor;
        private DateTime _lastSyncDate;
        private DateTime _syncDate;
        /// <summary>
        /// Serialized with the rest of the object, so an assigned PRMServerContext must be
        /// serializable by the formatter.
        /// </summary>
        private PRMServerContext _masterServer;
        private string _businessObjectVersion;
        private string _frameworkVersion;
        private string _prmDBVersion;

        /// <summary>
        /// Each Guid starts as Guid.Empty, each date as DateTime.MinValue and both anchors as -1;
        /// SyncInitialized and IsUpload start false and MasterServer starts null.
        /// ReplicationSaveDataParameter inherits these defaults, because this constructor runs
        /// before its own.
        /// </summary>
        public ReplicationParameterData()
        {
            _cacheMachineUid = Guid.Empty;
            _isUpload = false;
            _tableName = string.Empty;
            _objectUid = Guid.Empty;
            _lastCopiedObjectUid = Guid.Empty;
            // KeyValues starts as an empty Keys XML element rather than an empty string.
            _keyValues = "<Keys/>";
            _syncInitialized = false;
            _lastSyncReceivedAnchor = -1;
            _newSyncReceivedAnchor = -1;
            _lastSyncDate = DateTime.MinValue;
            _syncDate = DateTime.MinValue;
            _masterServer = null;
            _businessObjectVersion = string.Empty;
            _frameworkVersion = string.Empty;
            _prmDBVersion = string.Empty;
        }

        public Guid CacheMachineUid
        {
            get { return _cacheMachineUid; }
            set { _cacheMachineUid = value; }
        }

        public bool IsUpload
        {
            get { return _isUpload; }
            set { _isUpload = value; }
        }

        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        public Guid ObjectUid
        {
            get { return _objectUid; }
            set { _objectUid = value; }
        }

        public Guid LastCopiedObjectUid
        {
            get { return _lastCopiedObjectUid; }
            set { _lastCopiedObjectUid = value; }
        }

        public string KeyValues
        {
            get { return _keyValues; }
            set { _keyValues = value; }
        }

        public bool SyncInitialized
        {
            get { return _syncInitialized; }
            set { _syncInitialized = value; }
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

        public DateTime LastSyncDate
        {
            get { return _lastSyncDate; }
            set { _lastSyncDate = value; }
        }

        public DateTime SyncDate
        {
            get { return _syncDate; }
            set { _syncDate = value; }
        }

        public PRMServerContext MasterServer
        {
            get { return _masterServer; }
            set { _masterServer = value; }
        }

        public string BusinessObjectVersion
        {
            get { return _businessObjectVersion; }
            set { _businessObjectVersion = value; }
        }

        public string FrameworkVersion
        {
            get { return _frameworkVersion; }
            set { _frameworkVersion = value; }
        }

        public string PRMDBVersion
        {
            get { return _prmDBVersion; }
            set { _prmDBVersion = value; }
        }

        /// <summary>
        /// Uses no field of this instance, so the result comes entirely from
        /// ReplicationCommon.PackageDataSet.
        /// </summary>
        public PrmDataSetSerializer PackageDataSet(DataSet ds)
        {
            return ReplicationCommon.PackageDataSet(ds);
        }

        /// <summary>
        /// Counterpart of PackageDataSet; it also delegates to ReplicationCommon and does not
        /// depend on instance state.
        /// </summary>
        public DataSet UnpackDataSet(PrmDataSetSerializer dss)
        {
            return ReplicationCommon.UnpackDataSet(dss);
        }
    }
}
