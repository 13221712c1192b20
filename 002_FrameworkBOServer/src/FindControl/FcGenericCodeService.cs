/*
 * Serves a find control over generic codes with typed DTOs: it reads one item, updates one and
 * creates one. Each operation first requires the find behavior to name a business object and then
 * resolves an entity map for it. A read fetches the entity whose configured primary key column
 * equals the given key and maps it to a DTO. A write checks permission, validates the DTO in JSON
 * form, maps it onto a fetched or newly created entity and returns that entity as a search-result
 * row.
 */
using System;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.FindControl;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FcGenericCodeService : FindControlTypedBase<FcGenericCodeDto>
    {
        /// <summary>
        /// Turns the fetched entity into the DTO that GetItem returns.
        /// </summary>
        private readonly IAutoTypeMapper<IEntityObject, FcGenericCodeDto> _businessObjectToDtoMapper;
        /// <summary>
        /// Copies DTO values onto an entity: a fetched one for updates or a newly created one for
        /// inserts.
        /// </summary>
        private readonly IAutoTypeMapper<FcGenericCodeDto, IEntityObject> _dtoToBusinessObjectMapper;

        public FcGenericCodeService(FindControlBaseServiceDependencies dependencies,
            IAutoTypeMapper<IEntityObject, FcGenericCodeDto> businessObjectToDtoMapper,
            IAutoTypeMapper<FcGenericCodeDto, IEntityObject> dtoToBusinessObjectMapper) : base(dependencies)
        {
            _businessObjectToDtoMapper = businessObjectToDtoMapper;
            _dtoToBusinessObjectMapper = dtoToBusinessObjectMapper;
        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            ListFindControlBehavior behavior = FindControlBehavior;

            // Without a business object there is no entity map to query, so the request fails and
            // the message names the find table.
            if (behavior.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>(
                    "Cannot find BusinessObject for find table " + behavior.Name);
            }

            IEntityMap map =
                ObjectContext.EntityMapFactory.GetMap(behavior
                    .BusinessObject);

            // The default column config supplies the primary key column name that the filter below
            // is built on.
            FindControlColumnsConfigDto flatColumnsForSearchDto = GetDefaultColumnsConfigDto();

            DynamicQualifier qualifier = new DynamicQualifier();

            FetchSpecification spec = new FetchSpecification(map);

            // The condition is primary key equals itemPk, so the query targets the single item
            // with that key.
            qualifier.AppendCondition(flatColumnsForSearchDto.PrimaryKey, itemPk);

            spec.Qualifier = qualifier.Qualifer;

            IEntityObject bo = objectContext.GetObject(spec,
                GetObjectsRules.ExecuteQueryRefreshExisting);

            var findControlDto = _businessObjectToDtoMapper.Map(bo);

            // The JObject is returned directly and becomes the successful command result.
            return (JObject.FromObject(findControlDto));
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk,
            FcGenericCodeDto modifyItemDto)
        {
            ListFindControlBehavior behavior = FindControlBehavior;

            if (behavior.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>(
                    "Cannot find BusinessObject for find table " + behavior.Name);
            }

            // Permission is checked before validation and before any fetch, so a denied caller
            // gets the security failure converted to a result with no value.
            var security = CanModifyItem();
            if (security.IsFailure)
            {
                return security.Convert<JObject>(null);
            }

            // Writes use the edit business object when one is configured and fall back to the read
            // one, while GetItem always uses BusinessObject.
            IEntityMap map =
                ObjectContext.EntityMapFactory.GetMap(behavior.EditBusinessObject ?? behavior.BusinessObject);

            FindControlColumnsConfigDto flatColumnsForSearchDto = GetDefaultColumnsConfigDto();

            // The DTO is validated as JSON together with the item key, so the rules can tell which
            // existing item is being changed.
            ValidationResults validationResult = _findControlValidationService.ValidateItemDto(objectContext,
                JObject.FromObject(modifyItemDto), behavior, itemPk);
            if (!validationResult.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResult);
            }

            DynamicQualifier qualifier = new DynamicQualifier();

            FetchSpecification spec = new FetchSpecification(map);

            qualifier.AppendCondition(flatColumnsForSearchDto.PrimaryKey, itemPk);

            spec.Qualifier = qualifier.Qualifer;

            IEntityObject model = objectContext.GetObject(spec,
                GetObjectsRules.ExecuteQueryRefreshExisting);

            // DTO values land on the fetched entity rather than on a new one, and the result is
            // shaped as a search row with the same column config.
            var mappedModel = _dtoToBusinessObjectMapper.Map(modifyItemDto, model);

            return (ConvertToSearchResultJObject(mappedModel, flatColumnsForSearchDto));
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext,
            FcGenericCodeDto modifyItemDto)
        {
            ListFindControlBehavior behavior = FindControlBehavior;

            if (behavior.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>(
                    "Cannot find BusinessObject for find table " + behavior.Name);
            }

            var security = CanCreateItem();
            if (security.IsFailure)
            {
                return security.Convert<JObject>(null);
            }

            FindControlColumnsConfigDto flatColumnsForSearchDto = GetDefaultColumnsConfigDto();

            // Guid.Empty stands for the item key because a new item has none yet.
            ValidationResults validationResult = _findControlValidationService.ValidateItemDto(objectContext,
                JObject.FromObject(modifyItemDto), behavior, Guid.Empty);
            if (!validationResult.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResult);
            }

            IEntityMap map =
                ObjectContext.EntityMapFactory.GetMap(behavior.EditBusinessObject ?? behavior.BusinessObject);
            // A new entity of the map's object type is created in the given context and then
            // filled from the DTO.
            IEntityObject model = objectContext.CreateObject(map.ObjectType);

            var mappedModel = _dtoToBusinessObjectMapper.Map(modifyItemDto, model);

            return (ConvertToSearchResultJObject(mappedModel, flatColumnsForSearchDto));
        }
    }
}
