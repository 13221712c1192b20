/*
 * Serves corporation records to a find control: it searches, loads one record, and creates or
 * updates one from a JSON payload, on top of FindControlBaseService. Search adds an Internal
 * filter derived from the configured business object, then delegates to the base search. GetItem
 * fetches an entity by primary key and flattens it into JSON, looking up a zip Guid through
 * FcListZipService. UpdateItem and CreateItem first run the column validation rules from
 * ValidateItemDto, then obtain an entity (fetched or newly created) and copy the payload onto it
 * in MapToEntityItem, which answers with the search-result shape from
 * ConvertToSearchResultJObject. The current FindControlBehavior drives which business object map
 * is used throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FcCorporationService : FindControlBaseService
    {
        /// <summary>
        /// Used only by GetItem's conversion, to turn the stored zip text into a zip Guid for the
        /// response.
        /// </summary>
        private FcListZipService _fcListZipService;

        /// <summary>
        /// True only for the exact string "ViewInternalCorporation"; Search makes the same
        /// comparison inline, so changing the name means changing both places.
        /// </summary>
        private bool IsInternal(string businessObject)
        {
            return businessObject == "ViewInternalCorporation";
        }

        /// <summary>
        /// Column names that, when the payload carries an Address object, are validated against
        /// that object's subfield rather than against a top-level payload value.
        /// </summary>
        private string[] addressField = { "Address1", "Address2", "Country", "City", "State", "CountyName", "CountyCode", "Zip" };

        public FcCorporationService(FindControlBaseServiceDependencies dependencies, FcListZipService fcListZipService) : base(dependencies)
        {
            _fcListZipService = fcListZipService;
        }

        /// <summary>
        /// When no business object is configured, the search DTO is passed to the base search
        /// unchanged.
        /// </summary>
        public override CommandResult<FindControlResultDto> Search(ObjectContext objectContext, Guid userId, FindControlSearchDto searchDto)
        {
            if (FindControlBehavior.BusinessObject != null)
            {
                // Filters on the Internal column: "1" for the internal corporation view, "0" for
                // any other business object, so each view lists only its own kind.
                var searchParameterItemDto = new FindControlSearchParameterItemDto()
                {
                    ColumnName = "Internal",
                    Value = FindControlBehavior.BusinessObject == "ViewInternalCorporation" ? "1" : "0",
                };

                // Creates an empty And group only when the caller sent none; an existing group
                // keeps its own Type, so the Internal filter is combined under whatever type the
                // caller chose.
                searchDto.AdditionalSearchParameters = searchDto.AdditionalSearchParameters ?? new FindControlAdditionalSearchParametersDto()
                {
                    Type = FindControlAdditionalSearchParametersType.And,
                    AdditionalSearchParameters = new List<FindControlSearchParameterItemDto>()
                    { }
                };

                // The group may exist with a null list, so the filter is either placed in a new
                // list or appended to the caller's list.
                if (searchDto.AdditionalSearchParameters.AdditionalSearchParameters == null)
                {
                    searchDto.AdditionalSearchParameters.AdditionalSearchParameters = new List<FindControlSearchParameterItemDto>
                    {
                        searchParameterItemDto
                    };
                }
                else
                {
                    searchDto.AdditionalSearchParameters.AdditionalSearchParameters.Add(searchParameterItemDto);
                }
            }

            return base.Search(objectContext, userId, searchDto);
        }

        /// <summary>
        /// Loads one record by primary key through the edit business object and returns it as JSON;
        /// without an edit business object it fails with a message naming the find table.
        /// </summary>
        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var find = FindControlBehavior;

            if (find.EditBusinessObject == null)
            {
                return CommandResult.Failure<JObject>(
                    "Cannot find EditBusinessObject for find table " + find.Name);
            }

            // The entity map comes from the static ObjectContext factory, while the fetch itself
            // runs on the passed-in context.
            var businessObject = ObjectContext.EntityMapFactory.GetMap(find.EditBusinessObject);
            var fcColumnConfig = GetDefaultColumnsConfigDto();
            var qualifier = new DynamicQualifier();
            var fetchSpecification = new FetchSpecification(businessObject);
            // The key column name is taken from the default column configuration, so the condition
            // matches whatever column that configuration marks as primary key.
            qualifier.AppendCondition(fcColumnConfig.PrimaryKey, itemPk);
            fetchSpecification.Qualifier = qualifier.Qualifer;
            var entityObject = objectContext.GetObject(fetchSpecification);
            return ConvertToJArray(entityObject);
        }

        /// <summary>
        /// Validation runs before the record is fetched, so an invalid payload returns failure
        /// without reading or touching the entity.
        /// </summary>
        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, JObject modifyItemDto)
        {
            var find = FindControlBehavior;

            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>(
                    "Cannot find BusinessObject for find table " + find.Name);
            }

            // Edits go through the edit business object when one is configured and fall back to
            // the list business object otherwise.
            var businessObject = ObjectContext.EntityMapFactory.GetMap(find.EditBusinessObject ?? find.BusinessObject);
            var configCol = GetDefaultColumnsConfigDto();

            // The record's key is passed to validation so rules can be checked in the context of
            // the record being updated.
            var validationResult = ValidateItemDto(objectContext, modifyItemDto, find, itemPk);

            if (!validationResult.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResult);
            }

            var qualifier = new DynamicQualifier();
            var fetchSpecification = new FetchSpecification(businessObject);

            qualifier.AppendCondition(configCol.PrimaryKey, itemPk);

            fetchSpecification.Qualifier = qualifier.Qualifer;

            var entityObject = objectContext.GetObject(fetchSpecification);

            return MapToEntityItem(find, entityObject, modifyItemDto);
        }

        /// <summary>
        /// Creation validates with the default itemPk, Guid.Empty, because no record exists yet,
        /// then makes a new object of the map's type and fills it from the payload.
        /// </summary>
        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, JObject modifyItemDto)
        {
            var find = FindControlBehavior;

            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>(
                    "Cannot find BusinessObject for find table " + find.Name);
            }

            var defaultColumnsConfigDto = GetDefaultColumnsConfigDto();
            var validationResult = ValidateItemDto(objectContext, modifyItemDto, find);

            if (!validationResult.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResult);
            }

            var businessObject = ObjectContext.EntityMapFactory.GetMap(find.EditBusinessObject ?? find.BusinessObject);

            var entityObject = objectContext.CreateObject(businessObject.ObjectType);

            return MapToEntityItem(find, entityObject, modifyItemDto);
        }

        #region UpdateItem
        /// <summary>
        /// Copies the payload's address, plain fields and up to four phones onto the entity, then
        /// returns the entity in search-result form. Any exception, for example a payload value
        /// that cannot be assigned to a property, turns into a failure carrying the exception
        /// message.
        /// </summary>
        private CommandResult<JObject> MapToEntityItem(ListFindControlBehavior find, IEntityObject entityObject, JObject modifyItemDto)
        {
            var configCol = GetDefaultColumnsConfigDto();

            try
            {
                // Read as dynamic so the subfields can be accessed by name; a payload without an
                // Address key gives null and the entity's address is cleared.
                dynamic address = modifyItemDto[Address.RootName];

                if (address != null)
                {
                    // Each address subfield is assigned from the payload, so a subfield missing
                    // from the payload is assigned null rather than kept.
                    var entityAddress = new Address(entityObject, Address.RootName);
                    entityAddress.Address1 = address.Address1;
                    entityAddress.Address2 = address.Address2;
                    entityAddress.City = address.City;
                    entityAddress.State = address.State;
                    entityAddress.Country = address.Country;
                    entityAddress.Zip = address.Zip;
                    entityAddress.CountyName = address.CountyName;
                    entityAddress.CountyCode = address.CountyCode;
                }
                else
                {
                    entityObject.SetPropertyIfDifferent(Address.RootName, null);
                }

                entityObject.SetPropertyIfDifferent("ExternalID", modifyItemDto["ExternalID"]);
                entityObject.SetPropertyIfDifferent("Inactive", modifyItemDto["Inactive"]);
                entityObject.SetPropertyIfDifferent("Name", modifyItemDto["Name"]);
                entityObject.SetPropertyIfDifferent("PrimaryContact", modifyItemDto["PrimaryContact"]);
                entityObject.SetPropertyIfDifferent("SecondaryContact", modifyItemDto["SecondaryContact"]);
                entityObject.SetPropertyIfDifferent("Email1", modifyItemDto["Email1"]);
                entityObject.SetPropertyIfDifferent("Email2", modifyItemDto["Email2"]);
                // Internal is never taken from the payload; it follows the configured business
                // object, so a corporation saved through the internal view is always marked
                // internal.
                entityObject.SetPropertyIfDifferent("Internal", IsInternal(find.BusinessObject));
                entityObject.SetPropertyIfDifferent("CorpNotes", modifyItemDto["CorpNotes"]);

                // Handles slots Phone1 to Phone4: i = 0 maps to "Phone1" and i = 3 to "Phone4"; a
                // slot absent from the payload is cleared on the entity.
                for (var i = 0; i < 4; i++)
                {
                    dynamic phone = modifyItemDto[$"Phone{i + 1}"];
                    if (phone != null)
                    {
                        var entityPhone = new Phone(entityObject, $"Phone{i + 1}");
                        entityPhone.PhoneNumber = phone.PhoneNumber;
                        entityPhone.PhoneType = phone.PhoneType;
                        entityPhone.PhoneTypeUid = phone.PhoneTypeUid;
                    }
                    else
                    {
                        entityObject.SetPropertyIfDifferent($"Phone{i + 1}", null);
                    }
                }

                return ConvertToSearchResultJObject(entityObject, configCol);
            }
            catch (Exception e)
            {
                return CommandResult.Failure<JObject>(e.Message);
            }
        }

        #endregion

        #region GetItem
        /// <summary>
        /// Builds the detail JSON for one entity, adding only properties that are non-null, so
        /// absent values are missing keys rather than JSON nulls. A failure while reading
        /// properties returns a failure with the exception message.
        /// </summary>
        private CommandResult<JObject> ConvertToJArray(IEntityObject entityObject)
        {
            var obj = new JObject();
            try
            {
                var externalId = entityObject.GetProperty<string>("ExternalID");

                if (externalId != null)
                {
                    obj["ExternalID"] = JToken.FromObject(externalId);
                }

                var name = entityObject.GetProperty<string>("Name");

                if (name != null)
                {
                    obj["Name"] = JToken.FromObject(name);
                }

                var primaryContact = entityObject.GetProperty<string>("PrimaryContact");

                if (primaryContact != null)
                {
                    obj["PrimaryContact"] = JToken.FromObject(primaryContact);
                }

                var secondaryContact = entityObject.GetProperty<string>("SecondaryContact");

                if (secondaryContact != null)
                {
                    obj["SecondaryContact"] = JToken.FromObject(secondaryContact);
                }

                var email1 = entityObject.GetProperty<string>("Email1");

                if (email1 != null)
                {
                    obj["Email1"] = JToken.FromObject(email1);
                }

                var email2 = entityObject.GetProperty<string>("Email2");

                if (email2 != null)
                {
                    obj["Email2"] = JToken.FromObject(email2);
                }

                var address = entityObject.GetProperty<Address>("Address");

                if (address != null)
                {
                    var addrObj = new JObject();
                    // The zip lookup runs before the subfields are checked; a Guid.Empty result
                    // means no match and ZipUid is left out.
                    var zipUid = _fcListZipService.GetZipUidByName(address.Zip);

                    if (address.Address1 != null)
                    {
                        addrObj.Add("Address1", JToken.FromObject(address.Address1));
                    }

                    if (address.Address2 != null)
                    {
                        addrObj.Add("Address2", JToken.FromObject(address.Address2));
                    }

                    if (address.City != null)
                    {
                        addrObj.Add("City", JToken.FromObject(address.City));
                    }

                    if (address.State != null)
                    {
                        addrObj.Add("State", JToken.FromObject(address.State));
                    }

                    if (zipUid != Guid.Empty)
                    {
                        addrObj.Add("ZipUid", JToken.FromObject(zipUid));
                    }

                    if (address.Zip != null)
                    {
                        addrObj.Add("Zip", JToken.FromObject(address.Zip));
                    }

                    if (address.Country != null)
                    {
                        addrObj.Add("Country", JToken.FromObject(address.Country));
                    }

                    if (address.CountyName != null)
                    {
                        addrObj.Add("CountyName", JToken.FromObject(address.CountyName));
                    }

                    if (address.CountyCode != null)
                    {
                        addrObj.Add("CountyCode", JToken.FromObject(address.CountyCode));
                    }

                    // The Address key is set only when at least one subfield was written, so an
                    // address with every part empty does not appear at all.
                    if (addrObj.HasValues)
                    {
                        obj["Address"] = addrObj;
                    }
                }

                var phone1 = entityObject.GetProperty<Phone>("Phone1");
                var phone2 = entityObject.GetProperty<Phone>("Phone2");
                var phone3 = entityObject.GetProperty<Phone>("Phone3");
                var phone4 = entityObject.GetProperty<Phone>("Phone4");

                var phones = new[]
                {
                    phone1, phone2, phone3, phone4
                };

                // A phone is emitted only when it has a number; a slot holding only a type is
                // dropped. Slot index 0 is written as "Phone1", keeping the same names the payload
                // uses.
                for (var i = 0; i < phones.Length; i++)
                {
                    if (phones[i]?.PhoneNumber != null)
                    {
                        obj[$"Phone{i + 1}"] = JToken.FromObject(new
                        {
                            phones[i].PhoneNumber,
                            phones[i].PhoneType,
                            phones[i].PhoneTypeUid
                        });
                    }
                }

                var corpNotes = entityObject.GetProperty<string>("CorpNotes");

                if (corpNotes != null)
                {
                    obj["CorpNotes"] = JToken.FromObject(corpNotes);
                }

                // Inactive is read as a bool and written unconditionally, so the key is present
                // even when the other fields are missing.
                var inactive = entityObject.GetProperty<bool>("Inactive");

                obj["Inactive"] = JToken.FromObject(inactive);
            }
            catch (Exception e)
            {
                return CommandResult.Failure<JObject>(e.Message);
            }

            // The key is read outside the try block, so a failure there is not turned into a
            // failure result.
            var id = entityObject.GetPrimaryKeyValue<Guid>();

            obj["Id"] = id;

            return obj;
        }

        #endregion

        #region Validate

        /// <summary>
        /// Applies every column rule the validation service returns for this find and collects the
        /// outcomes in one ValidationResults; when no configuration is returned the result is empty
        /// and counts as valid.
        /// </summary>
        private ValidationResults ValidateItemDto(ObjectContext objectContext, JObject itemDto, ListFindControlBehavior find, Guid itemPk = default(Guid))
        {
            var validationResults = new ValidationResults();

            // Get column config validation by find
            var columnConfig = _findControlValidationService.GetColumnConfigWithValidationRequired(find);

            if (columnConfig != null)
            {
                foreach (var rule in columnConfig.ColumnsValidation)
                {
                    var columnName = rule.ColumnName;
                    // A column missing from the payload is validated as an empty string, so a
                    // required-field rule sees "" rather than null.
                    var value = itemDto[columnName] == null ? ""
                        : itemDto[columnName].ToString();
                    // Phone columns are named as tag and property separated by a dot:
                    // "Phone2.PhoneType" gives tag "Phone2" and property "PhoneType". Any property
                    // other than PhoneNumber reads the phone's PhoneType; if the phone object is
                    // absent the earlier top-level value stays.
                    if (columnName.StartsWith("Phone"))
                    {
                        var phoneTag = columnName.Substring(0, columnName.IndexOf("."));
                        var propertyName = columnName.Substring(columnName.IndexOf(".") + 1);

                        var phoneObject = itemDto[phoneTag];
                        if (phoneObject != null)
                        {
                            value = propertyName == "PhoneNumber" ? phoneObject["PhoneNumber"]?.ToString() : phoneObject["PhoneType"]?.ToString();
                        }
                    }

                    var addressItem = itemDto["Address"];
                    // Address columns are validated against the nested Address object only when
                    // that object exists; otherwise the top-level value computed above is used.
                    if (addressItem != null && addressField.Contains(columnName))
                    {
                        _findControlValidationService.ValidateField(columnName, addressItem[columnName]?.ToString(), rule, validationResults, find, objectContext, itemPk);
                    }
                    else
                    {
                        _findControlValidationService.ValidateField(
                            columnName,
                            value,
                            rule,
                            validationResults, find, objectContext, itemPk
                        );
                    }
                }
            }

            return validationResults;
        }

        #endregion

        /// <summary>
        /// Produces the row shape used for search results: one key per configured column plus the
        /// primary key under "Pk".
        /// </summary>
        protected override JObject ConvertToSearchResultJObject(IEntityObject eo, FindControlColumnsConfigDto cols)
        {
            var result = new JObject();

            foreach (var propertyConfig in cols.Columns)
            {
                try
                {
                    object propertyValue = null;

                    switch (propertyConfig.ColumnName)
                    {
                        // These four address columns are read from the entity's Address under
                        // Address.RootName rather than as top-level properties.
                        case "Address1":
                        case "City":
                        case "State":
                        case "Zip":
                            propertyValue = (eo.GetProperty<Address>(Address.RootName).GetProperty(propertyConfig.ColumnName));
                            break;
                        // The PhoneNumber column always shows the first phone slot only.
                        case "PhoneNumber":
                            propertyValue = eo.GetProperty<Phone>("Phone1").PhoneNumber;
                            break;
                        default:
                            propertyValue = eo.GetProperty(propertyConfig.ColumnName);
                            break;
                    }

                    // Null values are skipped, so a column with no value is absent from the row
                    // rather than null.
                    if (propertyValue == null)
                    {
                        continue;
                    }

                    result[propertyConfig.ColumnName] = JToken.FromObject(propertyValue);
                }
                catch (Exception exc)
                {
                    // If reading a column throws, that column is left out and the loop continues
                    // with the next one, so one bad column does not lose the row.
                    var msg = exc.Message;
                }
            }

            // Pk is added after all columns, so it overwrites a configured column that happens to
            // be named "Pk".
            var id = eo.GetPrimaryKeyValue<Guid>();

            result["Pk"] = JToken.FromObject(id);

            return result;
        }
    }
}
