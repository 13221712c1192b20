/*
 * Collects the owners of one replication client as a flat list of name and id pairs, drawn from
 * two sources: people and financial centers. Each source first reads link rows whose
 * CacheMachineUid equals the client id and reduces them to distinct target uids. It then loads the
 * targets with a single IN query and turns each loaded row into a ReplicationClientOwnerDataDto.
 * People come from two link tables, providers and user PRMs, whose uids are joined into one list
 * before the lookup. All queries share one object context and are awaited one after another, so no
 * two are in flight at once.
 */
using AppService.Core.Models.HomeDashboard.ReplicationClient;
using cyviRix.FrameworkBO.Interfaces.HomeDashboard.ReplicationClient;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.HomeDashboard.ReplicationClient
{
    /// <summary>
    /// Gets the Provider and User for a specific ReplicationClient.
    /// </summary>
    public class HdGetReplicationClientOwnerData : IHdGetReplicationClientOwnerData
    {
        /// <summary>
        /// Gets the Provider and User for a specific ReplicationClient.
        /// </summary>
        public async Task<IEnumerable<ReplicationClientOwnerDataDto>> GetOwnerDataAsync(IObjectContextAsync objectContext, Guid replicationClientId)
        {
            // The result lists person owners first and financial center owners after them. Either
            // group may be empty, and if neither source has rows an empty list is returned rather
            // than null.
            var ownerData = new List<ReplicationClientOwnerDataDto>();

            // The person lookup is awaited in full before the financial center lookup is started,
            // so calls on the shared objectContext never overlap.
            var getPersonOwnerDataTask =  GetPersonOwnerDataAsync(objectContext, replicationClientId);
            IList<ReplicationClientOwnerDataDto> ownerDataPersons = await getPersonOwnerDataTask;

            if (ownerDataPersons.Any())
            {
                ownerData.AddRange(ownerDataPersons);
            }

            // Financial centers are read only after the person side has finished, which keeps the
            // output order fixed: people first, then financial centers.
            var getFinancialCenterOwnerData = GetFinancialCenterOwnerDataAsync(objectContext, replicationClientId);
            IList<ReplicationClientOwnerDataDto> ownerDataFinancialCenters = await getFinancialCenterOwnerData;

            if (ownerDataFinancialCenters.Any())
            {
                ownerData.AddRange(ownerDataFinancialCenters);
            }
            
            return ownerData;
        }

        #region GetPersonOwnerData

        /// <summary>
        /// When no provider or user PRM link rows exist, this returns an empty list and no person
        /// query is issued.
        /// </summary>
        private async Task<IList<ReplicationClientOwnerDataDto>> GetPersonOwnerDataAsync(IObjectContextAsync objectContext, Guid replicationClientId)
        {
            var getOwnerPersonUidsTask = GetOwnerPersonUidsAsync(objectContext, replicationClientId);
            var personUids = await getOwnerPersonUidsTask;

            if (!personUids.Any())
            {
                return new List<ReplicationClientOwnerDataDto>();
            }
            var createPersonsOwnerDataTask = CreatePersonsOwnerData(objectContext, personUids);
            IList<ReplicationClientOwnerDataDto> ownerData = await createPersonsOwnerDataTask;
            return ownerData;
        }

        /// <summary>
        /// Provider uids come first, then user PRM uids. Each half has no repeats on its own, but a
        /// uid found in both link tables appears twice in the combined list, for example providers
        /// [A] and user PRMs [A, B] give [A, A, B].
        /// </summary>
        private async Task<List<Guid>> GetOwnerPersonUidsAsync(IObjectContextAsync objectContext, Guid replicationClientId)
        {
            var personUids = new List<Guid>();

            var getProviderUidsTask = GetProviderUidsAsync(objectContext, replicationClientId);
            List<Guid> providerUids = await getProviderUidsTask;
            personUids.AddRange(providerUids);

            var getUserPrmUidsTask = GeUserPrmUidsAsync(objectContext, replicationClientId);
            List<Guid> userPrmUids = await getUserPrmUidsTask;
            personUids.AddRange(userPrmUids);

            return personUids;
        }

        private async Task<List<Guid>> GetProviderUidsAsync(IObjectContextAsync objectContext, Guid replicationClientId)
        {
            var personUids = new List<Guid>();

            var getRelCacheMachineProvidersTask = GetRelCacheMachineProvidersAsync(objectContext, replicationClientId);
            List<RelCacheMachineProvider> relCacheMachineProviders = await getRelCacheMachineProvidersTask;

            // The Exists check reads the same list that AddRange is filling, so a ProviderUid that
            // was already added is skipped. Link rows with uids A, A, B therefore produce [A, B],
            // in first-seen order.
            personUids.AddRange(relCacheMachineProviders
                .Where(rcmp => !personUids.Exists(s => s.Equals(rcmp.ProviderUid)))
                .Select(rcmp => rcmp.ProviderUid));

            return personUids;
        }

        private async Task<List<Guid>> GeUserPrmUidsAsync(IObjectContextAsync objectContext, Guid replicationClientId)
        {
            var userPrmUids = new List<Guid>();

            var getRelCacheMachineUserPrmsTask = GetRelCacheMachineUserPrmsAsync(objectContext, replicationClientId);
            List<RelCacheMachineUserPRM> relCacheMachineUserPrms = await getRelCacheMachineUserPrmsTask;

            // Uses the same in-place duplicate filter as the provider path, here applied to
            // UserPRMUid.
            userPrmUids.AddRange(relCacheMachineUserPrms
                .Where(rcmup => !userPrmUids.Exists(s => s.Equals(rcmup.UserPRMUid)))
                .Select(rcmup => rcmup.UserPRMUid));

            return userPrmUids;
        }

        /// <summary>
        /// The parameter receives the replication client id. Link rows are matched by equality on
        /// their CacheMachineUid column, so the client id and the cache machine uid must be the
        /// same value for any rows to match.
        /// </summary>
        private async Task<List<RelCacheMachineProvider>> GetRelCacheMachineProvidersAsync(IObjectContextAsync objectContext, Guid cacheMachineUid)
        {
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition(
                RelCacheMachineProvider.Properties.CacheMachineUid.Name,
                DynamicQualifier.ComparisonType.EqualTo,
                cacheMachineUid);

            var fetchSpec = new FetchSpecification(typeof(RelCacheMachineProvider));
            fetchSpec.Qualifier = qualifier.Qualifer;

            var getObjectsTask = objectContext.GetObjectsAsync<RelCacheMachineProvider>(fetchSpec);
            IEntityObjectList<RelCacheMachineProvider> relCacheMachineProviders = await getObjectsTask;

            // The entity list is copied into a List so that callers can run LINQ and List methods
            // such as Exists on it.
            return relCacheMachineProviders.ToList();
        }

        /// <summary>
        /// Matches user PRM link rows whose CacheMachineUid equals the replication client id, in
        /// the same way as the provider query.
        /// </summary>
        private async Task<List<RelCacheMachineUserPRM>> GetRelCacheMachineUserPrmsAsync(IObjectContextAsync objectContext, Guid cacheMachineUid)
        {
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition(
                RelCacheMachineUserPRM.Properties.CacheMachineUid.Name,
                DynamicQualifier.ComparisonType.EqualTo,
                cacheMachineUid);

            var fetchSpec = new FetchSpecification(typeof(RelCacheMachineUserPRM));
            fetchSpec.Qualifier = qualifier.Qualifer;

            var getObjectsTask = objectContext.GetObjectsAsync<RelCacheMachineUserPRM>(fetchSpec);
            IEntityObjectList<RelCacheMachineUserPRM> relCacheMachineUserPrms = await getObjectsTask;

            return relCacheMachineUserPrms.ToList();
        }

        /// <summary>
        /// Builds one DTO for each person row returned, in result order, carrying FullName and
        /// PersonUid; FinancialCenterId is not set. A uid with no matching ViewFindPerson row
        /// produces no entry.
        /// </summary>
        private async Task<IList<ReplicationClientOwnerDataDto>> CreatePersonsOwnerData(IObjectContextAsync objectContext, IList<Guid> personUids)
        {
            IList<ReplicationClientOwnerDataDto> ownerDataList = new List<ReplicationClientOwnerDataDto>();

            var getPersonsTask = GetPersonsAsync(objectContext, personUids);
            IList<ViewFindPerson> persons = await getPersonsTask;

            foreach (var person in persons)
            {
                var ownerDataDto = new ReplicationClientOwnerDataDto
                {
                    Name = person.FullName,
                    PersonId = person.PersonUid
                };

                ownerDataList.Add(ownerDataDto);
            }

            return ownerDataList;
        }

        /// <summary>
        /// This guard stops an IN condition from being built with no values.
        /// </summary>
        private async Task<IList<ViewFindPerson>> GetPersonsAsync(IObjectContextAsync objectContext, IList<Guid> personUids)
        {
            if (!personUids.Any())
            {
                return new List<ViewFindPerson>();
            }
            var qualifier = new DynamicQualifier();
            // All uids go into one IN condition, so the person lookup is a single query however
            // many uids were collected.
            qualifier.AppendInCondition(ViewFindPerson.Properties.PersonUid.Name, personUids.ToArray());

            var fetchSpec = new FetchSpecification(typeof(ViewFindPerson));
            fetchSpec.Qualifier = qualifier.Qualifer;

            var getObjectsTask = objectContext.GetObjectsAsync<ViewFindPerson>(fetchSpec);
            IEntityObjectList<ViewFindPerson> persons = await getObjectsTask;

            return persons.ToList();
        }

        #endregion GetPersonOwnerData

        #region GetFinancialCenterOwnerData

        /// <summary>
        /// Follows the person path: when there are no linked financial centers it returns an empty
        /// list and issues no FinancialCenter query.
        /// </summary>
        private async Task<IList<ReplicationClientOwnerDataDto>> GetFinancialCenterOwnerDataAsync(IObjectContextAsync objectContext, Guid replicationClientId)
        {
            Task<List<Guid>> getOwnerFinancialCenterUidsTask = GetOwnerFinancialCenterUidsAsync(objectContext, replicationClientId);
            List<Guid> financialCenterUids = await getOwnerFinancialCenterUidsTask;

            if (!financialCenterUids.Any())
            {
                return new List<ReplicationClientOwnerDataDto>();
            }

            Task<IList<ReplicationClientOwnerDataDto>> createFinancialCenterOwnerDataTask = CreateFinancialCenterOwnerDataAsync(objectContext, financialCenterUids);
            IList<ReplicationClientOwnerDataDto> ownerData = await createFinancialCenterOwnerDataTask;

            return ownerData;
        }

        private async Task<List<Guid>> GetOwnerFinancialCenterUidsAsync(IObjectContextAsync objectContext, Guid replicationClientId)
        {
            var financialCenterUids = new List<Guid>();

            var getFinancialCenterUidsTask = GetFinancialCenterUidsAsync(objectContext, replicationClientId);
            List<Guid> relCacheMachineFinancialCenterUids = await getFinancialCenterUidsTask;
            // Distinct keeps the first occurrence of each uid, in order. The list from
            // GetFinancialCenterUidsAsync has already had its repeats removed.
            financialCenterUids.AddRange(relCacheMachineFinancialCenterUids
                .Select(fc => fc)
                .Distinct());
            
            return financialCenterUids;
        }

        private async Task<List<Guid>> GetFinancialCenterUidsAsync(IObjectContextAsync objectContext, Guid replicationClientId)
        {
            var financialCenterUids = new List<Guid>();

            Task<List<RelCacheMachineFinancialCenter>> getRelCacheMachineFinancialCentersTask = GetRelCacheMachineFinancialCentersAsync(objectContext, replicationClientId);
            List<RelCacheMachineFinancialCenter> relCacheMachineFinancialCenters = await getRelCacheMachineFinancialCentersTask;

            // Repeated FinancialCenterUid values are dropped as they are added, because Exists
            // checks the list that is being filled.
            financialCenterUids.AddRange(relCacheMachineFinancialCenters
                .Where(rcmp => !financialCenterUids.Exists(s => s.Equals(rcmp.FinancialCenterUid)))
                .Select(rcmp => rcmp.FinancialCenterUid));

            return financialCenterUids;
        }

        /// <summary>
        /// Filters financial center link rows whose CacheMachineUid equals the replication client
        /// id.
        /// </summary>
        private async Task<List<RelCacheMachineFinancialCenter>> GetRelCacheMachineFinancialCentersAsync(IObjectContextAsync objectContext, Guid cacheMachineUid)
        {
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition(
                RelCacheMachineFinancialCenter.Properties.CacheMachineUid.Name,
                DynamicQualifier.ComparisonType.EqualTo,
                cacheMachineUid);

            var fetchSpec = new FetchSpecification(typeof(RelCacheMachineFinancialCenter));
            fetchSpec.Qualifier = qualifier.Qualifer;

            var getObjectsTask = objectContext.GetObjectsAsync<RelCacheMachineFinancialCenter>(fetchSpec);
            IEntityObjectList<RelCacheMachineFinancialCenter> relCacheMachineFinancialCenters = await getObjectsTask;

            return relCacheMachineFinancialCenters.ToList();
        }

        /// <summary>
        /// Each returned FinancialCenter becomes a DTO holding its Name and FinancialCenterUid;
        /// PersonId is not set. A uid with no matching FinancialCenter row produces no entry.
        /// </summary>
        private async Task<IList<ReplicationClientOwnerDataDto>> CreateFinancialCenterOwnerDataAsync(IObjectContextAsync objectContext, IList<Guid> financialCenterUids)
        {
            IList<ReplicationClientOwnerDataDto> ownerDataList = new List<ReplicationClientOwnerDataDto>();

            var getPersonsTask = GetFinancialCentersAsync(objectContext, financialCenterUids);
            IList<FinancialCenter> financialCenters = await getPersonsTask;

            foreach (var financialCenter in financialCenters)
            {
                var ownerDataDto = new ReplicationClientOwnerDataDto
                {
                    Name = financialCenter.Name,
                    FinancialCenterId = financialCenter.FinancialCenterUid
                };

                ownerDataList.Add(ownerDataDto);
            }

            return ownerDataList;
        }

        /// <summary>
        /// Uses the same empty-input guard and single IN query as GetPersonsAsync, here against
        /// FinancialCenter by FinancialCenterUid.
        /// </summary>
        private async Task<IList<FinancialCenter>> GetFinancialCentersAsync(IObjectContextAsync objectContext, IList<Guid> financialCenterUids)
        {
            if (!financialCenterUids.Any())
            {
                return new List<FinancialCenter>();
            }
            var qualifier = new DynamicQualifier();
            qualifier.AppendInCondition(
                FinancialCenter.Properties.FinancialCenterUid.Name,
                financialCenterUids.ToArray());

            var fetchSpec = new FetchSpecification(typeof(FinancialCenter));
            fetchSpec.Qualifier = qualifier.Qualifer;

            var getObjectsTask = objectContext.GetObjectsAsync<FinancialCenter>(fetchSpec);
            IEntityObjectList<FinancialCenter> financialCenters = await getObjectsTask;

            return financialCenters.ToList();
        }

        #endregion GetFinancialCenterOwnerData
    }
}
