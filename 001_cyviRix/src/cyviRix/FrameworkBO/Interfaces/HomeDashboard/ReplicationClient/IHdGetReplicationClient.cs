using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard.ReplicationClient
{
    /// <summary>
    /// Interface for reading the replication client detail.
    /// </summary>
    public interface IHdGetReplicationClient
    {
        /// <summary>
        /// Reads <see cref="ViewReplicationStatus"/> based on the replication_client id.
        /// </summary>
        /// <returns>Task containing <see cref="ViewReplicationStatus"/></returns>
        Task<ViewReplicationStatus> ReadReplicationClientAsync(IObjectContextAsync objectContext, Guid replicationClientId);
    }
}
