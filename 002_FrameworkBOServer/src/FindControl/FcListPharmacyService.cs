/*
 * Serves the pharmacy find control. Search results get their phone columns formatted. Single
 * records are read through the edit business object and shaped into nested JSON for an edit form.
 * Create and update validate the incoming JSON, copy it onto an edit entity with MapToEntityItem,
 * save, then re-read the record through the search business object so the caller gets a flat
 * search row. ConvertToJArray is the reverse of MapToEntityItem and uses the zip service to
 * resolve a zip uid. ValidateItemDto routes dotted phone column names and address column names
 * into the nested JSON before each field reaches the shared validation service.
 */
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using FrameworkBO.Server;
using FrameworkBO.Server.FindControl;
using FrameworkBO.Server.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Server.FindControl
{
    using Pharmacy = cyviRix.Prm.BusinessObject.ListPharmacy;

    /// <summary>
    /// Service class for List Pharmacy FindControl operations.
    /// </summary>
    public class FcListPharmacyService : FindControlBaseService
    {
        /// <summary>
        /// Zip lookup used only by ConvertToJArray to turn an address's zip text into a zip uid for
        /// the edit form.
        /// </summary>
        private readonly FcListZipService _fcListZipService;

        public FcListPharmacyService(FindControlBaseServiceDependencies dependencies, FcListZipService fcListZipService) : base(dependencies)
        {
            _fcListZipService = fcListZipService;
        }

        /// <summary>
        /// Delegates the query to the base search. When a search business object is configured, it
        /// first makes sure AdditionalSearchParameters is non-null: a missing value becomes an
        /// empty list of type None. Phone formatting runs only on a successful result that has at
        /// least one row.
        /// </summary>
        public override CommandResult<FindControlResultDto> Search(ObjectContext objectContext, Guid userId, FindControlSearchDto searchDto)
        {
            
            if (FindControlBehavior.BusinessObject != null)
            {
                searchDto.AdditionalSearchParameters = searchDto.AdditionalSearchParameters ?? new FindControlAdditionalSearchParametersDto
                {
                    Type = FindControlAdditionalSearchParametersType.None,
                    AdditionalSearchParameters = new List<FindControlSearchParameterItemDto>()
                };
            }

            var res = base.Search(objectContext, userId, searchDto);
            if (res.IsSuccess)
            {
                if (res.Result?.Rows?.Count > 0)
                {
                    PhoneUtils.FormatPhones(res.Result.Rows);                    
                }
            }

            return res;
        }


        /// <summary>
        /// Loads one record by primary key from the edit business object and returns it as nested
        /// edit-form JSON. It fails with a message naming the find table when no edit business
        /// object is configured.
        /// </summary>
        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var find = FindControlBehavior;

            if (find.EditBusinessObject == null)
            {
                return CommandResult.Failure<JObject>($"Cannot find EditBusinessObject for find table {find.Name}");
            }

            var entityMap = Neo.Core.ObjectContext.EntityMapFactory.GetMap(find.EditBusinessObject);
            var columns = GetDefaultColumnsConfigDto();
            var qualifier = new DynamicQualifier();
            var specification = new FetchSpecification(entityMap);

            // The key column comes from the default column config, so the lookup matches whatever
            // column that config marks as primary key.
            qualifier.AppendCondition(columns.PrimaryKey, itemPk);
            specification.Qualifier = qualifier.Qualifer;

            var entityObject = objectContext.GetObject(specification);

            // ConvertToJArray returns a JObject, which becomes the successful CommandResult.
            return ConvertToJArray(entityObject);
        }

        /// <summary>
        /// Validates the JSON, loads the existing edit entity by itemPk, writes the fields onto it
        /// and saves. It then fetches the same record through the search business object and
        /// returns it in search-row form. The guard checks BusinessObject, while the entity loaded
        /// and written comes from EditBusinessObject.
        /// </summary>
        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, JObject modifyItemDto)
        {
            var find = FindControlBehavior;

            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>($"Cannot find BusinessObject for find table {find.Name}");
            }

            var entityMap = Neo.Core.ObjectContext.EntityMapFactory.GetMap(find.EditBusinessObject);
            var columns = GetDefaultColumnsConfigDto();

            // itemPk is passed through to every ValidateField call, so the shared service knows
            // which record is being edited.
            var validationResults = ValidateItemDto(objectContext, modifyItemDto, find, itemPk);
            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var qualifier = new DynamicQualifier();
            var specification = new FetchSpecification(entityMap);

            qualifier.AppendCondition(columns.PrimaryKey, itemPk);
            specification.Qualifier = qualifier.Qualifer;

            var entityObject = objectContext.GetObject(specification);

            // A failure here means a property assignment threw. In that case SaveChanges is
            // skipped and the error message is returned unchanged.
            var mapToEntityItemRes = MapToEntityItem(find, entityObject, modifyItemDto);
            if (!mapToEntityItemRes.IsSuccess)
            {
                return mapToEntityItemRes;
            }

            // Saving must come before the search-object fetch below, or that fetch would not see
            // the new values.
            objectContext.SaveChanges();

            var bentityMap = Neo.Core.ObjectContext.EntityMapFactory.GetMap(find.BusinessObject);
            var bqualifier = new DynamicQualifier();
            var bspecification = new FetchSpecification(bentityMap);

            // The key for the re-read is the PharmacyUid value in the search row that
            // MapToEntityItem built from the edit entity. So that column must appear in the
            // default column config.
            bqualifier.AppendCondition(columns.PrimaryKey, mapToEntityItemRes.Result["PharmacyUid"]);
            bspecification.Qualifier = bqualifier.Qualifer;

            var bentityObject = objectContext.GetObject(bspecification);

            return ConvertToSearchResultJObject(bentityObject, columns);
        }

        /// <summary>
        /// Same flow as UpdateItem, except a new edit entity is created instead of loaded.
        /// </summary>
        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, JObject modifyItemDto)
        {
            var find = FindControlBehavior;            

            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<JObject>($"Cannot find BusinessObject for find table {find.Name}");
            }

            var columns = GetDefaultColumnsConfigDto();
            // No itemPk is given, so validation receives Guid.Empty as the record key.
            var validationResults = ValidateItemDto(objectContext, modifyItemDto, find);

            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var entityMap = Neo.Core.ObjectContext.EntityMapFactory.GetMap(find.EditBusinessObject);
            // The new entity is registered in objectContext, so the SaveChanges call below
            // persists it.
            var entityObject = objectContext.CreateObject(entityMap.ObjectType);
            var mapToEntityItemRes = MapToEntityItem(find, entityObject, modifyItemDto);
            if (!mapToEntityItemRes.IsSuccess)
            {
                return mapToEntityItemRes;
            }

            objectContext.SaveChanges();

            var bentityMap = Neo.Core.ObjectContext.EntityMapFactory.GetMap(find.BusinessObject);
            var bqualifier = new DynamicQualifier();
            var bspecification = new FetchSpecification(bentityMap);

            bqualifier.AppendCondition(columns.PrimaryKey, mapToEntityItemRes.Result["PharmacyUid"]);
            bspecification.Qualifier = bqualifier.Qualifer;

            var bentityObject = objectContext.GetObject(bspecification);

            return ConvertToSearchResultJObject(bentityObject, columns);
        }

        /// <summary>
        /// Copies the editable fields from the JSON onto the entity and returns the entity as a
        /// search row. Missing nested objects clear the matching property. Any exception is turned
        /// into a failed result that carries only the exception message.
        /// </summary>
        private CommandResult<JObject> MapToEntityItem(ListFindControlBehavior find, IEntityObject entityObject, JObject modifyItemDto)
        {
            var columns = GetDefaultColumnsConfigDto();

            try
            {
                //  Address field
                dynamic address = modifyItemDto[AddressBase.RootName];
                // The Address wrapper writes into the entity's address property under
                // AddressBase.RootName. All eight address fields are assigned from the JSON
                // object.
                if (address != null)
                {
                    var updateAddress = new Address(entityObject, AddressBase.RootName);
                    updateAddress.Address1 = address.Address1;
                    updateAddress.Address2 = address.Address2;
                    updateAddress.City = address.City;
                    updateAddress.State = address.State;
                    updateAddress.Country = address.Country;
                    updateAddress.Zip = address.Zip;
                    updateAddress.CountyName = address.CountyName;
                    updateAddress.CountyCode = address.CountyCode;
                }
                else
                {
                    // With no Address object in the JSON, the whole address property is cleared
                    // rather than left as it was.
                    entityObject.SetPropertyIfDifferent(AddressBase.RootName, null);
                }                                                       

                var masterpharmacy = modifyItemDto["MasterPharmacy"];
                if (masterpharmacy != null)
                {
                    // Only the uid inside the MasterPharmacy object is stored. When that object is
                    // absent, the MasterPharmacy property is cleared instead.
                    entityObject.SetPropertyIfDifferent("MasterPharmacyUid", masterpharmacy["MasterPharmacyUid"]);
                }   
                else
                {
                    entityObject.SetPropertyIfDifferent("MasterPharmacy", null);
                }

                // The JObject indexer returns null for a missing key, so an omitted scalar field
                // is written as null rather than skipped.
                entityObject.SetPropertyIfDifferent("ExternalID", modifyItemDto["ExternalID"]);
                entityObject.SetPropertyIfDifferent("Inactive", modifyItemDto["Inactive"]);
                entityObject.SetPropertyIfDifferent("Name", modifyItemDto["Name"]);
                entityObject.SetPropertyIfDifferent("Notes", modifyItemDto["Notes"]);   

                // Handles the three fixed phone slots: i = 0 maps to "Phone1" and i = 2 to
                // "Phone3". A slot that is absent from the JSON is cleared.
                for (int i = 0; i < 3; i++)
                {
                    dynamic phonefield = modifyItemDto[$"Phone{i + 1}"];
                    if (phonefield != null)
                    {
                        var updatePhone = new Phone(entityObject, $"Phone{i + 1}");
                        updatePhone.PhoneNumber = phonefield.PhoneNumber;
                        updatePhone.PhoneType = phonefield.PhoneType;
                        updatePhone.PhoneTypeUid = phonefield.PhoneTypeUid;
                    }
                    else
                    {
                        entityObject.SetPropertyIfDifferent($"Phone{i + 1}", null);
                    }
                }               

                // The result is a flat search row. Create and update read its PharmacyUid to
                // re-fetch the saved record.
                return ConvertToSearchResultJObject(entityObject, columns);
            }
            catch (Exception ex)
            {
                return CommandResult.Failure<JObject>(ex.Message);
            }
        }

        /// <summary>
        /// Builds nested edit-form JSON from an entity and omits every null field. The
        /// MasterPharmacy and Address objects are added only when they hold at least one value.
        /// </summary>
        private CommandResult<JObject> ConvertToJArray(IEntityObject entityObject)
        {
            var res = new JObject();

            try
            {
                var externalId = entityObject.GetProperty<string>("ExternalID");
                if (externalId != null)
                {
                    res["ExternalID"] = JToken.FromObject(externalId);
                }

                var name = entityObject.GetProperty<string>("Name");
                if (name != null)
                {
                    res["Name"] = JToken.FromObject(name);
                }

                var masterpharmacy = entityObject.GetProperty<MasterPharmacy>("MasterPharmacy");
                if (masterpharmacy != null)
                {
                    var mpharmacy = new JObject();

                    if (masterpharmacy.MasterPharmacyUid != Guid.Empty)
                    {
                        mpharmacy.Add("MasterPharmacyUid", JToken.FromObject(masterpharmacy.MasterPharmacyUid));
                    }

                    if (masterpharmacy.NPI != null)
                    {
                        mpharmacy.Add("NPI", JToken.FromObject(masterpharmacy.NPI));
                    }

                    // The master pharmacy's PharmacyID is emitted under the key "NCPDPID", and its
                    // Name under "MasterPharmacyName".
                    if (masterpharmacy.PharmacyID != null)
                    {
                        mpharmacy.Add("NCPDPID", JToken.FromObject(masterpharmacy.PharmacyID));
                    }

                    if (masterpharmacy.Name != null)
                    {
                        mpharmacy.Add("MasterPharmacyName", JToken.FromObject(masterpharmacy.Name));
                    }

                    if (mpharmacy.HasValues)
                    {
                        res.Add("MasterPharmacy", mpharmacy);
                    }
                }

                var address = entityObject.GetProperty<Address>("Address");
                if (address != null)
                {
                    var prop = new JObject();

                    // The lookup runs before the null checks, so it also receives a null zip. A
                    // result of Guid.Empty means no ZipUid key is written.
                    var zipUid = _fcListZipService.GetZipUidByName(address.Zip);

                    if (address.Address1 != null)
                    {
                        prop.Add("Address1", JToken.FromObject(address.Address1));
                    }
                    if (address.Address2 != null)
                    {
                        prop.Add("Address2", JToken.FromObject(address.Address2));
                    }
                    if (address.City != null)
                    {
                        prop.Add("City", JToken.FromObject(address.City));
                    }
                    if (address.State != null)
                    {
                        prop.Add("State", JToken.FromObject(address.State));
                    }
                    if (zipUid != Guid.Empty)
                    {
                        prop.Add("ZipUid", JToken.FromObject(zipUid));
                    }
                    if (address.Zip != null)
                    {
                        prop.Add("Zip", JToken.FromObject(address.Zip));
                    }
                    if (address.Country != null)
                    {
                        prop.Add("Country", JToken.FromObject(address.Country));
                    }
                    if (address.CountyName != null)
                    {
                        prop.Add("CountyName", JToken.FromObject(address.CountyName));
                    }
                    if (address.CountyCode != null)
                    {
                        prop.Add("CountyCode", JToken.FromObject(address.CountyCode));
                    }

                    if (prop.HasValues)
                    {
                        res["Address"] = prop;
                    }
                }

                var phone1 = entityObject.GetProperty<Phone>("Phone1");
                var phone2 = entityObject.GetProperty<Phone>("Phone2");
                var phone3 = entityObject.GetProperty<Phone>("Phone3");

                var phones = new Phone[] { phone1, phone2, phone3 };

                // A slot is emitted only when it has a phone number. For example, if only Phone2
                // has a number, the output holds a "Phone2" key and no "Phone1" or "Phone3". The
                // number is formatted before it is written.
                for (int i = 0; i < phones.Length; i++)
                {
                    if (phones[i]?.PhoneNumber != null)
                    {
                        string formatted_phonefax = PhoneUtils.FormatAsPhone(phones[i].PhoneNumber);
                        res[$"Phone{i + 1}"] = JToken.FromObject(new
                        {
                            PhoneNumber = formatted_phonefax,
                            PhoneType = phones[i].PhoneType,
                            PhoneTypeUid = phones[i].PhoneTypeUid
                        });
                    }
                }

                var notes = entityObject.GetProperty<string>("Notes");
                if (notes != null)
                {
                    res["Notes"] = JToken.FromObject(notes);
                }

                // Inactive is always written as a boolean, even when the other fields are null.
                var inactive = entityObject.GetProperty<bool>("Inactive");
                res["Inactive"] = JToken.FromObject(inactive);

            }
            catch (Exception ex)
            {
                return CommandResult.Failure<JObject>(ex.Message);
            }

            // The key is read outside the try, so an exception here is not turned into a failed
            // result. The key is stored under "Id", while search rows use "Pk".
            var pk = entityObject.GetPrimaryKeyValue<Guid>();
            res["Id"] = pk;

            return res;
        }

        #region [ VALIDATION LAYER METHODS ]

        /// <summary>
        /// Column names that ValidateItemDto reads from the nested Address object instead of the
        /// top level of the JSON.
        /// </summary>
        private readonly string[] addressField = new string[]
        {
            nameof(AddressBase.Address1),
            nameof(AddressBase.Address2),
            nameof(AddressBase.Country),
            nameof(AddressBase.City),
            nameof(AddressBase.State),
            nameof(AddressBase.CountyName),
            nameof(AddressBase.CountyCode),
            nameof(AddressBase.Zip)
        };

        /// <summary>
        /// Validates the item details based on the provided item data transfer object (DTO).
        /// </summary>
        /// <param name="objectContext">The object context used for validation.</param>
        /// <param name="itemDto">The DTO containing the item details to be validated.</param>
        /// <param name="find">The list find control behavior.</param>
        /// <param name="itemPk">The primary key of the item being validated (optional).</param>
        /// <returns>The validation results.</returns>
        public ValidationResults ValidateItemDto(ObjectContext objectContext, JObject itemDto, ListFindControlBehavior find, Guid itemPk = default)
        {
            // Returns an empty result set when no column config that needs validation exists for
            // this find table.
            var validationResults = new ValidationResults();
            var columnConfig = _findControlValidationService.GetColumnConfigWithValidationRequired(find);

            if (columnConfig == null)
            {
                return validationResults;
            }

            foreach (var columnValidation in columnConfig.ColumnsValidation)
            {
                var fieldName = columnValidation.ColumnName;
                // A missing top-level value is validated as an empty string, not as null.
                var fieldValue = itemDto[fieldName] == null ? "" : itemDto[fieldName].ToString();

                //  Handling for nested objects like "Phone" and "Address"

                if (fieldName.StartsWith(nameof(Phone)))
                {
                    // Splits a dotted column name: "Phone2.PhoneType" gives param1 "Phone2" and
                    // param2 "PhoneType". Any part other than PhoneNumber reads PhoneType.
                    var param1 = fieldName.Substring(0, fieldName.IndexOf("."));
                    var param2 = fieldName.Substring(fieldName.IndexOf(".") + 1);

                    var param1Value = itemDto[param1];
                    // When the phone object is absent, fieldValue keeps the top-level value found
                    // earlier.
                    if (param1Value != null)
                    {
                        fieldValue = param2 == nameof(Phone.PhoneNumber) ? param1Value["PhoneNumber"]?.ToString() : param1Value["PhoneType"]?.ToString();
                    }
                }

                // Address columns are read from the nested Address object only when that object
                // exists. Otherwise they fall back to the top-level value, which is normally
                // empty.
                var address = itemDto["Address"];
                if (address != null && addressField.Contains(fieldName))
                {
                    _findControlValidationService.ValidateField(fieldName, address[fieldName]?.ToString(), columnValidation, validationResults, find, objectContext, itemPk);
                }
                else
                {
                    _findControlValidationService.ValidateField(fieldName, fieldValue, columnValidation, validationResults, find, objectContext, itemPk);
                }
            }

            return validationResults;
        }
        #endregion


        /// <summary>
        /// Converts an IEntityObject to an ORM JObject representation with the specified find table columns definition.
        /// </summary>
        /// <param name="eo">The entity object to convert.</param>
        /// <param name="cols">The find table columns definition.</param>
        /// <returns>ORM JObject representation</returns>
        protected override JObject ConvertToSearchResultJObject(IEntityObject eo, FindControlColumnsConfigDto cols)
        {
            // Builds a flat row holding one entry per configured column, followed by the primary
            // key under "Pk". A column whose value is null, or whose read throws, is left out of
            // the row.
            var res = new JObject();

            foreach (var col in cols.Columns)
            {
                try
                {
                    object value = null;
                    switch (col.ColumnName)
                    {
                        case nameof(Address.Address1):
                        case nameof(Address.City):
                        case nameof(Address.State):
                        case nameof(Address.Zip):
                            // Address columns are read from the nested address. If the entity has
                            // no address, the read throws and the catch below drops that column.
                            value = eo.GetProperty<Address>(AddressBase.RootName).GetProperty(col.ColumnName);
                            break;

                        // "PhoneNumber1" is a synthetic column name that maps to the number stored
                        // in the Phone1 slot.
                        case "PhoneNumber1":
                            value = eo.GetProperty<Phone>("Phone1").PhoneNumber;
                            break;

                        case nameof(Pharmacy.MailOrderEnabled):
                        case nameof(Pharmacy.IsFaxOnly):
                            // These two boolean columns are shown as yes/no text. A null value
                            // fails the bool cast, and the column is dropped.
                            value = FindControlTextUtil.GetValueInYesNoFormat((bool)eo.GetProperty(col.ColumnName));
                            break;

                        default:
                            value = eo.GetProperty(col.ColumnName);
                            break;
                    }

                    if (value == null)
                    {
                        continue;
                    }

                    res[col.ColumnName] = JToken.FromObject(value);
                }
                catch (Exception e)
                {
                    // The message is stored but not logged or returned, so a failing column just
                    // disappears from the row.
                    string excMsg = e.Message;
                    continue;
                }
            }

            var pk = eo.GetPrimaryKeyValue<Guid>();
            // The key goes in "Pk" here, whereas the edit-form JSON uses "Id".
            res["Pk"] = JToken.FromObject(pk);

            return res;
        }       
    }   
}
