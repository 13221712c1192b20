/*
 * Reads and updates transmission configuration records through TransmissionConfigurationFactory,
 * opening one object context per call. Read fetches one record by Uid, ReadByIntegrationPartner
 * filters on IntegrationPartnerUid, and both turn entities into DTOs with Map. Save copies the
 * editable DTO fields onto an existing record and commits them, optionally with a timeout from the
 * caller. It never creates a record.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Repositories.Transmissions
{
    public class TransmissionConfigurationRepository : RepositoryBase, ITransmissionConfigurationRepository
    {
        public TransmissionConfigurationRepository(global::FrameworkBO.MobileNeo.IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {

        }

        /// <summary>
        /// Returns null when no record has the given Uid.
        /// </summary>
        public TransmissionConfigurationDto Read(Guid transmissionConfigurationUid)
        {
            using (ObjectContext context = DBContextProvider.GetDefaultObjectContext("TransmissionConfigurationRepository.Read"))
            {
                TransmissionConfigurationFactory factory = new TransmissionConfigurationFactory(context);
                TransmissionConfiguration transmissionConfiguration = factory.FindObject(transmissionConfigurationUid);

                if (transmissionConfiguration == null)
                {
                    return null;
                }

                return (Map(transmissionConfiguration));
            }
        }

        public IEnumerable<TransmissionConfigurationDto> ReadByIntegrationPartner(Guid integrationPartnerUid)
        {
            using (ObjectContext context = DBContextProvider.GetDefaultObjectContext("TransmissionConfigurationRepository.ReadByIntegrationPartner"))
            {
                // The qualifier holds a single equality condition on IntegrationPartnerUid. The
                // FetchSpecification applies it to the factory's entity map, so only this
                // partner's configurations are fetched.
                DynamicQualifier dq = new DynamicQualifier();
                dq.AppendCondition("IntegrationPartnerUid", DynamicQualifier.ComparisonType.Equals, integrationPartnerUid);

                TransmissionConfigurationFactory factory = new TransmissionConfigurationFactory(context);
                FetchSpecification fs = new FetchSpecification(factory.EntityMap) { Qualifier = dq.Qualifer };
                IEntityObjectList<TransmissionConfiguration> tcl = factory.Find(fs);

                // ToList maps every entity before the using block disposes the context, so the
                // returned list no longer depends on that context.
                List<TransmissionConfigurationDto> ret = tcl.Select(Map).ToList();

                return ret;
            }
        }

        /// <summary>
        /// An unknown TransmissionConfigurationUid makes Save return without saving or creating
        /// anything.
        /// </summary>
        public void Save(TransmissionConfigurationDto transmissionConfigurationDto, int? overrideTimeout)
        {
            using (ObjectContext context = DBContextProvider.GetDefaultObjectContext("TransmissionConfigurationRepository.Save"))
            {
                TransmissionConfigurationFactory factory = new TransmissionConfigurationFactory(context);
                TransmissionConfiguration transmissionConfiguration = factory.FindObject(transmissionConfigurationDto.TransmissionConfigurationUid);

                if (transmissionConfiguration == null)
                {
                    return;
                }

                // Ten fields are copied here. NorsaviaDownloaderAQN, NorsaviaSenderAQN and
                // NorsaviaMailboxCreationURL are read by Map but not written here, so they keep
                // their stored values whatever the DTO holds.
                transmissionConfiguration.NorsaviaDownloadProcessorAQN = transmissionConfigurationDto.NorsaviaDownloadProcessorAqn;
                transmissionConfiguration.AdditionalOutboundXML = transmissionConfigurationDto.AdditionalOutboundXml;
                transmissionConfiguration.DralanoVaultSyncURL = transmissionConfigurationDto.DralanoVaultSyncUrl;
                transmissionConfiguration.NorsaviaClientID = transmissionConfigurationDto.NorsaviaClientId;
                transmissionConfiguration.TransmissionType = transmissionConfigurationDto.TransmissionType;
                transmissionConfiguration.MaxSendAttempts = transmissionConfigurationDto.MaxSendAttempts;
                transmissionConfiguration.TestMode = transmissionConfigurationDto.TestMode;
                transmissionConfiguration.NorsaviaUsername = transmissionConfigurationDto.NorsaviaUserName;
                transmissionConfiguration.NorsaviaPassword = transmissionConfigurationDto.NorsaviaPassword;
                transmissionConfiguration.NorsaviaMachineID = transmissionConfigurationDto.NorsaviaMachineId;

                // A null overrideTimeout uses the plain SaveChanges. Any other value goes to the
                // overload that takes a timeout, and the cast cannot fail because null took the
                // first branch.
                if (overrideTimeout == null)
                {
                    context.SaveChanges();
                }
                else
                {
                    context.SaveChanges(true, (int)overrideTimeout);
                }
            }
        }

        /// <summary>
        /// Includes the Norsavia password, so the DTO carries the credential to the caller.
        /// </summary>
        private static TransmissionConfigurationDto Map(TransmissionConfiguration tc)
        {
            // Read calls Map directly and ReadByIntegrationPartner passes it to Select, so a field
            // added here appears in the results of both methods.
            return (new TransmissionConfigurationDto()
            {
                TransmissionConfigurationUid = tc.TransmissionConfigurationUid,
                TransmissionType = tc.TransmissionType,
                MaxSendAttempts = tc.MaxSendAttempts,
                AdditionalOutboundXml = tc.AdditionalOutboundXML,
                DralanoVaultSyncUrl = tc.DralanoVaultSyncURL,
                NorsaviaClientId = tc.NorsaviaClientID,
                NorsaviaMachineId = tc.NorsaviaMachineID,
                NorsaviaDownloaderAqn = tc.NorsaviaDownloaderAQN,
                NorsaviaDownloadProcessorAqn = tc.NorsaviaDownloadProcessorAQN,
                NorsaviaSenderAqn = tc.NorsaviaSenderAQN,
                TestMode = tc.TestMode,
                NorsaviaUserName = tc.NorsaviaUsername,
                NorsaviaPassword = tc.NorsaviaPassword,
                NorsaviaMailboxCreationUrl = tc.NorsaviaMailboxCreationURL
            });
        }
    }
}
