/*
 * Reads, creates and updates zip list records for a find control, and looks up a zip's unique id
 * by name through the find control search. GetItem, UpdateItem and CreateItem each stop with a
 * failure when the behavior has no business object, and update and create then validate the
 * incoming DTO before any entity is touched. Reads go through ConvertToJArray, which turns the
 * fetched entity into a JObject keyed by column name plus Id, ExternalID and a boolean UserDefined
 * flag. Writes go through MapToEntityItem, which copies a fixed set of fields onto the entity and
 * marks records with no UserDefined value as unvalidated user-defined ones.
 */
using System;
using System.Linq;
using Neo.Core;
using Neo.Framework;
using AppService.Core.Models.FindControl;
using AppService.Core.Services.Users;
using AppService.Frameworks.Core;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.FindControl;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    // Zip list maintenance
    public class FcListZipService : FindControlBaseService
    {
        /// <summary>
        /// Supplies the separate object context that GetZipUidByName opens and disposes for its
        /// search.
        /// </summary>
        private readonly IAppServerDbContext _dbContextProvider;
        /// <summary>
        /// Resolves the find control service for the zip table, so GetZipUidByName can reuse its
        /// search rather than query the table itself.
        /// </summary>
        private readonly IFindControlServiceFactory _findControlServiceFactory;

        /// <summary>
        /// Find table id passed to the service factory to resolve the zip list search.
        /// </summary>
        private const string ZipTableId = "ListZip";

        public FcListZipService(FindControlBaseServiceDependencies dependencies,
                                IAppServerDbContext dbContextProvider,
                                IFindControlServiceFactory findControlServiceFactory) :
            base(dependencies)
        {
            _dbContextProvider = dbContextProvider;
            _findControlServiceFactory = findControlServiceFactory;
        }

        /// <summary>
        /// Fetches one record by primary key from the BusinessObject map and returns it in column
        /// form; unlike the write paths it ignores EditBusinessObject.
        /// </summary>
        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var findControlBehavior = FindControlBehavior;
            if (findControlBehavior.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>($"Cannot find BusinessObject for find table {findControlBehavior.Name}");
            }

            var entityMap = ObjectContext.EntityMapFactory.GetMap(findControlBehavior.BusinessObject);
            var columnsConfig = GetDefaultColumnsConfigDto();
            var q = new Neo.Core.Qualifiers.DynamicQualifier();
            var fetchSpec = new FetchSpecification(entityMap);
            // Qualifies on the configured primary key column, so only the single record with
            // itemPk is requested.
            q.AppendCondition(columnsConfig.PrimaryKey, itemPk);
            fetchSpec.Qualifier = q.Qualifer;
            var entityObject = objectContext.GetObject(fetchSpec);
            return ConvertToJArray(entityObject, columnsConfig.Columns);
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, JObject modifyItemDto)
        {
            var findControlBehavior = FindControlBehavior;
            if (findControlBehavior.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>($"Cannot find BusinessObject for find table {findControlBehavior.Name}");
            }

            // Writes target EditBusinessObject when it is set and fall back to BusinessObject, so
            // the edited map can differ from the listed one.
            var entityMap = ObjectContext.EntityMapFactory.GetMap(findControlBehavior.EditBusinessObject ?? findControlBehavior.BusinessObject);
            var columnsConfig = GetDefaultColumnsConfigDto();
            // Validation runs before the fetch and receives itemPk, so a failing DTO returns its
            // results without loading or changing the record.
            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, modifyItemDto, findControlBehavior, itemPk);
            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults, "");
            }

            var q = new Neo.Core.Qualifiers.DynamicQualifier();
            var fetchSpec = new FetchSpecification(entityMap);
            q.AppendCondition(columnsConfig.PrimaryKey, itemPk);
            fetchSpec.Qualifier = q.Qualifer;
            var entityObject = objectContext.GetObject(fetchSpec);
            return MapToEntityItem(findControlBehavior, entityObject, modifyItemDto);
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, JObject modifyItemDto)
        {
            var findControlBehavior = FindControlBehavior;
            if (findControlBehavior.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>($"Cannot find BusinessObject for find table {findControlBehavior.Name}");
            }
            // Create validates without an item key, since no record exists yet.
            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, modifyItemDto, findControlBehavior);
            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults, "");
            }
            var entityMap = ObjectContext.EntityMapFactory.GetMap(findControlBehavior.EditBusinessObject ?? findControlBehavior.BusinessObject);
            // A fresh entity of the edit map's type is created in the caller's context and then
            // filled by MapToEntityItem.
            var entityObject = objectContext.CreateObject(entityMap.ObjectType);
            
            return MapToEntityItem(findControlBehavior, entityObject, modifyItemDto);
        }

        /// <summary>
        /// Returns the ZipUid of the first row the zip find control search gives for name, or
        /// Guid.Empty when name is null, the service cannot be resolved or the search has no rows.
        /// The search matches on text and hides inactive rows, so with several matches the result
        /// is whichever row comes first.
        /// </summary>
        public Guid GetZipUidByName(string name)
        {
            // Stays Guid.Empty when the factory cannot resolve the zip service.
            var zipUid = new Guid();

            if (name == null)
            {
                return Guid.Empty;
            }

            var fcSearchDto = new FindControlSearchDto
            {
                SearchText = name,
                Prepopulate = false,
                RequiredSearchParameters = new FindControlRequiredSearchParametersDto(),
                AdditionalSearchParameters = null,
                ShowInactive = false
            };

            // A separate default context is opened here instead of using one from the caller, and
            // it is disposed when the lookup ends.
            using (var dbContext = _dbContextProvider.GetDefaultObjectContext("FindControlRepository"))
            {
                // The service is resolved with the current user's token type; the factory's second
                // out value is discarded.
                if (_findControlServiceFactory.TryGet(dbContext, ZipTableId, _currentUserContext.CurrentUser.TokenType, out var service, out _))
                {
                    var searchResult = service.Search(dbContext, _currentUserContext.CurrentUser.UserId, fcSearchDto);
                    var jRows = (JObject)searchResult.Result.Rows.FirstOrDefault();
                    if (jRows == null)
                    {
                        return Guid.Empty;
                    }
                    zipUid = (Guid)jRows?.GetValue("ZipUid");
                }
                return zipUid;
            }
        }

        /// <summary>
        /// Builds the JObject for GetItem: each configured column whose value is non-null, then
        /// ExternalID when present, the UserDefined flag and the primary key as Id. For example a
        /// stored UserDefined of 2 gives true, while 1 or 0 give false.
        /// </summary>
        private CommandResult<JObject> ConvertToJArray(IEntityObject entityObject, FindControlColumnConfigItemDto[] columns)
        {
            var convertedItemDto = new JObject();

            try
            {
                foreach (var c in columns)
                {
                    if (!Equals(c, "UserDefined") && !Equals(c, "ExternalID"))
                    {
                        var propValue = entityObject.GetProperty(c.ColumnName);
                        if (propValue != null)
                        {
                            convertedItemDto[c.ColumnName] = JToken.FromObject(propValue);
                        }
                    }
                }
                // manually adding anything else we want in the item list
                var externalID = entityObject.GetProperty<string>("ExternalID");
                // ExternalID is added only when non-null, so clients must allow that key to be
                // missing.
                if (externalID != null)
                {
                    convertedItemDto["ExternalID"] = JToken.FromObject(externalID);
                }

                // For Zip codes, check if they are user-defined or not
                // 1 for Validated (system record), 2 for Unvalidated (user-defined record)
                var userDefined = entityObject.GetProperty<int>("UserDefined");
                // Sent to the client as a boolean that is true only for unvalidated user-defined
                // records (value 2).
                convertedItemDto["UserDefined"] = JToken.FromObject(userDefined == (int)UserDefinedTypes.Unvalidated);
            }
            catch (Exception ex)
            {
                // Any exception while reading properties becomes a failure carrying only the
                // exception message, and the partly built object is dropped.
                return CommandResult.Failure<JObject>(ex.Message);
            }

            // The primary key is read outside the try block, so an error here is not turned into a
            // failure result.
            var entityPrimevalKey = entityObject.GetPrimaryKeyValue<Guid>();
            convertedItemDto["Id"] = entityPrimevalKey;
            return convertedItemDto;
        }

        /// <summary>
        /// Copies the editable zip fields from the DTO onto the entity and returns it in search
        /// result form; it only sets properties and does not commit the context.
        /// </summary>
        private CommandResult<JObject> MapToEntityItem(ListFindControlBehavior find, IEntityObject entityObject, JObject modifyItemDto)
        {
            var columnsConfig = GetDefaultColumnsConfigDto();

            try
            {
                // Each field is set only when it differs; a key absent from the DTO reaches the
                // setter as a null token.
                entityObject.SetPropertyIfDifferent("ExternalID", modifyItemDto["ExternalID"]);
                entityObject.SetPropertyIfDifferent("Name", modifyItemDto["Name"]);
                entityObject.SetPropertyIfDifferent("Notes", modifyItemDto["Notes"]);
                entityObject.SetPropertyIfDifferent("Inactive", modifyItemDto["Inactive"]);
                entityObject.SetPropertyIfDifferent("State", modifyItemDto["State"]);
                entityObject.SetPropertyIfDifferent("StateCode", modifyItemDto["StateCode"]);
                entityObject.SetPropertyIfDifferent("City", modifyItemDto["City"]);
                entityObject.SetPropertyIfDifferent("CityCode", modifyItemDto["CityCode"]);
                entityObject.SetPropertyIfDifferent("Country", modifyItemDto["Country"]);
                entityObject.SetPropertyIfDifferent("CountryCode", modifyItemDto["CountryCode"]);
                entityObject.SetPropertyIfDifferent("AreaCode", modifyItemDto["AreaCode"]);

                // 0 is for None, 1 for Validated (system record), 2 for Unvalidated (user-defined record)
                var userDefined = entityObject.GetProperty<int>("UserDefined");
                // A value of 0 means no classification yet, as on a newly created record, so it
                // becomes Unvalidated (2); records already at 1 or 2 keep their value.
                if (userDefined == 0)
                {
                    entityObject.SetPropertyIfDifferent("UserDefined", (int)UserDefinedTypes.Unvalidated);
                }
                // The returned shape comes from the search result conversion with the default
                // columns rather than from ConvertToJArray, so it can differ from what GetItem
                // returns.
                return (JObject)ConvertToSearchResultJObject(entityObject, columnsConfig);
            }
            catch (Exception ex)
            {
                return CommandResult.Failure<JObject>(ex.Message);
            }
        }
    }
}
