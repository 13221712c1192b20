/*
 * Reads and updates transmission configuration records as transfer objects. Every public method
 * opens its own object context and builds a factory on it, then either looks a record up by uid or
 * queries by integration partner uid. Results are mapped to DTOs before the context is disposed.
 * Save copies a fixed subset of DTO fields back onto the loaded entity and commits with a default
 * timeout of 30 unless the caller supplies one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace FrameworkBO.Server.Repositories.Transmissions
{
    public class TransmissionConfigurationRepository
    :   RepositoryBase
    ,   ITransmissionConfigurationRepository
    {
        public TransmissionConfigurationRepository(
            IAppServerDbContext appServerDbContext)
        :   base(
                appServerDbContext)
        {
        }

        /// <summary>
        /// Returns null when no configuration has the given uid.
        /// </summary>
        public TransmissionConfigurationDto Read(
            Guid transmissionConfigurationUid)
        {
            using (
                ObjectContext objectContext
                =   AppServerDbContext
                    .GetDefaultObjectContext(
                        $"{nameof(TransmissionConfigurationRepository)}.{nameof(Read)}"))
            {
                TransmissionConfigurationFactory factory
                =   new TransmissionConfigurationFactory(
                        objectContext);

                TransmissionConfiguration transmissionConfiguration
                =   factory
                    .FindObject(
                        transmissionConfigurationUid);

                return
                    transmissionConfiguration == null
                    ?   null
                    :   Map(
                            transmissionConfiguration);
            }
        }
        
        /// <summary>
        /// Lists every configuration whose IntegrationPartnerUid equals the given uid, in whatever
        /// order the fetch returns them; no match gives an empty list.
        /// </summary>
        public IEnumerable<TransmissionConfigurationDto> ReadByIntegrationPartner(
            Guid integrationPartnerUid)
        {
            using (
                ObjectContext objectContext
                =   AppServerDbContext
                    .GetDefaultObjectContext(
                        $"{nameof(TransmissionConfigurationRepository)}.{nameof(ReadByIntegrationPartner)}"))
            {
                // The condition appended here is an equality test on IntegrationPartnerUid, not a
                // pattern match.
                DynamicQualifier likeCondition
                =   new DynamicQualifier();

                likeCondition.AppendCondition(
                    "IntegrationPartnerUid",
                    Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.Equals,
                    integrationPartnerUid);

                TransmissionConfigurationFactory factory
                =   new TransmissionConfigurationFactory(
                        objectContext);
                
                // The fetch uses the factory's entity map and the qualifier built above, with no
                // sort order.
                FetchSpecification fetchSpecification
                =   new FetchSpecification(
                        factory
                        .EntityMap)
                    {
                        Qualifier = likeCondition.Qualifer
                    };

                IEntityObjectList<TransmissionConfiguration> transmissionConfigurations
                =   factory
                    .Find(
                        fetchSpecification);

                // ToList runs Map over every result while the context is still open. Returning the
                // lazy Select instead would defer mapping until after the using block has disposed
                // the context.
                return
                    transmissionConfigurations
                    .Select(Map)
                    .ToList();
            }
        }

        /// <summary>
        /// Updates an existing record only: an unknown uid returns silently and nothing is created,
        /// and a null DTO throws on its first property read. Map reads fourteen entity fields, but
        /// only ten are written here. The uid, the downloader and sender type names and the
        /// mailbox-creation URL keep their stored values whatever the DTO holds.
        /// </summary>
        public void Save(
            TransmissionConfigurationDto transmissionConfigurationDto,
            int? overrideTimeout)
        {
            using (
                ObjectContext objectContext
                =   AppServerDbContext
                    .GetDefaultObjectContext(
                        $"{nameof(TransmissionConfigurationRepository)}.{nameof(Save)}"))
            {
                TransmissionConfigurationFactory factory
                =   new TransmissionConfigurationFactory(
                        objectContext);

                TransmissionConfiguration transmissionConfiguration
                =   factory
                    .FindObject(
                        transmissionConfigurationDto.TransmissionConfigurationUid);

                // Nothing returned or thrown shows that the record was missing, so a caller cannot
                // tell a skipped save from a completed one.
                if (transmissionConfiguration == null)
                {
                    return;
                }

                transmissionConfiguration.NorsaviaDownloadProcessorAQN
                    =   transmissionConfigurationDto.NorsaviaDownloadProcessorAqn;

                transmissionConfiguration.AdditionalOutboundXML
                    =   transmissionConfigurationDto.AdditionalOutboundXml;
                
                transmissionConfiguration.DralanoVaultSyncURL
                    =   transmissionConfigurationDto.DralanoVaultSyncUrl;
                
                transmissionConfiguration.NorsaviaClientID
                    =   transmissionConfigurationDto.NorsaviaClientId;
                
                transmissionConfiguration.TransmissionType
                    =   transmissionConfigurationDto.TransmissionType;
                
                transmissionConfiguration.MaxSendAttempts
                    =   transmissionConfigurationDto.MaxSendAttempts;
                
                transmissionConfiguration.TestMode
                    =   transmissionConfigurationDto.TestMode;
                
                transmissionConfiguration.NorsaviaUsername
                    =   transmissionConfigurationDto.NorsaviaUserName;

                transmissionConfiguration.NorsaviaPassword
                    =   transmissionConfigurationDto.NorsaviaPassword;

                transmissionConfiguration.NorsaviaMachineID
                    =   transmissionConfigurationDto.NorsaviaMachineId;

                // A null override saves with a timeout argument of 30; any other value is passed
                // through unchanged. For example, Save(dto, 120) passes 120 and Save(dto, 0)
                // passes 0.
                if (overrideTimeout == null)
                {
                    objectContext
                        .SaveChanges(
                            true,
                            30);
                }
                else
                { 
                    objectContext
                        .SaveChanges(
                            true,
                            overrideTimeout.Value);
                }
            }
        }
        
        /// <summary>
        /// Copies fourteen fields, turning the entity's ID, URL, XML and AQN suffixes into the
        /// DTO's Id, Url, Xml and Aqn spellings.
        /// </summary>
        private static TransmissionConfigurationDto Map(
            TransmissionConfiguration transmissionConfiguration)
        {
            TransmissionConfigurationDto transmissionConfigurationDto
            =   new TransmissionConfigurationDto
                {
                    TransmissionConfigurationUid        =   transmissionConfiguration.TransmissionConfigurationUid,
                    TransmissionType                    =   transmissionConfiguration.TransmissionType,
                    MaxSendAttempts                     =   transmissionConfiguration.MaxSendAttempts,
                    AdditionalOutboundXml               =   transmissionConfiguration.AdditionalOutboundXML,
                    DralanoVaultSyncUrl                  =   transmissionConfiguration.DralanoVaultSyncURL,
                    NorsaviaClientId                   =   transmissionConfiguration.NorsaviaClientID,
                    NorsaviaMachineId                  =   transmissionConfiguration.NorsaviaMachineID,
                    NorsaviaDownloaderAqn              =   transmissionConfiguration.NorsaviaDownloaderAQN,
                    NorsaviaDownloadProcessorAqn       =   transmissionConfiguration.NorsaviaDownloadProcessorAQN,
                    NorsaviaSenderAqn                  =   transmissionConfiguration.NorsaviaSenderAQN,
                    TestMode                            =   transmissionConfiguration.TestMode,
                    NorsaviaUserName                   =   transmissionConfiguration.NorsaviaUsername,
                    NorsaviaPassword                   =   transmissionConfiguration.NorsaviaPassword,
                    NorsaviaMailboxCreationUrl         =   transmissionConfiguration.NorsaviaMailboxCreationURL
                };

            return transmissionConfigurationDto;
        }
    }
}
