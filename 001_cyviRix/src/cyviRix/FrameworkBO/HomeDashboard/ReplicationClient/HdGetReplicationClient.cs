using cyviRix.FrameworkBO.Interfaces.HomeDashboard.ReplicationClient;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.HomeDashboard.ReplicationClient
{
    /// <summary>
    /// Reads the replication status of one replication client (its cache machine).
    /// </summary>
    public class HdGetReplicationClient : IHdGetReplicationClient
    {
        /// <summary>
        /// The status row whose CacheMachineUid is the replication client id; null when there is none.
        /// </summary>
        public async Task<ViewReplicationStatus> ReadReplicationClientAsync(IObjectContextAsync objectContext, Guid replicationClientId)
        {
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition(nameof(ViewReplicationStatus.CacheMachineUid), DynamicQualifier.ComparisonType.EqualTo, replicationClientId);

            var fetchSpec = new FetchSpecification(typeof(ViewReplicationStatus));
            fetchSpec.Qualifier = qualifier.Qualifer;

            return await objectContext.GetObjectAsync<ViewReplicationStatus>(fetchSpec);
        }
    }
}
