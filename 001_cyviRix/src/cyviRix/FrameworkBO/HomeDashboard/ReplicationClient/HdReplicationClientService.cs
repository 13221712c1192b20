/*
 * Builds the home-dashboard view of one replication client. It rejects an empty id, reads the
 * client's replication status row through the injected reader, maps that row to a
 * ReplicationClientDto with the injected mapper, and then attaches the owner list from the
 * owner-data service. A missing row yields a failed CommandResult rather than an exception.
 */
using System;
using System.Threading.Tasks;
using AppService.Core.Models.HomeDashboard.ReplicationClient;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.HomeDashboard.ReplicationClient;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace cyviRix.FrameworkBO.HomeDashboard.ReplicationClient
{
    /// <summary>
    /// Gets the replication client by Id from the data-source for HomeDashboard replicaiton-status.
    /// </summary>
    public class HdReplicationClientService : IHdReplicationClientService
    {
        /// <summary>
        /// These collaborators are supplied through the constructor, and the service keeps no other
        /// state between calls.
        /// </summary>
        public readonly IHdGetReplicationClient _hdGetReplicationClient;
        private readonly IHdGetReplicationClientOwnerData _hdGetReplicationClientOwnerData;
        private readonly IAutoTypeMapper<ViewReplicationStatus, ReplicationClientDto> _replicationClientDtoMapper;

        public HdReplicationClientService(
            IHdGetReplicationClient hdGetReplicationClient,
            IHdGetReplicationClientOwnerData hdGetReplicationClientOwnerData,
            IAutoTypeMapper<ViewReplicationStatus, ReplicationClientDto> replicationClientDtoMapper)
        {
            _hdGetReplicationClient = hdGetReplicationClient;
            _hdGetReplicationClientOwnerData = hdGetReplicationClientOwnerData;
            _replicationClientDtoMapper = replicationClientDtoMapper;
        }

        public async Task<CommandResult<ReplicationClientDto>> GetReplicationClientAsync(ObjectContext objectContext, Guid replicationClientId)
        {
            // An empty id is treated as a caller error and throws. An id that matches no row
            // instead returns a failure result further down.
            if (replicationClientId == Guid.Empty)
            {
                throw new ArgumentException("GetReplicationClientAsync requires a non empty replicationClientId.");
            }

            Task<ViewReplicationStatus> readReplicationClientTask = _hdGetReplicationClient.ReadReplicationClientAsync(objectContext, replicationClientId);
            ViewReplicationStatus replicationClient = await readReplicationClientTask;

            // Owner data is fetched only once the status row exists, so an unknown id costs a
            // single read.
            if (replicationClient != null)
            {
                Task<ReplicationClientDto> replicationClientDtoTask = CreateReplicationClientDtoAsync(objectContext, replicationClientId, replicationClient);
                ReplicationClientDto replicationClientDto = await replicationClientDtoTask;

                // The DTO converts implicitly to the CommandResult return type and becomes the
                // success value.
                return replicationClientDto;
            }
            // The failure message includes the requested id.
            return CommandResult.Failure<ReplicationClientDto>($"Unable to get Replication Client {replicationClientId}");
        }

        private async Task<ReplicationClientDto> CreateReplicationClientDtoAsync(
            IObjectContextAsync objectContext,
            Guid replicationClientId,
            ViewReplicationStatus vcs)
        {
            // Mapping happens first, and OwnerData is then overwritten with the owner-data service
            // result, so any value the mapper set for it is replaced.
            var replicationClientDto = _replicationClientDtoMapper.Map(vcs);

            // Owners are looked up by the requested id, not by any field of the status row.
            var getOwnerDataTask = _hdGetReplicationClientOwnerData.GetOwnerDataAsync(objectContext, replicationClientId);
            var replicationClientOwnerDatum = await getOwnerDataTask;
            replicationClientDto.OwnerData = replicationClientOwnerDatum;
            
            return replicationClientDto;
        }
    }
}
