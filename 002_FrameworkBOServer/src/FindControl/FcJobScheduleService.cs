/*
 * Serves job schedule records to the find control. GetItem reads one record by key and returns it
 * as a mapped DTO in JSON. CreateItem and UpdateItem validate a DTO, map it onto a new or found
 * entity, save the context, and return the saved entity as a search-result row. Two injected
 * mappers handle the conversion, one in each direction.
 */
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json.Linq;
using System;

namespace FrameworkBO.Server.FindControl
{
    public class FcJobScheduleService : FindControlTypedBase<FcJobScheduleDto>
    {
        /// <summary>
        /// Copies DTO fields onto an entity it is handed, so the same mapper serves both a freshly
        /// created entity and one found by key.
        /// </summary>
        private readonly IAutoTypeMapper<FcJobScheduleDto, JobSchedule> _dtoToEntityJobScheduleMapper;
        /// <summary>
        /// Turns a stored entity into the DTO that GetItem serializes to JSON.
        /// </summary>
        private readonly IAutoTypeMapper<JobSchedule, FcJobScheduleDto> _entityToDtoJobScheduleMapper;

        public FcJobScheduleService(FindControlBaseServiceDependencies dependencies,
            IAutoTypeMapper<FcJobScheduleDto, JobSchedule> dtoToEntityJobScheduleMapper,
            IAutoTypeMapper<JobSchedule, FcJobScheduleDto> entityToDtoJobScheduleMapper) : base(dependencies)
        {
            _dtoToEntityJobScheduleMapper = dtoToEntityJobScheduleMapper;
            _entityToDtoJobScheduleMapper = entityToDtoJobScheduleMapper;
        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var findObject = new JobScheduleFactory(objectContext).FindObject(itemPk);
            // A missing key returns a failure named after this service type, for example
            // "FcJobScheduleService not found", instead of mapping null.
            if (findObject == null)
            {
                return CommandResult.Failure<JObject>(GetType().Name + " not found");
            }

            return JObject.FromObject(_entityToDtoJobScheduleMapper.Map(findObject));
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcJobScheduleDto modifyItemDto)
        {
            // The DTO is serialized to JSON for the inherited validation service, and no entity is
            // created unless it passes.
            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), FindControlBehavior);

            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var columnsConfigDto = GetDefaultColumnsConfigDto();
            var factory = new JobScheduleFactory(objectContext);
            // The factory creates the entity in this context and the mapper fills it, so the
            // mapping must finish before SaveChanges writes it.
            var entity = _dtoToEntityJobScheduleMapper.Map(modifyItemDto, factory.CreateObject());
            objectContext.SaveChanges();

            return ConvertToSearchResultJObject(entity, columnsConfigDto);
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, FcJobScheduleDto modifyItemDto)
        {
            // Unlike CreateItem, the key is passed to the validator. Validation runs before the
            // lookup, so an invalid DTO for a missing key reports validation errors rather than
            // not found.
            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), FindControlBehavior, itemPk);

            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var columnsConfigDto = GetDefaultColumnsConfigDto();
            var findObject = new JobScheduleFactory(objectContext).FindObject(itemPk);

            if (findObject == null)
            {
                return CommandResult.Failure<JObject>(GetType().Name + " not found");
            }

            // Maps onto the found entity in place, so SaveChanges persists the edits to the
            // existing row.
            var entity = _dtoToEntityJobScheduleMapper.Map(modifyItemDto, findObject);
            objectContext.SaveChanges();
            
            return ConvertToSearchResultJObject(entity, columnsConfigDto);
        }
    }
}
