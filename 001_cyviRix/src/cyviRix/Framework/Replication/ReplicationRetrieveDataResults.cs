/*
 * Holds the outcome of a replication data retrieval: the retrieved data as a PrmDataSetSerializer
 * and the uid of the last copied object. PackageDataSet and UnpackDataSet pass straight through to
 * ReplicationCommon to convert between DataSet and that serialized form. Dispose releases the
 * serializer, so Results reads null afterwards.
 */
using cyviRix.Framework.NeoWrapper;
using System;
using System.Data;

namespace cyviRix.Framework.Replication
{
    [Serializable()]
    public class ReplicationRetrieveDataResults : IReplicationRetrieveDataResults, IDisposable
    {
        private Guid _lastCopiedObjectUid;
        private PrmDataSetSerializer _results;
        
        public ReplicationRetrieveDataResults()
        {
            // Starts at ReplicationConstants.GuidDone until a caller sets a copied object's uid.
            _lastCopiedObjectUid = ReplicationConstants.GuidDone;
            _results = null;
        }

        public PrmDataSetSerializer Results
        {
            get { return _results; }
            set { _results = value; }
        }

        public Guid LastCopiedObjectUid
        {
            get { return _lastCopiedObjectUid; }
            set { _lastCopiedObjectUid = value; }
        }

        public PrmDataSetSerializer PackageDataSet(DataSet ds)
        {
            return ReplicationCommon.PackageDataSet(ds);
        }

        public DataSet UnpackDataSet(PrmDataSetSerializer dss)
        {
            return ReplicationCommon.UnpackDataSet(dss);
        }

        public void Dispose()
        {
            if (_results != null)
            {
                _results.Dispose();
                // Nulling the field after disposing makes a second Dispose call do nothing.
                _results = null;
            }
        }
    }
}
