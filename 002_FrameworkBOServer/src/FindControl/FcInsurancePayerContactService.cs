/*
 * Serves find-control create, read and update for insurance payer contact records, turning entity
 * objects into JObjects and JObject DTOs back into entity properties. GetItem fetches one entity
 * by primary key without tracking and converts it with ConvertToJObject. CreateItem and UpdateItem
 * validate the DTO, create or fetch the entity, then hand it to MapToEntityItem, which copies
 * fields, saves, reloads the record through the business object factory and returns it in the
 * search-result shape. Column lists come from the entity map with every name containing
 * LastModified removed, and Phone values get their own handling in each direction.
 */
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Server.FindControl;

public class FcInsurancePayerContactService : FindControlBaseService
{
    public FcInsurancePayerContactService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
    {
    }
    /// <summary>
    /// Converts a business object into a JSON JObject
    /// </summary>
    protected override JObject ConvertToSearchResultJObject(IEntityObject eo, FindControlColumnsConfigDto cols)
    {
        // Builds one key per configured column and skips null values. A failing column is caught
        // and left out while later columns still run. For a column "WorkPhone" holding a Phone,
        // the result gets WorkPhone.PhoneNumber, WorkPhone.PhoneType and then WorkPhone itself.
        var job = new JObject();
        foreach (var spec in cols.Columns)
        {
            try
            {
                var val = eo.GetProperty(spec.ColumnName);
                if (val == null)
                    continue;
                // An exact type comparison, so only values whose runtime type is Phone itself get
                // the flattened keys.
                if (val.GetType() == typeof(cyviRix.Prm.BusinessObject.Phone))
                {
                    job[spec.ColumnName + ".PhoneNumber"] = JToken.FromObject(((cyviRix.Prm.BusinessObject.Phone)val).PhoneNumber);
                    job[spec.ColumnName + ".PhoneType"] = JToken.FromObject(((cyviRix.Prm.BusinessObject.Phone)val).PhoneType);
                }
                job[spec.ColumnName] = JToken.FromObject(val);
            }
            catch (Exception ex)
            {
                var x = ex.Message;
            }
        }
        //Include the pk column to the list
        var pk = eo.GetPrimaryKeyValue<Guid>();
        // The key is named "Pk" here, whereas ConvertToJObject writes "Id".
        job["Pk"] = JToken.FromObject(pk);
        return job;
    }

    public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
    {
        var find = FindControlBehavior;
        // Reading works when either business object is set, and the edit one is preferred when
        // building the map.
        if (find.EditBusinessObject == null && find.BusinessObject == null)
            return CommandResult.Failure<JObject>("Cannot find EditBusinessObject for find table " + find.Name);

        var entityMap = ObjectContext.EntityMapFactory.GetMap(find.EditBusinessObject ?? find.BusinessObject);
        var colsCfg = GetDefaultColumnsConfigDto();
        var qual = new DynamicQualifier();
        var fs = new FetchSpecification(entityMap);
        // The primary key column name comes from the default columns config and is matched against
        // itemPk.
        qual.AppendCondition(colsCfg.PrimaryKey, itemPk);
        fs.Qualifier = qual.Qualifer;
        // Loaded untracked because the entity is only read and converted here.
        var itm = objectContext.GetObject(fs, GetObjectsRules.DontTrackObject);

        // Uses the map's Attributes, while create and update use its Columns.
        return ConvertToJObject(itm, GetFieldsInUse(entityMap.Attributes));

    }

    public override CommandResult<JObject> CreateItem(ObjectContext objectContext, JObject itemDto)
    {
        var find = FindControlBehavior;
        // Only BusinessObject is required here, even though the map below prefers
        // EditBusinessObject.
        if (find.BusinessObject == null)
            return CommandResult.Failure<JObject>("Cannot find BusinessObject for find table " + find.Name);

        // Guid.Empty is passed as the key because no record exists yet, along with a list holding
        // CorporationUid.
        var vres = _findControlValidationService.ValidateItemDto(objectContext, itemDto, find, Guid.Empty, new List<string> { "CorporationUid" });
        if (!vres.IsValid)
        {
            return CommandResult.Failure<JObject>(vres);
        }
        var entityMap = ObjectContext.EntityMapFactory.GetMap(find.EditBusinessObject ?? find.BusinessObject);
        // The new object is only saved later, inside MapToEntityItem.
        var itm = objectContext.CreateObject(entityMap.ObjectType);
        return MapToEntityItem(objectContext, find, itm, itemDto, GetFieldsInUse(entityMap.Columns));
    }

    public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, JObject itemDto)
    {
        var find = FindControlBehavior;
        if (find.BusinessObject == null)
            return CommandResult.Failure<JObject>("Cannot find BusinessObject for find table " + find.Name);

        var entityMap = ObjectContext.EntityMapFactory.GetMap(find.EditBusinessObject ?? find.BusinessObject);
        var colsCfg = GetDefaultColumnsConfigDto();

        // Validation runs before the fetch, so an invalid DTO returns without touching any entity.
        var vres = _findControlValidationService.ValidateItemDto(objectContext, itemDto, find, itemPk, new List<string> { "CorporationUid" });
        if (!vres.IsValid)
        {
            return CommandResult.Failure<JObject>(vres);
        }

        var qual = new DynamicQualifier();
        var fs = new FetchSpecification(entityMap);
        qual.AppendCondition(colsCfg.PrimaryKey, itemPk);
        fs.Qualifier = qual.Qualifer;
        // Fetched with tracking, which lets the property changes made in MapToEntityItem be
        // written by SaveChanges.
        var itm = objectContext.GetObject(fs);
        return MapToEntityItem(objectContext, find, itm, itemDto, GetFieldsInUse(entityMap.Columns));


    }

    /// <summary>
    /// Skips nulls and empty Guids. A Phone is written as a nested object with number, type and
    /// type uid only when IsComplete, so incomplete phones are omitted. Any exception turns the
    /// whole call into a failure, and the plain JObject return relies on a conversion to
    /// CommandResult.
    /// </summary>
    private CommandResult<JObject> ConvertToJObject(IEntityObject entityItem, List<string> properties)
    {
        var job = new JObject();
        try
        {
            foreach (var property in properties)
            {
                var val = entityItem.GetProperty(property);
                if (val == null)
                    continue;
                if (val.GetType() == typeof(Guid) && ((Guid)val == Guid.Empty))
                    continue;

                if (val.GetType() == typeof(cyviRix.Prm.BusinessObject.Phone))
                {
                    if (((cyviRix.Prm.BusinessObject.Phone)val).IsComplete)
                    {
                        job[property] = JToken.FromObject(new { ((cyviRix.Prm.BusinessObject.Phone)val).PhoneNumber, ((cyviRix.Prm.BusinessObject.Phone)val).PhoneType, ((cyviRix.Prm.BusinessObject.Phone)val).PhoneTypeUid });
                    }
                }
                else
                {
                    job[property] = JToken.FromObject(val);
                }
            }

        }
        catch (Exception ex)
        {
            return CommandResult.Failure<JObject>(ex.Message);
        }
        var pk = entityItem.GetPrimaryKeyValue<Guid>();
        job["Id"] = pk;

        return job;
    }
    /// <summary>
    /// Applies per-column rules in order. Any name containing InsurancePayerContactUid is never
    /// overwritten, ExternalID is copied directly, and any name containing "Phone" is read as a
    /// nested object. Then it saves, reloads the record by its InsurancePayerContactUid through the
    /// factory and returns the search-result shape.
    /// </summary>
    private CommandResult<JObject> MapToEntityItem(ObjectContext objectContext, cyviRix.Prm.BusinessObject.ListFindControlBehavior find, IEntityObject entityItem, JObject itemDto, List<string> properties)
    {
        var colsCfg = GetDefaultColumnsConfigDto();
        try
        {
            foreach (var property in properties)
            {
                if (property.Contains("InsurancePayerContactUid"))
                {
                    continue;
                }

                if (property.Equals("ExternalID"))
                {
                    entityItem.SetPropertyIfDifferent(property, itemDto["ExternalID"]);
                    continue;
                }

                if (property.Contains("Phone"))
                {
                    // deal with special properties of type Phone
                    dynamic val = itemDto[property];
                    if (val != null)
                    {
                        // The Phone is built against the entity and property name, and its three
                        // members are copied from the DTO's nested object.
                        var ph = new cyviRix.Prm.BusinessObject.Phone(entityItem, property);
                        ph.PhoneNumber = val.PhoneNumber;
                        ph.PhoneType = val.PhoneType;
                        ph.PhoneTypeUid = val.PhoneTypeUid;
                    }
                    else
                    {
                        // A missing or null DTO entry clears the phone property.
                        entityItem.SetPropertyIfDifferent(property, null);
                    }
                    continue;
                }
                //Set the property
                entityItem.SetPropertyIfDifferent(property, itemDto[property]);
            }
            // Saving comes before the factory lookup so the reload finds the stored record; a
            // later failure does not undo this save.
            objectContext.SaveChanges();

            var factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (factory == null)
                return CommandResult.Failure<JObject>("Unable to create business object factory.");

            var itm = factory.FindObject(entityItem.GetProperty(nameof(cyviRix.Prm.BusinessObject.InsurancePayerContact.InsurancePayerContactUid)));
            // Returns the search-result layout with key "Pk", not the "Id" layout GetItem returns.
            return ConvertToSearchResultJObject(itm, colsCfg);

        }
        catch (Exception ex)
        {
            return CommandResult.Failure<JObject>(ex.Message);
        }
    }

    /// <summary>
    /// Returns a list of fields in use based on exclusions
    /// </summary>
    private List<string> GetFieldsInUse(string[] columns)
    {
        // A substring match, so "LastModifiedBy" and "LastModifiedDate" are both excluded.
        return columns.Where(x => !x.Contains("LastModified")).ToList();

    }


}
