/*
 * Serves integration partner items for a find control. GetItem maps a ListIntegrationPartner to
 * its DTO. Create and update validate the DTO, get or create the entity, copy four fields and
 * adjust the UserDefined flag. They return the entity itself, not a view row, as a search-result
 * JObject built with the default columns config.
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
    public class FcIntegrationPartnerService : FindControlTypedBase<FcIntegrationPartnerDto>
    {
        /// <summary>
        /// Used only for reads; writes copy fields by hand in MapToEntityItem.
        /// </summary>
        private readonly IAutoTypeMapper<ListIntegrationPartner, FcIntegrationPartnerDto> _IntegrationPartnerMapper;

        public FcIntegrationPartnerService(FindControlBaseServiceDependencies dependencies, IAutoTypeMapper<ListIntegrationPartner, FcIntegrationPartnerDto> IntegrationPartnerMapper) :
                        base(dependencies)
        {
            _IntegrationPartnerMapper = IntegrationPartnerMapper;
        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var factory = new ListIntegrationPartnerFactory(objectContext);
            var IntegrationPartner = factory.FindObject(itemPk);

            return JObject.FromObject(_IntegrationPartnerMapper.Map(IntegrationPartner));
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, FcIntegrationPartnerDto modifyItemDto)
        {
            var findControlBehavior = FindControlBehavior;
            var defaultColumnsConfigDto = GetDefaultColumnsConfigDto();
            // A validation failure returns before the entity is looked up, so nothing is changed.
            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), findControlBehavior, itemPk);
            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var factory = new ListIntegrationPartnerFactory(objectContext);
            var entityObject = factory.FindObject(itemPk);
            MapToEntityItem(entityObject, modifyItemDto);

            return ConvertToSearchResultJObject(entityObject, defaultColumnsConfigDto);

        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcIntegrationPartnerDto modifyItemDto)
        {
            var findControlBehavior = FindControlBehavior;
            var defaultColumnsConfigDto = GetDefaultColumnsConfigDto();
            // An empty Guid is passed as the key because the item does not exist yet.
            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), findControlBehavior, new Guid());
            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var factory = new ListIntegrationPartnerFactory(objectContext);
            // The new entity gets its fields from the same mapping that update uses.
            var entityObject = factory.CreateObject();
            MapToEntityItem(entityObject, modifyItemDto);

            return ConvertToSearchResultJObject(entityObject, defaultColumnsConfigDto);

        }

        /// <summary>
        /// ExternalID, Name, Notes and Inactive are overwritten from the DTO as they are, including
        /// null values.
        /// </summary>
        private void MapToEntityItem(ListIntegrationPartner entityObject, FcIntegrationPartnerDto modifyItemDto)
        {
            entityObject.ExternalID = modifyItemDto.ExternalID;
            entityObject.Name = modifyItemDto.Name;
            entityObject.Notes = modifyItemDto.Notes;
            entityObject.Inactive = modifyItemDto.Inactive;
            // On both create and update, a Default value becomes YesProtected; any other
            // UserDefined value is left unchanged.
            if (entityObject.UserDefined == (short)UserDefinedType.Default)
            {
                entityObject.UserDefined = (short)UserDefinedType.YesProtected;
            }
        }
    }
}
