/*
 * Returns one generic list item to a find control as a JObject, and creates or updates such items,
 * for business objects that implement IGenericList. Each public method first checks that the find
 * control behavior has a business object. It then resolves the entity map and builds a primary-key
 * qualifier from the default column config. GetItem maps the fetched entity into
 * FcGenericListItemDto through MapToDto. UpdateItem and CreateItem run validation and permission
 * checks, copy the DTO onto the entity with MapToEntityItemRef and return the row in search-result
 * form. Changes are made to objects in the supplied ObjectContext, and no method here saves it.
 */
using System;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using AppService.Frameworks.Core;
using FrameworkBO.Server.Interfaces;
using cyviRix.Prm.BusinessObject.Interfaces;
using Microsoft.Extensions.Caching.Memory;
using Neo.Core;
using Neo.Core.Qualifiers;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FcGenericListService : FindControlTypedBase<FcGenericListItemDto>
    {
        public FcGenericListService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var find = FindControlBehavior;

            //make sure we have a business object to work with
            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>(
                    "Cannot find BusinessObject for find table " + find.Name);
            }

            // GetItem reads through BusinessObject only, while UpdateItem and CreateItem prefer
            // EditBusinessObject when one is set.
            var entityMap = Neo.Core.ObjectContext.EntityMapFactory.GetMap(find.BusinessObject);

            //We know this is a genericlistitemobject. So always get the Uid here.
            var cols = GetDefaultColumnsConfigDto();

            var qualifier = new DynamicQualifier();
            var fetchSpec = new FetchSpecification(entityMap);

            // The key column name comes from the column config, so the fetch matches the row whose
            // key column equals itemPk.
            qualifier.AppendCondition(cols.PrimaryKey, itemPk);

            fetchSpec.Qualifier = qualifier.Qualifer;

            var outObject = objectContext.GetObject(fetchSpec);

            // If GetObject returns null, the type pattern also fails and the caller gets the same
            // not-IGenericList message.
            if (outObject is IGenericList genericListItem)
            {
                // The key is read back from the fetched entity rather than taken from itemPk.
                var modifyItemDto = MapToDto(genericListItem, outObject.GetPrimaryKeyValue<Guid>());
                return JObject.FromObject(modifyItemDto);
            }

            return CommandResult.Failure<JObject>("BusinessObject " + find.Name + " is not of type IGenericList");
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, FcGenericListItemDto modifyItemDto)
        {
            var find = FindControlBehavior;

            //make sure we have a business object to work with
            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>(
                    "Cannot find BusinessObject for find table " + find.Name);
            }

            // Permission is checked before validation and before the fetch, so a caller without
            // modify rights gets the security failure even when the input is also invalid.
            var security = CanModifyItem();
            if (security.IsFailure)
            {
                return security.Convert<JObject>(null);
            }

            //We know this is a genericlistitemobject. So always get the Uid here.
            var entityMap = Neo.Core.ObjectContext.EntityMapFactory.GetMap(find.EditBusinessObject ?? find.BusinessObject);
            var cols = GetDefaultColumnsConfigDto();

            // Unlike CreateItem, the item key is passed to the validator along with the serialized
            // DTO.
            var validationResult = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), find, itemPk);
            if (!validationResult.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResult, "");
            }

            var qualifier = new DynamicQualifier();
            var fetchSpec = new FetchSpecification(entityMap);

            qualifier.AppendCondition(cols.PrimaryKey, itemPk);

            fetchSpec.Qualifier = qualifier.Qualifer;

            var outObject = objectContext.GetObject(fetchSpec);

            if (outObject is IGenericList genericListItem)
            {
                // Fields are written onto the entity held in objectContext, and the response is
                // built from that same modified object.
                MapToEntityItemRef(genericListItem, modifyItemDto);
                return ConvertToSearchResultJObject(outObject, cols);
            }

            return CommandResult.Failure<JObject>("BusinessObject " + find.Name + " is not of type IGenericList");
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcGenericListItemDto modifyItemDto)
        {
            var find = FindControlBehavior;

            //make sure we have a business object to work with
            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>(
                    "Cannot find BusinessObject for find table " + find.Name);
            }

            //We know this is a genericlistitemobject. So always get the Uid here.
            var cols = GetDefaultColumnsConfigDto();
            // Here validation runs before the create-permission check, the reverse of UpdateItem's
            // order, so invalid input is reported even to a caller who could not create.
            var validationResult = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), find);
            if (!validationResult.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResult, "");
            }

            var security = CanCreateItem();
            if (security.IsFailure)
            {
                return security.Convert<JObject>(null);
            }

            var entityMap = Neo.Core.ObjectContext.EntityMapFactory.GetMap(find.EditBusinessObject ?? find.BusinessObject);

            // The object is created from the entity map's type before the IGenericList check, so
            // when that check fails a new object already exists in objectContext.
            var outObject = objectContext.CreateObject(entityMap.ObjectType);

            if (outObject is IGenericList genericListItem)
            {
                MapToEntityItemRef(genericListItem, modifyItemDto);
                return ConvertToSearchResultJObject(outObject, cols);
            }

            return CommandResult.Failure<JObject>("BusinessObject " + find.Name + " is not of type IGenericList");
        }

        private FcGenericListItemDto MapToDto(IGenericList genericListItem, Guid pk)
        {
            var fcSetup = new FcGenericListItemDto();
            fcSetup.Id = pk;
            fcSetup.ExternalID = genericListItem.ExternalID;
            fcSetup.Name = genericListItem.Name;
            fcSetup.Notes = genericListItem.Notes;
            // Both 1 and 2 map to true. Only 0 is reported as not user defined.
            fcSetup.UserDefined = genericListItem.UserDefined == (int)UserDefinedTypes.Validated || genericListItem.UserDefined == (int)UserDefinedTypes.Unvalidated;
            fcSetup.Inactive = genericListItem.Inactive;
            return fcSetup;
        }

        private void MapToEntityItemRef(IGenericList entityObject, FcGenericListItemDto modifyItemDto)
        {
            entityObject.ExternalID = modifyItemDto.ExternalID;
            entityObject.Name = modifyItemDto.Name;
            entityObject.Notes = modifyItemDto.Notes;
            entityObject.Inactive = modifyItemDto.Inactive;
            // Only a value of 0 is changed, and it becomes 2. Items already holding another value
            // keep it, and after this step MapToDto reports a former 0 as user defined.
            if (entityObject.UserDefined == 0)
            {
                entityObject.UserDefined = 2; //IsUserDefined
            }
        }
    }
}
