/*
 * Loads one master pharmacy record by primary key and flattens it into a JSON object for the find
 * control, and also shapes the rows of a search result. GetItem builds a qualifier on the
 * configured primary-key column, fetches the row through the object context, and hands the entity
 * to ConvertToJArray. That method copies selected scalar properties, a nested Address block with a
 * zip uid looked up through the injected FcListZipService, up to three phones and the Inactive
 * flag. ConvertToSearchResultJObject walks the configured columns to build each search row, reads
 * the address parts from the Address component, turns two boolean columns into yes/no text, and
 * always adds "Pk".
 */
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Newtonsoft.Json.Linq;
using System;

namespace FrameworkBO.Server.FindControl
{
    public class FcMasterPharmacyService : FindControlBaseService
    {
        /// <summary>
        /// Used only while building the Address block, to turn the stored zip text into the uid of
        /// a zip list entry.
        /// </summary>
        private readonly FcListZipService _fcListZipService;

        public FcMasterPharmacyService(FindControlBaseServiceDependencies dependencies, FcListZipService fcListZipService) : base(dependencies)
        {
            _fcListZipService = fcListZipService;
        }

        //GetItem
        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var find = FindControlBehavior;

            // Without an edit business object there is no entity map to fetch from, so the call
            // fails and names the find table instead of fetching.
            if (find.EditBusinessObject == null)
            {
                return CommandResult.Failure<JObject>(
                    "Cannot find EditBusinessObject for find table " + find.Name);
            }

            // The single item is read through the map of EditBusinessObject, not BusinessObject.
            IEntityMap entityMap = ObjectContext.EntityMapFactory.GetMap(find.EditBusinessObject);

            var colsDto = GetDefaultColumnsConfigDto();

            var qualifier = new DynamicQualifier();
            var fetchSpec = new FetchSpecification(entityMap);
            // Filters on the column that the default columns config names as primary key, so the
            // qualifier matches the requested itemPk.
            qualifier.AppendCondition(colsDto.PrimaryKey, itemPk);
            fetchSpec.Qualifier = qualifier.Qualifer;

            // CreateUpdateIfOutdated asks the context for a current copy of the row, and the
            // result goes straight to conversion.
            var eo = objectContext.GetObject(fetchSpec, GetObjectsRules.CreateUpdateIfOutdated);


            return ConvertToJArray(eo);
        }

        /// <summary>
        /// Despite the name, builds a single JObject and returns it as the result. Null fields, and
        /// a MasterPharmacyUid equal to Guid.Empty, are left out rather than written as null, so
        /// clients must treat a missing key as empty. Any exception while the properties are read
        /// becomes a failure that carries only its message. The primary key is read after the try
        /// block.
        /// </summary>
        private CommandResult<JObject> ConvertToJArray(IEntityObject entityObject)
        {
            var objToJsonMapper = new JObject(); // New Dynamic Object
            Guid primaryKeyValue;
            try
            {
                var externalID = entityObject.GetProperty<string>("ExternalID");
                if (externalID != null)
                {
                    objToJsonMapper["ExternalID"] = JToken.FromObject(externalID);
                }

                var name = entityObject.GetProperty<string>("Name");
                if (name != null)
                {
                    objToJsonMapper["Name"] = JToken.FromObject(name);
                }


                // A Guid is never null, so the empty Guid is taken as unset and the key is
                // dropped.
                var masterPharmacyUid = entityObject.GetProperty<Guid>("MasterPharmacyUid");
                if (masterPharmacyUid != Guid.Empty)
                {
                    objToJsonMapper["MasterPharmacyUid"] = JToken.FromObject(masterPharmacyUid);
                }

                var npi = entityObject.GetProperty<string>("NPI");
                if (npi != null)
                {
                    objToJsonMapper["NPI"] = JToken.FromObject(npi);
                }

                // The PharmacyID property is written under the key "NCPDPID", so the JSON name
                // differs from the entity property.
                var ncpdpid = entityObject.GetProperty<string>("PharmacyID");
                if (ncpdpid != null)
                {
                    objToJsonMapper["NCPDPID"] = JToken.FromObject(ncpdpid);
                }

                //Address
                var address = entityObject.GetProperty<Address>("Address");
                if (address != null)
                {
                    var jsonObj = new JObject();

                    // The lookup runs before Zip is checked for null, so it receives Zip even when
                    // Zip is null. ZipUid is added only when the lookup returns something other
                    // than Guid.Empty.
                    var zipUid = _fcListZipService.GetZipUidByName(address.Zip);

                    if (address.Address1 != null)
                    {
                        jsonObj.Add("Address1", JToken.FromObject(address.Address1));
                    }

                    if (address.Address2 != null)
                    {
                        jsonObj.Add("Address2", JToken.FromObject(address.Address2));
                    }

                    if (address.City != null)
                    {
                        jsonObj.Add("City", JToken.FromObject(address.City));
                    }

                    if (address.State != null)
                    {
                        jsonObj.Add("State", JToken.FromObject(address.State));
                    }
                    if (zipUid != Guid.Empty)
                    {
                        jsonObj.Add("ZipUid", JToken.FromObject(zipUid));
                    }
                    if (address.Zip != null)
                    {
                        jsonObj.Add("Zip", JToken.FromObject(address.Zip));
                    }
                    if (address.Country != null)
                    {
                        jsonObj.Add("Country", JToken.FromObject(address.Country));
                    }
                    if (address.CountyName != null)
                    {
                        jsonObj.Add("CountyName", JToken.FromObject(address.CountyName));
                    }
                    if (address.CountyCode != null)
                    {
                        jsonObj.Add("CountyCode", JToken.FromObject(address.CountyCode));
                    }
                    // If every part of the address is null, no "Address" key is written at all,
                    // rather than an empty object.
                    if (jsonObj.HasValues)
                    {
                        objToJsonMapper["Address"] = jsonObj;
                    }
                }

                var phone1 = entityObject.GetProperty<Phone>("Phone1");
                var phone2 = entityObject.GetProperty<Phone>("Phone2");
                var phone3 = entityObject.GetProperty<Phone>("Phone3");
                var phones = new Phone[] { phone1, phone2, phone3 }; // Put these in an array to be able to 
                                                                     // use a for-loop later.

                for (int i = 0; i < phones.Length; i++)
                {
                    // An unset phone, or one with no number, is left out entirely, even if it
                    // has a type.
                    if (phones[i]?.PhoneNumber != null)
                    {
                        // Add one to get 1, 2, 3 instead of 0, 1, 2.
                        var phoneIndex = i + 1;
                        // Keys keep their slot number and are not compacted. For example, if only
                        // Phone2 has a number, the output has "Phone2" but neither "Phone1" nor
                        // "Phone3". TypeName and TypeUid copy whatever the phone holds, null
                        // included.
                        objToJsonMapper[String.Format("Phone{0}", phoneIndex)] =
                            JToken.FromObject(new
                            {
                                PhoneNumber =
                                    phones[i].PhoneNumber,
                                TypeName =
                                    phones[i].PhoneType,
                                TypeUid =
                                    phones[i].PhoneTypeUid
                            });
                    }
                }

                var notes = entityObject.GetProperty<string>("Notes");
                if (notes != null)
                {
                    objToJsonMapper["Notes"] = JToken.FromObject(notes);
                }

                // Inactive is always written, false included, unlike the optional string fields
                // above.
                var inactive = entityObject.GetProperty<bool>("Inactive");
                objToJsonMapper["Inactive"] = JToken.FromObject(inactive);

            }
            catch (Exception exception)
            {
                return CommandResult.Failure<JObject>(exception.Message);
            }

            primaryKeyValue = entityObject.GetPrimaryKeyValue<Guid>();
            // The single-item payload uses "Id", while search rows carry the key as "Pk".
            objToJsonMapper["Id"] = primaryKeyValue;

            return objToJsonMapper;
        }

        /// <summary>
        /// Each column is read inside its own try, so a column that fails to read or convert is
        /// just missing from the row while the other columns still appear.
        /// </summary>
        protected override JObject ConvertToSearchResultJObject(IEntityObject eo, FindControlColumnsConfigDto cols)
        {
            var objToJsonMapper = new JObject(); // New Dynamic Object
            foreach (var col in cols.Columns)
            {
                try
                {
                    object eoVal = null;
                    switch (col.ColumnName)
                    {
                        case "Address1":
                        case "City":
                        case "State":
                        case "Zip":
                            // These four columns are parts of the Address component, reached
                            // through AddressBase.RootName. If the entity has no address, the call
                            // throws and the catch drops the column.
                            eoVal = eo.GetProperty<Address>(AddressBase.RootName).GetProperty(col.ColumnName);
                            break;

                        case "MailOrderEnabled":
                        case "IsFaxOnly":
                            // The cast needs a non-null bool. If the value is null, the cast
                            // throws and the column is left out.
                            eoVal = FrameworkBO.Server.Util.FindControlTextUtil.GetValueInYesNoFormat(
                                (bool)eo.GetProperty(col.ColumnName));
                            break;

                        default:
                            eoVal = eo.GetProperty(col.ColumnName);
                            break;
                    }

                    // A null value adds no key, rather than a JSON null.
                    if (eoVal == null)
                    {
                        continue;
                    }

                    objToJsonMapper[col.ColumnName] = JToken.FromObject(eoVal);

                }
                catch (Exception ex)
                {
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
