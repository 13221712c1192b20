/*
 * Serves lab bill codes to the find control. GetItem maps a stored list entity to a DTO and
 * returns it as JSON. CreateItem and UpdateItem validate a DTO, copy its fields onto a new or
 * found list entity through MapToEntityItem, and save the context. They then reload the row
 * through a separate view factory to build the search-result row. Only reads use the injected
 * mapper, while writes copy fields by hand.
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
    public class FcLabBillCodeService : FindControlTypedBase<FcLabBillCodeDto>
    {
        /// <summary>
        /// Used only in the read direction, by GetItem.
        /// </summary>
        private readonly IAutoTypeMapper<ListLabBillCode, FcLabBillCodeDto> _labBillCodeMapper;

        public FcLabBillCodeService(FindControlBaseServiceDependencies dependencies,
            IAutoTypeMapper<ListLabBillCode, FcLabBillCodeDto> labBillCodeMapper) : base(dependencies)
        {
            _labBillCodeMapper = labBillCodeMapper;
        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var findObject = new ListLabBillCodeFactory(objectContext).FindObject(itemPk);
            return JObject.FromObject(_labBillCodeMapper.Map(findObject));
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk,
            FcLabBillCodeDto modifyItemDto)
        {
            // Behavior and column settings are read before validation, so they are fetched even
            // when validation fails.
            var findControlBehavior = FindControlBehavior;
            var columnsConfigDto = GetDefaultColumnsConfigDto();

            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), findControlBehavior, itemPk);

            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var entityObject = new ListLabBillCodeFactory(objectContext).FindObject(itemPk);
            MapToEntityItem(entityObject, modifyItemDto);
            objectContext.SaveChanges();

            // The lookup happens after SaveChanges and is keyed by the entity's LabBillCodeUid, so
            // the returned row comes from the view type rather than from the edited list entity.
            var resultEntity = new ViewLabBillCodeFactory(objectContext).FindObject(entityObject.LabBillCodeUid);
            return ConvertToSearchResultJObject(resultEntity, columnsConfigDto);
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcLabBillCodeDto modifyItemDto)
        {
            var findControlBehavior = FindControlBehavior;
            var columnsConfigDto = GetDefaultColumnsConfigDto();

            // No key is passed here, unlike UpdateItem, since the item does not yet exist.
            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), findControlBehavior);

            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var entityObjectFactory = new ListLabBillCodeFactory(objectContext);
            // The entity comes from a factory bound to this context, which is how the later
            // SaveChanges writes it.
            var entityObject = entityObjectFactory.CreateObject();
            MapToEntityItem(entityObject, modifyItemDto);
            objectContext.SaveChanges();

            var findObject = new ViewLabBillCodeFactory(objectContext).FindObject(entityObject.LabBillCodeUid);
            return ConvertToSearchResultJObject(findObject, columnsConfigDto);
        }

        /// <summary>
        /// Shared by create and update. It copies six editable fields from the DTO and touches
        /// UserDefined only while it is still zero, so any nonzero value already stored is kept.
        /// </summary>
        private void MapToEntityItem(ListLabBillCode entityObject, FcLabBillCodeDto modifyItemDto)
        {
            entityObject.ExternalID = modifyItemDto.ExternalID;
            entityObject.Name = modifyItemDto.Name;
            entityObject.Notes = modifyItemDto.Notes;
            entityObject.Inactive = modifyItemDto.Inactive;
            entityObject.InsurancePlanUid = modifyItemDto.InsurancePlanUid;
            entityObject.HL7PartnerUid = modifyItemDto.HL7PartnerUid;
            if (entityObject.UserDefined == 0)
                 entityObject.UserDefined = (short) UserDefinedType.FalseValue; 
        }
    }
}
