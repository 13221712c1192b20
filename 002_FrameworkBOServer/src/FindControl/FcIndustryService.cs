/*
 * Handles get, update and create for industry records behind a find control. Entities are loaded
 * or created through ListIndustryFactory on the caller's ObjectContext, and each result is
 * returned as a JObject inside a CommandResult. GetItem maps the entity to FcIndustryDto with the
 * injected mapper. UpdateItem and CreateItem first validate the DTO with the base class's
 * validation service, then copy its fields onto the entity with MapToEntityItem. They return the
 * entity shaped as a search-result row using the default column configuration.
 */
using System;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FcIndustryService : FindControlTypedBase<FcIndustryDto>
    {
        /// <summary>
        /// Used only by GetItem; the write paths copy fields by hand in MapToEntityItem instead.
        /// </summary>
        private readonly IAutoTypeMapper<ListIndustry, FcIndustryDto> _industryMapper;
        public FcIndustryService(
          FindControlBaseServiceDependencies dependencies,
          IAutoTypeMapper<ListIndustry, FcIndustryDto> industryMapper)
          : base(dependencies)
        {
            this._industryMapper = industryMapper;
        }

        /// <summary>
        /// Looks up the industry by primary key, maps it to the DTO, and serializes that DTO into
        /// the JObject payload.
        /// </summary>
        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            ListIndustry entity = new ListIndustryFactory(objectContext).FindObject(itemPk);
            var itemDto = _industryMapper.Map(entity); 
            return (CommandResult<JObject>)JObject.FromObject(itemDto);
        }

        public override CommandResult<JObject> UpdateItem(
          ObjectContext objectContext,
          Guid itemPk,
          FcIndustryDto modifyItemDto)
        {
            ListFindControlBehavior findControlBehavior = this.FindControlBehavior;
            FindControlColumnsConfigDto colConfigDto = this.GetDefaultColumnsConfigDto();
            // Validation runs against the DTO serialized to JSON, with the real key, before any
            // entity is touched. An invalid DTO returns its validation results as a failure and
            // leaves the entity unchanged.
            ValidationResults validationResults = this._findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), findControlBehavior, itemPk);
            if (!validationResults.IsValid)
                return CommandResult.Failure<JObject>((IValidationResults)validationResults);
            ListIndustry entityObject = new ListIndustryFactory(objectContext).FindObject(itemPk);
            this.MapToEntityItem(entityObject, modifyItemDto);
            JObject resultVal = this.ConvertToSearchResultJObject((IEntityObject)entityObject, colConfigDto);
            return (CommandResult<JObject>)resultVal;
        }

        /// <summary>
        /// Follows the same steps as UpdateItem, except that the entity comes from the factory's
        /// CreateObject instead of a lookup.
        /// </summary>
        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcIndustryDto modifyItemDto)
        {
            ListFindControlBehavior findControlBehavior = this.FindControlBehavior;
            FindControlColumnsConfigDto colConfigDto = this.GetDefaultColumnsConfigDto();
            // Guid.Empty is passed as the item key because the record has no key yet.
            ValidationResults validationResults = this._findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), findControlBehavior, Guid.Empty);
            if (!validationResults.IsValid)
                return CommandResult.Failure<JObject>((IValidationResults)validationResults);
            ListIndustryFactory industryFactory = new ListIndustryFactory(objectContext);
            ListIndustry entityObject = industryFactory.CreateObject();
            this.MapToEntityItem(entityObject, modifyItemDto);
            JObject resultVal = this.ConvertToSearchResultJObject((IEntityObject)entityObject, colConfigDto);
            return (CommandResult<JObject>)resultVal;
        }

        /// <summary>
        /// Copies the five editable fields onto the entity. UserDefined is set to 2 only while it
        /// is still 0, so a value that is already non-zero survives both create and update.
        /// </summary>
        private void MapToEntityItem(ListIndustry entityObject, FcIndustryDto modifyItemDto)
        {
            entityObject.ExternalID = modifyItemDto.ExternalID;
            entityObject.Name = modifyItemDto.Name;
            entityObject.Notes = modifyItemDto.Notes;
            entityObject.Inactive = modifyItemDto.Inactive;
            entityObject.IndustryCode = modifyItemDto.IndustryCode;
            if (entityObject.UserDefined != (short)0)
                return;
            entityObject.UserDefined = (short)2;
        }
    }
}
