/*
 * Typed find-control service for patient conditions that converts between ListPatientCondition
 * entities and FcPatientConditionListItemDto. GetItem loads the entity through
 * ListPatientConditionFactory and maps it to the DTO. UpdateItem and CreateItem first validate the
 * DTO as JSON through the shared validation service. They then load or create the entity, copy the
 * DTO fields onto it, and return it as a search-result row. Colors are stored on the entity as
 * ints and travel to the client as hex strings, and CustomColorConverter converts them in both
 * directions.
 */
using AppService.Core.Models.FindControl;
using AppService.Core.Utilities;
using AppService.Frameworks.Validation;
using AppService.Frameworks.Core;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Ardalis.GuardClauses;
using Newtonsoft.Json.Linq;
using System;

namespace FrameworkBO.Server.FindControl
{
    public class FcPatientConditionService : FindControlTypedBase<FcPatientConditionListItemDto>
    {

        public FcPatientConditionService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var factory = new ListPatientConditionFactory(objectContext);
            var obj = factory.FindObject(itemPk);
            var result = MapToDto(obj);
            // The DTO is serialized to a JObject, so the client sees DTO property names such as Id
            // rather than the entity's PatientConditionUid.
            return JObject.FromObject(result);
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk,
            FcPatientConditionListItemDto modifyItemDto)
        {
            var find = FindControlBehavior;
            var colsDto = GetDefaultColumnsConfigDto();

            // Validate Dto, this also sets ToBeChecked with the changed fields
            var vrs = _findControlValidationService.ValidateItemDto(
                objectContext,
                JObject.FromObject(modifyItemDto),
                find,
                itemPk
            );
            // Validation runs before the entity is fetched, so an invalid DTO returns the
            // validation result and this method loads and changes nothing.
            if (!vrs.IsValid)
            {
                return CommandResult.Failure<JObject>(vrs);
            }

            var objectFactory = new ListPatientConditionFactory(objectContext);

            var entityObject = objectFactory.FindObject(itemPk);
            // The changes are applied to the entity held by the object context. This method does
            // not save them, and the returned row is built from the modified entity.
            MapToEntityItem(entityObject, modifyItemDto);

            return ConvertToSearchResultJObject(entityObject, colsDto);
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcPatientConditionListItemDto modifyItemDto)
        {
            var find = FindControlBehavior;
            var colsDto = GetDefaultColumnsConfigDto();

            // Validate Dto, this also sets ToBeChecked with the changed fields
            var vrs = _findControlValidationService.ValidateItemDto(
                objectContext,
                JObject.FromObject(modifyItemDto),
                find
            );
            if (!vrs.IsValid)
            {
                return CommandResult.Failure<JObject>(vrs);
            }

            var objectFactory = new ListPatientConditionFactory(objectContext);

            // The new entity gets its fields only from MapToEntityItem, including the UserDefined
            // change from 0 to 2.
            var entityObject = objectFactory.CreateObject();
            MapToEntityItem(entityObject, modifyItemDto);

            return ConvertToSearchResultJObject(entityObject, colsDto);
        }

        private FcPatientConditionListItemDto MapToDto(ListPatientCondition entityObject)
        {
            // Color is an int on the entity. It is turned into a string and then into hex for the
            // DTO.
            var colorStr = CustomColorConverter.FromIntToHex(entityObject.Color.ToString());

            var dto = new FcPatientConditionListItemDto();
            dto.Id = entityObject.PatientConditionUid;
            dto.ExternalID = entityObject.ExternalID;
            dto.Name = entityObject.Name;
            dto.Notes = entityObject.Notes;
            dto.Color = colorStr;
            // Both 1 and 2, the value set on edit, count as user defined. Only 0 maps to false.
            dto.UserDefined = entityObject.UserDefined == (int)UserDefinedTypes.Validated || entityObject.UserDefined == (int)UserDefinedTypes.Unvalidated;
            dto.Inactive = entityObject.Inactive;
            return dto;
        }


        private void MapToEntityItem(ListPatientCondition entityObject, FcPatientConditionListItemDto modifyItemDto)
        {
            entityObject.ExternalID = modifyItemDto.ExternalID;
            entityObject.Name = modifyItemDto.Name;
            entityObject.Notes = modifyItemDto.Notes;
            entityObject.Inactive = modifyItemDto.Inactive;
            // Color must be set on the DTO, since ToString is called on it before it is converted
            // to the stored int.
            entityObject.Color = CustomColorConverter.FromHexToInt(modifyItemDto.Color.ToString());
            // Only 0 is raised to 2. Entries that already hold 1 or 2 keep their value across
            // edits.
            if (entityObject.UserDefined == 0)
            {
                // Only change to user defined if entry is not system defined
                entityObject.UserDefined = 2;
            }
        }

        protected override JObject ConvertToSearchResultJObject(IEntityObject eo, FindControlColumnsConfigDto cols)
        {
            var objToJsonMapper = new JObject(); // New Dynamic Object
            foreach (var col in cols.Columns)
            {
                try
                {
                    // The value is read by column name, so each configured column must name a
                    // property of the entity. A failing read drops the column through the catch.
                    object eoVal = eo.GetProperty(col.ColumnName);
                    if (eoVal == null)
                    {
                        continue;
                    }
                    // Uses the same int-to-hex conversion as MapToDto, so search rows and GetItem
                    // show the same color text.
                    if (col.ColumnName == "Color")
                    {
                        // Convert color to string on front
                        eoVal = CustomColorConverter.FromIntToHex(eoVal.ToString());
                    }

                    objToJsonMapper[col.ColumnName] = JToken.FromObject(eoVal);

                }
                catch (Exception ex)
                {
                    //Do nothing if this happens, the FindControl will display an empty result...
                    ex.Message.ToString();
                }
            }

            //Always add the Primary Key (this is needed to add estate usage, gui links etc!!)
            var primaryKeyValue = eo.GetPrimaryKeyValue<Guid>();
            objToJsonMapper["Pk"] = JToken.FromObject(primaryKeyValue);

            return objToJsonMapper;
        }
    }
}
