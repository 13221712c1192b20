/*
 * Untyped find-control service for phone types that works on raw JObject payloads. GetItem fetches
 * the record by the configured primary-key column through the map of BusinessObject. It then
 * builds a JSON object from the configured columns plus ExternalID and a boolean UserDefined.
 * UpdateItem and CreateItem validate the incoming JObject first. They then fetch or create an
 * entity from EditBusinessObject when it is set, otherwise from BusinessObject, and pass it to
 * MapToEntityItem. MapToEntityItem copies a fixed set of fields and returns the entity as a
 * search-result row. Each public method fails at once if BusinessObject is missing.
 */
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using AppService.Frameworks.Core;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Newtonsoft.Json.Linq;
using System;

namespace FrameworkBO.Server.FindControl
{
    public class FcPhoneTypeService : FindControlBaseService
    {

        public FcPhoneTypeService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var find = FindControlBehavior;

            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>(
                    "Cannot find BusinessObject for find table " + find.Name);
            }

            // Get the object and the columns to show
            IEntityMap entityMap = ObjectContext.EntityMapFactory.GetMap(find.BusinessObject);

            var colsDto = GetDefaultColumnsConfigDto();

            var qualifier = new DynamicQualifier();
            var fetchSpec = new FetchSpecification(entityMap);
            qualifier.AppendCondition(colsDto.PrimaryKey, itemPk);
            fetchSpec.Qualifier = qualifier.Qualifer;

            // GetItem reads through the map of BusinessObject, while edits prefer
            // EditBusinessObject. The two can target different entity maps when both are
            // configured.
            var eo = objectContext.GetObject(fetchSpec, GetObjectsRules.CreateUpdateIfOutdated);


            // The column list from the default config decides which properties appear besides
            // ExternalID and UserDefined.
            return ConvertToJArray(eo, colsDto.Columns);
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, JObject modifyItemDto)
        {
            var find = FindControlBehavior;

            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>(
                    "Cannot find BusinessObject for find table " + find.Name);
            }

            // Falls back to BusinessObject when no edit object is configured, and the guard above
            // makes sure that one exists.
            IEntityMap entityMap = ObjectContext.EntityMapFactory.GetMap(find.EditBusinessObject ?? find.BusinessObject);

            var colsDto = GetDefaultColumnsConfigDto();

            // Validate Dto, this also sets ToBeChecked with the changed fields
            var vrs = _findControlValidationService.ValidateItemDto(
                objectContext,
                modifyItemDto,
                find,
                itemPk
            );
            // Failed validation returns before the fetch, so no entity is loaded or changed.
            if (!vrs.IsValid)
            {
                return CommandResult.Failure<JObject>(vrs);
            }

            var qualifier = new DynamicQualifier();
            var fetchSpec = new FetchSpecification(entityMap);
            qualifier.AppendCondition(colsDto.PrimaryKey, itemPk);
            fetchSpec.Qualifier = qualifier.Qualifer;

            var entityObject = objectContext.GetObject(fetchSpec, GetObjectsRules.CreateUpdateIfOutdated);

            return MapToEntityItem(find, entityObject, modifyItemDto);
        }
        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, JObject modifyItemDto)
        {
            var find = FindControlBehavior;

            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>(
                    "Cannot find BusinessObject for find table " + find.Name);
            }

            GetDefaultColumnsConfigDto();

            // Validate Dto, this also sets ToBeChecked with the changed fields
            var vrs = _findControlValidationService.ValidateItemDto(
                objectContext,
                modifyItemDto,
                find
            );
            if (!vrs.IsValid)
            {
                return CommandResult.Failure<JObject>(vrs);
            }

            var entityMap = ObjectContext.EntityMapFactory.GetMap(find.EditBusinessObject ?? find.BusinessObject);
            // A fresh entity of the map's object type is created in the context, and its fields
            // come only from MapToEntityItem.
            var entityObject = objectContext.CreateObject(entityMap.ObjectType);

            return MapToEntityItem(find, entityObject, modifyItemDto);
        }

        /// <summary>
        /// Builds the GetItem payload. Each configured column is copied unless its value is null,
        /// and then ExternalID and UserDefined are written explicitly after the loop. Any exception
        /// returns a failure with its message, and "Id" is added only after the try block succeeds.
        /// </summary>
        private CommandResult<JObject> ConvertToJArray(IEntityObject entityObject, FindControlColumnConfigItemDto[] columns)
        {
            var objToJsonMapper = new JObject(); // New Dynamic Object
            Guid primaryKeyValue;
            try
            {
                foreach (var col in columns)
                {
                    if (col.Equals("UserDefined"))
                    {
                        continue;
                    }
                    if (col.Equals("ExternalID"))
                    {
                        continue;
                    }

                    var eoVal = entityObject.GetProperty(col.ColumnName);
                    if (eoVal == null)
                    {
                        continue;
                    }
                    objToJsonMapper[col.ColumnName] = JToken.FromObject(eoVal);
                }

                // ExternalID is written only when it is not null, so a null ExternalID adds no key
                // from this step.
                var externalID = entityObject.GetProperty<string>("ExternalID");
                if (externalID != null)
                {
                    objToJsonMapper["ExternalID"] = JToken.FromObject(externalID);
                }

                var userDefined = entityObject.GetProperty<int>("UserDefined");
                // The int flag becomes a bool for the client: true for 1 and 2.
                objToJsonMapper["UserDefined"] = JToken.FromObject(userDefined == (int)UserDefinedTypes.Validated || userDefined == (int)UserDefinedTypes.Unvalidated);

            }
            catch (Exception exception)
            {
                return CommandResult.Failure<JObject>(exception.Message);
            }

            primaryKeyValue = entityObject.GetPrimaryKeyValue<Guid>();
            // The single-item payload uses "Id", while search rows built by the base class are
            // given the key through ConvertToSearchResultJObject.
            objToJsonMapper["Id"] = primaryKeyValue;

            return objToJsonMapper;
        }

        /// <summary>
        /// Each field is set from the raw JToken in the payload, and a key missing from the JObject
        /// yields a null token from the indexer. Only ExternalID, Name, Notes, Inactive,
        /// SmsEnabledDefault and possibly UserDefined are written, and any other payload keys are
        /// ignored. Any exception becomes a failure with its message.
        /// </summary>
        private CommandResult<JObject> MapToEntityItem(ListFindControlBehavior find, IEntityObject entityObject, JObject modifyItemDto)
        {
            var colsDto = GetDefaultColumnsConfigDto();
            try
            {
                entityObject.SetPropertyIfDifferent("ExternalID", modifyItemDto["ExternalID"]);
                entityObject.SetPropertyIfDifferent("Name", modifyItemDto["Name"]);
                entityObject.SetPropertyIfDifferent("Notes", modifyItemDto["Notes"]);
                entityObject.SetPropertyIfDifferent("Inactive", modifyItemDto["Inactive"]);

                entityObject.SetPropertyIfDifferent("SmsEnabledDefault", modifyItemDto["SmsEnabledDefault"]);

                // For example, a newly created entity that starts at 0 becomes 2, while an entry
                // at 1 stays 1.
                var userDefined = entityObject.GetProperty<int>("UserDefined");
                if (userDefined == 0)
                {
                    // Only change to user defined if entry is not system defined
                    entityObject.SetPropertyIfDifferent("UserDefined", 2);
                }

                // The returned row uses the default columns, and nothing is saved here.
                return ConvertToSearchResultJObject(entityObject, colsDto);
            }
            catch (Exception exception)
            {
                return CommandResult.Failure<JObject>(exception.Message);
            }
        }
    }
}
