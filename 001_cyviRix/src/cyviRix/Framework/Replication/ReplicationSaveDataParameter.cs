/*
 * Extends ReplicationParameterData for save operations with merge or delete information, a
 * nullable sync-initialized flag and a list of cache table results. Dispose only releases the
 * reference to that list.
 */
using System;
using System.Collections.Generic;
using ApplicationServer.Interfaces;

namespace cyviRix.Framework.Replication
{
    [Serializable]
    public class ReplicationSaveDataParameter : ReplicationParameterData,
                                                  IReplicationSaveParameterData, IDisposable
    {
        private string _deleteOrMergeInfo;
        /// <summary>
        /// Not set by the constructor, so it stays null until assigned; it is separate from the
        /// inherited SyncInitialized bool.
        /// </summary>
        private Boolean? _IsSyncInitialized;
        private List<ICacheTableValues> _ctvsResults;

        public ReplicationSaveDataParameter()
        {
            _deleteOrMergeInfo = string.Empty;
            _ctvsResults = null;
        }

        public string DeleteOrMergeInfo
        {
            get { return _deleteOrMergeInfo; }
            set { _deleteOrMergeInfo = value; }
        }

        public Boolean? IsSyncInitialized
        {
            get { return _IsSyncInitialized; }
            set { _IsSyncInitialized = value; }
        }

        public List<ICacheTableValues> CTVSResults
        {
            get { return _ctvsResults; }
            set { _ctvsResults = value; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Drops the reference only, without disposing or clearing the list's items.
            _ctvsResults = null;
        }
        #endregion
    }
}
