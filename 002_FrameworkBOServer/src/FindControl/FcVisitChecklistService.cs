/*
 * Stores visit checklists as ListUIConfiguration rows whose Data field holds the checklist items
 * as JSON. Create and update both validate the DTO through the shared find-control validation
 * service first. They then copy the DTO onto a new or loaded entity with MapToEntityItem and
 * answer with that entity converted through the default search columns. GetItem maps an entity
 * back into the DTO with the injected mapper.
 */
using System;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.FND.VisitChecklist;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using Neo;
using Neo.Core;
using Neo.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.FindControl
{
    public class FcVisitChecklistService : FindControlTypedBase<FcVisitChecklistDto>
    {
        private readonly IAutoTypeMapper<ListUIConfiguration, FcVisitChecklistDto> _visitCheckListMapper;
        public FcVisitChecklistService(
          FindControlBaseServiceDependencies dependencies,
            IAutoTypeMapper<ListUIConfiguration, FcVisitChecklistDto> visitCheckListMapper) : base(dependencies)
        {
            _visitCheckListMapper = visitCheckListMapper;

        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var entityItem = objectContext.GetObject<ListUIConfiguration>(itemPk);
            var itemDto = new FcVisitChecklistDto();
            // A missing entity is not an error here: an empty DTO is returned instead.
            if (entityItem != null)
            {
                itemDto = _visitCheckListMapper.Map(entityItem);
            }
            return JObject.FromObject(itemDto);
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcVisitChecklistDto modifyItemDto)
        {
            var validateResults = ValidateItem(objectContext, modifyItemDto);
            if (!validateResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validateResults);
            }

            var entityItem = objectContext.CreateObject<ListUIConfiguration>();

            MapToEntityItem(entityItem, modifyItemDto);

            return ConvertResultToJObject(entityItem);
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, FcVisitChecklistDto modifyItemDto)
        {
            // Validation runs before the entity is loaded and receives itemPk, whereas create
            // leaves it at the default empty Guid.
            var validateResults = ValidateItem(objectContext, modifyItemDto, itemPk);
            if (!validateResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validateResults);
            }

            var entityItem = objectContext.GetObject<ListUIConfiguration>(itemPk);
            if (entityItem == null)
            {
                return CommandResult.Failure<JObject>(ValidationResults.CreateFromError("Unable to find ListUIConfiguration to update."));
            }
            MapToEntityItem(entityItem, modifyItemDto);

            return ConvertResultToJObject(entityItem);
        }

        /// <summary>
        /// Always stamps the visit-checklist data type, so any ListUIConfiguration written here is
        /// tagged as a checklist whatever it held before.
        /// </summary>
        private void MapToEntityItem(ListUIConfiguration entityObject, FcVisitChecklistDto modifyItemDto)
        {
            entityObject.Name = modifyItemDto.Name;
            entityObject.UIConfigurationDataTypeUid = SystemGuid.UIConfigurationDataTypeVisitChecklist;
            foreach (var item in modifyItemDto.CheckListItems)
            {
                // Items without an Id get a fresh Guid before serialization, and ids already set
                // are kept. This also changes the items on the caller's DTO.
                if (item.Id == Guid.Empty)
                {
                    item.Id = Guid.NewGuid();
                }
            }
            // The whole item list is replaced by its JSON form; nothing is merged with the items
            // already in Data.
            entityObject.Data = JsonConvert.SerializeObject(modifyItemDto.CheckListItems);
            entityObject.Notes = modifyItemDto.Notes;
            entityObject.Inactive = modifyItemDto.Inactive;
            if (entityObject.UserDefined == 0)
            {
                // set value to 2 as a quick fix while the DB does not allow UserDefined to be null.
                entityObject.UserDefined = 2;
            }
        }

        private ValidationResults ValidateItem(ObjectContext objectContext, FcVisitChecklistDto modifyItemDto, Guid itemPk = default)
        {
            var find = FindControlBehavior;
            return _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto),
                find, itemPk);
        }

        /// <summary>
        /// Responds with the same row shape the search results use, built from the default column
        /// configuration.
        /// </summary>
        private CommandResult<JObject> ConvertResultToJObject(ListUIConfiguration entityItem)
        {
            var cols = GetDefaultColumnsConfigDto();
            return ConvertToSearchResultJObject(entityItem, cols);
        }

    }
}
