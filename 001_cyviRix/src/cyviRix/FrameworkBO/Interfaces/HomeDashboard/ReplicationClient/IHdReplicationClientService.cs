using AppService.Core.Models.HomeDashboard.ReplicationClient;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard.ReplicationClient
{
    /// <summary>
    /// Interface for the ReplicationClientService.
    /// </summary>
    public interface IHdReplicationClientService
    {
        /// <summary>
        /// Gets a <see cref="ReplicationClientDto"/> based on the supplied replication client id.
        /// </summary>
        /// <param name="replicationClientId">the replication client id.</param>
        /// <returns>Tasked <see cref="CommandResult{ReplicationClientDto}"/></returns>
        Task<CommandResult<ReplicationClientDto>> GetReplicationClientAsync(ObjectContext objectContext, Guid replicationClientId);
    }
}
