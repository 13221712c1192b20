/*
 * Declares a retrieval result holding a serialized DataSet and the last copied object uid, with
 * conversions between DataSet and PrmDataSetSerializer.
 */
using System;
using System.Data;

using cyviRix.Framework.NeoWrapper;

namespace cyviRix.Framework.Replication
{
    #region IReplicationRetrieveDataResults

    public interface IReplicationRetrieveDataResults
	{
		PrmDataSetSerializer Results { get; set; }
        Guid LastCopiedObjectUid { get; set; }

		PrmDataSetSerializer PackageDataSet( DataSet ds );
		DataSet UnpackDataSet( PrmDataSetSerializer dss );
	}
	#endregion	// IReplicationRetrieveDataResults
}
