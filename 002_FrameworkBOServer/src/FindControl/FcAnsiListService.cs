/*
 * Handles reading, updating and creating single items for a list-based find control. Each public
 * method first checks that the behavior names a business object. For reads and updates it then
 * fetches the entity whose primary-key column, taken from the default columns config, equals the
 * given key. GetItem turns the entity's attributes into a JObject through ConvertToJArray.
 * UpdateItem and CreateItem validate the incoming JSON before touching any entity, then copy
 * column values in through MapToEntityItem, whose reply comes from the overridable
 * ConvertToSearchResultJObject.
 */
using System;

using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;

using cyviRix.Prm.BusinessObject;

using FrameworkBO.Server.Interfaces.FindControl;

using Neo.Core;
using Neo.Core.Qualifiers;

using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FcAnsiListService : FindControlBaseService
    {
        public FcAnsiListService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            ListFindControlBehavior findControlBehavior = FindControlBehavior;

            // A behavior with no business object cannot be mapped, so the call fails with the
            // behavior's name instead of reaching the map factory with null.
            if (findControlBehavior.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>($"Cannot find BusinessObject for find table {findControlBehavior.Name}");
            }


            // Reads always map the plain BusinessObject; the update and create paths prefer
            // EditBusinessObject when one is set.
            IEntityMap entityMap = ObjectContext.EntityMapFactory.GetMap(findControlBehavior.BusinessObject);

            FindControlColumnsConfigDto columns = GetDefaultColumnsConfigDto();

            DynamicQualifier qualifier = new DynamicQualifier();
            FetchSpecification fetchSpec = new FetchSpecification(entityMap);
            // The condition matches the configured primary-key column against itemPk, so at most
            // the single item with that key is expected back.
            qualifier.AppendCondition(columns.PrimaryKey, itemPk);
            fetchSpec.Qualifier = qualifier.Qualifer;
            IEntityObject entityObject = objectContext.GetObject(fetchSpec, GetObjectsRules.Default);

            return ConvertToJArray(entityObject, entityMap.Attributes);
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, JObject modifyItemDto)
        {
            ListFindControlBehavior findControlBehavior = FindControlBehavior;

            if (findControlBehavior.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>($"Cannot find BusinessObject for find table {findControlBehavior.Name}");
            }


            // EditBusinessObject wins when present; otherwise this falls back to BusinessObject,
            // the same one the null check above guarantees.
            IEntityMap entityMap = ObjectContext.EntityMapFactory.GetMap(findControlBehavior.EditBusinessObject ?? findControlBehavior.BusinessObject);

            FindControlColumnsConfigDto columns = GetDefaultColumnsConfigDto();

            // Validation runs before the fetch and receives itemPk, so the validator is told which
            // existing item is being edited; failures return the validation results unchanged.
            ValidationResults results = _findControlValidationService.ValidateItemDto(objectContext, modifyItemDto, findControlBehavior, itemPk, null, null, false);
            if (!results.IsValid)
            {
                return CommandResult.Failure<JObject>(results);
            }

            DynamicQualifier qualifier = new DynamicQualifier();
            FetchSpecification fetchSpec = new FetchSpecification(entityMap);
            qualifier.AppendCondition(columns.PrimaryKey, itemPk);
            fetchSpec.Qualifier = qualifier.Qualifer;
            IEntityObject entityObject = objectContext.GetObject(fetchSpec, GetObjectsRules.Default);

            return MapToEntityItem(columns, entityObject, modifyItemDto);
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, JObject modifyItemDto)
        {
            ListFindControlBehavior findControlBehavior = FindControlBehavior;

            if (findControlBehavior.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>($"Cannot find BusinessObject for find table {findControlBehavior.Name}");
            }

            FindControlColumnsConfigDto columns = GetDefaultColumnsConfigDto();

            // Unlike the update path, no key is passed here because the item does not exist yet.
            ValidationResults results = _findControlValidationService.ValidateItemDto(objectContext, modifyItemDto, findControlBehavior);
            if (!results.IsValid)
            {
                return CommandResult.Failure<JObject>(results);
            }

            IEntityMap entityMap = ObjectContext.EntityMapFactory.GetMap(findControlBehavior.EditBusinessObject ?? findControlBehavior.BusinessObject);
            // A fresh entity of the map's object type is created in the context and then filled
            // from the DTO below.
            IEntityObject entityObject = objectContext.CreateObject(entityMap.ObjectType);


            return MapToEntityItem(columns, entityObject, modifyItemDto);
        }

        /// <summary>
        /// Builds a JObject holding every attribute that has a value, plus ExternalID, a boolean
        /// UserDefined and the primary key as "Id"; any exception while reading properties becomes
        /// a failure carrying its message.
        /// </summary>
        private CommandResult<JObject> ConvertToJArray(IEntityObject entityObject, string[] columns)
        {
            JObject result = new JObject();
            try
            {
                foreach (var column in columns)
                {                    
                    // These two columns are skipped in the loop because they are written
                    // separately below with their own handling.
                    if(!column.Equals("UserDefined") && !column.Equals("ExternalID"))
                    {
                        var valueProperty = entityObject.GetProperty(column);
                        // Attributes whose value is null are left out of the result rather than
                        // written as JSON null.
                        if(valueProperty != null)
                            result[column] = JToken.FromObject(valueProperty);
                    }
                }
             
                var valueExternalID = entityObject.GetProperty<string>("ExternalID");
                if (valueExternalID != null)
                    result["ExternalID"] = JToken.FromObject(valueExternalID);

                int userDefined = entityObject.GetProperty<int>("UserDefined");
                // Only a stored 1 reads as true; for example 0 or 2 both come back as false.
                result["UserDefined"] = JToken.FromObject(userDefined == 1);

            }
            catch (Exception ex)
            {
                return CommandResult.Failure<JObject>(ex.Message);
            }

            // Reached only when the try block succeeded; the key is stored under "Id".
            Guid pkValue = entityObject.GetPrimaryKeyValue<Guid>();
            result["Id"] = pkValue;

            return result;
        }

        /// <summary>
        /// Copies every configured column except the primary key and UserDefined from the DTO into
        /// the entity, then returns the entity converted for search results; exceptions become a
        /// failure with their message.
        /// </summary>
        private CommandResult<JObject> MapToEntityItem(FindControlColumnsConfigDto cols, IEntityObject entityObject, JObject modifyItemDto)
        {
            try
            {
                foreach (var column in cols.Columns)
                {
                    // The key must not be overwritten from client input, and UserDefined is
                    // managed only by the step after the loop.
                    if (!column.ColumnName.Equals(cols.PrimaryKey) && !column.ColumnName.Equals("UserDefined"))
                    {
                        if (column.ColumnName.Equals("ExternalID")) 
                        {
                            entityObject.SetPropertyIfDifferent("ExternalID", modifyItemDto["ExternalID"]);
                        } else
                        {
                            entityObject.SetPropertyIfDifferent(column.ColumnName, modifyItemDto[column.ColumnName]);
                        }
                    }

                }

                // An entity still at 0, such as a newly created one, is marked 2; entities already
                // at 1 or 2 keep their value, and per ConvertToJArray both 0 and 2 read back as
                // false.
                if (entityObject.GetProperty<int>("UserDefined") == 0)
                    entityObject.SetPropertyIfDifferent("UserDefined", 2);

                // Subclasses can override this conversion, so the returned shape depends on the
                // concrete service.
                return ConvertToSearchResultJObject(entityObject, cols);

            }
            catch (Exception ex)
            {
                return CommandResult.Failure<JObject>(ex.Message);
            }
        }

    }
}
