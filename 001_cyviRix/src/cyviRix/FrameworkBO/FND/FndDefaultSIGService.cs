/*
 * Reads, creates and updates provider default SIG records through an ObjectContext. GetList looks
 * up the user's KDB configuration id and fetches the active records under it, mapping each one to
 * a DefaultSigDto. SaveDefaultSIG copies a DTO onto a new or existing entity and saves it at once.
 * GetDefaultSIG loads a single record by id and wraps the outcome in a CommandResult.
 */
using AppService.Core.Models.FNC.Rx;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.FrameworkBO.Rx;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Frameworks.Core.Extensions;


namespace cyviRix.FrameworkBO.FND
{
    public class FndDefaultSIGService : IFndDefaultSIGService
    {
        public CommandResult<List<DefaultSigDto>> GetList(ObjectContext objectContext, Guid currentUserId)
        {
            KdbConfigService kdbConfigService = new KdbConfigService();
            var list = new List<DefaultSigDto>();

            Guid? kdbConfigId = kdbConfigService.GetKdbConfigId(objectContext, currentUserId);
            // If no configuration id is found, or the id is Guid.Empty, the query is skipped and a
            // successful empty list is returned, not a failure.
            if (kdbConfigId != null && kdbConfigId.Value != System.Guid.Empty)
            {
                FluentDynamicQualifier fnq = new FluentDynamicQualifier();
                fnq.AppendCondition("Inactive", false);
                fnq.AppendCondition("KdbConfigurationUid", kdbConfigId.Value);
                FetchSpecification fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ProviderDefaultSIG)))
                {
                    Qualifier = fnq.Qualifier
                };

                IEntityObjectList<ProviderDefaultSIG> entities = objectContext.GetObjects<ProviderDefaultSIG>(fs);
                list = entities.Select(x => x.Map<DefaultSigDto>()).ToList();
            }
            return CommandResult.Success(list);
        }

        public ProviderDefaultSIG SaveDefaultSIG(ObjectContext objectContext, Guid currentUserId, DefaultSigDto defaultSIG)
        {
            ProviderDefaultSIG entity = null;
            // An empty id means a new record, so a new entity is created.
            if (defaultSIG.ProviderDefaultSigId == System.Guid.Empty)
            {
                entity = objectContext.CreateObject<ProviderDefaultSIG>();
            }
            else
            {
                entity = objectContext.GetObject<ProviderDefaultSIG>(defaultSIG.ProviderDefaultSigId);
                // A non-empty id that matches no stored record also creates a new entity, which
                // then takes the caller's id.
                if (entity == null)
                {
                    entity = objectContext.CreateObject<ProviderDefaultSIG>();
                }
            }

            if (defaultSIG.ProviderDefaultSigId != System.Guid.Empty)
                entity.ProviderDefaultSIGUid = defaultSIG.ProviderDefaultSigId;
            entity.MedicationSIGUid = defaultSIG.MedicationSigId;
            entity.KdbConfigurationUid = defaultSIG.KdbConfigurationId;
            entity.ExternalID = defaultSIG.ExternalId;
            entity.Name = defaultSIG.Name;
            entity.Notes = defaultSIG.Notes;
            // Inactive is reset only on newly created entities, so saving an existing inactive
            // record does not reactivate it.
            if (entity.IsCreated)
                entity.Inactive = false;
            entity.LastModifiedByUid = currentUserId;
            entity.LastModifiedDate = System.DateTime.Now;
            // The save happens inside this method, so callers receive an entity that is already
            // persisted.
            objectContext.SaveChanges(true, 30, FndAuditHelper.GetAuditStringNoVisit(), null);

            return entity;
        }
        public CommandResult<DefaultSigDto> GetDefaultSIG(ObjectContext objectContext, Guid defaultSIGId)
        {
            ProviderDefaultSIG entity = objectContext.GetObject<ProviderDefaultSIG>(defaultSIGId);
            if (entity == null)
            {
                // A missing id gives a failure result with a message instead of throwing.
                return CommandResult.Failure<DefaultSigDto>("Unable to load default SIG with Id = " + defaultSIGId);
            }

            // This relies on an implicit conversion from DefaultSigDto to
            // CommandResult<DefaultSigDto>.
            CommandResult<DefaultSigDto> result = entity.Map<DefaultSigDto>();

            return result;
        }
    }
}
