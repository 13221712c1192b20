using AppService.Core.Models.HomeDashboard.ReplicationClient;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard.ReplicationClient
{
    /// <summary>
    /// Interface for reading the replication client owner data.
    /// </summary>
    public interface IHdGetReplicationClientOwnerData
    {
        /// <summary>
        /// Gets the replication client owner data for the supplied <paramref name="replicationClientId"/>
        /// </summary>
        /// <param name="replicationClientId">the replication client id.</param>
        /// <returns>A tasked list of <see cref="ReplicationClientOwnerDataDto"/></returns>
        Task<IEnumerable<ReplicationClientOwnerDataDto>> GetOwnerDataAsync(IObjectContextAsync objectContext, Guid replicationClientId);
    }
}
